/*
 * Chest ids of ID as an enum; ITEM has no RewardUtils constant.
 */
namespace IdleDefense
{
    public enum eChestType
    {
        WOODEN = ID.ID_CHEST_0,
        SILVER = ID.ID_CHEST_1,
        GOLDEN = ID.ID_CHEST_2,
        ITEM = ID.ID_CHEST_3
    }
}
