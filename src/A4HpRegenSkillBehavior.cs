/*
 * While enabled, heals every targetable ally on the holder's side by the skill power as an HP
 * percentage, once per second of accumulated update time.
 */
namespace IdleDefense {
	using UnityEngine;
	using ralderix;

	public class A4HpRegenSkillBehavior : BaseSkillBehavior {
		
		private float mSecondsElapsed;

		public A4HpRegenSkillBehavior() { }

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) { }

		protected override bool hasTarget() {
			return true;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		public override void onManagedUpdate(float pSecondsElapsed) {
			base.onManagedUpdate(pSecondsElapsed);

			if (isEnable()) {
				mSecondsElapsed += pSecondsElapsed;
				// Subtracting 1 keeps the remainder: 0.7 plus 0.5 gives one heal with 0.2 left. A
				// 2.5 second frame heals once and leaves 1.5, so the next update heals again.
				if (mSecondsElapsed >= 1) {
					mSecondsElapsed --;
					var units = getCharacter().getMySideArmy();
					var perc = BigNumberAlpha.Create(getSkillPower());
					for (int i = 0, length = units.Count; i < length; i++) {
						var charCtr = units[i];
						if (charCtr.canBeTarget ()) {
							charCtr.getHealthController().addHpPercentage (perc);
						}
					}
				}
			}
		}
	}
}
