/*
 * Guides the player to cast an ally's active skill during play. wait polls every frame until the
 * first alive ally has a castable active skill and an enemy is alive, then subscribes to that
 * skill controller's onJustActived and calls trigger. iEProcess pauses the game, focuses on a
 * point above the first upgrade-allies button and waits for the handler to set mActivedSkill. It
 * then lets the game run for 1.5 seconds, pauses again for a closing message and finishes after a
 * tap.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

using ralderix;

namespace IdleDefense
{
    internal class TutActiveSkill : TutStep
    {
        private bool mActivedSkill;
        /// <summary>
        /// iEWait sets this to the first ally's skill controller, and the handler uses it to
        /// unsubscribe.
        /// </summary>
        private SkillController mA1SkillController;

        public TutActiveSkill(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {

        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;

            MenuScene.instance.hideAllPanels();

            mActivedSkill = false;

            // This point is 0.8 units above the button in world space and is passed to focusTo as
            // a 2D point.
            var position = mTutorialManager.getGameManager().getGameScene().mUpgradeAlliesButtons[0].transform.position
                + new Vector3(0f, 0.8f, 0f);

            mTutorialScene
                .setSceneVisible(true)
                .setBlockInput(true)
                .hideAll()
                .focusTo((Vector2)position, new Vector2(3000, 3000), new Vector2(300, 300), .5f, () =>
                {
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Top);
                    mTutorialScene.showMessage(Lang.get(197), new Vector2(0f, 265), true);
                });

            // Time is frozen here, but the loop still advances every frame; only
            // onJustActivedSkill ends it.
            while(!mActivedSkill)
            {
                yield return null;
            }

            // active so close tutorial
            Time.timeScale = 1f;
            // The game runs at normal speed for 1.5 s before it pauses again for the closing
            // message.
            yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

            Time.timeScale = 0f;
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setFocusFXVisble(false);

            mTutorialScene.setSceneVisible(true);
            mTutorialManager.getTutorialScene().showMessage(Lang.get(198), new Vector2(0f, -309f), false);

            while (!mTutorialManager.checkTap())
            {
                yield return null;
            }

            mTutorialScene.setBlockInput(false);
            
            setCompleted(true);
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        private void onJustActivedSkill()
        {
            // The handler unsubscribes first, so it runs once even if the skill is cast again.
            mA1SkillController.onJustActived -= onJustActivedSkill;
            mActivedSkill = true;
            mTutorialScene.setSceneVisible(false);
        }

        public override void wait()
        {
            CoroutineUtil.StartCoroutine(iEWait());
        }

        private IEnumerator iEWait()
        {
            var poolMgr = GameManager.instance.getPoolsManager();

            var allies  = poolMgr.getAliveTroops();
            var enemies = poolMgr.getAliveEnemies();

            // Each pass keeps the scene visible with input blocked; the loop only exits once a
            // castable skill is found.
            while(true)
            {
                mTutorialScene.setSceneVisible(true).setBlockInput(true);
                if (allies.Count > 0 && enemies.Count > 0)
                {
                    GameCharacterController a1 = allies[0];

                    // find enemy
                    GameCharacterController b = enemies[0];

                    mA1SkillController = a1.getSkillController();
                    if (mA1SkillController != null)
                    {
                        var skill = mA1SkillController.getActiveSkill();
                        if ( skill != null && skill.canCastSkill())
                        {
                            mA1SkillController.onJustActived += onJustActivedSkill;
                            trigger();
                            break;
                        }
                    }
                }

                yield return null;

            }


        }
    }
}
