/*
 * A passive skill that answers effect queries: for id 6 asked with pUseSkill false, a successful
 * chance roll returns the skill power, and every other query falls back to the base value.
 */
namespace IdleDefense {
	using ralderix;
	using UnityEngine;
	class A5EvasionSkillBehavior : BaseSkillBehavior {

		public A5EvasionSkillBehavior() { }

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {}

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		public override long getEffectValue(int pId, bool pUseSkill) {
			if (!pUseSkill && pId == 6) {
				if (checkChance()) {
					return getSkillPower();
				}
			}

			return base.getEffectValue(pId, pUseSkill);
		}
	}
}
