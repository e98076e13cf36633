namespace IdleDefense
{
    /// <summary>
    /// Duration effect ids (the EFFECT codes of ID) as the skills pass them to addEffect.
    /// </summary>
    public class EffectType
    {
        public const int ATK_SPEED = ID.EFFECT_ATTACK_SPEED;
        public const int HP = ID.EFFECT_HP_REGEN;
        public const int ATK = ID.EFFECT_BUFF_DAMAGE;
        public const int EVASION = ID.EFFECT_EVASION;
        public const int TOPHIT = ID.EFFECT_CRIT_CHANCE;
    }
}
