/*
 * Skill behavior whose cast handler and per-frame update do nothing. It always reports a target,
 * uses a zero-size effect range, and returns a duration of 0 from activation instead of the base
 * duration.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A9BurningAttackSkillBehavior : BaseSkillBehavior
    {
        public A9BurningAttackSkillBehavior(){
        }

        protected override float onSkillActived(){ return 0; }

        public override Rect getEffectRange(){
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 0, 0);
        }

        protected override bool hasTarget(){
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
        }
    }
}
