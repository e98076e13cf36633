/*
 * Guides the player from the artifacts panel through the prestige button to the reset button.
 * iEProcess freezes time and points at the artifacts button, then at the prestige button, and,
 * once the reset detail panel is active, at the reset button. The step is marked completed only
 * when both buttons were enabled and the reset panel was closed or tapped past.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

namespace IdleDefense
{
    internal class TutGoHome : TutStep
    {
        public TutGoHome(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;

            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            MenuScene.instance.hideAllPanels();

            var btnArtifact = mTutorialManager.getGameManager().getGameScene().gameUI.btnArtifactsPanel;
            mTutorialScene
                .setBlockInput(true)
                .focusTo(btnArtifact.transform, new Vector2(3000f, 3000f), new Vector2(200f, 200f), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.BottomLeft);
                    mTutorialScene.showMessage(Lang.get(205), TutorialScene.FocusAlign.BottomLeft, true);
                });

            var artifactScene = MenuScene.instance.artifactScene;

            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }

            // Lets the panel run for one frame before its buttons are read; the reset panel gets
            // the same wait below.
            yield return null;
            var presstigeButton = artifactScene.getPrestigeButton();

            if (presstigeButton.enabled)
            {
                mTutorialScene.setFocusTarget(presstigeButton.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top);
                mTutorialScene.setMessageVisible(false);

                var resetDetailPanel = artifactScene.getResetDetailPanel();

                while(!resetDetailPanel.gameObject.activeSelf)
                {
                    yield return null;
                }

                yield return null;

                var btnReset = artifactScene.getResetButton();
                if (btnReset.enabled)
                {
                    mTutorialScene.setFocusTarget(btnReset.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Right);
                    mTutorialScene.setMessageVisible(false);

                    // Real time keeps running while Time.timeScale is 0, so this is what measures
                    // the wait.
                    float start = Time.realtimeSinceStartup;
                    while(resetDetailPanel.gameObject.activeSelf)
                    {
                        // A tap ends the wait only after 1 s: with start at 10.0, a tap at 10.6 is
                        // ignored and a tap at 11.2 breaks out.
                        if(mTutorialManager.checkTap() && Time.realtimeSinceStartup > start + 1f)break;
                        yield return null;
                    }

                    setCompleted(true);
                }
            }

            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
