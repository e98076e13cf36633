/*
 * After the base equip step, gives the burning skill the Spine animation it shows on activation.
 */
using UnityEngine;
using Spine.Unity;

namespace IdleDefense
{
    public class E5SkillController : BaseSkillController
    {
        public SkeletonAnimation skillAnimation;

        override protected void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            getSkill<E5BurningSkillBehavior>().setInfo(skillAnimation);
        }
    }
}
