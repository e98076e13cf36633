/*
 * Enemy skill that, on the skill-trigger event, shows a directional poison effect and half a
 * second later hits foes in an arc-limited ellipse 2 units ahead. Survivors that pass checkChance
 * are then poisoned for the skill duration. Hit damage and poison value both come from the
 * caster's biggest-attack release damage through calcPercentage, using skill power and the skill's
 * effect damage respectively. setInfo, called by E15SkillController after equipping, supplies the
 * left and right effects.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class E15PoisonSkillBehavior : BaseSkillBehavior
	{
		private List<GameCharacterController> mTargetList;

		private Transform mSkillFxLeft;

		private Transform mSkillFxRight;

		public E15PoisonSkillBehavior ()
		{
			this.mTargetList = new List<GameCharacterController> ();
		}

		public E15PoisonSkillBehavior setInfo (Transform pSkillFxLeft, Transform pSkillFxRight)
		{
			this.mSkillFxLeft = pSkillFxLeft;
			this.mSkillFxRight = pSkillFxRight;
			return this;
		}

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController character = base.getCharacter ();
			AnimCfg animConfig = character.getAnimationController ().getAnimConfig ();
			if (animConfig.isConfig (AnimCfg.TYPE.SKILL_TRIGGER, new string[] {
				pAnimationName,
				pEventName
			})) {
				this.dealSkill ();
			}
		}

		protected override bool hasTarget ()
		{
			// Accepts foes on either side, while the delayed hit only searches the side faced at
			// that time.
			return base.getCharacter ().getOpponentArmy ().Count > 0 && (this.findTarget (false) || this.findTarget (true));
		}

		protected override bool isSkillAutoActive ()
		{
			return true;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = base.getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0f, 0f);
		}

		private void dealSkill ()
		{
			GameCharacterController character = base.getCharacter ();
			bool flag = character.isFaceToLeft ();
			// Picks the effect for the facing side and rotates it to -30 degrees facing right or
			// 150 degrees facing left; 150 is -30 plus 180, so the spray points the way the caster
			// looks.
			OneTimeFxController oneTimeFxController = character.getGameManager ().getPoolsManager ().obtainHitFx ((!flag) ? this.mSkillFxRight : this.mSkillFxLeft);
			if (oneTimeFxController != null) {
				oneTimeFxController.transform.localRotation = Quaternion.Euler (0f, 0f, (float)((!flag) ? -30 : 150));
				// Drawn at the attack trigger point, one z step above the caster.
				oneTimeFxController.show (character.getAnimationController ().getAttackTriggerPoint (character), character.getCurrentZOrder () + 1);
			}
			// The coroutine runs on the caster, so it stops if the caster's GameObject is disabled
			// or destroyed before the 0.5 s wait ends.
			character.StartCoroutine (this.dealSkillEffect ());
		}

		private IEnumerator dealSkillEffect ()
		{
			yield return new WaitForSeconds (0.5f);
			GameCharacterController character = this.getCharacter ();
			SkillData skillData = this.getSkillData ();
			// Targets are searched after the delay, so foes that moved in or out during that half
			// second are judged by where they are now.
			this.findTarget (!character.isFaceToLeft ());
			int num = this.mTargetList.Count;
			if (num > 0) {
				AttackController attackController = character.getAttackController ();
				BigNumberAlpha pDamage = attackController.calcReleaseDamage (attackController.getData ().getBiggestAttackData (), false, false).damage;
				BigNumberAlpha big = LogicGeneral.calcPercentage (pDamage, (float)this.getSkillPower ());
				BigNumberAlpha pValue = LogicGeneral.calcPercentage (pDamage, (float)skillData.getEffectDamage ());
				AttackInfo pInfo = new AttackInfo (character, big, false, true);
				for (int i = 0; i < num; i++) {
					GameCharacterController gameCharacterController = this.mTargetList [i];
					gameCharacterController.getHit (pInfo, false);
					if (!gameCharacterController.getCharacterState ().isDead () && this.checkChance ()) {
						float duration = skillData.getDuration ();
						(gameCharacterController.addEffect (this.getCharacter (), 3, duration, 0f) as EffectHp).setInfo (character, pValue, false);
						// The poison visual lasts as long as the effect itself.
						gameCharacterController.showPoisonFx (duration);
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// Centers the ellipse 2 units right when pForward and 2 units left otherwise, sized from
		/// the skill's aoe.
		/// </summary>
		private bool findTarget (bool pForward)
		{
			this.mTargetList.Clear ();
			float num = 2f;
			if (!pForward) {
				num = -num;
			}
			GameCharacterController character = base.getCharacter ();
			SkillData skillData = base.getSkillData ();
			Vector3 position = character.transform.position + new Vector3 (num, 0f, 0f);
			Vector2 ellipseRange = LogicGeneral.getEllipseRange (skillData.getAoe ());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy ();
			// Half the skill arc on each side of the facing direction; an arc of 60 gives -30 to
			// 30.
			float num2 = (float)((double)skillData.getArc () * 0.5);
			int count = opponentArmy.Count;
			for (int i = 0; i < count; i++) {
				GameCharacterController gameCharacterController = opponentArmy [i];
				bool flag = gameCharacterController.canBeTarget () && MathUtils.intersectOrOverlapEllipseRectangle (position, ellipseRange.x, ellipseRange.y, gameCharacterController.getCollisionRect (), -num2, num2, pForward, false);
				if (flag) {
					this.mTargetList.Add (gameCharacterController);
				}
			}
			return this.mTargetList.Count > 0;
		}
	}
}
