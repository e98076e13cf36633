namespace IdleDefense
{
    /// <summary>
    /// Duration effect ids used by GameCharacterController. BUFF_DISCOUNT_ID is an id of its own
    /// that no attack or skill reads.
    /// </summary>
    public class EffectController
    {
        public const int DEF_BONUS_ID = ID.EFFECT_BLOCK_DAMAGE;
        public const int BUFF_CHARACTER_TRANSFORM_ID = ID.EFFECT_TRANSFORM;
        public const int MOVE_SPEED_BUFF_ID = ID.EFFECT_MOVE_SPEED;
        public const int EVASION_BONUS_ID = ID.EFFECT_EVASION;
        public const int BUFF_DISCOUNT_ID = 10;
    }
}
