/*
 * Confirms the use of one power-up. show stores the power-up and an optional callback, and
 * showInfo fills the title, description, icon and stock, plus a gold value row for type 3.
 * Confirming calls usePowerUp, which spends one unit, plays a gold or star effect, runs the
 * callback and redraws the popup. The effect is kept in mCustomFX and cleared when the popup
 * hides.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class UseItemPopup : BasePanel
    {
        [SerializeField]
        Text mTxtTitle;
        [SerializeField]
        Image mImgItemIcon;
        [SerializeField]
        Text mTxtDescription;
        [SerializeField]
        Text mTxtQuantity;
        [SerializeField]
        Image mImgCurrencyIcon;
        [SerializeField]
        Text mTxtPrice;
        [SerializeField]
        Button mBtnConfirm;
        [SerializeField]
        GameObject mValue;
        [SerializeField]
        Text mTxtValue;
        [SerializeField]
        Image mImgValue;

        StorePanel mStorePanel;
        /// <summary>
        /// Invoked after each successful use, before the popup is redrawn.
        /// </summary>
        Action mOnUsed;
        PowerUpData mPowerupData;

        protected override void onDidHide()
        {
            base.onDidHide();
            if (mCustomFX != null)
            {
                mCustomFX.clear();
                mCustomFX.enabled = false;
            }
        }
        CustomFX mCustomFX;

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Popup;

        }

        public void setStorePanel(StorePanel pStorePanel)
        {
            mStorePanel = pStorePanel;
        }

        public void show(PowerUpData pPowerUp, BigNumberAlpha pGold = null, Action pOnUsed = null)
        {
            mPowerupData = pPowerUp;
            mOnUsed = pOnUsed;

            showInfo(pGold);
        }

        private void showInfo(BigNumberAlpha pGold = null)
        {
            int powerUpType = mPowerupData.getType();
            int powerUpCount = mPowerupData.getQuantityInStock();
            string powerUpInfo = string.Empty;

            mValue.SetActive(false);
            switch (powerUpType)
            {
                case 3://for offline gold
                    mTxtTitle.text = "USE GOLD PACK";
                    mValue.SetActive(true);
                    powerUpInfo = "Use {0} worth of gold";
                    // A gold amount passed by the caller takes precedence over the power-up's own
                    // offline gold value.
                    if (pGold != null)
                    {
						
                        mTxtValue.text = pGold.GetKKKString();
                    }

                    else mTxtValue.text = mPowerupData.getOfflineGold().GetKKKString();
                    mImgValue.sprite = SpritesCollection.instance.GetOtherIcon("iconGold");
                    mTxtValue.color = Utils.hexToColor("FFB800FF");
                    break;
                case 1:
                    mTxtTitle.text = "USE POWER UP";
                    powerUpInfo = "Use {0} of auto play";
                    break;
                case 2:
                    mTxtTitle.text = "USE POWER UP";
                    powerUpInfo = "Use {0} of bonus damage";
                    break;
                case 0:
                    mTxtTitle.text = "USE POWER UP";
                    powerUpInfo = "Use {0} of speed up";
                    break;
            }

            // Each format string has one {0} slot filled with the power-up's description; a type
            // outside 0 to 3 leaves the format empty, so the description text is empty.
            mTxtDescription.text = string.Format(powerUpInfo, mPowerupData.getDescription());
            mImgItemIcon.sprite = mPowerupData.getIcon();

            // Zero or negative stock hides the count and switches the confirm button to its off
            // colour; the handler stays attached, and usePowerUp itself returns when there is no
            // stock.
            if (powerUpCount <= 0)
            {
                mTxtQuantity.SetActive(false);
                mBtnConfirm.SwitchGreenButtonColor_M(false);
            }
            else
            {
                mTxtQuantity.SetActive(true);
                mTxtQuantity.text = "x" + powerUpCount;
                mBtnConfirm.SwitchGreenButtonColor_M(true);
            }

            // Removing the listeners first keeps a single handler, since showInfo runs again after
            // every use.
            mBtnConfirm.onClick.RemoveAllListeners();
            mBtnConfirm.onClick.AddListener(() =>
            {
                usePowerUp(mPowerupData);
            });


        }

        public void show(int pGemValue)
        {
        }

        public Button getConfimButton()
        {
            return mBtnConfirm;
        }

        public void lockCloseButton(bool pValue)
        {
            // mBtnClose is the base panel's close button; true disables it.
            mBtnClose.enabled = !pValue;
        }

        private void usePowerUp(PowerUpData pPowerUp)
        {
            if (pPowerUp.getQuantityInStock() <= 0)
                return;
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
            if (pPowerUp.getType() == 3)
            {
                string g = pPowerUp.getOfflineGold().GetKKKString();
                // The gold effect label uses the power-up's own offline gold, not any amount
                // passed to show.
                mCustomFX = CanvasFX.playGoldFX(mImgItemIcon.transform.position, g.ToString());
            }
            else mCustomFX = CanvasFX.playStarFX(mImgItemIcon.transform.position);


            pPowerUp.use(1);

            if (mOnUsed != null)
                mOnUsed();
            // Redrawn without pGold, so after a use the type 3 value row falls back to the
            // power-up's own offline gold.
            showInfo();
        }

    }
}
