/*
 * A passive skill with no cast event or target search; each time the holder finishes a cast, it
 * adds effect 1 to the holder, with this skill as its source.
 */
namespace IdleDefense {

	using UnityEngine;
	using ralderix;

	class A3SpeedUpAfterCastSkillBehavior : BaseSkillBehavior {

		public A3SpeedUpAfterCastSkillBehavior() { }

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) { }

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		public override void onSkillCastFinished() {
			getCharacter().addEffect(getCharacter(), 1, this);
		}
	}
}
