namespace IdleDefense
{
    /// <summary>
    /// Roulette reward types. A wheel slot of the gold type shows and pays offline gold, which
    /// ItemOnWheel computes for it.
    /// </summary>
    public enum eCasinoRewardType
    {
        GEM = RewardUtils.C_BONUS_GEM,
        OFFLINE_GOLD = RewardType.GOLD,
        GOLD = RewardUtils.C_BONUS_GOLD_OFF,
        BOSS_REWAR_GOLD = RewardUtils.C_BONUS_GOLD_WAVE,
        CRYTAL = RewardUtils.C_BONUS_CRYSTAL
    }
}
