/*
 * Single rating star that passes hover and click to its ReviewRequestPopup along with its index,
 * and swaps its own sprite when asked. setUp must run first, because it fetches the Image and
 * stores the popup that every other method uses.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ReviewStar : MonoBehaviour
    {
        private int mIndex;
        private bool mHighLight;
        private ReviewRequestPopup mReviewPopup;
        private Image mImgStar;

        public void setUp(int pIndex, ReviewRequestPopup pReviewPopup)
        {
            mHighLight = false;
            mReviewPopup = pReviewPopup;
            mIndex = pIndex;
            mImgStar = GetComponent<Image>();
        }

        /// <summary>
        /// Takes BaseEventData so it can be bound as a UI event callback; the argument is not used.
        /// </summary>
        public void onPointerEnter(BaseEventData arg0)
        {
            mReviewPopup.hightLight(mIndex);
        }

        public void setImageSprite(Sprite pSprite)
        {
            mImgStar.sprite = pSprite;
        }

        public void onPoiterClick(BaseEventData arg0)
        {
            mReviewPopup.goToReview();
        }
    }
}
