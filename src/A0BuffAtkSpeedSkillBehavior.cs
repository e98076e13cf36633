/*
 * When the caster's attack3 animation reaches its configured cast event, every targetable ally in
 * the caster's side army except A1Rabbit gets a timed attack-speed effect of 50 and a timed attack
 * effect equal to the skill power, plus buff visuals. The effect transform comes from setInfo,
 * which A0SkillController calls after equip.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A0BuffAtkSpeedSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Effect shown on each buffed ally for the skill duration; null until setInfo runs.
        /// </summary>
        private Transform mSkillFx;


        public void setInfo(Transform pSkillFx)
        {
            mSkillFx = pSkillFx;
        }


        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController lCharacter = getCharacter();
            AnimCfg lAnimCfg = lCharacter.getAnimationController().getAnimConfig();
            // Other animation events reaching this behavior are ignored.
            if (lAnimCfg.isConfig(_AnimState._8_attack3, pAnimationName, pEventName))
            {
                buffAttackSpeedForTargets(lCharacter.getMySideArmy());
            }
        }




        protected override bool hasTarget()
        {
            return true;
        }




        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;
            // Range is a fixed 1000 by 1000 rect anchored at the caster's position.
            return new Rect(lPos.x, lPos.y, 1000f, 1000f);
        }


        #region CUSTOM FUNCTIONS
        private void buffAttackSpeedForTargets(System.Collections.Generic.List<GameCharacterController> pTargetList)
        {
            int lSize = pTargetList.Count;
            GameCharacterController lTarget;

            for(int i = 0; i < lSize; i++)
            {
                lTarget = pTargetList[i];
                if (lTarget.canBeTarget() && !(lTarget is A1Rabbit))
                {
                    lTarget.addEffect(getCharacter(), EffectType.ATK_SPEED, getSkillDuration(), 50f);
                    lTarget.addEffect(getCharacter(), EffectType.ATK, getSkillDuration(),getSkillPower());


                    lTarget.showPassiveBuffFx("ult");
                    var lParticleFx = lTarget.showFx(mSkillFx, getSkillDuration());
                    // Lift the spawned effect half a unit above the ally's origin.
                    lParticleFx.transform.localPosition = new Vector3(0, 0.5f, 0);
                }
            }
        }
        #endregion        
    }
}
