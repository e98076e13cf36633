/*
 * Guides the player through enhancing an equipment item once they can afford it. wait subscribes
 * to crystal-change events, and when the crystals cover mPrice the handler unsubscribes and
 * trigger queues the step with the tutorial manager. With game time frozen, the coroutine then
 * moves the focus from the characters button to a character card, then to an item slot, then to
 * the enhance button on tab 0 of that item's info board, advancing on taps. deactivate unlocks the
 * character scroll view and hands the info board back when the step ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// chi lam lan 1
    /// </summary>
    public class TutLevelUpItem : TutStep
    {
        /// <summary>
        /// Crystal amount the player must be able to pay before the step is queued. It is set
        /// through setPriceToWait and read by onCrytalChanged.
        /// </summary>
        long mPrice;
		/// <summary>
		/// True while the crystal listener is attached. It blocks a second subscription and stops
		/// mPrice from changing during the wait.
		/// </summary>
		bool isWaiting;

        public TutLevelUpItem(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

		public override void trigger()
		{
			// A completed step is not queued again, so the walkthrough is shown only once.
			if (mCompleted) return;
			mTutorialManager.QueueTutorial(this, mLaunchDelay);
		}

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
            //begins
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            MenuScene.instance.hideAllPanels();
            Button btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            // Input stays blocked during the 0.5-second focus animation toward the characters
            // button. The callback then reopens input and points the arrow at the button.
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
            });

            EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
            CharacterCard characterTarget = charactersPanel.getCharacterHasEnhanceableItem();
            // If no character holds an enhanceable item, the step goes straight to cleanup and is
            // not marked completed.
            if (characterTarget != null)
            {
				charactersPanel.equipCharacterView.setTargetId(characterTarget.getData().getId());//set nhan vat de highlight len
				while (!charactersPanel.gameObject.activeSelf) yield return null;//cho hien panel nhan vat len
				yield return null;//cho refresh ui
				mTutorialScene.setMessageVisible(false);
				mTutorialScene.setFocusTarget(characterTarget.transform, 1.5f);
				mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
				// Locks scrolling so the highlighted card stays under the focus ring while the
				// player taps it.
				charactersPanel.equipCharacterView.lockScrollView(true);
				yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
				while (!mTutorialManager.checkTap()) yield return null;
				CharacterCard currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();
				while (currentCard.getData() != characterTarget.getData()) yield return null;
				ItemSlot itemSlot = charactersPanel.getSlotHasItemCanLevelUp();
				if (itemSlot != null)
				{
					mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
					mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
					
					yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.4f));
					while (!mTutorialManager.checkTap()) yield return null;
					ItemInfoBoard itemInfoBoard = itemSlot.itemInfoBoard;
					yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.2f));
					while (!itemInfoBoard.gameObject.activeSelf) yield return null;
					itemInfoBoard.takeControl();
					// Asks the board for tab 0 again on every frame until the board reports that
					// tab, so the enhance button is on screen before it is focused.
					while (itemInfoBoard.getCurrentTab() != 0) 
					{
						itemInfoBoard.setCurrentTab(0);
						yield return null;
					}

					Button button = itemInfoBoard.getEnhanceButton();
					mTutorialScene.setFocusTarget(button.transform, 1.5f);
					mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
					mTutorialScene.showMessage(Lang.get(402), TutorialScene.FocusAlign.Top);
					
					yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.2f));
					while (!mTutorialManager.checkTap()) yield return null;
					yield return null;
				}
			
				charactersPanel.equipCharacterView.lockScrollView(false);
				// This is reached even when no slot can level up, so the step counts as completed
				// whenever a target character was found.
				setCompleted(true);
			}

			//ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

		public override void deactivate()
		{
			base.deactivate();
			// Also unlocks scrolling and releases the info board, which covers the early exit
			// where the coroutine never reached its own unlock.
			MenuScene.instance.equipCharacterScene.equipCharacterView.lockScrollView(false);
            mMenuScene.equipCharacterScene.equipCharacterView.itemInfoBoard.releaseControl();
		}

		//wait le se de cho player ranh tien roi moi huong dan
		public override void wait()
		{
			if (isWaiting) return;
			isWaiting = true;
			RGame.getInstance().getEventDispatcher().addListener<CrystalChangeEvent>(onCrytalChanged);
		}

		public void setPriceToWait(long pPrice)
		{
			if (isWaiting) return;
			mPrice = pPrice;
		}

		void onCrytalChanged(CrystalChangeEvent e)
		{
			if (this == null) return;
			// Each crystal change checks affordability again. For example, with mPrice 500, a
			// balance of 480 keeps waiting and 520 triggers. The listener is removed first so the
			// step is queued only once.
			if (GameData.getInstance().getCurrencyGroup().canPayCrystal(BigNumberAlpha.Create(mPrice)))
			{
				RGame.getInstance().getEventDispatcher().removeListener<CrystalChangeEvent>(onCrytalChanged);
				trigger();
				isWaiting = false;
			}
		}
    }
}
