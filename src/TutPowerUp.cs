/*
 * Leads the player, with game time frozen, from the store button to a ready power-up and waits for
 * them to buy it. After the store panel opens, the coroutine highlights the card returned by
 * getReadyPowerUp and hooks its buy button. btnUsePowerUp_Pressed unhooks itself and sets mUsed,
 * which ends the wait, unlocks the scroll view and completes the step.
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
    class TutPowerUp : TutStep
    {
        private Button mBtnBuyPowerUp;
        /// <summary>
        /// Set by the buy-button handler. The coroutine polls it every frame.
        /// </summary>
        private bool mUsed;

        public TutPowerUp(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager) { }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;
            //begins
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            MenuScene.instance.hideAllPanels();
            
            StorePanel storePanel = MenuScene.instance.storePanel;
			// Sets the store's target before the button opens the panel.
			storePanel.setTargetStore(2);
			Button btnShop = mTutorialManager.getGameManager().getGameScene().gameUI.btnStorePanel;
            mTutorialScene.setBlockInput(true).focusTo(btnShop.transform, new Vector2(3000,3000), new Vector2(200,200), 0.5f, delegate() 
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(207), TutorialScene.FocusAlign.TopLeft);
            });
            while (!storePanel.gameObject.activeSelf) yield return null;
            // Waits one more frame after the panel becomes active, so its cards exist before they
            // are queried.
            yield return null;
            BuyPowerUpCard powerUpCard = storePanel.getReadyPowerUp();
			if (powerUpCard != null)
			{
				mBtnBuyPowerUp = powerUpCard.getBuyButton();
				// If there is no card or its buy button is disabled, the step ends without being
				// marked completed.
				if (mBtnBuyPowerUp.enabled)
				{
                    mTutorialScene.setMessageVisible(false);
					mTutorialScene.setFocusTarget(powerUpCard.transform, 1.5f);
					mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
					storePanel.lockScrollView(true);
                    // Reset before the listener is attached, so an earlier press cannot end this
                    // wait.
                    mUsed = false;
					mBtnBuyPowerUp.onClick.AddListener(btnUsePowerUp_Pressed);
                    while (!mUsed) yield return null;
					storePanel.lockScrollView(false);
					setCompleted(true);
				}
			}
			//ends
            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        void btnUsePowerUp_Pressed()
        {
            mBtnBuyPowerUp.onClick.RemoveListener(btnUsePowerUp_Pressed);
            mUsed = true;
        }
    }
}
