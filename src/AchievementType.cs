/*
 * A one-member enum whose value is the casino use achievement ID code.
 */
namespace IdleDefense
{
    public enum AchievementType
    {
        SPINNING_ON_CASINO = ID.ID_ACHI_USE_CASINO_TIMES
    }
}
