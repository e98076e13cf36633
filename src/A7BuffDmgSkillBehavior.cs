/*
 * Active support skill that, on the skill animation's cast event, gives every targetable ally on
 * the character's side a damage-increase effect. Each buffed ally also shows a passive attack buff
 * visual and an attack effect that lasts the skill duration. Allies of type A1Rabbit are skipped.
 * The skill always reports a target and uses a fixed 1000 by 1000 effect range.
 */
using System.Collections.Generic;

using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A7BuffDmgSkillBehavior : BaseSkillBehavior
    {
        public A7BuffDmgSkillBehavior()
        {
        }
        #region BASE

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController self = getCharacter();
            AnimCfg animCfg = self.getAnimationController().getAnimConfig();
            if (animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
            {
                this.buffDmgForTargets(self.getMySideArmy());
            }
        }

        protected override bool hasTarget(){
            return true;
        }

        public override Rect getEffectRange(){
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 1000, 1000);
        }
        #endregion

        private void buffDmgForTargets(List<GameCharacterController> pTargetList)
        {
            for (int i=0, len = pTargetList.Count;i< len;i++)
            {
                GameCharacterController c = pTargetList[i];
                // A1Rabbit instances never receive the buff or its visuals.
                if (c.canBeTarget() && !(c is A1Rabbit))
                {
                    c.addEffect(getCharacter(), GameEnums.DMG_INCREASE, this);
                    c.showPassiveBuffFx("atk");
                    // The attack effect lasts the skill duration and sits one unit above the
                    // ally's origin.
                    c.showFx(c.getGameManager().getPoolsManager().getAtkFxPrefab(), getSkillDuration()).container.transform.localPosition = new Vector3(0, 1, 0f);
                }
            }
        }
    }
}
