/*
 * Currency ids of ID as enum values, one per currency.
 */
namespace IdleDefense
{
    public enum eCurrency
    {
        GOLD = ID.ID_GOLD,
        GEM = ID.ID_GEM,
        CRYTAL = ID.ID_CRYSTAL
    }
}
