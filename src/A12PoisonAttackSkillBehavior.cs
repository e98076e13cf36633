/*
 * Holds the poison-attack skill's chance, power and duration for A12AttackController, which does
 * the poisoning. Activation returns 0, casting and managed updates are empty, and the range is
 * zero.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A12PoisonAttackSkillBehavior : BaseSkillBehavior
    {
        protected override float onSkillActived()
        {
            return 0f;
        }


        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;
            return new Rect(lPos.x, lPos.y, 0f, 0f);
        }




        protected override bool hasTarget()
        {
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
