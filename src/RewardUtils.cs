/*
 * Gives codes of ID second names and adds no values of its own, so each constant equals its ID
 * counterpart and any change to a value belongs in ID. Two other types share these values:
 * RewardType repeats some of them, and eCasinoRewardType takes its values from here.
 */
namespace IdleDefense
{
    /// <summary>
    /// Reward type codes as the reward tables and switch cases use them (the REWARD_TYPE codes of
    /// ID), plus the reward ids of chests and power-ups.
    /// </summary>
    public class RewardUtils
    {
        /// <summary>
        /// Equal to RewardType.GEM, since both read ID.REWARD_TYPE_GEM.
        /// </summary>
        public const int C_BONUS_GEM = ID.REWARD_TYPE_GEM;
        public const int C_BONUS_GOLD = ID.REWARD_TYPE_GOLD;
        public const int C_BONUS_ITEM = ID.REWARD_TYPE_ITEM;
        public const int C_BONUS_HERO_NOMAL = ID.REWARD_TYPE_NORMAL_CARD;
        public const int C_BONUS_HERO_RARE = ID.REWARD_TYPE_RARE_CARD;
        public const int C_BONUS_HERO_EPIC = ID.REWARD_TYPE_EPIC_CARD;
        public const int C_BONUS_HERO_NOMAL_RE = ID.REWARD_TYPE_CARDS;
        public const int C_BONUS_SPEED_UP = ID.REWARD_TYPE_POWER_UP;
        public const int C_BONUS_RUNE = ID.REWARD_TYPE_RUNE;
        public const int C_BONUS_CHEST_WORLD = ID.REWARD_TYPE_CHEST;
        /// <summary>
        /// eCasinoRewardType.GOLD takes this offline gold code, while its OFFLINE_GOLD takes
        /// RewardType.GOLD.
        /// </summary>
        public const int C_BONUS_GOLD_OFF = ID.REWARD_TYPE_OFFLINE_GOLD;
        public const int C_BONUS_HERO_ACT = ID.REWARD_TYPE_ACTIVE_CARD;
        public const int C_BONUS_LUCKY_SPIN = ID.REWARD_TYPE_FREE_SPIN;
        /// <summary>
        /// Holds the power-up duration reward code of ID.
        /// </summary>
        public const int C_BONUS_POWER_UP_DODGE = ID.REWARD_TYPE_POWER_UP_DURATION;
        public const int C_BONUS_GOLD_WAVE = ID.REWARD_TYPE_X_GOLD_CURRENT_WAVE;
        public const int C_BONUS_HERO_NOMAL_UN = ID.REWARD_TYPE_UNLOCK_CARD;
        /// <summary>
        /// Equal to RewardType.SILO_UPGRADE.
        /// </summary>
        public const int C_BONUS_SILO = ID.REWARD_TYPE_UPGRADE_SILO;
        public const int C_BONUS_UNLOCK_BOSS = ID.REWARD_TYPE_UNLOCK_BIG_BOSS;
        public const int C_BONUS_ADD_MORE_ARTIFACT = ID.REWARD_TYPE_ARTIFACT_SLOT;
        public const int C_BONUS_ADD_MORE_TICKET = ID.REWARD_TYPE_TICKET;
        public const int C_BONUS_CRYSTAL = ID.REWARD_TYPE_CRYSTAL;

        /// <summary>
        /// The same chest ids as eChestType WOODEN, SILVER and GOLDEN, in that order.
        /// </summary>
        public const int C_CHEST_WORLD = ID.ID_CHEST_0;
        public const int C_CHEST_EPIC = ID.ID_CHEST_1;
        public const int C_CHEST_DAILY = ID.ID_CHEST_2;

        /// <summary>
        /// Holds the speed power-up type of ID.
        /// </summary>
        public const int C_POWER_UP_DODGE = ID.TYPE_POWER_UP_SPEED;
        public const int C_POWER_UP_AUTO = ID.TYPE_POWER_UP_AUTO_SKILL;
        public const int C_POWER_UP_DAMAGE = ID.TYPE_POWER_UP_BONUS_DMG;
        public const int C_POWER_UP_GOLD = ID.TYPE_POWER_UP_OFFLINE_GOLD;
    }
}
