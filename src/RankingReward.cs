namespace IdleDefense
{
    /// <summary>
    /// Reward type codes as the chest and pack reveals group them. GOLD is the offline gold that
    /// chests give; HP is the plain gold code, which has no reveal yet.
    /// </summary>
    public class RankingReward
    {
        public const int GEM = RewardUtils.C_BONUS_GEM;
        public const int HP = RewardUtils.C_BONUS_GOLD;
        public const int ITEM = RewardUtils.C_BONUS_ITEM;
        public const int HERO_COMMON = RewardUtils.C_BONUS_HERO_NOMAL;
        public const int HERO_RARE = RewardUtils.C_BONUS_HERO_RARE;
        public const int HERO_EPIC = RewardUtils.C_BONUS_HERO_EPIC;
        public const int HERO_LEGEND = RewardUtils.C_BONUS_HERO_NOMAL_RE;
        public const int POWER_UP = RewardUtils.C_BONUS_SPEED_UP;
        public const int GOLD = RewardUtils.C_BONUS_GOLD_OFF;
        public const int CRYSTAL = RewardUtils.C_BONUS_CRYSTAL;
    }
}
