namespace IdleDefense
{
    /// <summary>
    /// GEM, GOLD and SILO_UPGRADE are reward type codes. The GIFT_ kinds and COIN are the drop
    /// kinds that DropoutItem shows: gold coin, gem, holy water and emerald.
    /// </summary>
    public class RewardType
    {
        public const int GEM = ID.REWARD_TYPE_GEM;
        public const int GOLD = ID.REWARD_TYPE_GOLD;
        public const int SILO_UPGRADE = ID.REWARD_TYPE_UPGRADE_SILO;

        public const int GIFT_GOLD = 0;
        public const int GIFT_RUNE = 1;
        public const int COIN = 2;
        public const int GIFT_CRYSTAL = 4;
    }
}
