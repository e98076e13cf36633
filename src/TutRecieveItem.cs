/*
 * Shows the player a newly received item. It freezes game time, focuses the characters button,
 * waits for the characters panel, highlights the character that received the item and then an item
 * slot, advancing on taps. When it ends, it unlocks scrolling, restores time and hides the
 * overlay, and it marks the step completed only if a target character was found.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// tutorial cho 1 item dc nhan
    /// </summary>
    class TutRecieveItem : TutStep
    {
        public TutRecieveItem(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
            //begins
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            MenuScene.instance.hideAllPanels();
            Button btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            // Input is blocked during the 0.5-second focus animation. Once it finishes, the arrow
            // and message appear and input is released.
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(203), TutorialScene.FocusAlign.TopLeft);
            });

            EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
            CharacterCard characterTarget = charactersPanel.getCharacterRecievedNewItem();
            // A null target skips the walkthrough and leaves the step incomplete, but still
            // restores time and hides the overlay.
            if (characterTarget != null)
            {
                charactersPanel.equipCharacterView.setTargetId(characterTarget.getData().getId());//set nhan vat de highlight len
                while (!charactersPanel.gameObject.activeSelf) yield return null;//cho hien panel nhan vat len
                yield return null;//cho refresh ui
                mTutorialScene.setMessageVisible(false);
                mTutorialScene.setFocusTarget(characterTarget.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                charactersPanel.equipCharacterView.lockScrollView(true);

                // The wait uses real seconds because timeScale is zero, and it keeps an early tap
                // from skipping the highlight.
                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
                while (!mTutorialManager.checkTap()) yield return null;
                CharacterCard currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();
                while (currentCard.getData() != characterTarget.getData()) yield return null;
                // If no slot with an item is found, the character highlight alone completes the
                // step.
                ItemSlot itemSlot = charactersPanel.getSlotHasItem();
                if (itemSlot != null)
				{
					mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
					mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
					yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
					while (!mTutorialManager.checkTap()) yield return null;
				}	

				// Scrolling was locked at the character highlight and is released here before
				// completion.
				charactersPanel.equipCharacterView.lockScrollView(false);
                setCompleted(true);
            }
            //ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
