/*
 * Guides the player through ranking up an equipment item once crystals cover mPrice. wait attaches
 * a crystal-change listener, and when the player can pay, the listener detaches and trigger queues
 * the step. The coroutine freezes time and moves the focus from the characters button to the
 * character whose item can rank up, then to that item's slot, then to the upgrade button on tab 1
 * of the item's info board, advancing on taps. deactivate unlocks scrolling and releases the info
 * board.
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
	class TutRankUpItem : TutStep
	{
		/// <summary>
		/// Crystal threshold checked on each crystal change. setPriceToWait ignores new values
		/// while a wait is in progress.
		/// </summary>
		long mPrice;
		/// <summary>
		/// Guards wait against attaching the listener twice. It is cleared once the threshold is
		/// met.
		/// </summary>
		bool isWaiting;

        public TutRankUpItem(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

		public override void trigger()
		{
			// Completed steps are skipped, so the rank-up walkthrough is queued at most once after
			// it finishes.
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
            // Blocks input while the focus ring shrinks onto the characters button over 0.5
            // seconds. The callback frees input and shows the arrow above the button.
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
            });

			EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
			CharacterCard characterTarget = charactersPanel.getCharacterHasItemCanRankUp();
			// With no character able to rank up an item, the coroutine jumps to cleanup and the
			// step stays incomplete.
			if (characterTarget != null)
			{
				charactersPanel.equipCharacterView.setTargetId(characterTarget.getData().getId());//set nhan vat de highlight len
						while (!charactersPanel.gameObject.activeSelf) yield return null;//cho hien panel nhan vat len
						yield return null;//cho refresh ui
						mTutorialScene.setMessageVisible(false);
						mTutorialScene.setFocusTarget(characterTarget.transform,1.5f);
						mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
						charactersPanel.equipCharacterView.lockScrollView(true);
						yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
						while (!mTutorialManager.checkTap()) yield return null;
						CharacterCard currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();
						while (currentCard.getData() != characterTarget.getData()) yield return null;
					ItemSlot itemSlot = charactersPanel.getSlotHasItemCanRankUp();
					if (itemSlot != null) 
					{
							mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
							mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
							yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.4f));
							while (!mTutorialManager.checkTap()) yield return null;
							ItemInfoBoard itemInfoBoard = itemSlot.itemInfoBoard;
							while (!itemInfoBoard.gameObject.activeSelf) yield return null;
							itemInfoBoard.takeControl();
							// Requests tab 1 again on every frame until the board reports it, so
							// the upgrade button is shown before it is focused.
							while (itemInfoBoard.getCurrentTab() != 1) 
							{
								itemInfoBoard.setCurrentTab(1);
								yield return null;
							}

							Button button = itemInfoBoard.getUpgradeButton();
							mTutorialScene.setFocusTarget(button.transform, 1.5f);
							mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
							mTutorialScene.showMessage(Lang.get(403), TutorialScene.FocusAlign.Top);
							yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.2f));
							while (!mTutorialManager.checkTap()) yield return null;
							yield return null;
					}			
						charactersPanel.equipCharacterView.lockScrollView(false);
				// Set even when no slot could rank up, as long as a target character was found.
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
			// Also releases the scroll lock and the info board here, so both are restored when the
			// coroutine skipped its own unlock.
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
			// Checked on every crystal change. For example, with mPrice 1000, a balance of 900
			// keeps listening and 1000 queues the step. The listener is detached before trigger
			// runs.
			if (GameData.getInstance().getCurrencyGroup().canPayCrystal(BigNumberAlpha.Create(mPrice)))
			{
				RGame.getInstance().getEventDispatcher().removeListener<CrystalChangeEvent>(onCrytalChanged);
				trigger();
				isWaiting = false;
			}
		}
    }
}
