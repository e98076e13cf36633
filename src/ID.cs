/*
 * Defines integer codes for buffs, rarities, sizes, currencies, reward kinds, effects, allies,
 * enemies, enemy tiers, equipment slots, chests, power-ups, egg rewards, quests, achievements,
 * races, shop entries, pack types and triggers. Each group has its own numbering, and many groups
 * reuse the same small values starting at 0 or 1. A code therefore means something only alongside
 * the group it belongs to. Nothing here is computed; the class only gives names to numbers.
 */
using UnityEngine;

namespace IdleDefense
{
    public class ID
    {
        /// <summary>
        /// Rarity codes run from 0 to 2 in rising order. The daily offer costs in GameConstants
        /// follow the same normal, rare, epic order.
        /// </summary>
        public const int RARITY_NORMAL = 0;
        public const int RARITY_RARE = 1;
        public const int RARITY_EPIC = 2;
        /// <summary>
        /// Buff codes fill 0 to 28 with no gaps. A new buff numbered 29 keeps that run unbroken.
        /// </summary>
        public const int BUFF_UNIT_DMG = 0;
        public const int BUFF_BOUNTY = 1;
        public const int BUFF_CRIT_CHANCE = 2;
        public const int BUFF_CRIT_DMG = 3;
        public const int BUFF_UNIT_HP = 4;
        public const int BUFF_ATTACK_SPEED = 5;
        public const int BUFF_BOSS_BOUNTY = 6;
        public const int BUFF_REVIVAL_TIME = 7;
        public const int BUFF_PRESTIGE_REWARD = 8;
        public const int BUFF_SKILL_COOLDOWN = 9;
        public const int BUFF_SKILL_POWER = 10;
        public const int BUFF_OFFLINE_INCOME = 11;
        public const int BUFF_ONLINE_INCOME = 12;
        public const int BUFF_ITEM_DROP_RATE = 13;
        public const int BUFF_ITEM_POWER = 14;
        public const int BUFF_MELEE_DMG = 15;
        public const int BUFF_MELEE_ATK_SPEED = 16;
        public const int BUFF_RANGED_DMG = 17;
        public const int BUFF_RANGED_ATK_SPEED = 18;
        public const int BUFF_HP_REGEN = 19;
        public const int BUFF_HEALING_RECEIVE = 20;
        public const int BUFF_BLOCK = 21;
        public const int BUFF_EVASION = 22;
        public const int BUFF_LEVEL_UP_COST = 23;
        public const int BUFF_GOLD_PICK_UP = 24;
        public const int BUFF_TIME_POWER_UP_AUTO = 25;
        public const int BUFF_TIME_POWER_UP_STRENGTH = 26;
        public const int BUFF_TIME_POWER_UP_SPEEDUP = 27;
        public const int BUFF_TIME_POWER_UP_GOLD_DROP = 28;

        /// <summary>
        /// Size codes run from 0 to 3, rising from SMALL to BIG.
        /// </summary>
        public const int SMALL = 0;
        public const int NORMAL = 1;
        public const int MEDIUM = 2;
        public const int BIG = 3;

        /// <summary>
        /// Currency codes start at 0 and do not line up with the reward codes below. Gold is 0 here
        /// but REWARD_TYPE_GOLD is 2, while gem is 1 in both, so the two sets must not be swapped
        /// for each other.
        /// </summary>
        public const int ID_GOLD = 0;
        public const int ID_GEM = 1;
        public const int ID_RUNE = 2;
        public const int ID_MONEY = 3;
        public const int ID_CRYSTAL = 4;

