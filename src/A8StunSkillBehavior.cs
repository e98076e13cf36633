/*
 * Passive stun skill with no cast logic, a zero-size range and an always-true target check.
 * A8AttackController rolls its checkChance and uses its skill duration to stun on normal attacks.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    class A8StunSkillBehavior : BaseSkillBehavior
    {
        private GameCharacterController mCurrentTarget;

        public A8StunSkillBehavior() {
        }

        #region BASE

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName){ }

        protected override bool hasTarget(){
            return true;
        }

        public override Rect getEffectRange(){
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 0, 0);
        }
        #endregion
    }
}
