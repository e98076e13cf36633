/*
 * Shows one shop item and runs its in-app purchase. setData wires the buy button, stores the item
 * and fills the card through updateInfo. OnEnable and OnDisable attach to the item's
 * onPurchasedEvent, so the card redraws after a purchase only while it is enabled, and only if
 * setData ran before it was enabled. A buy press starts a GamePayment purchase whose success and
 * failure callbacks both reach onPurchaseResult. That method clears the busy flag and plays
 * effects for silo-upgrade and gem rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Firebase.Analytics;

using IdleDefense;
using ralderix;

namespace IdleDefense
{
    public class ShopItemCard : MonoBehaviour
    {
        #region SERIALIZED MEMBERS
        [SerializeField]
        Image mImgIcon;
        [SerializeField]
        Text mTxtName;

        [SerializeField]
        Text mTxtRewadAmount;

        [SerializeField]
        GameObject mItemLevel;

        [SerializeField]
        Text mTxtItemLevel;

        [Header("Can buy")]
        [SerializeField]
        GameObject mCanBuy;
        [SerializeField]
        Button mBtnBuy;
        [SerializeField]
        Text mTxtPrice;

        [Header("Can not buy")]
        [SerializeField]
        GameObject mCanNotBuy;
        [SerializeField]
        Text mTxtWhy;
        #endregion

        StorePanel mStorePanel;
        ShopItemData mShopItem;

        /// <summary>
        /// Set during a purchase so further presses return early, and cleared in onPurchaseResult.
        /// </summary>
        bool mProcessing = false;

        RGame mRGame {
            get {
                return RGame.getInstance();
            }
        }

        GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private void OnEnable()
        {
            if (mShopItem != null) {
                mShopItem.onPurchasedEvent += onPurchased;
            }
        }

        private void OnDisable()
        {
            if (mShopItem != null)
            {
                mShopItem.onPurchasedEvent -= onPurchased;
            }
        }

        void onPurchased()
        {
            // Unity's overloaded equality treats a destroyed component as null, so a purchase
            // event that arrives after the card is destroyed does nothing.
            if(this == null)
            {
                return;
            }
            updateInfo();
        }

        #region MANUAL METHODS
        public void setData(ShopItemData pShopItem, StorePanel pStorePanel)
        {
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);

            mStorePanel = pStorePanel;
            mShopItem = pShopItem;

            updateInfo();
        }

        void updateInfo()
        {
            int lIdToDisplate = mShopItem.idName;
            // An idName of zero or less means the item has no localized name, and the name label
            // is hidden.
            string lItemName = lIdToDisplate > 0 ? Lang.get(mShopItem.idName) : string.Empty;
            mTxtName.SetActive(!string.IsNullOrEmpty(lItemName));

            mTxtName.text = lItemName;

            mImgIcon.sprite = mShopItem.getIcon();
            mImgIcon.SetNativeSize();

            mTxtPrice.text = mShopItem.getDisplayPrice();

            // Every refresh first resets the card to its default state: buy panel shown, level
            // badge and amount hidden.
            setActiveBuy(true);
            mItemLevel.SetActive(false);

            mTxtRewadAmount.SetActive(false);
            // The amount appears only for rewardsAmount above 1, and the shown value comes from
            // getAmount at server time, not from rewardsAmount itself.
            if (mShopItem.rewardsAmount > 1)
            {
                mTxtRewadAmount.SetActive(true);
                mTxtRewadAmount.text = mShopItem.getAmount(RServer.getCurrentTime()).ToString();
            }

            // The item with id 4 shows the silo level and switches to the "can not buy" panel once
            // that level reaches the maximum.
            if (mShopItem.getId() == 4)
            {
                mItemLevel.SetActive(true);
                int lLevel = mGameData.getGamePlayGroup().getSiloLevel();
                // Shows the level that buying would give: a current silo level of 2 displays "3".
                mTxtItemLevel.text = (lLevel + 1).ToString();

                if (lLevel >= GameConstants.getMaxSiloLevel())
                {
                    setActiveBuy(false);
                    mTxtItemLevel.text = "MAX";
                    mTxtWhy.SetActive(false);
                    mTxtName.SetActive(false);
                }
                else
				{
                    mTxtName.SetActive(true);
                    setActiveBuy(true);
                }
            }
        }

        /// <summary>
        /// Swaps the two mutually exclusive panels; only the buyable state recolors the button.
        /// </summary>
        void setActiveBuy(bool pValue)
        {
            if (pValue)
            {
                mCanBuy.SetActive(true);
                mCanNotBuy.SetActive(false);
                mBtnBuy.SwitchGreenButtonColor_M(true);
            }
            else
            {
                mCanBuy.SetActive(false);
                mCanNotBuy.SetActive(true);
            }
        }
        #endregion

        void btnBuy_Pressed()
        {
            if (mProcessing)
            {
                return;
            }

            // Off Android the busy flag is set here; on Android it stays false, so repeated
            // presses each start a purchase.
            if (Application.platform != RuntimePlatform.Android)
            {
                mProcessing = true;
            }
            GamePaymentListener lListener = new GamePaymentListener();
            lListener.onBuySuccessed = (pProductId) =>
            {
                onPurchaseResult(true);
            };
            lListener.onBuyFailed = (pMsg) =>
            {
                onPurchaseResult(false);
            };

            // The purchase result arrives later through the listener, not as a return value.
            GamePayment.getInstance().purchase(mShopItem.iapPackage, lListener);
        }

        void onPurchaseResult(bool pSuccessed)
        {
            mProcessing = false;
            if(pSuccessed)
            {
                if (mShopItem.rewardsType == (int)RewardType.SILO_UPGRADE)
                {
                    CanvasFX.playUpgradeFX(mBtnBuy.transform.position);

                    MenuScene.instance.offlineGoldPopup.onSiloUpgraded();
                }

                if (mShopItem.rewardsType == (int)RewardType.GEM)
                {
                    // The event name embeds the item id: a gem pack with id 7 logs
                    // "total_buy_gem_pack_7".
                    if (RFirebaseManager.analytics != null)
                        RFirebaseManager.analytics.LogEvent(string.Format("total_buy_gem_pack_{0}", mShopItem.getId()));

                    CanvasFX.playGemMinimalFX(mImgIcon.transform.position, mShopItem.getAmount(RServer.getCurrentTime()).ToString());
                }
            }
        }

        void endProcessing()
        {
            mProcessing = false;
        }

        /// <summary>
        /// Adds a CanvasGroup when the button lacks one, then dims it to 65% opacity and blocks
        /// input when disabling, or restores full opacity and input when enabling.
        /// </summary>
        void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup lCanvasGroup = pButton.GetComponent<CanvasGroup>();
            if (lCanvasGroup == null)
            {
                lCanvasGroup = pButton.gameObject.AddComponent<CanvasGroup>();
            }
            if (!pValue)
            {
                lCanvasGroup.alpha = 0.65f;
                lCanvasGroup.interactable = false;
            }
            else
            {
                lCanvasGroup.alpha = 1;
                lCanvasGroup.interactable = true;
            }
        }

    }
}
