/*
 * Heals allies with projectiles when the skill animation event fires. findHealingTarget fills
 * mTargets, and each target is sent a healing bullet worth the skill power percentage of the
 * biggest attack's release damage, with 5 passed for the holder and -1 for others. When an enabled
 * A4HeallingAoeSkillBehavior passes its chance, every eligible ally is healed. hasTarget runs the
 * same selection without that check, and reports true only when the first target has lost HP.
 */
namespace IdleDefense {

	using UnityEngine;
	using System.Collections.Generic;
	using ralderix;

	public class A4HealingSkillBehavior : BaseSkillBehavior {

		private List<GameCharacterController> mTargets;

		public A4HealingSkillBehavior() {
			mTargets = new List<GameCharacterController>();
		}

		private AttackData getWeapon() {
			return getCharacter().getAttackController().getAttackData(true);
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
			var holder = getCharacter();
			var animConfig = holder.getAnimationController().getAnimConfig();

			if (animConfig.isConfig(GameConstants.ANIM_NAME_SKILL, pAnimationName, pEventName)) {
				findHealingTarget();
				int numTargets = mTargets.Count;

				if (numTargets > 0) {
					var atkCtr = holder.getAttackController();

					BigNumberAlpha atkDamage = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
					BigNumberAlpha finalDamage = LogicGeneral.calcPercentage(atkDamage, getSkillPower());

					var rangedAtkCtr = getCharacter().getAttackController() as ProjectileBulletAttackController;

					if (rangedAtkCtr != null) {
						for (int i = 0, length = mTargets.Count; i < length; i++) {
							var target = mTargets[i];

							rangedAtkCtr.fireBullet(rangedAtkCtr.obtainBullet(1), target, true, finalDamage, true, false, target == holder ? 5 : -1);
						}
					}
				}
			}
		}

		protected override bool hasTarget() {
			findHealingTarget(true);

			return mTargets.Count > 0 && mTargets[0].getHealthController().isLostHp();
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			var attackRange = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());

			return new Rect(coord.x, coord.y, attackRange.x, attackRange.y);
		}

		/// <summary>
		/// With pIgnorePassiveSkillCheck set, the single-target path is taken. The area path is
		/// taken only when the skill is present, enabled and passes checkChance.
		/// </summary>
		private void findHealingTarget(bool pIgnorePassiveSkillCheck = false) {
			var atkCtr = getCharacter().getAttackController();
			GameCharacterController mostNeedHealTarget = null;
			GameCharacterController nearestTarget = null;
			GameCharacterController rabbitTarget = null;
			AttackData atkData = getWeapon();
			var finalLostHp = float.MaxValue;
			var lowestLostHp = float.MaxValue;
			var minDistance = float.MaxValue;
			mTargets.Clear ();
			var foundAEO = false;

			if (!pIgnorePassiveSkillCheck) {
				var skill = getCharacter ().getSkillController ().getSkill<A4HeallingAoeSkillBehavior> ();
				if (skill != null && skill.isEnable ()) {
					foundAEO = skill.checkChance ();
				}
			}
			var units = getCharacter().getMySideArmy();
			for (int i = 0, iLenght = units.Count; i < iLenght; i++) {
				var charCtr = units[i];
				// The holder always qualifies when it is in its own army, and other allies must be
				// targetable and in range.
				if (charCtr == getCharacter () || charCtr.canBeTarget() && atkCtr.isTargetInAttackRange(atkData, charCtr, true)) {
					
					//Find healing target
					if (foundAEO) {
						mTargets.Add (charCtr);
					} else {

						var healthCtr = charCtr.getHealthController ();
						//Check for most need healing target
						if (healthCtr.isLostHp ()) {
							float curHpPercent = healthCtr.getHpPercentage ();
							if (charCtr is A1Rabbit) {
								if (curHpPercent < finalLostHp) {
									finalLostHp = curHpPercent;
									rabbitTarget = charCtr;
								}
							} else if (curHpPercent < lowestLostHp) {
								lowestLostHp = curHpPercent;
								mostNeedHealTarget = charCtr;
							}
						}
						//Look for nearest target if no heal needed
						if (mostNeedHealTarget == null && charCtr != getCharacter()) {
							var distance = getCharacter ().getDistanceToTarget (charCtr);
							if (distance < minDistance) {
								minDistance = distance;
								nearestTarget = charCtr;
							}
						}
					}
				}
			}

			//Add final healing target
			var final = getCharacter ();
			if (rabbitTarget != null) {
				final = rabbitTarget;
			}
			if (mostNeedHealTarget != null) {
				final = mostNeedHealTarget;
			} else if (rabbitTarget == null && nearestTarget != null) {
				final = nearestTarget;
			}
			// In area mode the holder is already in mTargets, so this check keeps it from being
			// added twice.
			if (!mTargets.Contains(final)) {
				mTargets.Add (final);
			}
		}
	}
}
