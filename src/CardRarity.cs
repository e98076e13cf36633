namespace IdleDefense
{
    /// <summary>
    /// Hero rarity codes, compared with CardData.getRarity().
    /// </summary>
    public class CardRarity
    {
        public const int COMMON = ID.RARITY_NORMAL;
        public const int RARE = ID.RARITY_RARE;
        public const int EPIC = ID.RARITY_EPIC;
    }
}
