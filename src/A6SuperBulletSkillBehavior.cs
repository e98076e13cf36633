/*
 * Ranged special-attack skill that, on the skill animation's cast event, fires one bullet from the
 * character's projectile attack controller. findTarget scans the opponent army using the weapon
 * from getAttackData(true). The first boss or mini-boss in range wins outright; otherwise it picks
 * at random among the in-range targetable opponents, plus the opponent tower if it is in range. A
 * boss target takes the skill-power-scaled damage and any other target takes the plain release
 * damage. With no target, a default bullet flies to a point at the weapon's maximum range in the
 * facing direction.
 */
using System.Collections.Generic;

using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A6SuperBulletSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Scratch list of candidate targets, cleared at the start of every findTarget call and
        /// reused across casts rather than reallocated.
        /// </summary>
        private List<GameCharacterController> mTargetList;

        public A6SuperBulletSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        private AttackData getWeapon() {
            return getCharacter().getAttackController().getAttackData(true);
        }

        #region BASE

        /// <summary>
        /// Reports a target as soon as one targetable opponent is in weapon range; unlike
        /// findTarget, it does not check the opponent tower.
        /// </summary>
        protected override bool hasTarget()
        {
            GameCharacterController self = getCharacter();
            AttackController attackController = self.getAttackController();
            AttackData w = getWeapon();
            var opList = self.getOpponentArmy();
            for (int i = 0, listSize = opList.Count; i < listSize; i++) {
                GameCharacterController c = opList[i];
                if (c.canBeTarget() && attackController.isTargetInAttackRange(w, c, true)) {
                    return true;
                }
            }
            return false;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController self = getCharacter();
            AnimCfg animCfg = self.getAnimationController().getAnimConfig();
            if (animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
            {
                AttackData w = getWeapon();
                GameCharacterController target = this.findTarget(w);

                GameCharacterController me = getCharacter();
                // Firing requires a ProjectileBulletAttackController; with any other attack
                // controller the cast event does nothing.
                ProjectileBulletAttackController bulletController = me.getAttackController() as ProjectileBulletAttackController;
                if (bulletController != null) {
                    AttackController attackController = self.getAttackController();
                    // The base damage comes from the biggest attack data, and the skill-power
                    // version is derived from it through calcPercentage.
                    BigNumberAlpha pureDmg = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData()).damage;
                    BigNumberAlpha dmg = LogicGeneral.calcPercentage(pureDmg, getSkillPower());
                    if (target != null) {
                        // Only bosses and mini-bosses receive the boosted damage; every other
                        // target gets pureDmg.
                        bulletController.fireBullet(bulletController.obtainBullet(1), target, false, target.getData().isBossOrMiniBoss() ? dmg : pureDmg, true);
                    } else {
                        // With no target, the bullet aims at a point ahead. Example: facing left
                        // at x = 10 with a max range of 6 gives a destination x of 4, at the
                        // character's y shifted by up to ±0.2.
                        Vector3 pos = me.transform.position;
                        float sx = pos.x;
                        float randomPitchOffset = MathUtils.random(-0.2f, 0.2f);
                        float originalY = pos.y + randomPitchOffset;
                        int dir = me.isFaceToLeft() ? -1 : 1;
                        bulletController.fireBullet(bulletController.obtainDefaultBullet(), new Vector3(sx + dir * w.getMaxAttackRange(), originalY, pos.z), Vector2.zero, originalY, null, false, pureDmg, true);
                    }
                }
            }
        }

        public override Rect getEffectRange()
        {
            Vector3 myPos = getCharacter().transform.position;
            Vector2 r = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
            return new Rect(myPos.x, myPos.y, r.x, r.y);
        }


        private GameCharacterController findTarget(AttackData pWeapon) {
            return this.findTarget(pWeapon, this.getCharacter().getOpponentArmy());
        }

        private GameCharacterController findTarget<T>(AttackData pWeapon, List<T> pEnemyList) where T : GameCharacterController {
            GameCharacterController replyGater = getCharacter();
            //reset total
            mTargetList.Clear();
            GameCharacterController target = null;

            AttackController attackController = replyGater.getAttackController();
            AttackData w = pWeapon;
            if (w != null) {
                for (int i = 0, listSize = pEnemyList.Count; i < listSize; i++) {
                    GameCharacterController c = pEnemyList[i];
                    if (c.canBeTarget() && attackController.isTargetInAttackRange(w, c, true)) {
                        // A boss or mini-boss ends the scan immediately, and the partly filled
                        // candidate list is then ignored.
                        if (c.getData().isBossOrMiniBoss()) {
                            target = c;
                            break;
                        }
                        mTargetList.Add(c);
                    }
                }

                //not pick boss character, so pick a random target
                if (target == null) {
                    // The tower joins the random pool only when no boss was found and it is in
                    // weapon range.
                    TowerController towerboss = replyGater.getOpponentTower();
                    if (attackController.isTargetInAttackRange(w, towerboss, true)) {
                        mTargetList.Add(towerboss);
                    }

                    if (mTargetList.Count > 0) {
                        target = MathUtils.random(mTargetList);
                    }
                }
            }
            return target;
        }
        #endregion
    }
}