        /// <summary>
        /// Reward codes start at 1, not 0, and run without gaps to 21.
        /// </summary>
        public const int REWARD_TYPE_GEM = 1;
        public const int REWARD_TYPE_GOLD = 2;
        public const int REWARD_TYPE_ITEM = 3;
        public const int REWARD_TYPE_NORMAL_CARD = 4;
        public const int REWARD_TYPE_RARE_CARD = 5;
        public const int REWARD_TYPE_EPIC_CARD = 6;
        public const int REWARD_TYPE_CARDS = 7;
        public const int REWARD_TYPE_POWER_UP = 8;
        public const int REWARD_TYPE_RUNE = 9;
        public const int REWARD_TYPE_CHEST = 10;
        public const int REWARD_TYPE_OFFLINE_GOLD = 11;
        public const int REWARD_TYPE_ACTIVE_CARD = 12;
        public const int REWARD_TYPE_FREE_SPIN = 13;
        public const int REWARD_TYPE_POWER_UP_DURATION = 14;
        public const int REWARD_TYPE_X_GOLD_CURRENT_WAVE = 15;
        public const int REWARD_TYPE_UNLOCK_CARD = 16;
        public const int REWARD_TYPE_UPGRADE_SILO = 17;
        public const int REWARD_TYPE_UNLOCK_BIG_BOSS = 18;
        public const int REWARD_TYPE_ARTIFACT_SLOT = 19;
        public const int REWARD_TYPE_TICKET = 20;
        public const int REWARD_TYPE_CRYSTAL = 21;

        /// <summary>
        /// Effect codes 0 to 9 are separate from the buff codes, even where the names overlap. For
        /// example, attack speed is 1 here but BUFF_ATTACK_SPEED is 5.
        /// </summary>
        public const int EFFECT_BLOCK_DAMAGE = 0;
        public const int EFFECT_ATTACK_SPEED = 1;
        public const int EFFECT_TRANSFORM = 2;
        public const int EFFECT_HP_REGEN = 3;
        public const int EFFECT_BUFF_DAMAGE = 4;
        public const int EFFECT_MOVE_SPEED = 5;
        public const int EFFECT_EVASION = 6;
        public const int EFFECT_SKILL_POWER = 7;
        public const int EFFECT_CRIT_CHANCE = 8;
        public const int EFFECT_CRIT_DAMAGE = 9;

        /// <summary>
        /// Each ally ID equals its own number from 0 to 25, with no offset.
        /// </summary>
        public const int ID_ALLIES_0 = 0;
        public const int ID_ALLIES_1 = 1;
        public const int ID_ALLIES_2 = 2;
        public const int ID_ALLIES_3 = 3;
        public const int ID_ALLIES_4 = 4;
        public const int ID_ALLIES_5 = 5;
        public const int ID_ALLIES_6 = 6;
        public const int ID_ALLIES_7 = 7;
        public const int ID_ALLIES_8 = 8;
        public const int ID_ALLIES_9 = 9;
        public const int ID_ALLIES_10 = 10;
        public const int ID_ALLIES_11 = 11;
        public const int ID_ALLIES_12 = 12;
        public const int ID_ALLIES_13 = 13;
        public const int ID_ALLIES_14 = 14;
        public const int ID_ALLIES_15 = 15;
        public const int ID_ALLIES_16 = 16;
        public const int ID_ALLIES_17 = 17;
        public const int ID_ALLIES_18 = 18;
        public const int ID_ALLIES_19 = 19;
        public const int ID_ALLIES_20 = 20;
        public const int ID_ALLIES_21 = 21;
        public const int ID_ALLIES_22 = 22;
        public const int ID_ALLIES_23 = 23;
        public const int ID_ALLIES_24 = 24;
        public const int ID_ALLIES_25 = 25;

