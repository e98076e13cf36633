/*
 * Keeps an evasion boost in step with the skill's enabled state on every managed update: switching
 * on adds an EVASION effect of skill power with duration -1 sourced from this behavior, and
 * switching off removes it. Activation and casting do nothing.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A10BoostEvationSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Last state applied, so effects change only on transitions.
        /// </summary>
        private bool mBoostEvation;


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
            setBoostEvation(isEnable());
        }


        private void setBoostEvation(bool value)
        {
            // Without this check a new evasion effect would be added every frame while enabled.
            if (mBoostEvation != value)
            {
                mBoostEvation = value;
                if (mBoostEvation)
                {
                    var character = getCharacter();
                    character.addEffect(this, EffectType.EVASION, -1, getSkillPower());
                }
                else
                {
                    var character = getCharacter();
                    character.removeEffect(this, EffectType.EVASION);
                }
            }
        }
    }
}
