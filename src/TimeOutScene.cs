using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Result of a boss fight: how it ended, the damage done and the stage rewards, which are paid
    /// out when the result is set. Closing it after a fight takes the game back to normal mode.
    /// </summary>
    public class TimeOutScene : BasePanel
    {
        [SerializeField] private GameObject mVictoryTitle;
        [SerializeField] private GameObject mTimeOutTitle;
        [SerializeField] private Text mTxtBossName;
        [SerializeField] private Text mTxtTotalDamage;
        [SerializeField] private SimpleRewardView mRewardViewPrefab;
        [SerializeField] private Transform mRewardGrid;

        private List<SimpleRewardView> mRewardViews = new List<SimpleRewardView>();

        /// <summary>
        /// pVictory when the boss was killed; pTimeOut when the fight was stopped, pSessionTimeOut
        /// when its time ran out or it was left with rewards to settle.
        /// </summary>
        public void setInfo(bool pVictory, bool pTimeOut, bool pSessionTimeOut, BossFightInfo pBossFight)
        {
            mVictoryTitle.SetActive(pVictory);
            mTimeOutTitle.SetActive(pTimeOut || pSessionTimeOut);
            mTxtBossName.text = pBossFight.getCharacterData().getName();
            mTxtTotalDamage.text = pBossFight.calcTotalDamage();

            mRewardViews.free();
            List<RewardWillShow> rewards = pBossFight.collectReward();
            // The paid stages are cleared from the save at once, so they cannot be paid twice.
            pBossFight.save();
            if (rewards != null)
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    RewardWillShow reward = rewards[i];
                    SimpleRewardView view = mRewardViews.obtain(mRewardViewPrefab.gameObject, mRewardGrid);
                    view.setShow(LogicGeneral.getRewardIcon(reward.rewardType, reward.rewardId), reward.rewardAmountStr, false, Color.white, SimpleRewardView.DisplayType.number);
                    view.SetActive(true);
                }
            }
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            if (GameManager.instance.getCurrentGameMode() == GameManager.GAME_MODE_BOSS)
            {
                GameManager.instance.stopBossFight();
                GameManager.instance.startGame(GameManager.GAME_MODE_NORMAL);
            }
        }
    }
}
