/*
 * Default skill activation: sets the owner to casting, plays the skill clip once with onSkillEvent
 * receiving its events, and holds the owner for the clip's duration, which it returns (0 when the
 * clip is missing).
 */
namespace IdleDefense
{
	public abstract class BaseSkillBehavior : SkillBehavior
	{
		protected override float onSkillActived ()
		{
			var owner = getCharacter ();
			owner.setToCastingSkill();
			AnimationController anim = getAnimationController ();
			string skillAnimationName = getSkillAnimation ();
			float intoSeconds = anim.getAnimationSecondDuration (skillAnimationName);
			owner.setSecondsDelayToFinishAnimation (intoSeconds);
			anim.playAnimation (skillAnimationName, false, 1, null, 0, onSkillEvent);
			return intoSeconds;
		}

		protected virtual string getSkillAnimation ()
		{
			return getAnimationController ().getAnimConfig ().get (8);
		}

	}
}
