/*
 * Runs the daily check-in panel: it lays out one DailyRewardCard per reward, puts a claim card
 * over today's card, and hands out the reward either from a claim button or automatically when the
 * panel hides. refesh rebuilds the cards, and showDailyRewards then loads today's reward into
 * mTodayReward, which the claim handlers and onDidHide read. refesh sets the claim button from
 * whatever mTodayReward already holds. A coroutine updates the remaining-time label each second
 * while the panel is enabled, and focusToGift scales and raises one card at a time.
 */
using ralderix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class DailyRewardPanel : BasePanel
    {
        [SerializeField]
        private HorizontalLayoutGroup mRewardCardGrid;

        [SerializeField]
        private DailyRewardPanel.ClaimCard mClaimCard;

        [SerializeField]
        private GameObject mClaimCardShow;

        [SerializeField]
        private Button mBtnClaimAnyWhere;

        [SerializeField]
        private Text mTxtRemainTime;

        [SerializeField]
        private Text mtxtMessage;

        private DailyRewardData mTodayReward;

        [SerializeField]
        private List<DailyRewardCard> mDailyRewardCards = new List<DailyRewardCard>();

        private int mIndex;

        /// <summary>
        /// Star effect from the latest claim; OnDisable stops it.
        /// </summary>
        private CustomFX mCurrenFX;
        /// <summary>
        /// Sibling index the focused card had before focusToGift moved it, used to put it back.
        /// </summary>
        private int mFocusedSiblingIndex;
        private Transform mFocusedGift;

        private WaitForSeconds mUpdateDelay = new WaitForSeconds(1f);

        private RewardGroup mRewardGroup
        {
            get
            {
                return GameData.getInstance().getRewardGroup();
            }
        }

        private void Start()
        {
            this.mBtnClaimAnyWhere.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnClaim_Pressed));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.refesh();
            base.StartCoroutine(this.iECustomUpdate());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (this.mCurrenFX != null)
            {
                this.mCurrenFX.stop();
            }
            // Undo the focus so the grid shows its normal order and scale the next time the panel
            // opens.
            if (mFocusedGift != null)
            {
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }

            mRewardCardGrid.enabled = true;
        }

        private IEnumerator iECustomUpdate()
        {
            TimerTask timerTask = GameData.getInstance().getPlayTrackingGroup().getDailyTimerTask();
            while (true)
            {
                this.mTxtRemainTime.text = "Remaining: " + ralderix.Utils.FormatTimeHHMMss(timerTask.getRemainSeconds(), true);
                yield return this.mUpdateDelay;
            }
        }

        public override void initialize()
        {
            base.initialize();
        }

        internal void focusToGift(Transform pTarget)
        {
            // The layout group is turned off first, so moving the card to the last sibling (which
            // draws it above its neighbours) does not also shift it to the end of the row. Only
            // one card is focused at a time, so the previous card gets back its index and scale.
            // For example, focusing the card at index 2 stores 2, scales it to 1.2 and moves it
            // last.
            mRewardCardGrid.enabled = false;
            if (mFocusedGift != null)
            {
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }
            mFocusedSiblingIndex = pTarget.GetSiblingIndex();
            mFocusedGift = pTarget;
            mFocusedGift.localScale = Vector3.one * 1.2f;
            mFocusedGift.SetAsLastSibling();
        }

        internal void refesh()
        {
            int currentCheckinRewardKind = GameData.getInstance().getRewardGroup().currentCheckinRewardKind;
            if (currentCheckinRewardKind == 0)
            {
                mtxtMessage.text = Lang.get(329);
            }
            else if (currentCheckinRewardKind == 1)
            {
                mtxtMessage.text = Lang.get(330);
            }

            mRewardCardGrid.enabled = true;
            // Here mTodayReward still holds the value from the previous showDailyRewards call, or
            // null before the first one.
            if (this.mTodayReward == null || this.mTodayReward.claimed)
            {
                this.mBtnClaimAnyWhere.SetActive(false);
            }
            else
            {
                this.mBtnClaimAnyWhere.SetActive(true);
            }
            // Return the cards to the pool, then obtain one per reward with the first list entry
            // as the template, so that entry must exist.
            this.mDailyRewardCards.free<DailyRewardCard>();
            List<DailyRewardData> dailyRewardDatas = this.mRewardGroup.getCheckinRewardsData(-1);
            foreach (DailyRewardData current in dailyRewardDatas)
            {
                DailyRewardCard dailyRewardCard = this.mDailyRewardCards.obtain(this.mDailyRewardCards[0].gameObject, this.mRewardCardGrid.transform);
                dailyRewardCard.SetActive(true);
                dailyRewardCard.setShow(current, this);
            }
            this.mClaimCardShow.SetActive(false);
        }

        internal void manuallyRefesh()
        {
            this.refesh();
            this.showDailyRewards();
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            this.showDailyRewards();
        }

        private void showDailyRewards()
        {
            this.mTodayReward = this.mRewardGroup.getToDayCheckinRewardData();
            if (this.mTodayReward != null)
            {
                this.mBtnClaimAnyWhere.SetActive(true);
                // Listeners are cleared before adding, so repeated shows don't stack handlers on
                // the claim button.
                this.mClaimCard.btnClaim.onClick.RemoveAllListeners();
                this.mClaimCard.btnClaim.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnClaim_Pressed));
                this.mClaimCard.txtDay.text = "DAY" + this.mTodayReward.day;
                this.mClaimCard.txtAmount.text = "x" + this.mTodayReward.rewardAmount;
                this.mClaimCard.imgRewardIcon.sprite = LogicGeneral.getRewardIcon(this.mTodayReward.rewardType, this.mTodayReward.rewardId);
                // Day numbers start at 1 and the cards follow list order, so day 3 maps to the
                // card at index 2.
                this.mIndex = this.mTodayReward.day - 1;
            }
            if (this.mTodayReward != null && !this.mTodayReward.claimed)
            {
                this.mClaimCardShow.SetActive(false);
                base.StartCoroutine(this.iEShow());
            }
            else
            {
                this.mClaimCardShow.SetActive(false);
                this.mClaimCard.btnClaim.SetActive(false);
            }
        }

        private IEnumerator iEShow()
        {
            // Wait one frame before reading the card position so the freshly obtained cards have
            // been laid out. If the index is past the card count, the claim card keeps its old
            // position.
            yield return null;
            if (this.mDailyRewardCards.Count > this.mIndex)
            {
                this.mClaimCardShow.transform.position = this.mDailyRewardCards[this.mIndex].transform.position;
            }
            this.mClaimCardShow.SetActive(true);
            this.mClaimCard.btnClaim.SetActive(true);
            yield break;
        }

        private void btnClaim_Pressed()
        {
            // The button is hidden before the guard, so a second press, or a press with nothing to
            // claim, still leaves it hidden.
            this.mBtnClaimAnyWhere.SetActive(false);
            if (this.mTodayReward == null || this.mTodayReward.claimed)
            {
                return;
            }
            // Claim, save, then log the amount. The Invoke hides the claim card after one second
            // of scaled time, which leaves the star effect time to play.
            this.mRewardGroup.claimCheckinReward(this.mTodayReward);
            RFirebaseManager.instance.saveGameData(null);
            if (RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogEvent("total_gem_from_daily_checkin", "total_gem", (double)this.mTodayReward.rewardAmount);
            }
            this.mCurrenFX = CanvasFX.playStarFX(this.mClaimCardShow.transform.position);
            this.mClaimCard.btnClaim.SetActive(false);
            base.Invoke("DisableClaimCard", 1f);
        }

        private void DisableClaimCard()
        {
            this.mClaimCardShow.SetActive(false);
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            // Closing the panel while today's reward is unclaimed claims it anyway, without the
            // save or analytics call of the button path.
            if (this.mTodayReward == null || this.mTodayReward.claimed)
            {
                return;
            }
            this.mRewardGroup.claimCheckinReward(this.mTodayReward);
            // On day 1 with check-in kind 0, the review popup opens only when ShouldShowReivew
            // returns false.
            if (this.mTodayReward.day == 1 && GameData.getInstance().getRewardGroup().currentCheckinRewardKind == 0)
            {
                if (!GameData.getInstance().getPlayTrackingGroup().ShouldShowReivew())
                {
                    MenuScene.instance.showReviewRequestPopup();
                }
            }
        }

        [Serializable]
        public class ClaimCard
        {
            public Text txtDay;

            public Text txtAmount;

            public Image imgRewardIcon;

            public Button btnClaim;
        }
    }
}
