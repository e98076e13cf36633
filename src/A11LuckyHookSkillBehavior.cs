/*
 * Does nothing by itself: activation returns 0, casting is empty and the range is zero.
 * A11PullGoldSkillBehavior reads its checkChance to swap a gold pull for an item drop.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A11LuckyHookSkillBehavior : BaseSkillBehavior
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
    }
}
