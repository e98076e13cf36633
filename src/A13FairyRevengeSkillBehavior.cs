/*
 * Provides a passive revenge skill with no cast or area of its own. A13TinkerBell calls
 * calcDmgForKiller when a fairy is killed, and hits the killer with the returned amount.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    class A13FairyRevengeSkillBehavior : BaseSkillBehavior
    {
        public A13FairyRevengeSkillBehavior()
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
        /// Returns the skill-power percentage of the owner's biggest attack damage when the chance
        /// roll succeeds, and null otherwise. Callers must check for null, as A13TinkerBell does
        /// before applying the hit.
        /// </summary>
        public BigNumberAlpha calcDmgForKiller()
        {
            if (checkChance())
            {
                AttackController atkCtr = getCharacter().getAttackController();
                BigNumberAlpha dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
                return LogicGeneral.calcPercentage(dmg, getSkillPower());
            }

            return null;
        }
    }
}
