/*
 * A passive damage modifier: while enabled, each damage release against a boss or mini-boss is
 * replaced by calcBonusValue of that damage with the skill power, and other targets keep their
 * damage.
 */
namespace IdleDefense {
	using ralderix;
	using UnityEngine;

	class A6MoreDmgOnBossSkillBehavior : BaseSkillBehavior {

		public A6MoreDmgOnBossSkillBehavior() {}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) { }

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage) {
			if (isEnable() && pAttackTactics.target.getData().isBossOrMiniBoss()) {
				pDamage = LogicGeneral.calcBonusValue(pDamage, getSkillPower(), true);
			}
		}
	}
}
