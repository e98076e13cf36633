/*
 * Equipment slots; each value is its ID slot code, so casts convert.
 */
namespace IdleDefense
{
    public class ItemCategory
    {
        public enum Slot
        {
            WEAPON = ID.WEAPON,
            ARMOR = ID.ARMOR,
            ACCESSORY = ID.ACCESSORY
        }
    }
}
