/*
 * Runs the opening tutorial step. With game time frozen, it shows one localized message, waits for
 * a tap, then marks the step done and hides the tutorial overlay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    class TutIntro : TutStep
    {
        public TutIntro(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
            //begins
            GetTutorialManager().getTutorialScene().setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setFocusFXVisble(false);
            mTutorialScene.showMessage(Lang.get(351), Vector2.zero, false);
            // Waits one second of unscaled time, because timeScale is zero here and a scaled wait
            // would never finish; a tap during this second does not end the step.
            yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
            while (!mTutorialManager.checkTap()) yield return null;
            setCompleted(true);
            //ends
            Time.timeScale = 1f;
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
