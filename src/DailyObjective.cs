/*
 * Keys the card upgrade daily quest to its ID code.
 */
using IdleDefense;

namespace HOFTHero_GameCore
{
    public class DailyObjective
    {
        public class KEY
        {
            public const int UPGRADE_ANY_TIMES = ID.ID_DAILY_Q_UPGRADE_CARDS;
        }
    }
}
