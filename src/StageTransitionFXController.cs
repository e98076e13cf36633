/*
 * Drives a full-screen transition in which four image panels frame a rectangular hole, and starts
 * animator sequences selected by two bool parameters or by playing a state directly. Each start
 * method shows the object, hides the black layer and hands its finish callback to the
 * StageFXListener, which calls it at the start or end moment. Start caches the rect transforms
 * that LateUpdate reads every frame, so layout depends on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class StageTransitionFXController : MonoBehaviour
    {
        private const string CLOSE_SCENE_ON_RESET = "closeSceneOnReset";
        private const string END_WORLD = "endWorld";
        private const string NEW_WORLD = "newWorld";

        public Canvas canvas;
        public Image top;
        public Image bot;
        public Image left;
        public Image right;
        public Image hole;
        public Animator animator;
        public StageFXListener fxListener;
        public Image blackLayer;

        private RectTransform mTopRt;
        private RectTransform mBotRt;
        private RectTransform mLeftRt;
        private RectTransform mRightRt;
        private RectTransform mHoleRt;
        private RectTransform mCanvasRt;
        private Vector2 mCanvasSize;

        // Use this for initialization
        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            mHoleRt = hole.GetComponent<RectTransform>();
            mCanvasRt = canvas.GetComponent<RectTransform>();

            // Unscaled time lets the transition keep playing while Time.timeScale is zero.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        /// <summary>
        /// Runs after the Animator has updated, so the panels follow the hole's animated position
        /// and size in the same frame.
        /// </summary>
        void LateUpdate()
        {
            updateLayout();
        }

        void updateLayout()
        {
            mCanvasSize = mCanvasRt.sizeDelta;
            Vector2 holePos = mHoleRt.anchoredPosition;
            Vector2 holeSize = mHoleRt.sizeDelta;
            Vector2 holeHalfSize = holeSize * 0.5f;

            // botHoleStart is the distance from the canvas's left and bottom edges to the hole's
            // edges, with the hole placed relative to the canvas centre. topHoleEnd is the negated
            // distance from the hole's right and top edges to the canvas's. For example, a
            // 1000x800 canvas and a 200x100 hole at (100, 50) give botHoleStart (500, 400) and
            // topHoleEnd (-300, -300).
            Vector2 botHoleStart = new Vector2(mCanvasSize.x * 0.5f + (holePos.x - holeHalfSize.x), 
                                                mCanvasSize.y * 0.5f + (holePos.y - holeHalfSize.y));
            Vector2 topHoleEnd = new Vector2(-(mCanvasSize.x * 0.5f - (holePos.x + holeHalfSize.x)), 
                                            -(mCanvasSize.y * 0.5f - (holePos.y + holeHalfSize.y)));

            mTopRt.offsetMin = new Vector2(0, topHoleEnd.y);
            mTopRt.offsetMax = new Vector2(0, 0);
            mBotRt.offsetMin = new Vector2(0, 0);
            mBotRt.offsetMax = new Vector2(0, botHoleStart.y);

            // Side panels take the hole's height and fill the gap beside it, centred at half that
            // gap. With the numbers above, the left panel is 500 wide at x 250 and the right panel
            // 300 wide at x -150, relative to their own anchors.
            mLeftRt.anchoredPosition = new Vector2(botHoleStart.x * 0.5f, holePos.y);
            mLeftRt.sizeDelta = new Vector2(botHoleStart.x, holeSize.y);
            mRightRt.anchoredPosition = new Vector2(topHoleEnd.x * 0.5f, holePos.y);
            mRightRt.sizeDelta = new Vector2(-topHoleEnd.x, holeSize.y);
        }

        public void startResetFX(System.Action onFinish)
        {
            blackLayer.gameObject.SetActive(false);
            ralderix.UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, true);
            animator.SetBool(END_WORLD, false);
            // The callback fires at the listener's start moment, and the end callback is cleared
            // so an earlier one cannot fire.
            fxListener.setOnNewWorldStartListener(onFinish);
            fxListener.setOnNewWorldEndListener(null);
        }

        public void startNewWorldFX(System.Action onFinish)
        {
            blackLayer.gameObject.SetActive(false);
            ralderix.UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, true);
            fxListener.setOnNewWorldStartListener(onFinish);
            fxListener.setOnNewWorldEndListener(null);
        }

        public void resetVariables()
        {
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
        }

        public void startOpenGameFX(System.Action pOnFinish)
        {
            blackLayer.gameObject.SetActive(false);
            ralderix.UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
            animator.Play("newWorldTransition", 0);
            fxListener.setOnNewWorldStartListener(null);
            fxListener.setOnNewWorldEndListener(pOnFinish);
        }

        public void stop()
        {
            animator.enabled = false;
            gameObject.SetActive(false);
        }

        public void hideAll()
        {
            gameObject.SetActive(true);
            blackLayer.gameObject.SetActive(true);
        }
    }
}
