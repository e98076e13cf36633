/*
 * Provides a passive crit booster: a critical hit that also passes the skill's chance roll has its
 * damage scaled by the skill power. It has no cast step and reports a zero-size effect rect at the
 * character.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    class A13FairyBlessingSkillBehavior : BaseSkillBehavior
    {
        public A13FairyBlessingSkillBehavior()
        {

        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            return new Rect(pos.x, pos.y, 0, 0);
        }

        /// <summary>
        /// Rewrites the damage through the ref parameter only when both the crit flag and
        /// checkChance are true. Any other hit passes through unchanged.
        /// </summary>
        public override void onReleaseDamage(AttackTactics pAttackTactics , bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (pCrit && checkChance())
            {
                pDamage = LogicGeneral.calcPercentage(pDamage, getSkillPower());
            }
        }
    }
}
