/*
 * For effect id 8, whatever pUseSkill is, a successful chance roll returns the skill power; all
 * other cases fall back to the base value.
 */
namespace IdleDefense {

	using UnityEngine;
	using ralderix;
	
	class A6BuffCritSkillBehavior : BaseSkillBehavior {

		public A6BuffCritSkillBehavior() {}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) { }

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		public override long getEffectValue(int pId, bool pUseSkill) {
			if (pId == 8) {
				if (checkChance()) {
					return getSkillPower();
				}
			}
			
			return base.getEffectValue(pId, pUseSkill);
		}
	}
}
