/*
 * Reflects damage onto attackers that are close. setUp subscribes onGetHitEvent on the holder and
 * Dispose removes it, so a second setUp call adds a second subscription. When the holder is hit
 * while enabled and the chance succeeds, an attacker closer than MIN_DISTANCE gets effect 3 for
 * the skill duration. That effect is set to deal the skill power percentage of the hit damage, and
 * a burn effect is shown for the same time.
 */
namespace IdleDefense {

	using UnityEngine;
	using ralderix;
	using System;

	public class A5ReturnDamageSkillBehavior : BaseSkillBehavior, IDisposable {
		
		private const float MIN_DISTANCE = 1.1f;

		public A5ReturnDamageSkillBehavior () {}

        protected override float onSkillActived() {
            return 0;
        }

        public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}

		protected override bool hasTarget() {
			return true;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) { }

		public override SkillBehavior setUp(GameCharacterController pCharacter, AnimationController pAnimationController) {
			var ret = base.setUp(pCharacter, pAnimationController);

			getCharacter().onGetHitEvent += onGetHitEvent;

			return ret;
		}

		private void onGetHitEvent(AttackInfo pAttackInfo) {
			if (isEnable() && checkChance()) {
				var distance = getCharacter().getDistanceToTarget(pAttackInfo.killer);

				// The attacker must be strictly closer than 1.1 units; at exactly 1.1 nothing is
				// returned.
				if (MIN_DISTANCE > distance) {
					var dmgReturn = LogicGeneral.calcPercentage(pAttackInfo.damage, getSkillPower());
					var skillDuration = getSkillDuration();

					var burnEffect = pAttackInfo.killer.addEffect(getCharacter(), 3, skillDuration, getSkillPower()) as EffectHp;

					burnEffect.setInfo(getCharacter(), dmgReturn, false);

					pAttackInfo.killer.showBurnFx(skillDuration);
				}
			}
		}

		public override void onManagedUpdate(float pSecondsElapsed) {
			//Do nothing
		}

		public void Dispose() {
			getCharacter().onGetHitEvent -= onGetHitEvent;
		}
	}
}
