/*
 * Fires a volley of arrows when the skill animation event fires. It collects the targetable
 * opponents and the tower that are in range of the widest-range weapon, and keeps up to MAX_TARGET
 * of them from one side of the shooter. It fires MAX_TARGET shots, plus 3 more when
 * A2BonusShotsSkillBehaviour passes its chance roll, and rotates through the kept targets. Each
 * bullet carries the skill power percentage of the biggest attack's release damage. Nothing is
 * fired unless the attack controller is a ProjectileBulletAttackController.
 */
namespace IdleDefense {

    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using ralderix;

    public class A2TripleArrowSkillBehavior : BaseSkillBehavior {
        private const int MAX_TARGET = 3;

        /// <summary>
        /// findTarget refills these three lists on every cast, and mTargetList ends up as a new
        /// list copied from one side list.
        /// </summary>
        private List<GameCharacterController> mTargetList;
        private List<GameCharacterController> mLeftTargetList;
        private List<GameCharacterController> mRightTargetList;

        public A2TripleArrowSkillBehavior() : base() {
            mTargetList = new List<GameCharacterController>();
            mLeftTargetList = new List<GameCharacterController>();
            mRightTargetList = new List<GameCharacterController>();
        }

        private AttackData getWeapon() {
            return getCharacter().getAttackController().getWidestRangeWeapon();
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
            var holder = getCharacter();
            var animConfig = holder.getAnimationController().getAnimConfig();

            if (animConfig.isConfig(GameConstants.ANIM_NAME_SKILL, pAnimationName, pEventName)) {
                var weapon = getWeapon();

                findTarget(weapon);

                var shooter = getCharacter();
                var shooterAtkCtr = holder.getAttackController();

                BigNumberAlpha atkDamage = shooterAtkCtr.calcReleaseDamage(shooterAtkCtr.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha finalDamage = LogicGeneral.calcPercentage(atkDamage, getSkillPower());

                GameCharacterController target = null;

                var it = 0;
                var targetCount = mTargetList.Count;
                var rangedAtkCtr = shooter.getAttackController() as ProjectileBulletAttackController;
                // With 2 targets and bonus shots, 6 shots hit A, B, A, B, A, B; with no targets,
                // target stays null and every shot flies untargeted.
                var shotNum = MAX_TARGET + getBonusShots();

                for (int i = 0; i < shotNum; i++) {
                    if (it < targetCount) {
                        target = mTargetList[it];
                        it++;
                        if (it >= targetCount) {
                            it = 0;
                        }
                    }

                    if (rangedAtkCtr != null) {
                        if (target != null) {
                            rangedAtkCtr.fireBullet(rangedAtkCtr.obtainBullet(1), target, false, finalDamage, true);
                            
                        } else {
                            // An untargeted shot flies straight ahead in the facing direction to
                            // max attack range, with a vertical jitter of up to 0.2; facing left
                            // from x = 2 with range 3 aims at x = -1.
                            var s = shooter.transform.position;

                            float fireX = s.x;
                            float fireY = s.y + MathUtils.random(-.2f, .2f);

                            int facingLeft = (shooter.isFaceToLeft() ? -1 : 1);

                            rangedAtkCtr.fireBullet(rangedAtkCtr.obtainBullet(1), new Vector3(fireX + facingLeft * weapon.getMaxAttackRange(), fireY, s.z), Vector2.zero, fireY, null, false, finalDamage, true);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Looks only at the opponent army, not the tower, for a targetable enemy in range.
		/// </summary>
		protected override bool hasTarget() {			
			var holder = getCharacter();
			var atkCtr = holder.getAttackController();
			var weapon = getWeapon();
			
			if (weapon != null) {
				var enemies = holder.getOpponentArmy();
				
				for (int i = 0, length = enemies.Count; i < length; i++) {
					var charCtr = enemies[i];
					if (charCtr.canBeTarget() && atkCtr.isTargetInAttackRange(weapon, charCtr, true)) {
						return true;
					}
				}
			}

			return false;
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			var attackRange = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());

			return new Rect(coord.x, coord.y, attackRange.x, attackRange.y);
		}

		private void findTarget(AttackData pWeapon) {
			findTarget<GameCharacterController>(pWeapon, getCharacter().getOpponentArmy());
		}

		private void findTarget<T>(AttackData pWeapon, List<T> pEnemyList) where T : GameCharacterController {
			var holder = getCharacter();
			mTargetList.Clear();
			mLeftTargetList.Clear();
			mRightTargetList.Clear();

			var atkCtr = holder.getAttackController();
			var weapon = pWeapon;
			
			if (weapon != null) {
				for (int i = 0, length = pEnemyList.Count; i < length; i++) {
					var charCtr = (GameCharacterController)pEnemyList[i];
					if (charCtr.canBeTarget() && atkCtr.isTargetInAttackRange(weapon, charCtr, true)) {
						mTargetList.Add(charCtr);
					}
				}
				var tower = holder.getOpponentTower();
				// The tower joins the candidates whenever it is in range, without the canBeTarget
				// check that army members get.
				if (atkCtr.isTargetInAttackRange(weapon, tower, true)) {
					mTargetList.Add(tower);
				}

				// Sorted from nearest to farthest, so index 0 is the nearest candidate.
				mTargetList.Sort(sortTargetByDistance);

				var numTargets = mTargetList.Count;
				var reachFurthest = false;

				//Separate list targets
				for (int i = numTargets - 1; i >= 0; i--) {
					bool isTargetOnLeft = mTargetList[i].transform.position.x < getCharacter().transform.position.x ? true : false;

					if (isTargetOnLeft) {
						mLeftTargetList.Add(mTargetList[i]);
						if (i == 0) {
							reachFurthest = true;
						}
					} else {
						mRightTargetList.Add(mTargetList[i]);
					}
				}

				var leftCount = mLeftTargetList.Count;
				var rightCount = mRightTargetList.Count;

				// If both sides hold at least MAX_TARGET or both have the same count, the side of
				// the nearest candidate is taken; otherwise the larger side is taken, and two
				// empty sides give an empty list.
				if ((leftCount >= MAX_TARGET && rightCount >= MAX_TARGET) || leftCount == rightCount) {
					// mTargetList holds its own copy of the chosen side list, so it never
					// shares storage with the side lists.
					mTargetList = new List<GameCharacterController>(reachFurthest ? mLeftTargetList : mRightTargetList);
				} else {
					mTargetList = new List<GameCharacterController>(leftCount > rightCount ? mLeftTargetList : mRightTargetList);
				}

				// Keeps the first MAX_TARGET entries; because side lists run farthest first, left
				// distances 5, 4, 2, 1 become 5, 4, 2.
				if (mTargetList.Count > MAX_TARGET) {
					for (int i = mTargetList.Count - 1; i >= MAX_TARGET; i--) {
                        mTargetList.RemoveAt(i);
                    }
                }				
            }
        }

        /// <summary>
        /// Orders targets by ascending distance from the holder.
        /// </summary>
        private int sortTargetByDistance (GameCharacterController p1, GameCharacterController p2) {
            return getCharacter().getDistanceToTarget (p1).CompareTo (getCharacter ().getDistanceToTarget (p2));
        }

        /// <summary>
        /// 3 bonus shots when the holder has A2BonusShotsSkillBehaviour and its checkChance
        /// succeeds, else 0.
        /// </summary>
        private long getBonusShots() {

            var bonusShots = getCharacter().getSkillController().getSkill<A2BonusShotsSkillBehaviour>();

            if(bonusShots != null && bonusShots.checkChance()) {
                return 3;
            }

            return 0;
        }

    }
}
