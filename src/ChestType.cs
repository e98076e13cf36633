namespace IdleDefense
{
    /// <summary>
    /// Chest ids of the gem chests, cheapest first.
    /// </summary>
    public class ChestType
    {
        public const int COMMON = ID.ID_CHEST_0;
        public const int RARE = ID.ID_CHEST_1;
        public const int EPIC = ID.ID_CHEST_2;
    }
}
