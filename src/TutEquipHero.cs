/*
 * Walks the player through equipping a newly obtained character. iEProcess freezes time, points at
 * the characters button and waits for the equip panel to be active and ready. It then highlights
 * the new card, waits for it to become the current view, and pulses every empty slot until that
 * character is the latest equipped card. Finally it points at the close button. The panel cannot
 * be closed while the character is being equipped, and the step completes once the panel is
 * inactive; without a new card it goes straight to the close button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using ralderix;

namespace IdleDefense
{
    internal class TutEquipHero : TutStep
    {
        public TutEquipHero(int pId, TutorialManager pTutorialManager)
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

            var btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            mTutorialScene
                .setBlockInput(true)
                .focusTo(btnTroop.transform, new Vector2(3000f, 3000f), new Vector2(200f, 200f), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft);
                    mTutorialScene.showMessage(Lang.get(201), TutorialScene.FocusAlign.TopLeft, true);
                });

            var charactersPanel = mMenuScene.equipCharacterScene;

            // Both conditions are needed: the panel must be active and report isReady before its
            // cards are read, and one more frame passes after that.
            while (!charactersPanel.gameObject.activeSelf || !charactersPanel.isReady)
            {
                yield return null;
            }

            yield return null;

            CharacterCard newCharacterCard = charactersPanel.getNewCharacterCard();
            if (newCharacterCard != null)
            {
                mTutorialScene.setFocusTarget(newCharacterCard.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top);
                mTutorialScene.showMessage(Lang.get(202), TutorialScene.FocusAlign.Top, true);

                charactersPanel.equipCharacterView.lockScrollView(true);

                // checkTap is polled only after waiting 1 s through CoroutineUtil, while time
                // stays frozen.
                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }

                // currentCard is fetched once, and the loop waits for that view's data to match
                // the new card's data.
                CharacterCard currentCard = charactersPanel.getCurrentCharacterView();
                while (currentCard.getData() != newCharacterCard.getData())
                {
                    yield return null;
                }

                charactersPanel.allowClose(false);

                List<CharacterCardSlot> emtpySlots = charactersPanel.getEmpySlots();
                if (emtpySlots.Count > 0)
                {
                    foreach(var slot in emtpySlots)
                    {
                        // The second child of each slot's parent is pulsed with BubbleLoop to mark
                        // it as a target.
                        var bgFocus = slot.mySlot.transform.parent.GetChild(1);
                        FXController.BubbleLoop(bgFocus.transform, 0.5f);
                    }

                    // The arrow, the focus frame and the message are hidden while the pulsing
                    // slots guide the equip.
                    mTutorialScene.setTutArrowVisible(false);
                    mTutorialScene.setFocusFXVisble(false);
                    mTutorialScene.setMessageVisible(false);

                    while (true)
                    {
                        CharacterCard temp = charactersPanel.getLastestEquippedCard();
                        if (temp.getData() == newCharacterCard.getData())
                        {
                            break;
                        }
                        yield return null;
                    }

                    foreach(var slot in emtpySlots)
                    {
                        var bgFocus = slot.mySlot.transform.parent.GetChild(1);
                        // Cancelling the tween leaves the marker at whatever scale it had, so its
                        // scale is reset to one.
                        LeanTween.cancel(bgFocus.gameObject);
                        bgFocus.transform.localScale = Vector3.one;
                    }

                    mTutorialScene.stopSwipeFocus();
                }

                charactersPanel.equipCharacterView.lockScrollView(false);
            }

            charactersPanel.allowClose(true);
            var btnClosePanel = charactersPanel.getCloseButton();
            mTutorialScene.setFocusTarget(btnClosePanel.transform, 1.5f);
            mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);
            // Clicking close also runs deactivate directly, in addition to the deactivate at the
            // end of this coroutine.
            btnClosePanel.onClick.AddListener(deactivate);

            while (charactersPanel.gameObject.activeSelf)
            {
                yield return null;
            }


            setCompleted(true);
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
