/*
 * Holds the game's tuning numbers as compile-time constants, grouped by area: unit and enemy
 * growth, towers and bullets, chests and rank costs, daily offers, drops, cooldowns, tickets and
 * item costs. Callers read the public values directly. MAX_SILO_LEVEL is private and is reached
 * only through getMaxSiloLevel. Two entries copy constants from AnimCfg and GameManager under
 * names of their own.
 */
namespace IdleDefense
{
    public class GameConstants
    {
        public const int UNIT_COST_COEFFIENCE = 182;
        public const int ALLIES_GROWTH_RATE = 150;
        public const int ENEMY_GROWTH_RATE = 130;
        public const int LEVELS_PER_MILESTONE = 10;
        public const int MILESTONE_COST_MODIFIER = 2;
        public const float MILESTONE_BONUS = 2.5f;
        public const int STAGE_PER_ENEMY_MILESTONE = 20;

        public const int ENEMY_MILESTONE_BONUS = 3;

        public const int ENEMY_WAVE_STEP = 10;

        public const int MAX_EQUIP_ALLIES_TYPE = 5;
        /// <summary>
        /// MAX_ALLIES_SLOT is 1 and MAX_EQUIP_ALLIES_TYPE is 5. They are separate limits, so
        /// changing one does not move the other.
        /// </summary>
        public const int MAX_ALLIES_SLOT = 1;

        public const float ELLIPSE_FACTOR = 0.5f;

        /// <summary>
        /// The design size of 1920 by 1440 is a 4:3 shape. It is independent of the 16:9 threshold
        /// that GameResolutionManager uses for the camera.
        /// </summary>
        public const float SCREEN_DESIGN_WIDTH = 1920f;
        public const float SCREEN_DESIGN_HEIGHT = 1440f;

        public const int ALLIES_SPAWN_RECEIPT = 1;

        public const int RUNE_EXPONENTIAL_MILESTONE = 5000;
        public const float RUNE_EXPONENTIAL_COEFF = 1.5f;

        public const int TOWER_BASE_HP = 150;
        public const int TOWER_HP_PER_LEVEL = 125;
        public const int ENEMY_TOWER_BASE_HP = 125;
        public const int ENEMY_TOWER_HP_PER_LEVEL = 80;
        /// <summary>
        /// Integer literals assigned to float constants convert implicitly, so BULLET_SPEED and
        /// GRAVITY hold 21.0 and 30.0.
        /// </summary>
        public const float BULLET_SPEED = 21;
        public const float GRAVITY = 30;

        public const int CHEST_GOLDEN_COST = 1000;
        public const int CHEST_SILVER_COST = 300;
        public const int CHEST_WOODEN_COST = 100;

        public const int BASE_RANK_COST = 5;
        public const float RANK_COST_COEFFIENCE = 1.25f;

        public const float RANK_BONUS_COEFFIENCE = 1.5f;

        public const int CHEST_FREE_COOLDOWN = 8;

        public const int DAILY_OFFER_NORMAL_COST = 25;
        public const int DAILY_OFFER_NORMAL_COST_BONUS = 5;
        public const int DAILY_OFFER_RARE_COST = 100;
        public const int DAILY_OFFER_RARE_COST_BONUS = 10;
        public const int DAILY_OFFER_EPIC_COST = 200;
        public const int DAILY_OFFER_EPIC_COST_BONUS = 25;

        public const float OFFLINE_INCOME_FACTOR = 0.75f;

        /// <summary>
        /// Both wave counts are 300, but they are distinct constants, so editing one leaves
        /// anything tied to the other unchanged.
        /// </summary>
        public const int WAVE_PER_WORLD = 300;
        public const int WAVE_PER_ENEMY_MILESTONE = 300;

        public const int MINION_ITEM_DROP_RATE = 0;
        public const int MINION_EMERALDS_DROP_RATE = 0;

        public const int MINION_EMERALDS_DROP = 1;

        public const int MINI_BOSS_ITEM_DROP_RATE = 0;
        /// <summary>
        /// Emerald drop rates rise from 0 for minions to 1 for mini bosses and 5 for bosses. All
        /// three item drop rates are 0.
        /// </summary>
        public const int MINI_BOSS_EMERALDS_DROP_RATE = 1;

        public const int MINI_BOSS_EMERALDS_DROP = 5;

        public const int BOSS_ITEM_DROP_RATE = 0;
        public const int BOSS_EMERALDS_DROP_RATE = 5;

        public const int BOSS_EMERALDS_DROP = 10;

        public const int ROULETTE_FREE_COOLDOWN = 24;

        public const int COURIER_COOLDOWN_FIRST = 60;
        public const int COURIER_COOLDOWN = 120;

        public const int MIN_RESETABLE_WAVE = 399;

        public const int SPEED_UP_REWARD_PER_RESET = 1;
        public const int STARTING_CRIT_CHANCE = 5;

        /// <summary>
        /// This is the only private constant, so outside code gets it through getMaxSiloLevel as a
        /// method call rather than as an inlined literal.
        /// </summary>
        private const int MAX_SILO_LEVEL = 2;
        public const int STAGE_TO_UNLOCK_STORE = 30;

        public const int SPIN_COST = 60;
        
        public const int MAXIMUM_ATTACK_SPEED_BUFF = 300;

        public const int MIN_STAGE_TO_SHOW_CHECKIN = 20;

        public const int GEM_FOR_WATCHING_AD = 10;
        
        public const int TICKET_RECOVER_TIME = 120;
        public const int MAXIMUM_TICKET = 5;
        
        public const int STAGE_TO_UNLOCK_BOSS_MODE = 200;
        public const int ITEM_EXPONENTIAL_MILESTONE = 2500;
        public const float ITEM_EXPONENTIAL_COEFF = 1.5f;
        public const string ANDROIDLEADERBOARD = "LEADERBOARD_ID_PLACEHOLDER";

        public const int CHEST_ITEM_COST = 200;

        public const int BASE_LEVEL_COST = 100;
        public const int LEVEL_COST_GROWTH = 50;

        public const float BASE_PIECES_COST = 3f;
        public const float PIECES_COST_GROWTH = 1.5f;

        public const float ITEM_BASE_RANK_COST = 100;
        public const float RANK_COST_GROWTH = 1;

        /// <summary>
        /// A const can only be initialised from a constant expression, so AnimCfg.ANIM_SKILL must
        /// itself be a constant convertible to int. Despite the name, this value is an int, not a
        /// string like ANIM_NAME_APPEAR.
        /// </summary>
        public const int ANIM_NAME_SKILL = AnimCfg.ANIM_SKILL;
        public const string ANIM_NAME_APPEAR = "appear";
        /// <summary>
        /// Copies GameManager.GAME_MODE_BOSS under a second name. Both stay equal because the value
        /// is fixed when this code is compiled.
        /// </summary>
        public const int MODE_BOSS = GameManager.GAME_MODE_BOSS;

        /// <summary>
        /// Returns MAX_SILO_LEVEL, which is 2.
        /// </summary>
        public static int getMaxSiloLevel()
        {
            return MAX_SILO_LEVEL;
        }
    }
}
