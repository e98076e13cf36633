/*
 * Popup that shows a single reward with either a confirm button or a watch-ads and ignore pair,
 * and pauses the game while it is on screen. setShow picks the option group and the message text
 * by whether ads are offered. It then fills one reward view whose background, colour and number
 * format depend on the reward type. showPanel adds the button listeners and hidePanel removes
 * them. Each button runs its matching callback, if set, and then hides the panel, which resumes
 * the game.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CourierPopup : BasePanel
    {
        /// <summary>
        /// The caller sets these callbacks; each is optional and runs before the popup hides.
        /// </summary>
        public UnityAction              onWatchingAds;
        public UnityAction              onIgnoredAds;
        public UnityAction              onConfirmed;

        [SerializeField]
        private Text                    mTxtMessage;

        [SerializeField]
        private Transform               mRewardGrid;

        [SerializeField]
        private List<SimpleRewardView>	mDisplayRewards;

        [SerializeField]
        private GameObject              mWatchAdsOption;

        [SerializeField]
        private Button                  mBtnWatchAds;
        
        [SerializeField]
        private Button                  mBtnIgnoreAds;

        [SerializeField]
        private GameObject              mSimpleOption;
        
        [SerializeField]
        private Button                  mBtnConfirm;

        internal void setShow(RewardWillShow pRewardInfo, bool pHasAds)
        {
            // Exactly one of the two option groups is visible.
            mSimpleOption.SetActive(!pHasAds);
            mWatchAdsOption.SetActive(pHasAds);

            if(pHasAds)
            {
                mTxtMessage.text = Lang.get(195);
            }
            else
            {
                mTxtMessage.text = Lang.get(196);
            }

            // The previous reward views are freed first, so only the reward set below is shown.
            mDisplayRewards.free();

			Color _rewardColor = Color.white;
            SimpleRewardView.DisplayType _displayType = SimpleRewardView.DisplayType.number;
            Sprite _rewardIcon = LogicGeneral.getRewardIcon(pRewardInfo.rewardType, pRewardInfo.rewardId);
            string _rewardAmountStr = pRewardInfo.rewardAmountStr;
            bool _showBG = false;

            // Types 11, 15, 1, 9 and 21 get a tinted background, with each group in its own
            // colour, and type 14 shows its amount as seconds. Any other type gets no background,
            // white and a plain number.
            switch (pRewardInfo.rewardType)
            {
                case 11:
                case 15:
                    _showBG = true;
                     _rewardColor = "FFB800FF".hexToColor();
                    break;

                case 1:
					_showBG = true;
                    _rewardColor = "E880FFFF".hexToColor();
                    break;

                case 9:
					_showBG = true;
					_rewardColor = "67E8FBFF".hexToColor();
                    break;

                case 21:
					_showBG = true;
					_rewardColor = "33FF00FF".hexToColor();
                    break;
                
                case 14:
                    _displayType = SimpleRewardView.DisplayType.seconds;
                    break;
            }

			SimpleRewardView _displayReward = mDisplayRewards.obtain<SimpleRewardView>(mRewardGrid);
            _displayReward.setShow(_rewardIcon, _rewardAmountStr, _showBG, _rewardColor, _displayType);
            _displayReward.SetActive(true);
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            // Pausing on show and resuming on hide keeps the game stopped only while the popup is
            // up.
            GameManager.instance.pauseGame(true);
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            GameManager.instance.pauseGame(false);
        }

        private SimpleRewardView getDisplayReward()
        {
            for (int i = 0; i < mDisplayRewards.Count; i++)
            {
                var item = mDisplayRewards[i];
                if (item.imgIcon.transform.parent.gameObject.activeSelf == false)
                {
                    return item;
                }
            }
            SimpleRewardView _displayReward = Instantiate<SimpleRewardView>(mDisplayRewards[0]);
            _displayReward.transform.SetParent(mRewardGrid);
            
            mDisplayRewards.Add(_displayReward);
            return _displayReward;
        }

        protected override void showPanel()
        {
            base.showPanel();

            // Listeners are added on every show and removed on every hide, so repeated show and
            // hide cycles do not stack handlers.
            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);

            mBtnWatchAds.onClick.AddListener(btnWatchAds_Pressed);
            mBtnIgnoreAds.onClick.AddListener(btnIgnoreAds_Pressed);
        }

        public override void hidePanel()
        {
            base.hidePanel();

            mBtnConfirm.onClick.RemoveListener(btnConfirm_Pressed);

            mBtnWatchAds.onClick.RemoveListener(btnWatchAds_Pressed);
            mBtnIgnoreAds.onClick.RemoveListener(btnIgnoreAds_Pressed);
        }

        private void btnWatchAds_Pressed()
        {
            // The callback runs before hidePanel, so it sees the popup still showing and the game
            // still paused.
            if(onWatchingAds != null)
            {
                onWatchingAds();
            }

            hidePanel();
        }

        private void btnConfirm_Pressed()
        {
            if(onConfirmed != null)
            {
                onConfirmed();
            }

            hidePanel();
        }

        private void btnIgnoreAds_Pressed()
        {
            if(onIgnoredAds != null)
            {
                onIgnoredAds();
            }

            hidePanel();
        }
    }
}
