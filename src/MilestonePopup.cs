/*
 * Popup that announces a milestone stage and its reward. setInfo fills in the stage number, icon
 * and amount and recolours the close button; closing the popup claims the reward through the
 * MilestoneData.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class MilestonePopup : BasePanel
    {
        [SerializeField]
        private Text mTxtStageNumber;

        [SerializeField]
        private Image mRewardIcon;

        [SerializeField]
        private Text mTxtRewardAmount;

        private MilestoneData mMilestoneData;

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        public override void initialize()
        {
            base.initialize();
            this.mType = PanelType.Popup;
        }

        internal void setInfo(MilestoneData pMileStoneData)
        {
            this.mBtnClose.SwitchGreenButtonColor_B(true);
            this.mMilestoneData = pMileStoneData;
            this.mTxtStageNumber.text = this.mMilestoneData.stage.ToString();
            this.mRewardIcon.sprite = LogicGeneral.getRewardIcon(this.mMilestoneData.rewardType, this.mMilestoneData.rewardId);
            // An amount of 1 shows the icon alone; an amount of 5 shows "x5".
            if (this.mMilestoneData.rewardAmount > 1)
            {
                this.mTxtRewardAmount.SetActive(true);
                this.mTxtRewardAmount.text = "x" + this.mMilestoneData.rewardAmount;
            }
            else
            {
                this.mTxtRewardAmount.SetActive(false);
            }
        }

        public override void hidePanel()
        {
            base.hidePanel();
            this.mBtnClose.SwitchGreenButtonColor_B(false);
            // The claim runs only when progress is at least 1 and the milestone is not yet
            // finished; the gem event is logged only when rewardType equals 1.
            if (!this.mMilestoneData.isFinished() && this.mMilestoneData.getCurrentProgress() >= 1f)
            {
                this.mMilestoneData.claimFromPopup();
                if (RFirebaseManager.analytics != null && this.mMilestoneData.rewardType == 1)
                {
                    RFirebaseManager.analytics.LogEvent("total_gem_from_milestones", "total_gem", this.mMilestoneData.rewardAmount);
                }
            }
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            // Calls claimFromPopup again on hide, this time without the progress check done in
            // hidePanel.
            this.mMilestoneData.claimFromPopup();
        }
    }
}
