/*
 * Hands the equipped poison skill its left and right effect transforms once equipping has
 * finished.
 */
using UnityEngine;

namespace IdleDefense
{
	public class E15SkillController : BaseSkillController
	{
		public Transform skillFxLeft;

		public Transform skillFxRight;

		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			base.getSkill<E15PoisonSkillBehavior> ().setInfo (this.skillFxLeft, this.skillFxRight);
		}
	}
}
