/*
 * Skill controller that holds the A8 effect prefabs set in the Inspector. After skills are
 * equipped, it passes them to the equipped A8DmgSlowBehavior through setInfo.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A8SkillController : BaseSkillController
    {
        public Transform slowFx;
        public ParticleSystem a8SelfFx;

        public A8SkillController() { }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            this.getSkill<A8DmgSlowBehavior>().setInfo(this.a8SelfFx, this.slowFx);
        }
    }
}
