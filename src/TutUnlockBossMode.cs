/*
 * Walks the player from the challenge button to a boss they can fight, with game time frozen.
 * After the boss panel opens, the coroutine picks a fightable boss, hooks its fight button and
 * waits on mDone. The button handler restores time, hides the overlay and deactivates the step at
 * the moment of the press. The coroutine then marks the step completed and runs its own ending.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// huong dan cho lan unlock boss mode dau tien
    /// </summary>
    class TutUnlockBossMode : TutStep
    {
        private Button mbtnFight;
        /// <summary>
        /// Set by btnFight_Pressed. The WaitUntil checks it every frame.
        /// </summary>
        private bool mDone;

        public TutUnlockBossMode(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
			//begins
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            Button btnBossMode = mTutorialManager.getGameManager().getGameScene().gameUI.btnChallengePanel;
            // Input is blocked until the 0.5-second focus on the challenge button finishes, then
            // the arrow and message point at it.
            mTutorialScene.setBlockInput(true).focusTo(btnBossMode.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(352), TutorialScene.FocusAlign.TopRight);
            });

            BossIntroductionPanel bossModePanel = MenuScene.instance.bossPanel;
            while (!bossModePanel.gameObject.activeSelf) yield return null;
            // One more frame after activation lets the boss list fill before getBossShows is read.
            yield return null;//cho refresh ui
            List<BossInfoShow> bossList = bossModePanel.getBossShows();
			if (bossList != null)
			{
				BossInfoShow bossShow = null;
				// The loop does not break, so the last fightable boss wins. For example, with [A
				// fightable, B fightable, C not], B is chosen.
				for (int a = 0; a<bossList.Count; a++)
				{
					if (bossList[a].canFight())
					{
						bossShow = bossList[a];
					}
				}
				if (bossShow != null)
				{
					mbtnFight = bossShow.getFightButton();
					// If no boss can be fought or its fight button is disabled, the step ends
					// without being marked completed.
					if (mbtnFight.enabled)
					{
						mbtnFight.onClick.AddListener(btnFight_Pressed);
						mTutorialScene.setFocusTarget(mbtnFight.transform, 1.5f);
						mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
						mTutorialScene.showMessage(Lang.get(353), TutorialScene.FocusAlign.Bottom);
						// WaitUntil checks the condition every frame regardless of timeScale, so
						// it still resolves while the game is paused.
						yield return new WaitUntil (() => mDone);
						setCompleted(true);
					}
				}
            }
			
			//ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        void btnFight_Pressed()
        {
            mbtnFight.onClick.RemoveListener(btnFight_Pressed);
            mDone = true;
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
