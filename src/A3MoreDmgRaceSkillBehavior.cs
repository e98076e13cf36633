/*
 * A passive damage modifier for one race, set through setRace; mSpecRace stays 0 until setRace is
 * called.
 */
namespace IdleDefense {

    using ralderix;
    using UnityEngine;

    class A3MoreDmgRaceSkillBehavior : BaseSkillBehavior {

        private int mSpecRace;

        public A3MoreDmgRaceSkillBehavior() { }

        public A3MoreDmgRaceSkillBehavior setRace(int pRace) {
            this.mSpecRace = pRace;

            return this;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {}

        protected override bool hasTarget() {
            return true;
        }

        public override Rect getEffectRange() {
            var holder = getCharacter();
            var coord = holder.transform.position;

            return new Rect(coord.x, coord.y, 0, 0);
        }

        /// <summary>
        /// While enabled, damage against a target of mSpecRace is replaced by calcPercentage of the
        /// damage with the skill power; other targets are left unchanged.
        /// </summary>
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage) {
            if (isEnable() && pAttackTactics.target.getData().getRace() == mSpecRace) {
                pDamage = LogicGeneral.calcPercentage(pDamage, getSkillPower());
            }
        }
    }
}
