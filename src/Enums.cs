/*
 * Nests the total unlocked cards achievement id under Enums.AchievementType.
 */
namespace IdleDefense
{
    public class Enums
    {
        public class AchievementType
        {
            public const int UNLOCK_NEW_HERO = ID.ID_ACHI_UNLOCK_TOTAL_CARDS;
        }
    }
}
