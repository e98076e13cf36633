/*
 * A passive skill with no cast behavior of its own; A4HealingSkillBehavior reads its isEnable and
 * checkChance to switch to healing every eligible ally.
 */
namespace IdleDefense {
	
	using UnityEngine;
	using ralderix;

	public class A4HeallingAoeSkillBehavior : BaseSkillBehavior {

		public A4HeallingAoeSkillBehavior() {}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {}

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}
	}
}
