/*
 * After base equipping, this passes a3SkillFx to the equipped A3PigTransformSkillBehavior.
 */
namespace IdleDefense {
    using UnityEngine;
    using ralderix;

    public class A3SkillController : BaseSkillController {

        public Transform a3SkillFx;

        protected override void onSkillPostEquip() {
            base.onSkillPostEquip();

            getSkill<A3PigTransformSkillBehavior>().setUp(a3SkillFx);
        }
    }
}
