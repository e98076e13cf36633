/*
 * Gives AnimCfg's skill animation code a second name.
 */
namespace IdleDefense
{
    public class _AnimState
    {
        public const int _8_attack3 = AnimCfg.ANIM_SKILL;
    }
}
