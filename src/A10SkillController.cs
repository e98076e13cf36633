/*
 * After base post-equip work, gives the inspector-set skillFx to the evasion skill so it can show
 * it.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A10SkillController : BaseSkillController
    {
        public Transform skillFx;


        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A10EvasionSkillBehavior>().setInfo(skillFx);
        }
    }
}
