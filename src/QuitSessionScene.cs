/*
 * Panel that pauses the game while shown and lets the player quit the current boss fight.
 * showPanel and hidePanel are overridden to call onDidShow and onDidHide directly, so pausing and
 * unpausing happen at once. Quitting with a pending boss reward opens the time-out scene as a
 * session time-out. Otherwise the boss fight is stopped and a normal game starts.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class QuitSessionScene : BasePanel
    {
        public Button mBtnQuit;

        void Start()
        {
            mBtnQuit.onClick.AddListener(() =>
            {
                if (GameData.getInstance().getBossFightManager().getCurrentBossFight().hasReward())
                {
                    // Hiding first unpauses the game before the next scene or mode starts.
                    hidePanel();
                    MenuScene.instance.showTimeOutScene(
                        pVictory: false,
                        pTimeOut: false,
                        pSessionTimeOut: true);
                }
                else
                {
                    hidePanel();
                    GameManager.instance.stopBossFight();
                    GameManager.instance.startGame(GameManager.GAME_MODE_NORMAL);
                }
            });
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            GameManager.instance.pauseGame(true);
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            GameManager.instance.pauseGame(false);
        }

        public override void hidePanel()
        {
            onDidHide();
        }

        protected override void showPanel()
        {
            onDidShow();
        }
    }
}
