/*
 * Shows one boss entry in the arena list and starts its fight. setData fills the card from a
 * BossFightInfo, or from a placeholder when given null. updateTimer is meant to be called
 * repeatedly: it refreshes the countdown and recomputes whether fighting is allowed, which
 * onFightButtonClick checks before spending a ticket. setScene must be called before a click so
 * the panel can be hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BossCard : MonoBehaviour
    {
        [HeaderAttribute("Info")]
        public GameObject mInfo;

        public Text textName;
        public Text textUnlock;
        public Text textTimer;
        public Text textHp;

        public Image imgIcon;
        public Button btnFight;
        public Transform btnFightDisable;

        private BossFightInfo mBossInfo;
        private BossArenaScene mScene;

        private bool mCanFight;

        public void setData(BossFightInfo pData)
        {
            mBossInfo = pData;
            mCanFight = false;
            // A null entry shows as a secret, coming-soon card with its timer, health and icon
            // hidden.
            bool hasInfo = mBossInfo != null;
            textName.setText(hasInfo ? mBossInfo.getCharacterData().getName() : "Secret");
            textTimer.transform.parent.setVisible(hasInfo);
            textHp.transform.parent.setVisible(hasInfo);
            this.imgIcon.setVisible(hasInfo);
            if (hasInfo)
            {
                mCanFight = mBossInfo.isCanFight();
                mInfo.SetActive(true);
                bool isCharUnlocked = mBossInfo.isUnlocked();
                // When info exists, the timer shows only for unlocked bosses, remaining health
                // only while a fight is open, and the unlock hint only while the boss is locked.
                textTimer.transform.parent.setVisible(isCharUnlocked);
                textHp.transform.parent.setVisible(mCanFight);
                textUnlock.setVisible(!isCharUnlocked);
                textUnlock.setText(ralderix.Utils.formatString("Unlock at stage {0}", GameData.getInstance().getObjectiveGroup().getUnlockedBossStage(mBossInfo.getCharacterData().getId())));
                textHp.setText(ralderix.Utils.formatString("{0}%", mBossInfo.calcGlobalRemainHpPercentage()));

            }
            else
            {
                textUnlock.setText("Coming soon!");
                mInfo.SetActive(false);
            }
            btnFight.setVisible(mCanFight);
        }

        public void setScene(BossArenaScene pScene)
        {
            this.mScene = pScene;
        }

        public void onFightButtonClick()
        {
            if (mCanFight)
            {
                // The fight starts only if a ticket is consumed; otherwise nothing changes.
                if (GameData.getInstance().getTicketGroup().useTicket())
                {
                    mScene.hidePanel();
                    GameData.getInstance().getBossFightManager().setCurrentBossFight(mBossInfo);
                    GameManager.instance.startGame(1);
                }
            }
        }

        public void updateTimer()
        {
            if (mBossInfo != null)
            {
                string time = ralderix.Utils.FormatTimeHHMMss(mBossInfo.getSecondsTilReset(), true);
                // The label switches between "End in" and "Start in" using whether the boss
                // fight window is currently open.
                textTimer.setText(ralderix.Utils.formatString(mBossInfo.isCanFight() ? "End in: {0}" : "Start in: {0}", time));
            }
            // Unlike setData, this also requires at least one ticket, and it swaps between the
            // active and disabled fight buttons.
            mCanFight = (mBossInfo != null && mBossInfo.isCanFight() && 
                GameData.getInstance().getTicketGroup().getTotalTickets() > 0);
            btnFight.setVisible(mCanFight);
            btnFightDisable.setVisible(!mCanFight);
        }

        public bool canFight()
        {
            return mCanFight;
        }

    }
}
