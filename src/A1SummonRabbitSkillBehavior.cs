/*
 * Summons rabbits for the holder's side when the skill animation event fires. The skill triggers
 * on its own each update once canDoSkill, checkChance and hasTarget all pass. On the event it
 * shows mSkillFx above the holder and builds one CharacterData whose HP is scaled from the
 * holder's HP. It then places the rabbits in a fan on the ellipse of the weapon's base max attack
 * range. Call setUp(Pool, Transform) before the first cast, because the cast reads mRabbitPool and
 * mSkillFx.
 */
namespace IdleDefense {
    using ralderix;
    using UnityEngine;

    public class A1SummonRabbitSkillBehavior : BaseSkillBehavior {

        /// <summary>
        /// The rabbits are taken from this pool, and each object it returns is cast to A1Rabbit.
        /// </summary>
        private Pool<GameCharacterController> mRabbitPool;
        private Transform mSkillFx;

        public A1SummonRabbitSkillBehavior() { }

        public A1SummonRabbitSkillBehavior setUp(Pool<GameCharacterController> pRabbitPool, Transform pSkillFx) {
            this.mRabbitPool = pRabbitPool;
            this.mSkillFx = pSkillFx;

            return this;
        }

        /// <summary>
        /// One rabbit, plus calcAdditionRabbit() when the holder has an enabled
        /// A1MoreRabbitSkillBehavior; an addition of 2 gives 3 rabbits.
        /// </summary>
        private int getSpawnRabbitNum() {
            var moreRabbitSkill = getCharacter().getSkillController().getSkill<A1MoreRabbitSkillBehavior>();

            if (moreRabbitSkill != null && moreRabbitSkill.isEnable()) {
                return 1 + moreRabbitSkill.calcAdditionRabbit();
            }

            return 1;
        }

        private AttackData getWeapon() {
            // getAttackData(false) supplies the weapon for hasTarget, findTarget and the spawn
            // ellipse.
            return getCharacter().getAttackController().getAttackData(false);
        }

        //================ Inherit BaseSkillBehavior ================

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
            var holder = getCharacter();
            var animConfig = holder.getAnimationController().getAnimConfig();

            if (animConfig.isConfig(GameConstants.ANIM_NAME_SKILL, pAnimationName, pEventName)) {
                var hitFx = holder.getGameManager().getPoolsManager().obtainHitFx(mSkillFx);

                if (hitFx != null) {
                    hitFx.show(holder.transform.position + new Vector3(-0.2f, 1.8f), holder.getCurrentZOrder() + 1);
                }

                // Every rabbit in this cast is passed this same CharacterData instance; its HP is
                // the holder's HP run through calcBonusValue with the skill power.
                var rabbitData = CharacterData.create(0, 0, 1, 1, 7.5f, 0, 1, 0, 0, 0, 0, -1, null, null, 0, 0, 0, 0, 0, 1, true, 0, 0);
                rabbitData.setArtifactBonus(BuffData.ZERO);
                rabbitData.setLevel(1);
                rabbitData.setHp(LogicGeneral.calcBonusValue(holder.getData().getHp(), getSkillPower(), true));

                var weapon = getWeapon();
                var attackRange = LogicGeneral.getEllipseRange(weapon.getBaseMaxAttackRange());
                int spawnNum = getSpawnRabbitNum();
                // Rabbits are spaced 60 degrees apart around a random centre angle between -45 and
                // 45.
                var spawn_angle = 60f;
                var random_angle = MathUtils.random(-45, 45);

                for (int i = 0; i < spawnNum; i++) {
                    var rabbit = mRabbitPool.obtain() as A1Rabbit;

                    // Angle in degrees, since it goes to cosDeg and sinDeg; with 3 rabbits, a
                    // centre of 0 and no jitter, i = 0, 1, 2 gives -60, 0 and 60, so the fan stays
                    // centred.
                    var spawn_rad = random_angle + i * spawn_angle + MathUtils.random(-5, 5) - (spawnNum - 1) * spawn_angle / 2f;
                    var spawn_x = attackRange.x * MathUtils.cosDeg(spawn_rad);
                    var spawn_y = attackRange.y * MathUtils.sinDeg(spawn_rad);

                    var target = holder.transform.position + new Vector3(spawn_x, spawn_y, 0);

                    // A pooled rabbit may still be at its old spot or carry a running tween, so it
                    // is moved back to the holder and its tweens are cancelled before the 0.9
                    // second move to its standing position.
                    rabbit.transform.position = holder.transform.position;
                    LeanTween.cancel(rabbit.gameObject);
                    LeanTween.move(rabbit.gameObject, target, 0.9f);
                    rabbit.setCharacterType(holder.getCharacterType()).setStandingPosition(target).setData(rabbitData);
                    rabbit.setCharacterReady(true).setInsideGameView(true).startGame().setToIdle();

                    rabbit.getAnimationController().clearAnimationState();
                    rabbit.getAnimationController().playAnimation(GameConstants.ANIM_NAME_APPEAR);

                    // Joining the holder's own army makes the rabbit count as an ally for code
                    // that walks getMySideArmy.
                    holder.getMySideArmy().Add(rabbit);
                    rabbit.distractTarget();
                }
            }
        }

        protected override bool hasTarget() {
            return findTarget(getWeapon()) != null;
        }

        /// <summary>
        /// The width and height of the Rect carry the ellipse range values, not a size measured
        /// from a corner.
        /// </summary>
        public override Rect getEffectRange() {
            var coord = getCharacter().transform.position;
            var attackRange = LogicGeneral.getEllipseRange(getWeapon().getBaseMaxAttackRange());

            return new Rect(coord.x, coord.y, attackRange.x, attackRange.y);
        }

        //=============================================================

        protected override bool isSkillAutoActive() {
            return true;
        }

        protected override void onAutoActiveUpdate(float pSecondsElapsed) {
            //Check if time to do skill
            if (canDoSkill() && checkChance() && hasTarget()) {
                doSkill();
            }
        }

        /// <summary>
        /// Find a target in weapon's range.
        /// </summary>
        private GameCharacterController findTarget(AttackData pWeapon) {
            // Returns null when the opponent army is empty, so the tower is only considered when
            // at least one opponent exists.
            GameCharacterController target = null;

            if (getCharacter().getOpponentArmy().Count > 0) {
                var holder = getCharacter();
                var attackCtr = holder.getAttackController();

                AttackData weapon = pWeapon;

                if (weapon != null) {
                    //First check current enemy
                    if (checkTarget(attackCtr, attackCtr.getCurrentEnemy(), weapon)) {
                        target = attackCtr.getCurrentEnemy();

                    } else {
                        //Find another target in opponent army
                        var enemies = holder.getOpponentArmy();
                        var numEnemies = enemies.Count;
                        for (int i = 0; i < numEnemies; i++) {
                            var charCtr = enemies[i];

                            if (checkTarget(attackCtr, charCtr, weapon)) {
                                target = charCtr;
                                break;
                            }
                        }
                        if (target == null) {
                            TowerController charCtr = holder.getOpponentTower();

                            if (checkTarget(attackCtr, charCtr, weapon)) {
                                target = charCtr;
                            }
                        }
                    }
				}
			}

			return target;
		}

		private bool checkTarget(AttackController pAtkCtr, GameCharacterController pTarget, AttackData pWeapon) {
			// A target counts only if it is non-null, targetable and inside the weapon's attack
			// range.
			return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
		}

	}
}
