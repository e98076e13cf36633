/*
 * Holds one roulette slot's reward definition and weight, set through init, and loads the slot's
 * icon on first request, caching it for later calls.
 */
using UnityEngine;

namespace IdleDefense
{
    public class RouletteStaticData
    {
        /// <summary>
        /// Re-exports the bonus hero constants from RewardUtils so roulette code can use them
        /// through this class.
        /// </summary>
        public const int C_BONUS_HERO_NOMAL = RewardUtils.C_BONUS_HERO_NOMAL;
        public const int C_BONUS_HERO_RARE = RewardUtils.C_BONUS_HERO_RARE;
        public const int C_BONUS_HERO_EPIC = RewardUtils.C_BONUS_HERO_EPIC;

        public int id;
        public string name;
        public int rewardType;
        public int rewardId;
        public int rewardAmount;
        public float rate;

        private Sprite mSprite;

        public void init(int pId, string pName, int pRewardType, int pRwardId, int pAmount, float pRate)
        {
            id = pId;
            name = pName;
            rewardType = pRewardType;
            rewardId = pRwardId;
            rewardAmount = pAmount;
            rate = pRate;
        }

        public Sprite getIcon()
        {
            if (mSprite != null)
            {
                return mSprite;
            }

            mSprite = LogicGeneral.getRewardIcon(rewardType, rewardId);
            return mSprite;
        }
    }
}
