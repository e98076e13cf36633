/*
 * Represents a limited-time purchase pack with a purchase cap and a list of reward rows. create
 * copies a parsed pack record into a new instance, and the reward rows are attached to its rewards
 * list later by whoever loads them. checkExpiration treats the pack as expired when there is no
 * server time or the cap is reached. Otherwise it restarts the active window once more than
 * refreshAfterDay days have passed, and falls back to the inherited remaining-time check.
 * onPurchased collects every reward row and keeps the results for display.
 */
using System;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// A plain record filled from JSON; packId links each row to the LimitedPackData whose rewards
    /// list receives it.
    /// </summary>
    [Serializable]
    public class LimitedPackRewardDataParse
    {
        public int id;
        public int packId;
        public int rewardType;
        public float rewardAmount;
        public int rewardId;
        public float bonusAmount;
    }

    public class LimitedPackData : IAPItem
    {
        public int idName;
        public int type;
        public int refreshAfterDay;
        public int maxBuy;

        /// <summary>
        /// create makes this list empty, and onPurchased loops over it, so it must exist before a
        /// purchase is handled.
        /// </summary>
        internal List<LimitedPackRewardDataParse> rewards;
        internal List<RewardWillShow> rewardsWillShow;

        public LimitedPackData(int pId) : base(pId)
        {
        }

        public override bool checkExpiration(DateTime? pCurServerTime)
        {
            if (!pCurServerTime.HasValue)
            {
                return true;
            }

            if (buyCount >= maxBuy)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(activeTime))
            {
                DateTime parsedTime = pCurServerTime.Value;
                // If activeTime cannot be parsed, TryParse sets parsedTime to the default
                // DateTime, so the elapsed span becomes huge and the window is restarted below.
                DateTime.TryParse(activeTime, out parsedTime);
                double expiredSeconds = (pCurServerTime.Value - parsedTime).TotalDays;
                // The value compared here is in days: with refreshAfterDay 3 and an activeTime
                // four days old, 4 > 3, so activeTime becomes the current time and the pack is
                // live again.
                if (expiredSeconds > refreshAfterDay)
                {
                    activeTime = pCurServerTime.ToString();
                    return false;
                }
                else
                {
                    expiredSeconds = getLeftTimeExpiration(pCurServerTime.Value);
                    if (expiredSeconds <= 0)
                    {
                        return true;
                    }
                }
            }
            else
            {
                activeTime = pCurServerTime.ToString();
            }

            return false;
        }

        public override void onPurchased()
        {
            base.onPurchased();

            rewardsWillShow = new List<RewardWillShow>();

            for (int i = 0; i < rewards.Count; i++)
            {
                RewardWillShow reward = LogicGeneral.collectRewardsFixedFX(rewards[i].rewardType, rewards[i].rewardAmount, rewards[i].rewardId, false);
                rewardsWillShow.Add(reward);
            }
        }

        public static LimitedPackData create(LimitedPackDataParse pFromData)
        {
            LimitedPackData data = new LimitedPackData(pFromData.id);
            data.rewards = new List<LimitedPackRewardDataParse>();
            data.idName = pFromData.idName;
            data.currencyType = pFromData.currencyType;
            data.defaultPrice = pFromData.price;
            data.visible = pFromData.visible;
            data.iconName = pFromData.iconName;
            data.type = pFromData.type;
            data.duration = pFromData.duration;
            data.refreshAfterDay = pFromData.refreshAfterDay;
            data.maxBuy = pFromData.maxBuy;
            data.triggerCondition = pFromData.triggerCondition;
            data.valueToTrigger = pFromData.valueToTrigger;
            data.iapPackage = pFromData.androidPackage;
            data.mDisplayPrice = string.Format("{0}{1}", data.defaultPrice, "$");
            return data;
        }
    }
}
