/*
 * Adds poison after the base projectile damage release. The two poison skills are looked up lazily
 * and cached. A successful poison-attack roll puts a damage-over-time HP effect on the target, and
 * a successful poison-cloud roll spreads poison over the opponent army around the target.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A12AttackController : ProjectileBulletAttackController
    {
        #region --- VARIABLES ---
        private A12PoisonAttackSkillBehavior mPoisonAttackSkill;
        private A12PoisonCloudSkillBehavior mPoisonCloudSkill;
        #endregion


        #region --- ATTACK ---
        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            base.releaseDamage(pInfo, pAttackTactics);
            // The lookup repeats on each release while the skill is missing and stops once it is
            // found.
            if (mPoisonAttackSkill == null)
            {
                mPoisonAttackSkill = getCharacter().getSkillController().getSkill<A12PoisonAttackSkillBehavior>();
            }
            if (mPoisonCloudSkill == null)
            {
                mPoisonCloudSkill = getCharacter().getSkillController().getSkill<A12PoisonCloudSkillBehavior>();
            }
            if (mPoisonAttackSkill != null && mPoisonAttackSkill.checkChance())
            {
                var target = pAttackTactics.target;
                poisonAttack(target, pInfo);
            }
            // The cloud also needs the poison-attack skill because its duration comes from that
            // skill.
            if (mPoisonCloudSkill != null && mPoisonAttackSkill != null && mPoisonCloudSkill.checkChance())
            {
                var target = pAttackTactics.target;
                var opponent = getCharacter().getOpponentArmy();
                mPoisonCloudSkill.dealPoison(target.transform.position, opponent, mPoisonAttackSkill.getSkillDuration());
            }
        }
        private void poisonAttack(GameCharacterController target, AttackInfo pInfo)
        {
            var actorDmg = pInfo.damage;
            // Tick damage is the skill power taken as a percentage of this hit's damage.
            var dmg = LogicGeneral.calcPercentage(actorDmg, (float) mPoisonAttackSkill.getSkillPower());
            var d = mPoisonAttackSkill.getSkillDuration();
            DurationEffect effect = target.addEffect(getCharacter(), EffectType.HP, d, (float) mPoisonAttackSkill.getSkillPower());
            (effect as EffectHp).setInfo(getCharacter(), dmg, false);
            target.showPoisonFx(d);
        }
        #endregion
    }
}