        /// <summary>
        /// This value lies outside the 0 to 25 run, so any loop or array indexed by that run would
        /// miss it.
        /// </summary>
        public const int ID_ALLIES_99 = 99;
        /// <summary>
        /// Enemy IDs 0 to 30 reuse the ally values. An enemy and an ally with the same number can
        /// be told apart only by which group the number is read from.
        /// </summary>
        public const int ID_ENEMY_0 = 0;
        public const int ID_ENEMY_1 = 1;
        public const int ID_ENEMY_2 = 2;
        public const int ID_ENEMY_3 = 3;
        public const int ID_ENEMY_4 = 4;
        public const int ID_ENEMY_5 = 5;
        public const int ID_ENEMY_6 = 6;
        public const int ID_ENEMY_7 = 7;
        public const int ID_ENEMY_8 = 8;
        public const int ID_ENEMY_9 = 9;
        public const int ID_ENEMY_10 = 10;
        public const int ID_ENEMY_11 = 11;
        public const int ID_ENEMY_12 = 12;
        public const int ID_ENEMY_13 = 13;
        public const int ID_ENEMY_14 = 14;
        public const int ID_ENEMY_15 = 15;
        public const int ID_ENEMY_16 = 16;
        public const int ID_ENEMY_17 = 17;
        public const int ID_ENEMY_18 = 18;
        public const int ID_ENEMY_19 = 19;
        public const int ID_ENEMY_20 = 20;
        public const int ID_ENEMY_21 = 21;
        public const int ID_ENEMY_22 = 22;
        public const int ID_ENEMY_23 = 23;
        public const int ID_ENEMY_24 = 24;
        public const int ID_ENEMY_25 = 25;
        public const int ID_ENEMY_26 = 26;
        public const int ID_ENEMY_27 = 27;
        public const int ID_ENEMY_28 = 28;
        public const int ID_ENEMY_29 = 29;
        public const int ID_ENEMY_30 = 30;

        /// <summary>
        /// Enemy tier codes are 0, 1 and 2, from minion up to boss. This is the same order as the
        /// drop constants in GameConstants.
        /// </summary>
        public const int MINION = 0;
        public const int MINI_BOSS = 1;
        public const int BOSS = 2;

        /// <summary>
        /// Equipment slot codes run from 0 to 2.
        /// </summary>
        public const int WEAPON = 0;
        public const int ARMOR = 1;
        public const int ACCESSORY = 2;

        /// <summary>
        /// Chest IDs run from 0 to 3.
        /// </summary>
        public const int ID_CHEST_0 = 0;
        public const int ID_CHEST_1 = 1;
        public const int ID_CHEST_2 = 2;
        public const int ID_CHEST_3 = 3;

        /// <summary>
        /// Power-up type codes 0 to 4 name the kind of power-up. The ID_POWER_UP values below use a
        /// different scale that begins at 4, so TYPE_POWER_UP_X2_GOLD and ID_POWER_UP_SPEED_1 share
        /// the value 4.
        /// </summary>
        public const int TYPE_POWER_UP_SPEED = 0;
        public const int TYPE_POWER_UP_AUTO_SKILL = 1;
        public const int TYPE_POWER_UP_BONUS_DMG = 2;
        public const int TYPE_POWER_UP_OFFLINE_GOLD = 3;
        public const int TYPE_POWER_UP_X2_GOLD = 4;

        /// <summary>
        /// Power-up IDs run from 4 to 16, in blocks of three per kind, except offline gold, which
        /// has four entries. No ID here belongs to the x2 gold type.
        /// </summary>
        public const int ID_POWER_UP_SPEED_1 = 4;
        public const int ID_POWER_UP_SPEED_2 = 5;
        public const int ID_POWER_UP_SPEED_3 = 6;
        public const int ID_POWER_UP_AUTO_SKILL_1 = 7;
        public const int ID_POWER_UP_AUTO_SKILL_2 = 8;
        public const int ID_POWER_UP_AUTO_SKILL_3 = 9;
        public const int ID_POWER_UP_BONUS_DMG_1 = 10;
        public const int ID_POWER_UP_BONUS_DMG_2 = 11;
        public const int ID_POWER_UP_BONUS_DMG_3 = 12;
        public const int ID_POWER_UP_OFFLINE_GOLD_1 = 13;
        public const int ID_POWER_UP_OFFLINE_GOLD_2 = 14;
        public const int ID_POWER_UP_OFFLINE_GOLD_3 = 15;
        public const int ID_POWER_UP_OFFLINE_GOLD_4 = 16;

        /// <summary>
        /// Egg codes start at 1, and within each pair the _2 entry has the lower value. Bonus
        /// damage 2 is 1 and bonus damage 1 is 2; speed 2 is 3 and speed 1 is 4.
        /// </summary>
        public const int EGG_POWER_UP_BONUS_DMG_2 = 1;
        public const int EGG_POWER_UP_BONUS_DMG_1 = 2;
        public const int EGG_POWER_UP_SPEED_2 = 3;
        public const int EGG_POWER_UP_SPEED_1 = 4;

