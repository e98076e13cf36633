/*
 * Tracks each boss's progress through a staged fight and decides which stage rewards are earned
 * and paid. BossFightManager builds one BossFightInfo per boss unit and holds the reward table
 * parsed from JSON. Each BossFightInfo persists its unlock flag, remaining HP, current stage, win
 * count, queued reward stages, a daily cooldown and the highest stage passed. Fight progress
 * arrives through setRemainBossHp and onHpBarEmpty, which advance stages and queue rewards that
 * collectReward later pays out. The cooldown's finish handler calls resetBoss to start the boss
 * over, and BossReward picks first-win or repeat rewards per stage from the stored highest stage.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Holds one BossFightInfo per unit of the boss group, in group order, and loads the reward
    /// table from Data/BossRewards.
    /// </summary>
    public class BossFightManager : DataGroup
    {
        /// <summary>
        /// Sub-data id of the group that holds the BossFightInfo entries.
        /// </summary>
        private const int ID_INFO = 0;

        private DataGroup mInfoGroup;

        private BossFightInfo mCurrentBossFight;

        private BossRewardList mBossRewardList;

        public BossFightManager(int pId, UnitGroup pBossGroup) : base(pId)
        {
            // Each info's id equals its index in the boss group, so getBossFightInfoById and
            // getBossFightInfoByIndex take the same numbers. unlockBoss instead matches on the
            // character id.
            this.mInfoGroup = base.addData<DataGroup>(DataGroup.create(0));
            int totalUnit = pBossGroup.getTotalUnit();
            for (int i = 0; i < totalUnit; i++)
            {
                this.mInfoGroup.addData<BossFightInfo>(new BossFightInfo(i, this, pBossGroup.getUnitByIndex(i)));
            }
            // JsonUtility fills public fields, so the JSON keys must match the field names data,
            // mId, mFirstWinReward, mNextWinReward and the fields of Reward.
            this.mBossRewardList = JsonUtility.FromJson<BossRewardList>(ParserUtils.getTextContent("Data/BossRewards", true));
        }

        public BossFightInfo getBossFightInfoByIndex(int pIndex)
        {
            return this.mInfoGroup.getDataByIndex<BossFightInfo>(pIndex);
        }

        public BossFightInfo getBossFightInfoById(int pBossId)
        {
            return this.mInfoGroup.getDataById<BossFightInfo>(pBossId);
        }

        public void setCurrentBossFight(BossFightInfo pBossFight)
        {
            this.mCurrentBossFight = pBossFight;
        }

        public BossFightInfo getCurrentBossFight()
        {
            return this.mCurrentBossFight;
        }

        public BossReward getRewardById(int pId)
        {
            return this.mBossRewardList.getRewardById(pId);
        }

        public int getTotalUnits()
        {
            return this.mInfoGroup.size();
        }

        /// <summary>
        /// Returns the first boss in group order that has queued reward stages, or null if none
        /// does.
        /// </summary>
        public BossFightInfo getUnclaimReward()
        {
            int num = this.mInfoGroup.size();
            for (int i = 0; i < num; i++)
            {
                BossFightInfo bossFightInfoByIndex = this.getBossFightInfoByIndex(i);
                if (bossFightInfoByIndex.hasReward())
                {
                    return bossFightInfoByIndex;
                }
            }
            return null;
        }

        public void unlockBoss(int pId)
        {
            int num = this.mInfoGroup.size();
            for (int i = 0; i < num; i++)
            {
                BossFightInfo bossFightInfoByIndex = this.getBossFightInfoByIndex(i);
                if (bossFightInfoByIndex.getCharacterData().getId() == pId)
                {
                    bossFightInfoByIndex.unlock();
                    break;
                }
            }
        }
    }

    public class BossFightInfo : DataGroup
    {
        /// <summary>
        /// One day in seconds. This is the length the cooldown restarts with.
        /// </summary>
        private const int RESET_SECONDS = 86400;

        private const int ID_UNLOCKED = 0;

        private const int ID_REMAIN_HP = 1;

        private const int ID_WIN_COUNT = 2;

        private const int ID_STAGE_INDEX = 3;

        private const int ID_REWARD = 4;

        private const int ID_COOL_DOWN = 5;

        private const int ID_MAX_STAGE_REACHED = 6;

        private BoolData mUnlocked;

        private StringData mRemainBossHp;

        private IntegerData mWinCount;

        private IntegerData mStageIndex;

        /// <summary>
        /// Stage indices whose rewards were earned but not yet collected.
        /// </summary>
        private IntArrayString mReceivedReward;

        private TimerTask mCooldownTask;

        /// <summary>
        /// Highest stage index passed before a reset, or -1 once the boss has been beaten.
        /// BossReward reads a negative value as meaning repeat rewards for every entry.
        /// </summary>
        private IntegerData mMaxStagePassed;

        private CharacterData mCharacterData;

        private BossFightManager mBossFightManager;

        /// <summary>
        /// Snapshot taken by resetBoss so that calcTotalDamage can report the cycle that just
        /// ended. setRemainBossHp overwrites it and sets the stage snapshot back to -1, which means
        /// the current stage is used.
        /// </summary>
        private string mLastBossHpBeforeReset;

        private int mLastStageIndexBeforeReset = -1;

        public BossFightInfo(int pId, BossFightManager pManager, CharacterData pCharacterData) : base(pId)
        {
            this.mUnlocked = base.addData<BoolData>(BoolData.create(0, pCharacterData.isUnlocked()));
            this.mRemainBossHp = base.addData<StringData>(StringData.create(1));
            this.mWinCount = base.addData<IntegerData>(IntegerData.create(2));
            this.mStageIndex = base.addData<IntegerData>(IntegerData.create(3));
            this.mReceivedReward = base.addData<IntArrayString>(IntArrayString.create(4, -1));
            this.mCooldownTask = base.addData<TimerTask>(TimerTask.createTask(5));
            this.mMaxStagePassed = base.addData<IntegerData>(IntegerData.create(6));
            // When the cooldown ends, the boss is reset. The timer restarts for the Value of the
            // pair from calcModSeconds, or for a full 86400 seconds when that Value is zero or
            // less.
            this.mCooldownTask.setTaskFinishListener(delegate(TimerTask task, long secondsRemain)
            {
                KeyValuePair<int, long> keyValuePair = Utils.calcModSeconds(86400L, secondsRemain);
                this.resetBoss();
                this.mCooldownTask.start((keyValuePair.Value <= 0L) ? 86400L : keyValuePair.Value);
            });
            this.mCharacterData = pCharacterData;
            this.mBossFightManager = pManager;
        }

        /// <summary>
        /// Win count is kept. After any win the highest stage becomes -1; otherwise it is raised to
        /// the stage reached. Stage, HP and queued rewards are then cleared, which drops any
        /// rewards not yet collected, and the group is saved.
        /// </summary>
        public void resetBoss()
        {
            if (this.mWinCount.getValue() > 0)
            {
                this.mMaxStagePassed.setValue(-1);
            }
            else if (this.mMaxStagePassed.getValue() < this.mStageIndex.getValue())
            {
                this.mMaxStagePassed.setValue(this.mStageIndex.getValue());
            }
            this.mLastStageIndexBeforeReset = this.mStageIndex.getValue();
            this.mStageIndex.setValue(0);
            this.mLastBossHpBeforeReset = this.mRemainBossHp.getValue();
            // The percentage methods read an empty HP string as the full HP of the current stage.
            this.mRemainBossHp.setValue(string.Empty);
            this.mReceivedReward.clearValue();
            this.save();
        }

        public void setRemainBossHp(string pHp)
        {
            this.mLastBossHpBeforeReset = pHp;
            this.mLastStageIndexBeforeReset = -1;
            this.mRemainBossHp.setValue(pHp);
        }

        public string getRemainBossHp()
        {
            return this.mRemainBossHp.getValue();
        }

        public string getLastRemainBossHp()
        {
            // mLastBossHpBeforeReset is null until resetBoss or setRemainBossHp first runs, and
            // until then the live value is returned.
            return (this.mLastBossHpBeforeReset == null) ? this.getRemainBossHp() : this.mLastBossHpBeforeReset;
        }

        public CharacterData getCharacterData()
        {
            return this.mCharacterData;
        }

        public bool isUnlocked()
        {
            return this.mUnlocked.getValue();
        }

        public int getStageIndex()
        {
            return this.mStageIndex.getValue();
        }

        /// <summary>
        /// Integer division, then floor. Example: max stage 24 at stage 3 leaves 21 stages, which
        /// display as 4.
        /// </summary>
        public int getRemainStageDisplay()
        {
            return MathUtils.floorToInt(this.getRemainStage() / 5);
        }

        public int getRemainStage()
        {
            // Stage indices run from 0 to getMaxBossStage inclusive.
            return this.getCharacterData().getMaxBossStage() - this.getStageIndex();
        }

        public int getWinCount()
        {
            return this.mWinCount.getValue();
        }

        /// <summary>
        /// True when the reward list chosen by mMaxStagePassed holds an entry whose stage equals
        /// pStageIndex + 1.
        /// </summary>
        public bool hasReward(int pStageIndex)
        {
            BossReward rewardById = this.mBossFightManager.getRewardById(this.getCharacterData().getId());
            return rewardById.hasReward(pStageIndex, this.mMaxStagePassed.getValue());
        }

        public List<Reward> getAllRewards()
        {
            BossReward rewardById = this.mBossFightManager.getRewardById(this.getCharacterData().getId());
            return rewardById.getRewardList(this.mMaxStagePassed.getValue());
        }

        /// <summary>
        /// Unlike hasReward, this compares pStage directly with each entry's stage. It picks the
        /// list by win count rather than by highest stage, and returns -1 when no entry matches.
        /// </summary>
        public int getIndexOfStage(int pStage)
        {
            BossReward rewardById = this.mBossFightManager.getRewardById(this.getCharacterData().getId());
            if (this.mWinCount.getValue() > 0)
            {
                for (int i = 0; i < rewardById.mNextWinReward.Count; i++)
                {
                    if (rewardById.mNextWinReward[i].stage == pStage)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int j = 0; j < rewardById.mFirstWinReward.Count; j++)
                {
                    if (rewardById.mFirstWinReward[j].stage == pStage)
                    {
                        return j;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Queues the current stage's reward if one exists. If the stage is not the last, it
        /// advances and returns true. On the last stage it counts a win and returns false, leaving
        /// the stage index at the maximum.
        /// </summary>
        public bool onHpBarEmpty()
        {
            if (this.hasReward(this.getStageIndex()))
            {
                this.mReceivedReward.addValue(this.getStageIndex());
            }
            if (this.getStageIndex() < this.getCharacterData().getMaxBossStage())
            {
                this.mStageIndex.setValue(this.getStageIndex() + 1);
                this.save();
                return true;
            }
            this.mWinCount.addValue(1);
            this.save();
            return false;
        }

        /// <summary>
        /// Rebuilds the boss's combat stats for its current stage at level 1. Calling setDamage on
        /// the first attack also refreshes that attack's crit damage.
        /// </summary>
        public void refreshBossData()
        {
            CharacterData charData = this.getCharacterData();
            charData.setLevel(1);
            charData.setHp(charData.getBossHP(this.getStageIndex()));
            charData.getAttackAbility()[0].setDamage(charData.getBossAtk(this.getStageIndex()));
        }

        /// <summary>
        /// Each stage is an equal slice of 100/(max+1). Example: max 4 gives 20 per stage, so at
        /// stage 1 with half its HP left the result is 3*20 + 50*20/100 = 70. An empty string gives
        /// 100 and "0" gives 0.
        /// </summary>
        public float calcGlobalRemainHpPercentage()
        {
            string remainBossHp = this.getRemainBossHp();
            if (remainBossHp.Length <= 0)
            {
                return 100f;
            }
            if (remainBossHp == "0")
            {
                return 0f;
            }
            CharacterData charData = this.getCharacterData();
            int stageIndex = this.getStageIndex();
            float num = 100f / (charData.getMaxBossStage() + 1);
            float num2 = (charData.getMaxBossStage() - stageIndex) * num;
            BigNumberAlpha rhs = charData.getBossHP(this.getStageIndex());
            BigNumberAlpha lhs = BigNumberAlpha.Create(remainBossHp);
            // The current stage's remaining HP as a whole percent, floored at 0.
            int num3 = MathUtils.max(0, (lhs * 100f / rhs).ToInt());
            return num2 + num3 * num / 100f;
        }

        public float calcCurrentHpPercentage()
        {
            string remainBossHp = this.getRemainBossHp();
            if (remainBossHp.Length <= 0)
            {
                return 100f;
            }
            if (remainBossHp == "0")
            {
                return 0f;
            }
            BigNumberAlpha rhs = this.getCharacterData().getBossHP(this.getStageIndex());
            BigNumberAlpha lhs = BigNumberAlpha.Create(remainBossHp);
            return MathUtils.max(0, (lhs * 100f / rhs).ToInt());
        }

        public bool isCanFight()
        {
            return this.isUnlocked() && this.getRemainBossHp() != "0";
        }

        public bool hasReward()
        {
            return this.mReceivedReward.getTotalValues() > 0;
        }

        /// <summary>
        /// Each non-negative queued stage is looked up in the list chosen by mMaxStagePassed. The
        /// first collectRewards call turns it into a RewardWillShow. The queue is cleared before
        /// the second call applies the results. Returns the applied list, or null if nothing was
        /// queued or no entry resolved.
        /// </summary>
        public List<RewardWillShow> collectReward()
        {
            if (this.hasReward())
            {
                BossReward rewardById = this.mBossFightManager.getRewardById(this.mCharacterData.getId());
                List<int> list = this.mReceivedReward.listValues();
                List<RewardWillShow> list2 = new List<RewardWillShow>();
                for (int i = 0; i < list.Count; i++)
                {
                    int num = list[i];
                    if (num >= 0)
                    {
                        Reward rewardByStage = rewardById.getRewardByStage(num, this.mMaxStagePassed.getValue());
                        if (rewardByStage != null)
                        {
                            RewardWillShow rewardWillShow = LogicGeneral.collectRewards(rewardByStage.rewardType, rewardByStage.rewardAmount, rewardByStage.rewardId, true, null, false, true);
                            if (rewardWillShow != null)
                            {
                                list2.Add(rewardWillShow);
                            }
                        }
                    }
                }
                this.mReceivedReward.clearValue();
                int count = list2.Count;
                if (count > 0)
                {
                    for (int j = 0; j < count; j++)
                    {
                        LogicGeneral.collectRewards(list2[j], true, null, false);
                    }
                    return list2;
                }
            }
            return null;
        }

        /// <summary>
        /// Damage dealt in the last cycle, as a formatted string. For "0" it is the sum of every
        /// stage's HP. Otherwise it is the current stage's HP minus what remains, plus the HP of
        /// all earlier stages. Example: stage HPs of 100, 200 and 400, at stage 2 with 150 left,
        /// give 250 + 300 = 550.
        /// </summary>
        public string calcTotalDamage()
        {
            string lastRemainBossHp = this.getLastRemainBossHp();
            if (lastRemainBossHp.Length <= 0)
            {
                return "0";
            }
            if (lastRemainBossHp == "0")
            {
                CharacterData charData = this.getCharacterData();
                int maxBossStage = charData.getMaxBossStage();
                BigNumberAlpha bigNumberAlpha = new BigNumberAlpha();
                for (int i = 0; i <= maxBossStage; i++)
                {
                    bigNumberAlpha += charData.getBossHP(i);
                }
                return bigNumberAlpha.GetKKKString();
            }
            CharacterData charData2 = this.getCharacterData();
            // Prefers the stage saved by resetBoss, because the live stage index is already 0
            // after a reset.
            int stageIndex = (this.mLastStageIndexBeforeReset < 0) ? this.getStageIndex() : this.mLastStageIndexBeforeReset;
            int maxBossStage2 = charData2.getMaxBossStage();
            BigNumberAlpha bigNumberAlpha2 = charData2.getBossHP(stageIndex) - BigNumberAlpha.Create(lastRemainBossHp);
            for (int j = 0; j < stageIndex; j++)
            {
                bigNumberAlpha2 += charData2.getBossHP(j);
            }
            return bigNumberAlpha2.GetKKKString();
        }

        /// <summary>
        /// Persists the unlock flag and starts the daily cycle if the timer is idle.
        /// </summary>
        public void unlock()
        {
            this.mUnlocked.setValue(true);
            if (!this.mCooldownTask.isRunning())
            {
                this.mCooldownTask.start(86400L);
            }
        }

        public long getSecondsTilReset()
        {
            return this.mCooldownTask.getRemainSeconds();
        }

        /// <summary>
        /// After base loading, stored HP above the current stage's full HP is clamped down to it.
        /// An unlocked boss whose timer is not running gets its cooldown restarted.
        /// </summary>
        public override void load()
        {
            base.load();
            string value = this.mRemainBossHp.getValue();
            if (value.Length > 0)
            {
                BigNumberAlpha bigNumberAlpha = this.getCharacterData().getBossHP(this.getStageIndex());
                if (BigNumberAlpha.Create(value).CompareTo(bigNumberAlpha) > 0)
                {
                    this.mRemainBossHp.setValue(bigNumberAlpha.ToString());
                }
            }
            if (this.isUnlocked() && !this.mCooldownTask.isRunning())
            {
                this.mCooldownTask.start(86400L);
            }
        }

        /// <summary>
        /// Ends the cooldown task through markFinished rather than calling resetBoss directly.
        /// </summary>
        public void reset()
        {
            this.mCooldownTask.markFinished();
        }
    }

    [Serializable]
    public class BossRewardList
    {
        public List<BossReward> data;

        public BossRewardList()
        {
        }

        /// <summary>
        /// Linear search by mId. Returns null when no entry matches.
        /// </summary>
        public BossReward getRewardById(int pId)
        {
            foreach (BossReward current in this.data)
            {
                if (current.mId == pId)
                {
                    return current;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class BossReward
    {
        public int mId;

        public List<Reward> mFirstWinReward;

        public List<Reward> mNextWinReward;

        public BossReward()
        {
        }

        /// <summary>
        /// A negative value returns the repeat-win list itself. Otherwise each index takes the
        /// repeat reward when pMaxStageReached is at least the first-win entry's stage, and the
        /// first-win reward when it is not, so both lists must line up by index. Example: first-win
        /// stages 5, 10 and 15 with 10 reached give repeat, repeat, first-win.
        /// </summary>
        public List<Reward> getRewardList(int pMaxStageReached)
        {
            if (pMaxStageReached < 0)
            {
                return this.mNextWinReward;
            }
            List<Reward> list = new List<Reward>();
            int num = this.mFirstWinReward.Count;
            for (int i = 0; i < num; i++)
            {
                Reward item = this.mFirstWinReward[i];
                if (pMaxStageReached >= item.stage)
                {
                    list.Add(this.mNextWinReward[i]);
                }
                else
                {
                    list.Add(this.mFirstWinReward[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Reward stages are one-based, so stage index 0 matches an entry whose stage is 1.
        /// </summary>
        public Reward getRewardByStage(int pStageIndex, int pMaxStageReached)
        {
            List<Reward> rewardList = this.getRewardList(pMaxStageReached);
            int count = rewardList.Count;
            for (int i = 0; i < count; i++)
            {
                if (rewardList[i].stage == pStageIndex + 1)
                {
                    return rewardList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// pWinCount is passed straight to getRewardList, which treats it as a highest-stage value.
        /// </summary>
        public bool hasReward(int pStageIndex, int pWinCount)
        {
            List<Reward> rewardList = this.getRewardList(pWinCount);
            int count = rewardList.Count;
            for (int i = 0; i < count; i++)
            {
                if (rewardList[i].stage == pStageIndex + 1)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [Serializable]
    public class Reward
    {
        /// <summary>
        /// One-based stage number, matched against stage index + 1.
        /// </summary>
        public int stage;

        public int rewardType;

        public int rewardId;

        public int rewardAmount;

        public Reward()
        {
        }
    }
}
