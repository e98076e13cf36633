/*
 * Renders one boss entry: icon, name, remaining HP bar, reward markers along that bar, a
 * countdown, and a fight button that swaps with a disabled twin. initialize fills everything from
 * a BossFightInfo, or shows a SECRET placeholder when given null. updateTimer is then called
 * repeatedly to refresh the countdown and recompute whether fighting is allowed. Pressing fight
 * spends a ticket and hands the boss to the game manager to start a match.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BossInfoShow : MonoBehaviour
    {
        [SerializeField] Image mImgBossIcon;

        [SerializeField] Image mImgProgressValueBar;

        [SerializeField] Text mTxtTimer;

        [SerializeField] Button mBtnFight;

        [SerializeField] Button mBtnFightDisable;

        [SerializeField] Text mTxtHp;

        [SerializeField] Text mTxtName;

        [SerializeField] Text mTxtLockCondition;

        [SerializeField] List<BossRewardPhase> mImgRewardIcons;

        private BossFightInfo mBossInfo;

        /// <summary>
        /// Decides which of the two fight buttons is visible; updateTimer also requires at least
        /// one ticket, while initialize sets it from isCanFight alone.
        /// </summary>
        private bool mCanFight;

        private void Start ()
        {
            mBtnFight.onClick.AddListener (btnFight_Pressed);
        }

        private void OnEnable ()
        {
            
        }

        public void initialize (BossFightInfo pBossData)
        {
            mBossInfo = pBossData;

            mCanFight = false;

            bool lDataExisted = !(pBossData == null);

            mTxtTimer.SetActive (lDataExisted);

            mTxtHp.SetActive (lDataExisted);

            mImgBossIcon.SetActive (lDataExisted);

            mTxtName.text = lDataExisted ? pBossData.getCharacterData ().getName () : "SECRET";

            mImgRewardIcons.free ();

            if (lDataExisted) {
                mCanFight = mBossInfo.isCanFight ();

                bool lIsUnlock = mBossInfo.isUnlocked ();

                mTxtHp.SetActive (lIsUnlock);

                mTxtLockCondition.SetActive (!lIsUnlock);

                float lHPRemainPercent = mBossInfo.calcGlobalRemainHpPercentage ();

                if (lIsUnlock) {
                    mTxtHp.text = string.Format ("{0}%", lHPRemainPercent);

                    // fillAmount takes values from 0 to 1, so a remaining HP of 75 percent becomes
                    // 0.75.
                    mImgProgressValueBar.fillAmount = lHPRemainPercent / 100;
                } else {
                    mTxtLockCondition.text = string.Format ("Available at stage {0}",
                        GameData.getInstance ().getObjectiveGroup ()
                            .getUnlockedBossStage (mBossInfo.getCharacterData ().getId ())
                    );
                }

                List<Reward> lRewards = mBossInfo.getAllRewards ();

                // The first entry of mImgRewardIcons must exist; its parent is both the bar whose
                // width positions the markers and the place where new markers are put.
                float lBarWidth = mImgRewardIcons [0].transform.parent.GetComponent<RectTransform> ().sizeDelta.x;

                for (int i = 0; i < lRewards.Count; ++i) {
                    BossRewardPhase lPhase = mImgRewardIcons.obtain (mImgRewardIcons [0].transform.parent);

                    lPhase.setInfo (lRewards [i], lBarWidth, lHPRemainPercent);

                    lPhase.SetActive (true);
                }
            }

            mBtnFight.SetActive (mCanFight);

            mBtnFightDisable.SetActive (!mCanFight);
        }

        public void updateTimer ()
        {
            if (mBossInfo != null) {

                string lTime = Utils.FormatTimeHHMMss (mBossInfo.getSecondsTilReset (), true);

                // The countdown reads as an end time while a fight is open and as a start time
                // otherwise.
                mTxtTimer.text = string.Format (mBossInfo.isCanFight () ? "End in: {0}" : "Start in: {0}", lTime);
            }

            mCanFight = 
                mBossInfo != null 
                && mBossInfo.isCanFight () 
                && GameData.getInstance ().getTicketGroup ().getTotalTickets () > 0;

            mBtnFight.SetActive (mCanFight);

            mBtnFightDisable.SetActive (!mCanFight);
        }

        public bool canFight ()
        {
            return mCanFight;
        }

        void btnFight_Pressed ()
        {
            // useTicket is only reached when mCanFight is true, and the match starts only if a
            // ticket was actually spent; panels are hidden and the boss is recorded before
            // startGame runs.
            if (mCanFight && GameData.getInstance ().getTicketGroup ().useTicket ()) {
                MenuScene.instance.hideAllPanels ();
                GameData.getInstance ().getBossFightManager ().setCurrentBossFight (mBossInfo);
                GameManager.instance.startGame (1);
            }
        }

        public Button getFightButton ()
        {
            return mBtnFight;
        }
    }
}