        /// <summary>
        /// The remaining egg codes continue the run from 5 to 9 with no gaps.
        /// </summary>
        public const int EGG_EQUIPMENT_PACK = 5;
        public const int EGG_GOLD_CHEST = 6;
        public const int EGG_GOLD_BAG = 7;
        public const int EGG_GEM_EXTRA = 8;
        public const int EGG_GEM = 9;
        
        /// <summary>
        /// Daily quest IDs run from 1 to 6, and ID_DAILY_Q_COMPLETE_ALL takes the last value.
        /// </summary>
        public const int ID_DAILY_Q_UPGRADE_CARDS = 1;
        public const int ID_DAILY_Q_GO_HOME = 2;
        public const int ID_DAILY_Q_BEAT_STAGES = 3;
        public const int ID_DAILY_Q_KILL_BOSSES = 4;
        public const int ID_DAILY_Q_FREE_CHESTS = 5;
        public const int ID_DAILY_Q_COMPLETE_ALL = 6;

        /// <summary>
        /// Achievement IDs run from 1 to 17 with no gaps and overlap the daily quest values 1 to 6.
        /// A bare number therefore does not say which list it belongs to.
        /// </summary>
        public const int ID_ACHI_REACH_CARD_LVL = 1;
        public const int ID_ACHI_REACH_CARD_RANK = 2;
        public const int ID_ACHI_UNLOCK_TOTAL_CARDS = 3;
        public const int ID_ACHI_REACH_STAGE = 4;
        public const int ID_ACHI_KILL_ENEMIES = 5;
        public const int ID_ACHI_TAP_CHICKEN_TIMES = 6;
        public const int ID_ACHI_RESET_TIMES = 7;
        public const int ID_ACHI_GET_ITEMS = 8;
        public const int ID_ACHI_UPGRADE_COMMON_HEROES = 9;
        public const int ID_ACHI_UPGRADE_RARE_HEROES = 10;
        public const int ID_ACHI_UPGRADE_EPIC_HEROES = 11;
        public const int ID_ACHI_COLLECT_GOLD = 12;
        public const int ID_ACHI_KILL_BOSSES = 13;
        public const int ID_ACHI_USE_CASINO_TIMES = 14;
        public const int ID_ACHI_GET_ARTIFACTS = 15;
        public const int ID_ACHI_USE_SKILL_TIMES = 16;
        public const int ID_ACHI_USE_POWER_UP_TIMES = 17;

        /// <summary>
        /// Category codes start at 1.
        /// </summary>
        public const int QUEST = 1;
        public const int MILESTONE = 2;
        public const int ACHIEVEMENT = 3;

        /// <summary>
        /// Race IDs start at 1. ID_RACE_BIGBOSS is 6 while ID_BIG_BOSS_1 is 0, so the race number
        /// and the big boss ID are different values.
        /// </summary>
        public const int ID_RACE_ORC = 1;
        public const int ID_RACE_DEMON = 2;
        public const int ID_RACE_SEA_MONSTER = 3;
        public const int ID_RACE_UNDEAD = 4;
        public const int ID_RACE_BANDIT = 5;
        public const int ID_RACE_BIGBOSS = 6;

        public const int ID_BIG_BOSS_1 = 0;
        

        /// <summary>
        /// Named shop item IDs start at 4; this class gives no name to any value below 4.
        /// </summary>
        public const int ID_SHOP_ITEM_SILO_UPGRADE = 4;
        public const int ID_SHOP_ITEM_STARTER_PACK_1 = 5;
        
        /// <summary>
        /// Pack types and trigger kinds each use only two codes, 0 and 1.
        /// </summary>
        public const int PACK_TYPE_NORMAL = 0;
        public const int PACK_TYPE_STARTER = 1;
        
        public const int TRIGGER_BY_STAGE = 0;
        public const int TRIGGER_BY_MONEY_SPENT = 1;
    }
}
