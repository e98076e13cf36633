/*
 * Power-up kinds; each value is its ID power-up type code, so casting converts between them.
 */
namespace IdleDefense
{
    public enum PowerUpTypes
    {
        GAME_SPEED = ID.TYPE_POWER_UP_SPEED,
        AUTO_SKILL = ID.TYPE_POWER_UP_AUTO_SKILL,
        BONUS_DAMAGE = ID.TYPE_POWER_UP_BONUS_DMG,
        GOLD = ID.TYPE_POWER_UP_OFFLINE_GOLD,
        BOOST_GOLD = ID.TYPE_POWER_UP_X2_GOLD
    }
}
