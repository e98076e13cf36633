/*
 * Declares the JSON record shapes for shop items and limited packs, the shared IAPItem base, and
 * the ShopItemData shop entry. IAPItem keeps two persisted children, an activation time string and
 * a buy count, and derives expiry from them: an item is live while 3600 × duration seconds have
 * not passed since activeTime. trigger stamps activeTime, onPurchased raises the count and
 * notifies the shop group, and checkTriggerCondition compares the stage or the total spend against
 * valueToTrigger. ShopItemData adds a reward that pays its base amount plus a bonus while its
 * window is live.
 */
using System;
using ralderix;
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
    [Serializable]
    public class ShopItemDataParse
    {
        public int id;
        public int idName;
        public int currencyType;
        public float price;
        public int rewardsType;
        public float rewardsAmount;
        public int rewardsId;
        public bool visible;
        public string iconName;
        public string androidPackage;
        public string iosPackage;
        public float bonusAmount;
        public int triggerCondition;
        public int valueToTrigger;
        public float duration;
    }

    [Serializable]
    public class LimitedPackDataParse
    {
        public int id;
        public int idName;
        public int currencyType;
        public float price;
        public bool visible;
        public string iconName;
        public string androidPackage;
        public string iosPackage;
        public int type;
        public float duration;
        public int refreshAfterDay;
        public int maxBuy;
        public int triggerCondition;
        public int valueToTrigger;
    }

    public class IAPItem : DataGroup
    {
        /// <summary>
        /// An optional callback invoked at the end of onPurchased, after the buy count and the
        /// spend total have been updated.
        /// </summary>
        public UnityAction onPurchasedEvent;
        public string iapPackage;
        public bool visible;
        public string iconName;
        public float defaultPrice;
        public int currencyType;
        public int valueToTrigger;
        public float duration;
        public int triggerCondition;

        public bool isOnSale;

        private StringData mActiveTime;
        private IntegerData mBuyCount;

        /// <summary>
        /// Price text supplied by the store; setLocalPrice also copies it into mDisplayPrice,
        /// replacing the default text made from defaultPrice.
        /// </summary>
        protected string mLocalPrice;
        protected string mDisplayPrice;

        private string mStoreNonDiscountPrice;

        public IAPItem(int pId) : base(pId)
        {
            // An empty activeTime means the item has not been triggered yet, which the base expiry
            // check treats as expired.
            mActiveTime = addData(StringData.create(0, string.Empty));
            mBuyCount = addData(IntegerData.create(1));
        }

        public string activeTime
        {
            get
            {
                return mActiveTime.getValue();
            }
            set
            {
                mActiveTime.setValue(value);
            }
        }

        public int buyCount
        {
            get
            {
                return mBuyCount.getValue();
            }
            set
            {
                mBuyCount.setValue(value);
            }
        }

        public string getStoreNonDiscountPrice()
        {
            return mStoreNonDiscountPrice;
        }

        public string getDisplayPrice()
        {
            return mDisplayPrice;
        }

        /// <summary>
        /// The count and spend total are updated before the shop group re-runs its promotion check,
        /// so that check sees the new spend when it looks for spend-triggered packs.
        /// </summary>
        public virtual void onPurchased()
        {
            buyCount += 1;

            GameData.getInstance().getPlayTrackingGroup().totalMoneyInvest += defaultPrice;

            GameData.getInstance().getShopItemsGroup().purchasedIAP(this);

            if (onPurchasedEvent != null)
            {
                onPurchasedEvent();
            }
        }

        public Sprite getIcon()
        {
            return SpritesCollection.instance.GetOtherIcon(iconName);
        }

        public void setLocalPrice(string pLocalPrice)
        {
            mLocalPrice = pLocalPrice;
            mDisplayPrice = mLocalPrice;
        }

        public void setStoreNonDiscountPrice(string pOriginPrice)
        {
            mStoreNonDiscountPrice = pOriginPrice;
        }

        public virtual bool checkExpiration(DateTime? pCurServerTime)
        {
            if (!pCurServerTime.HasValue)
            {
                return true;
            }

            // With an empty activeTime the method falls through to return true, so an item is live
            // only after trigger has stamped it.
            if (!string.IsNullOrEmpty(activeTime))
            {
                DateTime parsedTime = pCurServerTime.Value;
                DateTime.TryParse(activeTime, out parsedTime);
                double expiredSeconds = getLeftTimeExpiration(pCurServerTime.Value);
                if (expiredSeconds <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the remaining seconds of the active window, clamped at 0; an empty or
        /// unparseable activeTime also gives 0. Example: duration 24 and activation 10 hours ago
        /// give 86400 − 36000 = 50400 seconds.
        /// </summary>
        public virtual double getLeftTimeExpiration(DateTime pCurServerTime)
        {
            DateTime parsedTime = pCurServerTime;
            if (DateTime.TryParse(activeTime, out parsedTime))
            {
                double timeLeft = 3600 * duration - (pCurServerTime - parsedTime).TotalSeconds;
                return timeLeft < 0 ? 0 : timeLeft;
            }
            return 0;
        }

        /// <summary>
        /// Condition 0 compares the current stage and condition 1 compares the total money
        /// invested, each against valueToTrigger; any other condition value returns false.
        /// </summary>
        public virtual bool checkTriggerCondition()
        {
            GameData gameData = GameData.getInstance();
            PlayTrackingGroup trackingGroup = gameData.getPlayTrackingGroup();
            GamePlayGroup gameplayGroup = gameData.getGamePlayGroup();

            switch (triggerCondition)
            {
                case 0:
                    int currentStage = gameplayGroup.getCurrentStage();
                    if (currentStage >= valueToTrigger)
                    {
                        return true;
                    }
                    break;

                case 1:
                    float totalMoneySpent = trackingGroup.totalMoneyInvest;
                    if (totalMoneySpent >= valueToTrigger)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Stores the time in the default string form of DateTime, which DateTime.TryParse reads
        /// back in getLeftTimeExpiration.
        /// </summary>
        public virtual void trigger(DateTime pCurServerTime)
        {
            activeTime = pCurServerTime.ToString();
        }

        public void setIsOnSale(bool pValue)
        {
            isOnSale = pValue;
        }
    }

    public class ShopItemData : IAPItem
    {
        public int idName;

        //reward info
        public int rewardsType;
        public float rewardsAmount;
        public int rewardsId;

        public float bonusAmount;

        public ShopItemData(int pId) : base(pId)
        {
        }

        private void init(ShopItemDataParse pFromData)
        {
            idName = pFromData.idName;
            currencyType = pFromData.currencyType;
            defaultPrice = pFromData.price;
            rewardsType = pFromData.rewardsType;
            rewardsAmount = pFromData.rewardsAmount;
            rewardsId = pFromData.rewardsId;
            visible = pFromData.visible;
            iconName = pFromData.iconName;
            bonusAmount = pFromData.bonusAmount;
            duration = pFromData.duration;
            triggerCondition = pFromData.triggerCondition;
            valueToTrigger = pFromData.valueToTrigger;
            iapPackage = pFromData.androidPackage;
            // Until setLocalPrice replaces it, the display text is the price followed by a dollar
            // sign, so a price of 2 shows as "2$".
            mDisplayPrice = string.Format("{0}{1}", defaultPrice, "$");
        }

        public bool containSiloUpgrade()
        {
            return rewardsType == 17;
        }

        public override void onPurchased()
        {
            // Collects the reward first, including the bonus while the item's window is live. It
            // then runs the shared purchase bookkeeping and raises the shop event last.
            LogicGeneral.collectRewardsFixedFX(rewardsType, getAmount(RServer.getCurrentTime()), rewardsId, false);
            base.onPurchased();
            RGame.getInstance().getEventDispatcher().raise(new PurchasedShopItemEvent() { itemData = this });
        }

        /// <summary>
        /// Without a server time, or once the window has expired, only the base amount is paid;
        /// with 100 and a bonus of 20, a live item pays 120.
        /// </summary>
        public float getAmount(DateTime? pCurrentSeverTime)
        {
            if (!pCurrentSeverTime.HasValue)
            {
                return rewardsAmount;
            }

            if (checkExpiration(pCurrentSeverTime.Value))
            {
                return rewardsAmount;
            }
            else
            {
                return rewardsAmount + bonusAmount;
            }
        }

        /// <summary>
        /// Follows the same rule as the base implementation: an empty activeTime, or no time left
        /// in the window, counts as expired.
        /// </summary>
        public override bool checkExpiration(DateTime? pCurServerTime)
        {
            if (!pCurServerTime.HasValue)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(activeTime))
            {
                DateTime parsedTime = pCurServerTime.Value;
                DateTime.TryParse(activeTime, out parsedTime);
                double expiredSeconds = getLeftTimeExpiration(pCurServerTime.Value);
                if (expiredSeconds <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public static ShopItemData create(ShopItemDataParse pFromData)
        {
            ShopItemData data = new ShopItemData(pFromData.id);
            data.init(pFromData);
            return data;
        }
    }
}
