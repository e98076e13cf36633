/*
 * Tracks a collectible card's copies and rank, where rank 0 means locked and each rank-up consumes
 * a growing number of copies. collectCard adds copies and loops through as many rank-ups as they
 * pay for. It calls onRankUp on each step and refreshAttributes once at the end. Both values are
 * persisted as sub-data next to what UpgradableData stores. A card unlocks through a zero wave
 * requirement (applied in setWaveToUnlock and after load), through checkToUnlock when a positive
 * wave threshold is reached, or through unlock.
 */
using ralderix;

namespace IdleDefense
{
    public class CardData : UpgradableData
    {
        /// <summary>
        /// Sub-data ids for the two values this class persists.
        /// </summary>
        private const int ID_CARD_COLLECTD = 2;

        private const int ID_CARD_RANK = 3;

        /// <summary>
        /// Fired by setEquipped only when the equipped state actually changes.
        /// </summary>
        public OnEquippedDelegate onEquipped;

        private int mNameKey;

        private int mCardType;

        private LongData mCurrentCollected;

        private IntegerData mCurrentRank;

        private int mWaveToUnlock;

        private bool mEquipped;

        private int mRarity;

        public delegate void OnEquippedDelegate();

        public CardData(int pId) : base(pId)
        {
            this.mCurrentCollected = base.addData<LongData>(LongData.create(ID_CARD_COLLECTD));
            this.mCurrentRank = base.addData<IntegerData>(IntegerData.create(ID_CARD_RANK, 0));
        }

        public int getCardType()
        {
            return this.mCardType;
        }

        public CardData setCardType(int pCardType)
        {
            this.mCardType = pCardType;
            return this;
        }

        public int getWaveToUnlock()
        {
            return this.mWaveToUnlock;
        }

        public CardData setWaveToUnlock(int pWave)
        {
            this.mWaveToUnlock = pWave;
            this.checkAutoUnlock();
            return this;
        }

        public long getCardCollected()
        {
            return this.mCurrentCollected.getValue();
        }

        public int getCurrentRank()
        {
            return this.mCurrentRank.getValue();
        }

        public string getName()
        {
            return Lang.get(this.mNameKey);
        }

        public int getRarity()
        {
            return this.mRarity;
        }

        /// <summary>
        /// Rarity 0, 1 and 2 map to names, and any other value gives an empty string.
        /// </summary>
        public string getRarityName()
        {
            if (this.mRarity == 0)
            {
                return "Normal";
            }
            if (this.mRarity == 1)
            {
                return "Rare";
            }
            if (this.mRarity == 2)
            {
                return "Epic";
            }
            return string.Empty;
        }

        public void setRarity(int pRarity)
        {
            this.mRarity = pRarity;
        }

        public float getCollectedProgress()
        {
            long nextTarget = this.getNextTarget();
            // Fraction of the copies needed for the next rank. Returns 1 when the target is zero
            // or less.
            return (nextTarget > 0L) ? (this.getCardCollected() * 1f / (float)this.getNextTarget()) : 1f;
        }

        public string getCardCollectStatus()
        {
            return Utils.formatString("{0}/{1}", new object[]
            {
                this.getCardCollected(),
                this.getNextTarget()
            });
        }

        public long getNextTarget()
        {
            return this.getNextTargetOfRank(this.getCurrentRank());
        }

        /// <summary>
        /// Copies needed to leave a rank: 5 * 1.5^(rank-1), truncated, with ranks below 1 treated
        /// as 1. Rank 1 needs 5, rank 2 needs 7, rank 3 needs 11 and rank 4 needs 16.
        /// </summary>
        public int getNextTargetOfRank(int rank)
        {
            if (rank <= 0)
            {
                rank = 1;
            }
            return (int)(5f * MathUtils.pow(1.5f, rank - 1));
        }

        public CardData setEquipped(bool pEquipped)
        {
            if (this.isEquipped() != pEquipped)
            {
                this.mEquipped = pEquipped;
                if (this.onEquipped != null)
                {
                    this.onEquipped();
                }
            }
            return this;
        }

        public bool isEquipped()
        {
            return this.mEquipped;
        }

        /// <summary>
        /// Re-applies the zero-wave auto-unlock after loading, because the loaded rank may be 0.
        /// </summary>
        public override void load()
        {
            base.load();
            this.checkAutoUnlock();
        }

        /// <summary>
        /// Example: at rank 1 with 3 copies, adding 10 gives 13. Then 5 are spent to reach rank 2
        /// and 7 to reach rank 3, leaving 1 copy, because rank 3 needs 11.
        /// </summary>
        public virtual void collectCard(long pQuantity)
        {
            this.mCurrentCollected.addValue(pQuantity);
            int num = this.getCurrentRank();
            if (num <= 0)
            {
                num = 0;
            }
            bool flag = false;
            long num2 = this.getNextTargetOfRank(num);
            while (this.getCardCollected() >= num2)
            {
                this.mCurrentCollected.addValue(-num2);
                num++;
                num2 = this.getNextTargetOfRank(num);
                flag = (flag || num != this.getCurrentRank());
                this.mCurrentRank.setValue(num);
                this.onRankUp();
            }
            // refreshAttributes runs once after all the rank-ups rather than on each step.
            if (flag)
            {
                this.refreshAttributes();
            }
            // Saved explicitly so that the new count and rank persist at once.
            this.mCurrentCollected.save();
            this.mCurrentRank.save();
        }

        protected virtual void onRankUp()
        {
        }

        public virtual bool isUnlocked()
        {
            return this.mCurrentRank.getValue() > 0;
        }

        protected void init(int pNameKey)
        {
            this.mNameKey = pNameKey;
        }

        /// <summary>
        /// Sets rank 1 and saves when the wave threshold is positive and reached. Returns true
        /// whenever the threshold is met, even if the card was already unlocked. A threshold of 0
        /// never matches here.
        /// </summary>
        public bool checkToUnlock(long pCurrentWave)
        {
            if (pCurrentWave >= this.mWaveToUnlock && this.mWaveToUnlock > 0)
            {
                if (this.getCurrentRank() <= 0)
                {
                    this.mCurrentRank.setValue(1);
                    this.mCurrentRank.save();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets rank 1 without an explicit save, unlike checkToUnlock.
        /// </summary>
        public virtual void unlock()
        {
            if (!this.isUnlocked())
            {
                this.setCurrentRank(1);
            }
        }

        public void setCurrentRank(int value)
        {
            this.mCurrentRank.setValue(value);
        }

        /// <summary>
        /// A zero wave requirement means the card is unlocked from the start. The rank is raised to
        /// at least 1 but is not saved here.
        /// </summary>
        private void checkAutoUnlock()
        {
            if (this.mWaveToUnlock == 0)
            {
                this.mCurrentRank.setValue(MathUtils.max(this.getCurrentRank(), 1));
            }
        }
    }
}
