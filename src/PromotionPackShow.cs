/*
 * Shows one promotion widget for the shop, either a limited pack or a basic pack, and can raise a
 * promotion popup after a chest purchase. showInfo picks the pack: the starter pack from GameData
 * wins whenever getStarterPack returns one, otherwise the shop group's current show pack is used
 * by its runtime type. Pack-change events re-run the choice while the object is enabled. Chest
 * purchases are handled from Start until OnDestroy, so they are handled even while the widget is
 * disabled.
 */
using ralderix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class PromotionPackShow : MonoBehaviour
    {
        [SerializeField] LimitedPackShow mLimitedPackShow;
        [SerializeField] BasicPackShow mBasicPackShow;
        /// <summary>
        /// Read from RServer again on every access, so each call sees the current server time; it
        /// may be null and is passed on unchanged.
        /// </summary>
        private DateTime? mCurrentSeverTime { get { return RServer.getCurrentTime(); } }

        void Start()
        {
            // Subscribed for the object's whole lifetime, not per enable, so chest purchases still
            // trigger the popup check while this widget is hidden.
            RGame.getInstance().getEventDispatcher().addListener<PurchasedChestEvent>(onPurchasedChest);
        }

        private void OnDestroy()
        {
            RGame.getInstance().getEventDispatcher().removeListener<PurchasedChestEvent>(onPurchasedChest);
        }

        void OnEnable()
        {
            // Rebuilds the shown pack each time the widget is enabled, since the current pack may
            // have changed while it was hidden.
            showInfo();
            RGame.getInstance().getEventDispatcher().addListener<ChangedIAPPackShowEvent>(onChangedIAPPackShow);
        }

        void OnDisable()
        {
            RGame.getInstance().getEventDispatcher().removeListener<ChangedIAPPackShowEvent>(onChangedIAPPackShow);
        }

        void showInfo()
        {
            // The starter pack takes precedence; when it is present, the current show pack is not
            // consulted at all.
            LimitedPackData starterPack = GameData.getInstance().getShopItemsGroup().getStarterPack(mCurrentSeverTime);
            if (starterPack != null)
            {
                // Removing before adding keeps exactly one subscription, because showInfo runs on
                // every enable and again after each starter pack purchase.
                starterPack.onPurchasedEvent -= onPurchasedStarterPack;
                starterPack.onPurchasedEvent += onPurchasedStarterPack;
                showLimitedPack(starterPack);
                return;
            }

            // When this is neither a ShopItemData nor a LimitedPackData, including null, neither
            // widget's active state is changed.
            IAPItem iapItem = GameData.getInstance().getShopItemsGroup().getCurrentShowPack();
            if (iapItem is ShopItemData)
            {
                showBasicPack(iapItem as ShopItemData);
            }
            else if (iapItem is LimitedPackData)
            {
                showLimitedPack(iapItem as LimitedPackData);
            }
        }

        void onPurchasedStarterPack()
        {
            // Choosing again after the purchase lets the view move on to whatever pack
            // getStarterPack or the show pack now gives.
            showInfo();
        }

        void showLimitedPack(LimitedPackData pData)
        {
            // Data is pushed before activation; the two show methods always leave exactly one of
            // the two widgets active.
            mLimitedPackShow.show(pData);
            mLimitedPackShow.SetActive(true);
            mBasicPackShow.SetActive(false);

        }

        void showBasicPack(ShopItemData pData)
        {
            mBasicPackShow.show(pData);
            mLimitedPackShow.SetActive(false);
            mBasicPackShow.SetActive(true);
        }

        void onChangedIAPPackShow(ChangedIAPPackShowEvent e)
        {
            ShopItemsGroup shopItemsGroup = GameData.getInstance().getShopItemsGroup();
            // Unlike showInfo, this handler does not check the starter pack, and a null show pack
            // leaves the current widget as it is.
            if (shopItemsGroup.currentShowPack != null)
            {
                if (shopItemsGroup.currentShowPack is ShopItemData)
                {
                    showBasicPack(shopItemsGroup.currentShowPack as ShopItemData);
                }
                else if (shopItemsGroup.currentShowPack is LimitedPackData)
                {
                    showLimitedPack(shopItemsGroup.currentShowPack as LimitedPackData);
                }
            }
        }

        private void onPurchasedChest(PurchasedChestEvent e)
        {
            // Only common, rare and epic chests can trigger; any other chest type leaves this
            // false.
            bool mustTriggerPromotion = false;
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (e.chestType == ChestType.COMMON)
            {
                // True when the gems left after the purchase no longer cover another chest of the
                // same type, for example a chest costing N gems with fewer than N remaining.
                mustTriggerPromotion = !currencyGroup.canPayGem(BigNumberAlpha.Create(GameConstants.CHEST_WOODEN_COST));
            }
            else if (e.chestType == ChestType.RARE)
            {
                mustTriggerPromotion = !currencyGroup.canPayGem(BigNumberAlpha.Create(GameConstants.CHEST_SILVER_COST));
            }
            else if (e.chestType == ChestType.EPIC)
            {
                mustTriggerPromotion = !currencyGroup.canPayGem(BigNumberAlpha.Create(GameConstants.CHEST_GOLDEN_COST));
            }
            if (mustTriggerPromotion)
            {
                ShopItemsGroup shopItemGroup = GameData.getInstance().getShopItemsGroup();
                // The popup is raised only when a show pack exists and checkExpiration returns
                // false for the current server time.
                if (shopItemGroup.currentShowPack != null && !shopItemGroup.currentShowPack.checkExpiration(RServer.getCurrentTime()))
                {
                    Debug.Log("Trigger promotion popup 1");
                    if (shopItemGroup.currentShowPack is ShopItemData)
                    {
                        // The callback is keyed by the popup's instance ID and reads
                        // currentShowPack again when it runs, so if the pack's type has changed by
                        // then, the as-cast passes null.
                        CoroutineUtil.WaitUntil(MenuScene.instance.basicPackPopup.gameObject.GetInstanceID(), () =>
                        {
                            MenuScene.instance.mustWaitForTutorial = true;
                            MenuScene.instance.mustWaitForNoPopup = true;
                            MenuScene.instance.showBasicPackPopup(shopItemGroup.currentShowPack as ShopItemData);
                        }, 3, false);
                    }
                    else if (shopItemGroup.currentShowPack is LimitedPackData)
                    {
                        Debug.Log("Trigger promotion popup 2");
                        CoroutineUtil.WaitUntil(MenuScene.instance.specialPackPopup.gameObject.GetInstanceID(), () =>
                        {
                            MenuScene.instance.mustWaitForTutorial = true;
                            MenuScene.instance.mustWaitForNoPopup = true;
                            MenuScene.instance.showSpecialPackPopup(shopItemGroup.currentShowPack as LimitedPackData);
                        }, 3, false);
                    }
                }
            }
        }
    }
}
