/*
 * After the base damage release, rolls the burning skill's chance. On success it puts a timed HP
 * effect on the target, whose tick damage is the skill power taken as a percentage of this hit's
 * damage, and shows burn effects for the same duration. The skill is looked up lazily and cached
 * once found.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A9AttackController : BaseAttackController
    {
        #region --- VARIABLES ---
        private A9BurningAttackSkillBehavior mBurningAttackSkill;
        #endregion
    
        #region --- ATTCK ---
        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            base.releaseDamage(pInfo, pAttackTactics);
            if (mBurningAttackSkill == null)
            {
                mBurningAttackSkill = getCharacter().getSkillController().getSkill<A9BurningAttackSkillBehavior>();
            }
            if (mBurningAttackSkill != null && mBurningAttackSkill.checkChance())
            {
                var actorDmg = pInfo.damage;
                var dmg = LogicGeneral.calcPercentage(actorDmg, (float) mBurningAttackSkill.getSkillPower());
                var target = pAttackTactics.target;
                var d = mBurningAttackSkill.getSkillDuration();
                DurationEffect effect = target.addEffect(getCharacter(), EffectType.HP, d, (float) mBurningAttackSkill.getSkillPower());
                (effect as EffectHp).setInfo(getCharacter(), dmg, false);
                target.showBurnFx(d);
            }
        }
        #endregion
    }
}
