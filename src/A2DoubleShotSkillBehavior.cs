namespace IdleDefense {

    using UnityEngine;
    using ralderix;

    /// <summary>
    /// Passive skill with an empty cast handler and update. Its effect range is zero-sized and it
    /// always reports a target.
    /// </summary>
    public class A2DoubleShotSkillBehavior : BaseSkillBehavior {
       public A2DoubleShotSkillBehavior () {}

        protected override float onSkillActived() {
            return 0;
        }

        public override Rect getEffectRange() {
            var holder = getCharacter();
            var coord = holder.transform.position;

            return new Rect (coord.x, coord.y, 0, 0);
        }

        /// <summary>
        /// Abstract child class to implement
        /// </summary>
        /// <returns><c>true</c>, if has target to do skill was ised, <c>false</c> otherwise.</returns>
        protected override bool hasTarget() {
            return true;
        }

        /// <summary>
        /// The base update is not called, so this skill never self-activates.
        /// </summary>
        public override void onManagedUpdate(float pSecondsElapsed) {
            //Do nothing since this is a buffer skill
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
            
        }
    }
}
