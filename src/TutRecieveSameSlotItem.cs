using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// tutorial cho item dc nhan tren dk ma da co item truoc do
    /// </summary>
    class TutRecieveSameSlotItem : TutStep
    {
        public TutRecieveSameSlotItem(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

		public override void trigger()
		{
			// There is no completed check here, so this step can be queued again each time it
			// triggers.
			mTutorialManager.QueueTutorial(this, mLaunchDelay);
		}

        protected override IEnumerator iEProcess()
        {
            // The coroutine waits for the troop button to open the characters panel before the
            // scene is hidden.
            Time.timeScale = 0f;
            //begins
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            MenuScene.instance.hideAllPanels();
            Button btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(204), TutorialScene.FocusAlign.TopLeft);
            });

            while (!mMenuScene.equipCharacterScene.gameObject.activeSelf) yield return null;

			//ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
			setCompleted(true);
            deactivate();
            yield break;
        }
    }
}
