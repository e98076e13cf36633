/*
 * Holds persistent reward state for chests, free spins, a saved rune amount and the daily check-in
 * track, each stored as a child data entry under a fixed id. The constructor registers the
 * children, loads chest reward rows and daily check-in rows from text assets, and subscribes to
 * end-of-day events; Dispose removes that subscription and the stage-change one. The check-in flow
 * finds the next reward from the highest-id claimed row: checkCheckinRewards derives the current
 * reward kind from it and resets a finished kind. onEndOfDay reopens claiming and
 * claimCheckinReward closes it again. Listeners learn of changes through the
 * onFreeSpinQuantityChanged and onHasNewCheckinReward delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralderix;

namespace IdleDefense
{
    public class RewardGroup : DataGroup, IDisposable
    {
        private const string CHEST_REWARD_PATH = "Data/ChestRewardsData";
        private const string DAILY_REWARD_PATH = "Data/DailyCheckinData";

        /// <summary>
        /// Stock counts per chest type; getChestQuantity and addChestToStock map types 0, 1 and 2
        /// to these three fields in that order.
        /// </summary>
        private IntegerData mWoodenChestQuantity;
        private IntegerData mSilverChestQuantity;
        private IntegerData mGoldenChestQuantity;

        /// <summary>
        /// Purchase counters that only addChestBuyCount changes; each call adds exactly one to the
        /// matching chest type.
        /// </summary>
        private IntegerData mWoodenChestBuyCount;
        private IntegerData mSilverChestBuyCount;
        private IntegerData mGoldenChestBuyCount;

        private IntegerData mFreeSpinQuatity;

        private DataGroup mChestRewards;
        private IntegerData mSavedRune;

        private DataGroup mDailyRewards;
        private IntegerData mCurrentCheckinRewardKind;

        /// <summary>
        /// The cooldown before the next free chest; it starts at 28800 seconds on the first load
        /// and again after each free chest of type 0.
        /// </summary>
        private TimerTask mTimerFreeChest;

        private BoolData mClaimableCheckinReward;
        /// <summary>
        /// Stays true until the first postLoad has run, so the initial free-chest cooldown is set
        /// only once.
        /// </summary>
        private BoolData mFirstTime;

        public int currentCheckinRewardKind
        {
            get
            {
                return mCurrentCheckinRewardKind.getValue();
            }
            set
            {
                mCurrentCheckinRewardKind.setValue(value);
            }
        }

        public bool claimableCheckinReward
        {
            get
            {
                return mClaimableCheckinReward.getValue();
            }
            set
            {
                mClaimableCheckinReward.setValue(value);
            }
        }

        public Action<int> onFreeSpinQuantityChanged;
        public Action onHasNewCheckinReward;

        public RewardGroup(int pId) : base(pId)
        {
            // The numbers passed to create are child ids; 4 is not registered here and 8 is marked
            // as skipped. The two init calls come after every registration because they fill
            // mChestRewards and mDailyRewards.
            mWoodenChestQuantity = addData(IntegerData.create(0));
            mSilverChestQuantity = addData(IntegerData.create(1));
            mGoldenChestQuantity = addData(IntegerData.create(2));
            mChestRewards = addData(DataGroup.create(3));
            mFreeSpinQuatity = addData(IntegerData.create(5));
            mSavedRune = addData(IntegerData.create(6));
            mDailyRewards = addData(DataGroup.create(7));

            // skip 8
            mTimerFreeChest = addData(new TimerTask(9, RGame.getInstance().getTimerTaskManager()));
            mClaimableCheckinReward = addData(BoolData.create(10, true));
            mFirstTime = addData(BoolData.create(11, true));
            mCurrentCheckinRewardKind = addData(IntegerData.create(12));

            mWoodenChestBuyCount = addData(IntegerData.create(13));
            mSilverChestBuyCount = addData(IntegerData.create(14));
            mGoldenChestBuyCount = addData(IntegerData.create(15));

            initChestData();
            initDailyCheckinData();
        }

        /// <summary>
        /// Runs after saved values are loaded. On the first load it starts the free-chest timer and
        /// saves, and on every load it re-derives the check-in kind from the claimed rows.
        /// </summary>
        public override void postLoad()
        {
            base.postLoad();

            if (mFirstTime.getValue())
            {
                mFirstTime.setValue(false);
                // set cooldown for 8 hours for the first gift
                mTimerFreeChest.start(28800L);
                save();
            }

            checkCheckinRewards();
        }

        public void Dispose()
        {
            // The null check lets Dispose run after the game instance is gone without touching the
            // dispatcher.
            if (RGame.getInstance() != null)
            {
                RGame.getInstance().getEventDispatcher().removeListener<EndOfDayEvent>(onEndOfDay);
                RGame.getInstance().getEventDispatcher().removeListener<StageChangeEvent>(onStageChanged);
            }
        }

        private void initChestData()
        {
            string data = ParserUtils.getTextContent(CHEST_REWARD_PATH, true);
            ChestRewardDataParse[] parsedData = JsonHelper.getJsonArray<ChestRewardDataParse>(data);
            for (int i = 0; i < parsedData.Length; i++)
            {
                ChestRewardData chestData = ChestRewardData.create(parsedData[i]);
                mChestRewards.addData(chestData);
            }
        }

        /// <summary>
        /// A linear scan over all chest reward rows; it returns an empty list, never null, when no
        /// row has the chest id.
        /// </summary>
        public List<ChestRewardData> getRewardOfChest(int pChestId)
        {
            List<ChestRewardData> returnedValue = new List<ChestRewardData>();
            foreach (ChestRewardData data in mChestRewards.getChildDatas())
            {
                if (data.chestId == pChestId)
                {
                    returnedValue.Add(data);
                }
            }
            return returnedValue;
        }

        /// <summary>
        /// When reset is true the timer starts with a zero-second duration instead of the
        /// 28800-second cooldown used elsewhere.
        /// </summary>
        public void cooldownFreeChest(bool reset = false)
        {
            if (reset)
            {
                mTimerFreeChest.start(0);
            }
            else
            {
                mTimerFreeChest.start(28800L);
            }
        }

        internal float getFreechestRemainingSeconds()
        {
            return mTimerFreeChest.getRemainSeconds();
        }

        public int getChestQuantity(int pChestType)
        {
            switch (pChestType)
            {
                case 0:
                    return mWoodenChestQuantity.getValue();

                case 1:
                    return mSilverChestQuantity.getValue();

                case 2:
                    return mGoldenChestQuantity.getValue();

                // Unknown chest types read as 0 here and are ignored by addChestToStock.
                default:
                    return 0;
            }
        }

        public void addChestToStock(int pChestType, int pQuantity)
        {
            switch (pChestType)
            {
                case 0:
                    mWoodenChestQuantity.addValue(pQuantity);
                    break;

                case 1:
                    mSilverChestQuantity.addValue(pQuantity);
                    break;

                case 2:
                    mGoldenChestQuantity.addValue(pQuantity);
                    break;

                default:
                    break;
            }
        }

        public int getSpinQuantity()
        {
            return mFreeSpinQuatity.getValue();
        }

        public void addSpinToStock(int pQuantity)
        {
            mFreeSpinQuatity.addValue(pQuantity);
            // The callback fires only for a non-zero change and receives the new total: 2 spins
            // plus 3 reports 5.
            if (pQuantity != 0 && onFreeSpinQuantityChanged != null)
            {
                onFreeSpinQuantityChanged(mFreeSpinQuatity.getValue());
            }
        }

        /// <summary>
        /// Adds to the stored amount rather than replacing it; receivedRune clears it back to 0.
        /// </summary>
        public void saveRune(int pValue)
        {
            mSavedRune.addValue(pValue);
        }

        public void receivedRune()
        {
            mSavedRune.setValue(0);
        }

        public int getSavedRune()
        {
            return mSavedRune.getValue();
        }

        /// <summary>
        /// Clears the claimed flag on rows of every kind, unlike resetCheckinRewards, which clears
        /// one kind, then returns to kind 0 and saves.
        /// </summary>
        public void resetCheckinReward()
        {
            // reset kind 0
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                data.claimed = false;
            }
            currentCheckinRewardKind = 0;
            save();
        }

        public void setCurrentCheckinCircle(int pValue)
        {
            currentCheckinRewardKind = pValue;
            save();
        }

        /// <summary>
        /// A rewardKind of -1 means the current kind. Returns the first row that matches both kind
        /// and day, or null if none does.
        /// </summary>
        public DailyRewardData getCheckinRewardData(int day, int rewardKind = -1)
        {
            if (rewardKind == -1)
            {
                rewardKind = currentCheckinRewardKind;
            }

            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                if (data.rewardKind == rewardKind && data.day == day)
                {
                    return data;
                }
            }
            return null;
        }

        public List<DailyRewardData> getCheckinRewardsData(int rewardKind = -1)
        {
            if (rewardKind == -1)
            {
                rewardKind = currentCheckinRewardKind;
            }

            List<DailyRewardData> returnedValue = new List<DailyRewardData>();
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                if (data.rewardKind == rewardKind)
                {
                    returnedValue.Add(data);
                }
            }
            // Rows are sorted by day, so callers get them in day order whatever the order of the
            // data file.
            return returnedValue.OrderBy(m => m.day).ToList();
        }

        /// <summary>
        /// Returns null once today's reward is claimed. Otherwise it refreshes the current kind
        /// first, so a completed seven-day kind is reset before the next row is picked.
        /// </summary>
        public DailyRewardData getToDayCheckinRewardData()
        {
            if (claimableCheckinReward)
            {
                checkCheckinRewards();
                return getNextCheckinReward();
            }
            return null;
        }

        /// <summary>
        /// Marks the row claimed and blocks further claims until setNewDay opens them again.
        /// </summary>
        public void claimCheckinReward(DailyRewardData pRewardData)
        {
            pRewardData.Claim();
            claimableCheckinReward = false;
            save();
        }

        public void setNewDay(bool pSendEvent = true)
        {
            claimableCheckinReward = true;
            save();
            if (pSendEvent && onHasNewCheckinReward != null)
            {
                onHasNewCheckinReward();
            }
        }

        /// <summary>
        /// When the daily gift condition fails, it subscribes to stage changes so onStageChanged
        /// can announce the reward later. Otherwise it announces at once if a reward is claimable.
        /// </summary>
        public void checkClaimableDailyReward()
        {
            if (!LogicGeneral.checkDailyGiftCondition())
            {
                RGame.getInstance().getEventDispatcher().addListener<StageChangeEvent>(onStageChanged);
                return;
            }

            if (claimableCheckinReward && onHasNewCheckinReward != null)
            {
                onHasNewCheckinReward();
            }
        }

        /// <summary>
        /// Id 0 also counts toward the free-chest daily quest and, when free, restarts the
        /// cooldown. The purchase event is raised for every id, including unknown ones.
        /// </summary>
        public void addChestBuyCount(int pId, bool pFree)
        {
            switch (pId)
            {
                case 0:
                    GameData.getInstance().getObjectiveGroup().addDailyQuestCount(ID.ID_DAILY_Q_FREE_CHESTS, 1);
                    mWoodenChestBuyCount.addValue(1);
                    if (pFree)
                    {
                        cooldownFreeChest(false);
                    }
                    break;

                case 1:
                    mSilverChestBuyCount.addValue(1);
                    break;

                case 2:
                    mGoldenChestBuyCount.addValue(1);
                    break;

                default:
                    break;
            }

            RGame.getInstance().getEventDispatcher().raise(new PurchasedChestEvent() { chestType = pId, isFree = pFree });
        }

        private void initDailyCheckinData()
        {
            string data = ParserUtils.getTextContent(DAILY_REWARD_PATH, true);
            DailyRewardDataParse[] parsedData = JsonHelper.getJsonArray<DailyRewardDataParse>(data);
            for (int i = 0; i < parsedData.Length; i++)
            {
                DailyRewardData dailyRewardData = DailyRewardData.Create(parsedData[i]);
                mDailyRewards.addData(dailyRewardData);
            }
            RGame.getInstance().getEventDispatcher().addListener<EndOfDayEvent>(onEndOfDay);
        }

        /// <summary>
        /// A skipped day clears the claims of the current kind, unless that kind is 0, before the
        /// usual refresh and the reopening of claims.
        /// </summary>
        private void onEndOfDay(EndOfDayEvent e)
        {
            if (e.skipDay && currentCheckinRewardKind != 0)
            {
                resetCheckinRewards(currentCheckinRewardKind);
            }

            checkCheckinRewards();
            setNewDay();
        }

        /// <summary>
        /// Returns the claimed row with the highest id, which treats row ids as increasing along
        /// the check-in sequence; returns null when nothing is claimed.
        /// </summary>
        private DailyRewardData getLastClaimedCheckinReward()
        {
            int lastId = -1;
            for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++)
            {
                DailyRewardData temp = mDailyRewards.getDataByIndex<DailyRewardData>(i);
                if (temp.claimed && temp.getId() > lastId)
                {
                    lastId = temp.getId();
                }
            }

            if (lastId > -1)
            {
                return mDailyRewards.getDataById<DailyRewardData>(lastId);
            }

            return null;
        }

        /// <summary>
        /// With nothing claimed it returns the row at index 0. Otherwise it returns the first
        /// unclaimed row whose id is above the last claimed id, or null when no such row exists.
        /// </summary>
        private DailyRewardData getNextCheckinReward()
        {
            DailyRewardData lastReward = getLastClaimedCheckinReward();
            // return circle1 day 1
            for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++)
            {
                DailyRewardData temp = mDailyRewards.getDataByIndex<DailyRewardData>(i);
                if (lastReward == null)
                {
                    return temp;
                }
                else if (!temp.claimed && temp.getId() > lastReward.getId())
                {
                    return temp;
                }
            }

            return null;
        }

        private void onStageChanged(StageChangeEvent e)
        {
            if (LogicGeneral.checkDailyGiftCondition() && claimableCheckinReward && onHasNewCheckinReward != null)
            {
                onHasNewCheckinReward();
            }
        }

        private void resetCheckinRewards(int pRewardKind)
        {
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                if (data.rewardKind == pRewardKind)
                {
                    data.claimed = false;
                }
            }
            save();
        }

        private void checkCheckinRewards()
        {
            DailyRewardData lastReward = getLastClaimedCheckinReward();
            if (lastReward != null)
            {
                currentCheckinRewardKind = lastReward.rewardKind;
                // Example: a last claimed row of kind 0, day 7 switches to kind 1 and clears the
                // kind 1 claims; kind 1, day 7 stays kind 1 and clears its own claims. Any other
                // kind is kept as it is.
                if (lastReward.day >= 7 && (lastReward.rewardKind == 1 || lastReward.rewardKind == 0))
                {
                    currentCheckinRewardKind = 1;
                    resetCheckinRewards(currentCheckinRewardKind);
                }
            }
            save();
        }
    }
}
