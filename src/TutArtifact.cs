/*
 * Guides the player through opening the artifacts panel, acquiring the first artifact card if it
 * has no data, and rerolling it. iEProcess freezes time and then advances by polling UI state each
 * frame: panel active, purchase popup open and then closed, info board active, reroll popup open
 * and then closed. Time runs while a popup is open and is frozen again afterwards. The step is
 * marked completed only after the reroll popup has closed; every other branch just unlocks
 * scrolling and deactivates.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

using ralderix;

namespace IdleDefense
{
    internal class TutArtifact : TutStep
    {
        public TutArtifact(int pId, TutorialManager pTutorialManager)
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
                    // Input is blocked while focusing and is released in focusTo's callback, so
                    // the player can then tap the button.
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.BottomLeft);
                    mTutorialScene.showMessage(Lang.get(206), TutorialScene.FocusAlign.BottomLeft, true);
                });


            var artifactScene = MenuScene.instance.artifactScene;
            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }

            // Waits one extra frame after the panel turns active before reading its first card.
            yield return null;
            var firstArtiractCard = artifactScene.getFirstArtifactCard();
            // The list is locked so the focused card stays in place; it is released at the end and
            // again in deactivate.
            artifactScene.artifactView.LockScrollView(true);

            if (firstArtiractCard != null)
            {
                mTutorialScene.setFocusTarget(firstArtiractCard.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);
                mTutorialScene.setMessageVisible(false);

                // A card with no data goes through the purchase popup first, and a card that
                // already has data skips to the reroll part. If the buy button is disabled and the
                // card has no data, both branches are skipped and the step ends uncompleted.
                if(firstArtiractCard.getData() == null)
                {
                    var buyButton = firstArtiractCard.getBuyButton();
                    if(buyButton.enabled)
                    {
                        // we have to wait for pop up to show up
                        while (!MenuScene.instance.purchaseArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        Time.timeScale = 1f;
                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);


                        while (firstArtiractCard.getData() == null)
                        {
                            yield return null;
                        }
                    }
                }

                if (firstArtiractCard.getData() != null)
                {
                    // Waits for the purchase popup to close, which is immediately true if it never
                    // opened, before freezing time and pointing at the card again.
                    while(MenuScene.instance.purchaseArtifactPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    Time.timeScale = 0f;
                    mTutorialScene.setTutArrowVisible(true);
                    mTutorialScene.setFocusFXVisble(true);
                    mTutorialScene.setFocusTarget(firstArtiractCard.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);
                    mTutorialScene.showMessage(Lang.get(326), TutorialScene.FocusAlign.Right, true);
                    var artifactInfoBoard = artifactScene.getArtifactInfoBoard();
                    while (!artifactInfoBoard.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    var rerollButton = artifactInfoBoard.buttonRemake;
                    if(rerollButton.enabled)
                    {
                        mTutorialScene.setFocusTarget(rerollButton.transform, 1.5f);
                        mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);
                        mTutorialScene.setMessageVisible(false);
                        artifactInfoBoard.setFirstTimeReroll(true);

                        while (!MenuScene.instance.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        Time.timeScale = 1f;
                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);

                        while (MenuScene.instance.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        // Completion is recorded before the closing message, so it holds even if
                        // the step is left before the tap.
                        setCompleted(true);

                        mTutorialScene.showMessage(Lang.get(327), Vector2.zero, false);
                        while(!mTutorialManager.checkTap())
                        {
                            yield return null;
                        }
                    }
                }
            }

            artifactScene.artifactView.LockScrollView(false);
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        /// <summary>
        /// Unlocking here as well keeps the artifact list scrollable whenever the step is
        /// deactivated, including on paths that skip the end of iEProcess.
        /// </summary>
        public override void deactivate()
        {
            base.deactivate();
            MenuScene.instance.artifactScene.artifactView.LockScrollView(false);
        }
    }
}
