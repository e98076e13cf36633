/*
 * Keeps shared play settings in one instance: game speed, the auto skill and auto upgrade flags,
 * bonus damage, gold drop boost and pick-up gold buff. getInstance creates that instance on its
 * first call and returns the same one after that; setters change it in place.
 */
using UnityEngine;

namespace IdleDefense
{
    public class GameProperties
    {
        float mGameSpeed = 1;

        private bool mAutoSkill;

        private int mBonusDamage;

        private static GameProperties mInstance;

        private bool mAutoUpgrade;

        private int mBoostGoldDrop;

        /// <summary>
        /// Starts at 100, while bonus damage and gold drop boost start at 0 and game speed starts
        /// at 1.
        /// </summary>
        private int mPickUpGoldBuff = 100;

        public static GameProperties getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new GameProperties();
            }

            return mInstance;
        }

        /// <summary>
        /// Returns this so that calls can be chained.
        /// </summary>
        public GameProperties setGameSpeed(float pGameSpeed)
        {
            this.mGameSpeed = pGameSpeed;
            return this;
        }

        public float getGameSpeed()
        {
            return this.mGameSpeed;
        }

        /// <summary>
        /// Scales Unity's frame time by the game speed. At speed 2, a 0.016 s frame yields 0.032 s.
        /// </summary>
        public float getGameTimeDelta()
        {
            return getGameSpeed() * Time.deltaTime;
        }

        /// <summary>
        /// Sets both auto flags together. A later setAutoUpgrade call can make them differ again.
        /// </summary>
        public GameProperties setAutoPlay(bool pAutoPlay)
        {
            this.mAutoSkill = pAutoPlay;
            this.mAutoUpgrade = pAutoPlay;
            return this;
        }

        public bool isAutoSkill()
        {
            return mAutoSkill;
        }

        public void setBonusDamage(int pBonusDamage)
        {
            this.mBonusDamage = pBonusDamage;
        }

        public void setBoostGoldDrop(int pvalue)
        {
            this.mBoostGoldDrop = pvalue;
        }

        public int getBonusDamage()
        {
            return mBonusDamage;
        }

        public void setAutoUpgrade(bool pValue)
        {
            this.mAutoUpgrade = pValue;
        }

        public bool isAutoUpgrade()
        {
            return mAutoUpgrade;
        }

        public int getBoostGoldDrop()
        {
            return mBoostGoldDrop;
        }

        public int getPickUpGoldBuff()
        {
            return mPickUpGoldBuff;
        }

        public void setPickUpGoldBuff(int pValue)
        {
            mPickUpGoldBuff = pValue;
        }
    }
}
