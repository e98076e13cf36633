namespace IdleDefense
{
    /// <summary>
    /// Hero rarities, hero status filters and enemy tiers. The status filters are ordered from
    /// widest to narrowest, since getRandomHeroItems steps down from one to the next.
    /// </summary>
    public class Const
    {
        public const int NORMAL_HERO = ID.RARITY_NORMAL;
        public const int RARE_HERO = ID.RARITY_RARE;
        public const int EPIC_HERO = ID.RARITY_EPIC;

        public const int STATUS_ALL = 0;
        public const int STATUS_COLLECTABLE = 1;
        public const int STATUS_UNLOCKED = 2;
        public const int STATUS_TEAM = 3;

        public const int ELITE_ENEMY_TYPE = ID.MINI_BOSS;
        public const int BOSS_ENEMY_TYPE = ID.BOSS;
    }
}
