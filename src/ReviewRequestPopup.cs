/*
 * Rating prompt. Stars light up on hover through hightLight, and a click on any star opens the
 * review link and marks the player as reviewed. "Later" defers through ReviewLater, and "never"
 * sets the same reviewed flag as an actual review. Start must run before the stars are used,
 * because it gives each star its index and this popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ReviewRequestPopup : BasePanel
    {
        [SerializeField] private Button mBtnNever;
        [SerializeField] private Button mBtnLater;
        [SerializeField] private List<ReviewStar> mReviewStars;
        public Sprite starLight;
        public Sprite starFade;

        /// <summary>
        /// -1 means no star is lit yet, so the first hover on any index gets past the equality
        /// check.
        /// </summary>
        private int mCurrentStarIndex = -1;

        void Start()
        {
            for (int i = 0; i < mReviewStars.Count; i++)
            {
                mReviewStars[i].setUp(i, this);
                mReviewStars[i].setImageSprite(starFade);
            }

            mBtnNever.onClick.AddListener(btnNever_Pressed);
            mBtnLater.onClick.AddListener(btnLater_Pressed);
        }

        public void hightLight(int pIndex)
        {
            // Same index as last time, so there is nothing to redraw.
            if (mCurrentStarIndex == pIndex)
            {
                return;
            }

            mCurrentStarIndex = pIndex;
            for (int i = 0; i < mReviewStars.Count; i++)
            {
                // Stars up to and including the index are lit. Example: with five stars and pIndex
                // 2, stars 0, 1 and 2 are lit and 3 and 4 are faded.
                if (i <= mCurrentStarIndex)
                {
                    mReviewStars[i].setImageSprite(starLight);
                }
                else
                {
                    mReviewStars[i].setImageSprite(starFade);
                }
            }
        }

        /// <summary>
        /// Every star click leads here whatever index was hovered; the lit count is not stored.
        /// </summary>
        public void goToReview()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.idlegame");
            GameData.getInstance().getPlayTrackingGroup().reviewed = true;
            hidePanel();
        }

        private void btnLater_Pressed()
        {
            GameData.getInstance().getPlayTrackingGroup().ReviewLater();
            hidePanel();
        }

        private void btnNever_Pressed()
        {
            // Sets the same flag as goToReview, so the prompt counts as done without a review.
            GameData.getInstance().getPlayTrackingGroup().reviewed = true;
            hidePanel();
        }
    }
}
