/*
 * On activation the caster gets evasion of 100 and a TOPHIT effect for the skill duration, and the
 * transform from setInfo is shown for the same time. A10SkillController supplies that transform
 * after equip.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A10EvasionSkillBehavior : BaseSkillBehavior
    {
        private Transform mSkillFx;


        public void setInfo(Transform pSkillFx)
        {
            this.mSkillFx = pSkillFx;
        }


        protected override float onSkillActived()
        {
            GameCharacterController character = getCharacter();
            character.addEffect(character, EffectType.EVASION, getSkillDuration(), 100);  // 100% will avoid.
            character.addEffect(character, EffectType.TOPHIT, this);
            character.showFx(this.mSkillFx, getSkillDuration());
            return 0;
        }




        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {

        }




        protected override bool hasTarget()
        {
            return true;
        }




        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;
            // Zero-size range at the caster's position.
            return new Rect(lPos.x, lPos.y, 0f, 0f);
        }

    }
}
