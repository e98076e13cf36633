/*
 * Passive skill that reacts to each hit the character takes. If HP reads below 0.5 after the hit,
 * it adds an attack buff sourced from this skill at skill power; otherwise it removes that buff.
 * It has no cast logic and always reports a target.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A7BuffAtkLowHpSkillBehavior : BaseSkillBehavior
    {
        public A7BuffAtkLowHpSkillBehavior()
        {
        }

        #region BASE

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName){ }

        protected override bool hasTarget(){
            return true;
        }

        public override Rect getEffectRange(){
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 0, 0);
        }

        public override void onCharacterGetHit(GameCharacterController pKiller)
        {
            base.onCharacterGetHit(pKiller);
            // The check runs only on hits, so the buff stays until a later hit finds HP at or
            // above 0.5.
            if (getCharacter().getHealthController().getHpPercentage() < 0.5f)
            {
                getCharacter().addEffect(this, GameEnums.BUFF_ATTACK, -1, getSkillPower());
            }
            else {
                getCharacter().removeEffect(this, GameEnums.BUFF_ATTACK);
            }
        }
        #endregion
    }
}
