namespace IdleDefense {

	using UnityEngine;
	using ralderix;

	/// <summary>
	/// Passive skill with no cast of its own. The triple-arrow skill looks it up and rolls its
	/// chance to add bonus shots.
	/// </summary>
	public class A2BonusShotsSkillBehaviour : BaseSkillBehavior {
		public A2BonusShotsSkillBehaviour() { }

        protected override float onSkillActived() {
            return 0;
        }

        public override Rect getEffectRange() {
            var holder = getCharacter();
            var coord = holder.transform.position;

            return new Rect(coord.x, coord.y, 0, 0);
        }

        /// <summary>
        /// Abstract child class to implement
        /// </summary>
        /// <returns><c>true</c>, if has target to do skill was ised, <c>false</c> otherwise.</returns>
        protected override bool hasTarget() {
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {

		}

		/// <summary>
		/// The base update is not called, so this skill never runs an update cycle of its own.
		/// </summary>
		public override void onManagedUpdate(float pSecondsElapsed) {
			//Do nothing since this is a buffer skill
		}
	}
}
