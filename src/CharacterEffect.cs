namespace IdleDefense
{
    public class CharacterEffect
    {
        /// <summary>
        /// The HP effect id, so that the effect is created as an EffectHp.
        /// </summary>
        public const int BURNING = ID.EFFECT_HP_REGEN;
    }
}
