/*
 * Gives the equipped stun skill its hit effect once equipping has finished.
 */
using Spine.Unity;

namespace IdleDefense
{
	public class E0SkillController : BaseSkillController
	{
		public SkeletonAnimation skillFx;

		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			base.getSkill<E0DmgStunSkillBehavior> ().setInfo (this.skillFx);
		}
	}
}
