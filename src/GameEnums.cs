namespace IdleDefense
{
    /// <summary>
    /// Duration effect ids used by the A7 and A8 buff skills.
    /// </summary>
    public class GameEnums
    {
        public const int BUFF_ATTACK = ID.EFFECT_ATTACK_SPEED;
        public const int DMG_INCREASE = ID.EFFECT_BUFF_DAMAGE;
        public const int BUFF_SKILL_CHANCE = ID.EFFECT_SKILL_POWER;
    }
}
