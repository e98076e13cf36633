/*
 * Cone-shaped skill that can replace a normal attack. On each normal attack it rolls checkChance,
 * and a successful roll plays the attack animation with this skill's own callbacks. On the melee
 * or range attack event, it deals skill-power-scaled damage to every targetable opponent, and the
 * opponent tower, whose collision rect meets an ellipse of the skill's AoE size. That ellipse is
 * limited to the skill's arc in the facing direction. A failed roll falls back to the base attack.
 */
using UnityEngine;
using ralderix;
using System;

namespace IdleDefense
{
    public class A9FireBreathSkillController : BaseSkillBehavior
    {
        public A9FireBreathSkillController() {    }

        /// <summary>
        /// Used only to size the effect range.
        /// </summary>
        private AttackData getWeapon() {
            return getCharacter().getAttackController().getAttackData(false);
        }

        #region BASE
        public override Rect getEffectRange()
        {
            Vector3 myPos = getCharacter().transform.position;
            Vector2 r = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
            return new Rect(myPos.x, myPos.y,r.x, r.y);
        }

        protected override bool hasTarget() {
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName){ }

        public override bool onAttack(AttackTactics pAttackTactics)
        {
            if (checkChance())
            {
                // On a successful roll, the attack goes through this skill's damage routine
                // instead of the base attack.
                AttackController.doAttackAnimation(getCharacter(), pAttackTactics, this.dealDamage, this.onAnimationAttackEvent);
                return true;
            }
            else {
                return base.onAttack(pAttackTactics);
            }
        }

        private void onAnimationAttackEvent(String pAnimationName, String pEventName) {
            AnimCfg animCfg = getCharacter().getAnimationController().getAnimConfig();
            // Damage is dealt only for the attack event of the melee or range attack animation;
            // other events and animations are ignored.
            if (animCfg.isConfig(AnimCfg.EVENT_ATTACK, pEventName)) {
                if (animCfg.isConfig(AnimCfg.ANIM_ATTACK_MELEE, pAnimationName) || animCfg.isConfig(AnimCfg.ANIM_ATTACK_RANGE, pAnimationName)) {
                    this.dealDamage();
                }
            }
        }

        private void dealDamage() {
            GameCharacterController replyGater = getCharacter();
            SkillData skill = getSkillData();
            // The ellipse is centered on the collision rect, not on the transform position.
            Vector2 center = replyGater.getCollisionRect().center;
            Vector2 r = LogicGeneral.getEllipseRange(skill.getAoe());
            float rX = r.x;
            float rY = r.y;

            var oppArmy = replyGater.getOpponentArmy();
            
            // The arc is split evenly around the facing direction. Example: an arc of 90 gives
            // bounds of -45 and 45.
            float halfArc = skill.getArc() * .5f;
            AttackController attackController = replyGater.getAttackController();
            // Damage is computed once per breath and shared by every hit.
            BigNumberAlpha pureDmg = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData()).damage;
            BigNumberAlpha dmg = LogicGeneral.calcPercentage(pureDmg, getSkillPower());
            AttackInfo info = new AttackInfo(replyGater, dmg,false, true);
            for (int i = 0, listSize = oppArmy.Count; i < listSize; i++) {
                this.checkTarget(oppArmy[i], info, center, rX, rY, halfArc, !replyGater.isFaceToLeft());
            }
            // The opponent tower is tested separately, after the army, using the same shape.
            this.checkTarget(replyGater.getOpponentTower(), info, center, rX, rY, halfArc, !replyGater.isFaceToLeft());
        }
        private void checkTarget(GameCharacterController pTarget, AttackInfo pAtkInfo, Vector2 c, float rX, float rY, float halfDeg, bool isFaceRight) {
            GameCharacterController target = pTarget;
            // Targets that cannot be targeted are skipped before the geometry test runs.
            bool isHit = target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(c, rX, rY, target.getCollisionRect(), -halfDeg, halfDeg, isFaceRight);
            if (isHit)
            {
                target.getHit(pAtkInfo);
            }
        }
        #endregion
    }
}
