/*
 * Turns an enemy into a pig when the skill animation event fires. It damages the chosen target
 * using half the skill power. Boss targets are blocked for the skill duration, while other targets
 * get a pooled dummy pig parented to them, are transformed and are blocked for 1.5 seconds.
 * setUp(GameCharacterController, AnimationController) caches the dummy pig prefab used to test
 * canTransformTo. A3SkillController passes the skill effect through setUp(Transform) after
 * equipping.
 */
namespace IdleDefense {
    using UnityEngine;
    using System.Collections.Generic;
    using ralderix;

    public class A3PigTransformSkillBehavior : BaseSkillBehavior {
        private GameCharacterInfo mDummyPig;
        private Transform mSkillFx;

        public A3PigTransformSkillBehavior() { }

        public A3PigTransformSkillBehavior setUp(Transform pSkillFx) {
            this.mSkillFx = pSkillFx;

            return this;
        }

        private AttackData getWeapon() {
            return getCharacter().getAttackController().getWidestRangeWeapon();
        }

        public override SkillBehavior setUp(GameCharacterController pCharacter, AnimationController pAnimationController) {
            var ret = base.setUp(pCharacter, pAnimationController);

            mDummyPig = pCharacter.getGameManager().getPoolsManager().getDummyPigPrefab();

            return ret;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
            var holder = getCharacter();
            var animConfig = holder.getAnimationController().getAnimConfig();

            if (animConfig.isConfig(GameConstants.ANIM_NAME_SKILL, pAnimationName, pEventName)) {
                var target = findTarget();

                if (target != null) {
                    var atk = holder.getAttackController().getAttackData(true).getDamage(false);
                    // getSkillPower() / 2 is integer division, so a power of 15 gives 7.
                    var damage = LogicGeneral.calcBonusValue(atk, getSkillPower() / 2, true);

                    target.getHit(new AttackInfo(holder, damage, false, true));

                    var isBoss = target is BigBossController;

                    // The "piggy" animation plays only when onBlocked reports that the block took
                    // hold.
                    if (isBoss) {
                        if (target.onBlocked(getSkillDuration(), true)) {
                            target.getAnimationController().playAnimation("piggy", false);
                        }
                    } else {
                        var poolsMgr = holder.getGameManager().getPoolsManager();
                        var dummyPigInfo = poolsMgr.spawnDummyPig();

                        // The dummy pig is parented to the target and its transform is reset
                        // before transformTo, so it follows the target's position.
                        dummyPigInfo.transform.SetParent(target.transform);
                        UIHelper.resetTransform(dummyPigInfo.transform);

                        target.transformTo(dummyPigInfo, GameData.getInstance().getDummyPig(target.getData().getAverageAttackSpeed()), this);

                        target.onBlocked(1.5f, false);
                    }

                    var hitFx = holder.getGameManager().getPoolsManager().obtainHitFx(mSkillFx);

                    if (hitFx != null) {
                        hitFx.show(target.transform.position, target.getCurrentZOrder() + 1);
                    }
                }
            }
        }

        protected override bool hasTarget() {
            // The canTransformTo check is skipped here, so hasTarget can report true for an enemy
            // that the cast's own findTarget() then passes over.
            return findTarget(true) != null;
        }

        public override Rect getEffectRange() {
            var holder = getCharacter();
            var coord = holder.transform.position;

            var attackRange = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());

            return new Rect(coord.x, coord.y, attackRange.x, attackRange.y);
        }

        private GameCharacterController findTarget(bool pIgnoreTransformCheck = false) {
            return findTarget(getCharacter().getOpponentArmy(), pIgnoreTransformCheck);
        }

        private GameCharacterController findTarget(List<GameCharacterController> pTargetList, bool pIgnoreTransformCheck = false) {
            var numEnemies = pTargetList.Count;

            if (numEnemies > 0) {
                var attackCtr = getCharacter().getAttackController();
                // In MODE_BOSS the range check is dropped, and any eligible enemy qualifies.
                var checkRange = getCharacter().getGameManager().getCurrentGameMode() != GameConstants.MODE_BOSS;
                var weapon = getWeapon();

                // The scan runs from the last enemy to the first and returns the first match. It
                // skips untargetable enemies, A1Rabbit and enemies that cannot take the pig form,
                // unless pIgnoreTransformCheck is set.
                for (var i = numEnemies - 1; i >= 0; i--) {
                    var charCtr = pTargetList[i];

                    if (charCtr.canBeTarget()) {
                        if (pIgnoreTransformCheck || charCtr.canTransformTo(mDummyPig)) {
                            if (!(charCtr is A1Rabbit)) {
                                if (!checkRange || attackCtr.isTargetInAttackRange(weapon, charCtr, true)) {
                                    return charCtr;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
