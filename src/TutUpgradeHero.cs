/*
 * Teaches the player to upgrade a hero. wait starts a loop that checks every frame for the nearest
 * hero that can be upgraded. When one is found, the loop switches that slot to its upgrade state,
 * subscribes to its upgrade event and queues the step. The coroutine freezes time, focuses just
 * below the slot and waits until onJustUpgraded sets mUpgraded, then completes the step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ralderix;

namespace IdleDefense
{
    class TutUpgradeHero : TutStep
    {
        /// <summary>
        /// Set by onJustUpgraded, and polled every frame by the coroutine.
        /// </summary>
        bool mUpgraded;
        /// <summary>
        /// The slot found by iEWait. It must be set before iEProcess runs, which trigger only does
        /// after it is assigned.
        /// </summary>
        AlliesSlot mUpgradeButton;

        public TutUpgradeHero(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

		public override void trigger()
		{
			if (mCompleted) return;
			mTutorialManager.QueueTutorial(this, mLaunchDelay);
		}

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
            //begins
            MenuScene.instance.hideAllPanels();
            // The focus sits one world unit below the slot, and pointTo uses the same offset.
            Vector3 position = mUpgradeButton.transform.position - new Vector3(0, 1f, 0);
            mTutorialScene.setSceneVisible(true).hideAll().setBlockInput(true).focusTo(position, new Vector2(3000, 3000), new Vector2(300, 300), 0.5f, delegate()
            {
                mTutorialScene.pointTo(mUpgradeButton.transform.position - new Vector3(0, 1f, 0), new Vector2(300, 300));
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(199), TutorialScene.FocusAlign.Top);
            });
            while (!mUpgraded) yield return null;
            setCompleted(true);
            //ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        void onJustUpgraded()
        {
            mUpgraded = true;
            // The handler unsubscribes itself, so only the first upgrade is counted.
            mUpgradeButton.onJustUpgraded -= onJustUpgraded;
        }

		//wait le se de cho player ranh tien roi moi huong dan
		public override void wait()
		{
			CoroutineUtil.StartCoroutine(iEWait());
		}

		IEnumerator iEWait()
		{
			while (true)
			{
				// A null result means no hero can be upgraded yet, so the loop checks again on the
				// next frame.
				mUpgradeButton = mTutorialManager.getGameManager().getGameScene().getNearestHeroCanUpgrade();
				bool enoughGold = mUpgradeButton != null;
				if (enoughGold)
				{
					mUpgradeButton.switchToUpgradeState();
					mUpgradeButton.onJustUpgraded += onJustUpgraded;
					trigger();
					break;
				}
				yield return null;
			}
		}
    }
}
