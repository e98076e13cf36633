/*
 * Loads the shop catalogue and the limited packs from text assets and decides which purchasable
 * pack is promoted. The constructor builds the shop items, then the limited packs, then attaches
 * each limited-pack reward row to its pack by packId, so packs must exist before their rewards are
 * read. The query methods filter the two child groups by visibility, reward type or currency type.
 * checkPromotion runs after each purchase through purchasedIAP and keeps a live starter pack or
 * current pack. Failing that, it picks the basic pack on the first run, a random spend-triggered
 * pack on a new day, or the saved pack on the same day, and stores the choice in three child
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralderix;
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
    public class ShopItemsGroup : DataGroup
    {
        /// <summary>
        /// The id of the shop item promoted on the first run, also used by getCurrentShowPack as
        /// its fallback.
        /// </summary>
        private const int BASIC_IAP_ITEM_ID = 2;

        private const string SHOP_ITEMS_FILE_PATH = "Data/ShopItemsData";
        private const string LIMITED_PACKS_FILE_PATH = "Data/LimitedPacksData";
        private const string LIMITED_PACK_REWARDS_FILE_PATH = "Data/LimitedPackRewardsData";

        private DataGroup mShopItemsGroup;
        private DataGroup mLimitedPackGroup;

        /// <summary>
        /// An IAPItem with id -1 that is not added to any child group; getIAPItems appends it to
        /// every list it returns.
        /// </summary>
        private IAPItem mReferencePack;

        /// <summary>
        /// Starts at -1. Together with mPromotedBasicPack it tells checkPromotion which child group
        /// to look this id up in.
        /// </summary>
        private IntegerData mLastPromotedPack;
        private BoolData mPromotedBasicPack;
        /// <summary>
        /// Empty until the first promotion; after that it holds the time text of the last
        /// promotion, which checkPromotion compares by calendar date.
        /// </summary>
        private StringData mLastTimePromotion;

        /// <summary>
        /// Not stored as child data, so after a restart it is null until checkPromotion or
        /// getCurrentShowPack sets it.
        /// </summary>
        public IAPItem currentShowPack;

        public int lastPromotedPack
        {
            get
            {
                return mLastPromotedPack.getValue();
            }

            set
            {
                mLastPromotedPack.setValue(value);
            }
        }

        public bool promotedBasicPack
        {
            get
            {
                return mPromotedBasicPack.getValue();
            }

            set
            {
                mPromotedBasicPack.setValue(value);
            }
        }

        public string lastTimePromotion
        {
            get
            {
                return mLastTimePromotion.getValue();
            }

            set
            {
                mLastTimePromotion.setValue(value);
            }
        }

        public ShopItemsGroup(int pId) : base(pId)
        {
            mShopItemsGroup = addData(DataGroup.create(1));
            mLimitedPackGroup = addData(DataGroup.create(2));
            mLastPromotedPack = addData(IntegerData.create(3, -1));
            mPromotedBasicPack = addData(BoolData.create(4, true));
            mLastTimePromotion = addData(StringData.create(5, string.Empty));

            //create reference iap pack
            mReferencePack = new IAPItem(-1);
            mReferencePack.iapPackage = "com.ralderix.game.semiheroes.basicpack";
            mReferencePack.defaultPrice = 1.0f;
            mReferencePack.currencyType = 3;

            string data = ParserUtils.getTextContent(SHOP_ITEMS_FILE_PATH, true);
            ShopItemDataParse[] parsedData = JsonHelper.getJsonArray<ShopItemDataParse>(data);
            for (int i = 0; i < parsedData.Length; i++)
            {
                ShopItemData shopItemData = ShopItemData.create(parsedData[i]);
                mShopItemsGroup.addData(shopItemData);
            }

            data = ParserUtils.getTextContent(LIMITED_PACKS_FILE_PATH, true);
            LimitedPackDataParse[] parsedData2 = JsonHelper.getJsonArray<LimitedPackDataParse>(data);
            for (int i = 0; i < parsedData2.Length; i++)
            {
                LimitedPackData limitedPackData = LimitedPackData.create(parsedData2[i]);
                mLimitedPackGroup.addData(limitedPackData);
            }

            data = ParserUtils.getTextContent(LIMITED_PACK_REWARDS_FILE_PATH, true);
            LimitedPackRewardDataParse[] parsedData3 = JsonHelper.getJsonArray<LimitedPackRewardDataParse>(data);
            for (int i = 0; i < parsedData3.Length; i++)
            {
                // Limited packs are loaded above, so a pack already exists when its reward rows
                // are attached here; the rows of one pack keep their file order.
                LimitedPackData linkedData = getLimitedPackById(parsedData3[i].packId);
                linkedData.rewards.Add(parsedData3[i]);
            }
        }

        public LimitedPackData getLimitedPackById(int pId)
        {
            return mLimitedPackGroup.getDataById<LimitedPackData>(pId);
        }

        public List<ShopItemData> getGemPacks()
        {
            List<ShopItemData> returnedValue = new List<ShopItemData>();
            //loop through all items
            for (int i = 0; i < mShopItemsGroup.size(); i++)
            {
                ShopItemData data = mShopItemsGroup.getDataByIndex<ShopItemData>(i);

                if (data.visible && data.rewardsType == 1)
                {
                    returnedValue.Add(data);
                }
            }

            return returnedValue;
        }

        public List<ShopItemData> getSiloUpgradePacks()
        {
            List<ShopItemData> returnedValue = new List<ShopItemData>();
            //loop through all items
            for (int i = 0; i < mShopItemsGroup.size(); i++)
            {
                ShopItemData data = mShopItemsGroup.getDataByIndex<ShopItemData>(i);

                if (data.visible && data.rewardsType == 17)
                {
                    returnedValue.Add(data);
                }
            }

            return returnedValue;
        }

        /// <summary>
        /// Collects the visible items of currency type 3 from both groups, shop items first, and
        /// always ends with the reference pack.
        /// </summary>
        public List<IAPItem> getIAPItems()
        {
            List<IAPItem> returnedValue = new List<IAPItem>();

            for (int i = 0; i < mShopItemsGroup.size(); i++)
            {
                ShopItemData data = mShopItemsGroup.getDataByIndex<ShopItemData>(i);

                if (data.visible && data.currencyType == 3)
                {
                    returnedValue.Add(data);
                }
            }

            for (int i = 0; i < mLimitedPackGroup.size(); i++)
            {
                LimitedPackData data = mLimitedPackGroup.getDataByIndex<LimitedPackData>(i);

                if (data.visible && data.currencyType == 3)
                {
                    returnedValue.Add(data);
                }
            }

            returnedValue.Add(mReferencePack);
            return returnedValue;
        }

        public List<LimitedPackData> getLimitedPacks()
        {
            List<LimitedPackData> returnedValue = new List<LimitedPackData>();

            for (int i = 0; i < mLimitedPackGroup.size(); i++)
            {
                LimitedPackData data = mLimitedPackGroup.getDataByIndex<LimitedPackData>(i);

                if (data.visible && data.currencyType == 3)
                {
                    returnedValue.Add(data);
                }
            }

            return returnedValue;
        }

        /// <summary>
        /// Returns the first visible type-1 pack that is not expired. The LimitedPackData expiry
        /// check can also re-stamp activeTime when the refresh period has passed. Without a server
        /// time, no pack is returned.
        /// </summary>
        public LimitedPackData getStarterPack(DateTime? pCurServerTime)
        {
            if (!pCurServerTime.HasValue)
            {
                return null;
            }

            foreach (LimitedPackData limitedData in mLimitedPackGroup.getChildDatas())
            {
                if (limitedData.visible && limitedData.type == 1 && !limitedData.checkExpiration(pCurServerTime.Value))
                {
                    return limitedData;
                }
            }
            return null;
        }

        public ShopItemData getShopItemDataById(int pId)
        {
            return mShopItemsGroup.getDataById<ShopItemData>(pId);
        }

        public void resetStarterPack()
        {
            foreach (LimitedPackData limitedData in mLimitedPackGroup.getChildDatas())
            {
                if (limitedData.visible && limitedData.type == 1)
                {
                    limitedData.resetData();
                }
            }
        }

        /// <summary>
        /// Clearing activeTime makes the next LimitedPackData expiry check stamp a fresh start
        /// time, so these packs become live again unless they reached maxBuy.
        /// </summary>
        public void refreshActiveTime()
        {
            foreach (LimitedPackData limitedData in mLimitedPackGroup.getChildDatas())
            {
                if (limitedData.visible && limitedData.type == 1)
                {
                    limitedData.activeTime = string.Empty;
                }
            }
        }

        public IAPItem getReferencePack()
        {
            return mReferencePack;
        }

        /// <summary>
        /// The purchased item is not inspected; any purchase simply re-runs the promotion choice.
        /// </summary>
        public void purchasedIAP(IAPItem pPurchasedItem)
        {
            checkPromotion();
        }

        /// <summary>
        /// Falls back to the basic shop item and records it as the promoted pack; because that item
        /// is a ShopItemData, mPromotedBasicPack becomes true.
        /// </summary>
        public IAPItem getCurrentShowPack()
        {
            if (currentShowPack == null)
            {
                currentShowPack = mShopItemsGroup.getDataById<ShopItemData>(BASIC_IAP_ITEM_ID);
                mLastPromotedPack.setValue(currentShowPack.getId());
                mPromotedBasicPack.setValue(currentShowPack is ShopItemData);
            }

            return currentShowPack;
        }

        public void checkPromotion()
        {
            DateTime? curServerTime = RServer.getCurrentTime();

            //check starter pack first
            LimitedPackData starterPack = getStarterPack(curServerTime);
            // A live starter pack takes priority, and currentShowPack is left unchanged.
            if (starterPack != null)
            {
                return;
            }

            // A null server time makes checkExpiration return true, so this early return happens
            // only when the time is known.
            if (currentShowPack != null && !currentShowPack.checkExpiration(curServerTime))
            {
                //still have pack been promoted today
                return;
            }

            if (string.IsNullOrEmpty(lastTimePromotion))
            {
                //first time, promote the basic pack
                currentShowPack = mShopItemsGroup.getDataById<ShopItemData>(BASIC_IAP_ITEM_ID);
                // Without a server time the basic pack is shown but nothing is stamped, so
                // lastTimePromotion stays empty and this branch runs again on the next call.
                if (curServerTime.HasValue)
                {
                    currentShowPack.trigger(curServerTime.Value);
                    promotedBasicPack = true;
                    lastPromotedPack = currentShowPack.getId();
                    lastTimePromotion = curServerTime.Value.ToString();
                }
            }
            else
            {
                if (curServerTime.HasValue)
                {
                    // DateTime.Parse throws if the stored text cannot be read as a date.
                    DateTime lastTime = DateTime.Parse(lastTimePromotion);
                    // Only the calendar date counts: a promotion at 23:00 and a check at 01:00 the
                    // next day count as a new day.
                    if (curServerTime.Value.Date != lastTime.Date)
                    {
                        //is past to a new day
                        //check whether we can trigger another package
                        float totalMoneyInvest = GameData.getInstance().getPlayTrackingGroup().totalMoneyInvest;
                        List<IAPItem> items = getIAPItems();
                        List<IAPItem> triggerableList = new List<IAPItem>();
                        for (int i = 0; i < items.Count; i++)
                        {
                            // Only spend-based items qualify here. Condition 0 items never do, and
                            // neither does the reference pack, whose triggerCondition keeps its
                            // default of 0.
                            if (items[i].triggerCondition == 1 && totalMoneyInvest >= items[i].valueToTrigger)
                            {
                                //this pack is triggerable
                                triggerableList.Add(items[i]);
                            }
                        }

                        // If no item qualifies, currentShowPack and the stored promotion values
                        // stay as they were and no event is raised.
                        if (triggerableList.Count > 0)
                        {
                            // With int bounds, Random.Range excludes the upper bound, so any index
                            // from 0 to Count − 1 can be chosen.
                            int randomIndex = UnityEngine.Random.Range(0, triggerableList.Count);
                            currentShowPack = triggerableList[randomIndex];
                            currentShowPack.trigger(curServerTime.Value);
                            lastPromotedPack = currentShowPack.getId();
                            // A limited pack stores false here, which sends the same-day restore
                            // below to mLimitedPackGroup.
                            promotedBasicPack = currentShowPack is ShopItemData;
                            lastTimePromotion = curServerTime.Value.ToString();
                            RGame.getInstance().getEventDispatcher().raise(new ChangedIAPPackShowEvent());
                        }
                    }
                    else
                    {
                        //same day, while pack has yet expired
                        if (promotedBasicPack)
                        {
                            // Restores the promoted pack from the saved id and group flag, for
                            // example after a restart; the change event is raised even when the
                            // pack is the same one.
                            currentShowPack = mShopItemsGroup.getDataById<ShopItemData>(lastPromotedPack);
                        }
                        else
                        {
                            currentShowPack = mLimitedPackGroup.getDataById<LimitedPackData>(lastPromotedPack);
                        }
                        RGame.getInstance().getEventDispatcher().raise(new ChangedIAPPackShowEvent());
                    }
                }
            }
        }
    }
}
