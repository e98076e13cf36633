/*
 * A self-heal that counts as having a target only while the holder's HP percentage is at or below
 * 0.5; on the skill animation event it adds the skill power as an HP percentage to the holder.
 */
namespace IdleDefense {

	using UnityEngine;
	using ralderix;

	public class A5HeallingSkillBehavior : BaseSkillBehavior {

		public A5HeallingSkillBehavior() { }

		protected override bool hasTarget() {
			return getCharacter().getHealthController().getHpPercentage() <= .5f;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName) {
			var holder = getCharacter();
			var animConfig = holder.getAnimationController().getAnimConfig();

			if (animConfig.isConfig(GameConstants.ANIM_NAME_SKILL, pAnimationName, pEventName)) {
				holder.getHealthController().addHpPercentage(BigNumberAlpha.Create(getSkillPower()));
			}
		}

		public override Rect getEffectRange() {
			var holder = getCharacter();
			var coord = holder.transform.position;

			return new Rect(coord.x, coord.y, 0, 0);
		}
	}
}
