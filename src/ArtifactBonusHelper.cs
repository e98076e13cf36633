/*
 * Names the artifact bonuses after the ID buff codes, so an artifact bonus and the same buff code
 * elsewhere hold one value.
 */
namespace IdleDefense
{
    public class ArtifactBonusHelper
    {
        /// <summary>
        /// Artifact bonus ids (the BUFF codes of ID).
        /// </summary>
        public class ArtifactBonusID
        {
            public const int ATK_HERO = ID.BUFF_UNIT_DMG;
            /// <summary>
            /// Critical hit up takes the crit damage code, not the crit chance code.
            /// </summary>
            public const int CRITICAL_HITUP = ID.BUFF_CRIT_DMG;
            public const int HP_HERO = ID.BUFF_UNIT_HP;
            public const int BONUS_OFF = ID.BUFF_OFFLINE_INCOME;
            public const int CRYSTAL_CHANCE = ID.BUFF_ITEM_DROP_RATE;
            public const int ATK_MELEE = ID.BUFF_MELEE_DMG;
            public const int ATK_RANGE = ID.BUFF_RANGED_DMG;
        }
    }
}
