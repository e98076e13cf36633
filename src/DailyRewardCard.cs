/*
 * Shows one day of the daily check-in rewards as a card. setShow fills in the day label, the
 * amount, the icon and the claimed tick from a DailyRewardData, and keeps the owning panel.
 * Pressing the card asks that panel to enlarge and raise it, and the card hooks the data's
 * onClaimed callback so the tick appears when that day is claimed later.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class DailyRewardCard : MonoBehaviour
    {
        [SerializeField]
        private Text mTxtDay;

        [SerializeField]
        private Text mTxtAmount;

        [SerializeField]
        private Image mImgRewardIcon;

        [SerializeField]
        private Image mImgCheckedIcon;

        [SerializeField]
        private Button mBtnFocus;

        private DailyRewardPanel mDailyRewardPanel;

        private void Start()
        {
            this.mBtnFocus.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnFocus_Pressed));
        }

        public void setShow(DailyRewardData pDailyRewardData, DailyRewardPanel pDailyRewardPanel)
        {
            this.mDailyRewardPanel = pDailyRewardPanel;
            this.mTxtDay.text = "DAY" + pDailyRewardData.day;
            this.mTxtAmount.text = "x" + pDailyRewardData.rewardAmount;
            this.mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pDailyRewardData.rewardType, pDailyRewardData.rewardId);
            if (pDailyRewardData.claimed)
            {
                this.mImgCheckedIcon.SetActive(true);
            }
            else
            {
                this.mImgCheckedIcon.SetActive(false);
            }
            // This is an assignment, not +=, so each setShow replaces any earlier handler on this
            // data and only the card shown last reacts to the claim.
            pDailyRewardData.onClaimed = delegate
            {
                this.mImgCheckedIcon.SetActive(true);
            };
        }

        private void btnFocus_Pressed()
        {
            this.mDailyRewardPanel.focusToGift(base.transform);
        }
    }
}
