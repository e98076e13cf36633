/*
 * After the base post-equip work, hands the inspector-set skillFx to the attack-speed buff skill.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A0SkillController : BaseSkillController
    {
        public Transform skillFx;


        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A0BuffAtkSpeedSkillBehavior>().setInfo(skillFx);
        }
    }
}
