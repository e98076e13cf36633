namespace IdleDefense
{
    /// <summary>
    /// Item bonus ids (the BUFF codes of ID) that CharacterData reads for its stats.
    /// </summary>
    public class CraftingItem
    {
        public const int ITEM_TYPE_BOUNTY = ID.BUFF_BOUNTY;
        public const int ITEM_TYPE_CRIT_CHANCE = ID.BUFF_CRIT_CHANCE;
        public const int ITEM_TYPE_HP = ID.BUFF_UNIT_HP;
        public const int ITEM_TYPE_BOSS_BOUNTY = ID.BUFF_BOSS_BOUNTY;
        public const int ITEM_TYPE_BOUNTY_AND_RESONATE_TIME = ID.BUFF_ONLINE_INCOME;
    }
}
