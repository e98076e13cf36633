/*
 * Active area skill that fires on the skill animation's cast event. It hits every targetable
 * opponent with the skill-power-scaled version of the character's biggest release damage. Each
 * survivor then gets two timed effects and a slow visual. setInfo, which A8SkillController calls
 * after equipping, stores the two effect prefabs and registers their pools. On activation the
 * character also shows its own effect for the skill duration.
 */
using System.Collections.Generic;

using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A8DmgSlowBehavior : BaseSkillBehavior
    {
        public Transform mSlowFx;
        public ParticleSystem mSelfFx;

        public A8DmgSlowBehavior() {  }

        /// <summary>
        /// Calls getCharacter, so the behavior must already belong to its character when this runs.
        /// </summary>
        public void setInfo(ParticleSystem pSelfFx, Transform pSlowFx)
        {
            mSelfFx = pSelfFx;
            mSlowFx = pSlowFx;
            PoolsManager pm = getCharacter().getGameManager().getPoolsManager();
            pm.createTransformPool(mSelfFx, pm.battleView);
            pm.createTransformPool(mSlowFx, pm.battleView);
        }

        #region BASE

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController self = getCharacter();
            AnimCfg animCfg = self.getAnimationController().getAnimConfig();
            if (animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
            {
                this.dealSkill(self.getOpponentArmy(), getSkillData());
            }
        }

        protected override bool hasTarget(){
            // Any opponent counts, regardless of range or targetability.
            return getCharacter().getOpponentArmy().Count > 0;
        }

        public override Rect getEffectRange(){
            var myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 1000, 1000);
        }
        #endregion

        protected override float onSkillActived()
        {
            float skillDuration = base.onSkillActived();
            // The duration returned by the base class also sets how long the self effect shows.
            ParticleSpineFX selfFx = getCharacter().showFx(mSelfFx.transform, skillDuration);
            return skillDuration;
        }

        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController {
            SkillData skill = getSkillData();
            GameCharacterController replyGater = getCharacter();
            AttackController attackController = replyGater.getAttackController();
            // Damage is computed once per cast and shared by every target through a single
            // AttackInfo.
            BigNumberAlpha pureDmg = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData()).damage;
            BigNumberAlpha dmg = LogicGeneral.calcPercentage(pureDmg, getSkillPower());
            AttackInfo info = new AttackInfo(getCharacter(), dmg, false, true);
            float duration = getSkillDuration();
            for (int i = 0, listSize = pTargetList.Count; i < listSize; i++) {
                GameCharacterController c = pTargetList[i];
                if (c.canBeTarget()) {
                    c.getHit(info);
                    // Only targets that survive the hit receive the effects and the slow visual.
                    if (!c.getCharacterState().isDead())
                    {
                        c.addEffect(getCharacter(), 1, duration, -200);
                        c.addEffect(getCharacter(), 5, duration, -200);
                        ParticleSpineFX bonusFx = c.showFx(mSlowFx, duration);
                        // The slow visual is shrunk to 60 percent of its prefab scale.
                        bonusFx.transform.localScale = new Vector3(.6f, .6f, .6f);
                    }
                }
            }
        }
    }
}
