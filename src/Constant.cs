namespace IdleDefense
{
    /// <summary>
    /// AnimCfg slots used by GameCharacterController.
    /// </summary>
    public class Constant
    {
        public const int ANIM_DEATH = AnimCfg.ANIM_DIE;
        public const int ANIM_IDLE = AnimCfg.ANIM_IDLE;
        public const int ANIM_CAST = AnimCfg.ANIM_SKILL;
    }
}
