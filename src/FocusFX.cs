/*
 * Covers a canvas with four images that leave a rectangular hole uncovered. Start caches the rect
 * transforms and the canvas size. Every LateUpdate reads holeRt's anchored position and size and
 * fits the top, bottom, left and right pieces to its edges, so other code only has to move or
 * resize holeRt.
 */
using UnityEngine;

using UnityEngine.UI;

namespace IdleDefense
{
    public class FocusFX : MonoBehaviour
    {
        public Canvas canvas;
        public Image top, bot, left, right, hole;

        private RectTransform mTopRt, mBotRt, mLeftRt, mRightRt;

        internal RectTransform holeRt;

        /// <summary>
        /// Read once in Start, so later changes to the canvas size are not picked up by the layout.
        /// </summary>
        private Vector2 mCanvasSize;

        // Use this for initialization
        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            holeRt = hole.GetComponent<RectTransform>();

            var rootRt = canvas.GetComponent<RectTransform>();
            mCanvasSize = rootRt.sizeDelta;
        }

        // LateUpdate is called once per frame
        void LateUpdate()
        {
            updateLayout();
        }

        private void updateLayout()
        {
            var holeAPos = holeRt.anchoredPosition;
            var holeSize = holeRt.sizeDelta;
            var holeHaftSize = holeSize * 0.5f;

            // With a 1080x1920 canvas and a 300x300 hole at (100, 200), tl = (490, 1010), which is
            // the distance from the canvas's left and bottom edges to the hole, and br = (-290,
            // -610), which is the negated gap from the hole's right and top edges to the canvas's
            // edges.
            var tl = new Vector2(mCanvasSize.x * 0.5f + (holeAPos.x - holeHaftSize.x),
                                 mCanvasSize.y * 0.5f + (holeAPos.y - holeHaftSize.y));

            var br = new Vector2(-(mCanvasSize.x * 0.5f - (holeAPos.x + holeHaftSize.x)),
                                 -(mCanvasSize.y * 0.5f - (holeAPos.y + holeHaftSize.y)));

            mTopRt.offsetMin = new Vector2(0f, br.y);
            mTopRt.offsetMax = new Vector2(0f, 0);

            mBotRt.offsetMin = new Vector2(0, 0f);
            mBotRt.offsetMax = new Vector2(0, tl.y);

            // In that example the left piece is 490 wide and centred at x 245, and the right piece
            // is 290 wide and centred at x -145; both match the hole's height and y.
            mLeftRt.anchoredPosition = new Vector2(tl.x * 0.5f, holeAPos.y);
            mLeftRt.sizeDelta = new Vector2(tl.x, holeSize.y);

            mRightRt.anchoredPosition = new Vector2(br.x * 0.5f, holeAPos.y);
            mRightRt.sizeDelta = new Vector2(-br.x, holeSize.y);
        }
    }
}
