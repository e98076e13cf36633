/*
 * Enemy skill that, on the animation's skill-trigger event, hits foes in an ellipse 4.5 units
 * ahead of the caster and blocks survivors for the skill duration with a short hop. hasTarget
 * accepts foes on either side, but dealSkill strikes only the side the caster faces. Its hit
 * effect comes from setInfo, which E0SkillController calls after equipping.
 */
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class E0DmgStunSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Shared target buffer. Every findTarget call clears and refills it, so dealSkill's own
		/// search replaces whatever hasTarget found.
		/// </summary>
		private List<GameCharacterController> mTargetList;

		private SkeletonAnimation mSkillFx;

		public E0DmgStunSkillBehavior ()
		{
			this.mTargetList = new List<GameCharacterController> ();
		}

		public void setInfo (SkeletonAnimation pSkillFx)
		{
			this.mSkillFx = pSkillFx;
		}

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController character = base.getCharacter ();
			AnimCfg animConfig = character.getAnimationController ().getAnimConfig ();
			if (animConfig.isConfig (AnimCfg.TYPE.SKILL_TRIGGER, new string[] {
				pAnimationName,
				pEventName
			})) {
				this.dealSkill<GameCharacterController> (character.getOpponentArmy (), base.getSkillData ());
			}
		}

		protected override bool hasTarget ()
		{
			return base.getCharacter ().getOpponentArmy ().Count > 0 && (this.findTarget (false) || this.findTarget (true));
		}

		protected override bool isSkillAutoActive ()
		{
			return true;
		}

		/// <summary>
		/// Centered on the caster with the aoe ellipse axes as its size, not at the 4.5-unit offset
		/// used to find targets.
		/// </summary>
		public override Rect getEffectRange ()
		{
			Vector3 position = base.getCharacter ().transform.position;
			Vector2 ellipseRange = LogicGeneral.getEllipseRange (base.getSkillData ().getAoe ());
			return new Rect (position.x, position.y, ellipseRange.x, ellipseRange.y);
		}

		private void dealSkill<T> (List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			GameCharacterController character = base.getCharacter ();
			SkillData skillData = base.getSkillData ();
			this.findTarget (!character.isFaceToLeft ());
			if (this.mTargetList.Count > 0) {
				// The pooled effect is looked up by mSkillFx's transform, so setInfo must run
				// before the first cast.
				OneTimeFxController oneTimeFxController = character.getGameManager ().getPoolsManager ().obtainHitFx (this.mSkillFx.transform);
				if (oneTimeFxController != null) {
					// A negative x scale mirrors the effect when the caster faces left.
					oneTimeFxController.transform.localScale = new Vector3 ((!character.isFaceToLeft ()) ? 0.5f : (-0.5f), 0.5f, 0.5f);
					oneTimeFxController.show (character.transform.position, -1000000);
				}
				AttackController attackController = character.getAttackController ();
				// Damage comes from the caster's release damage for its biggest attack, passed
				// through calcPercentage with the skill power.
				BigNumberAlpha damage = attackController.calcReleaseDamage (attackController.getData ().getBiggestAttackData (), false, false).damage;
				BigNumberAlpha big = LogicGeneral.calcPercentage (damage, (float)base.getSkillPower ());
				// One AttackInfo is shared by all targets of this cast.
				AttackInfo pInfo = new AttackInfo (character, big, false, true);
				int count = this.mTargetList.Count;
				for (int i = 0; i < count; i++) {
					GameCharacterController gameCharacterController = this.mTargetList [i];
					gameCharacterController.getHit (pInfo, false);
					// Only survivors are blocked, and the hop plays only when onBlocked returns
					// true.
					if (!gameCharacterController.getCharacterState ().isDead ()) {
						float skillDuration = base.getSkillDuration ();
						if (gameCharacterController.onBlocked (skillDuration, true)) {
							// Lifts the target 1 unit over 0.15 s, then lowers it 1 unit from its
							// position at that moment over another 0.15 s.
							LeanTween.moveY (gameCharacterController.gameObject, gameCharacterController.transform.position.y + 1f, 0.15f).setOnComplete (delegate {
								LeanTween.moveY (gameCharacterController.gameObject, gameCharacterController.transform.position.y - 1f, 0.15f);
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Centers the ellipse 4.5 units right when pForward and 4.5 units left otherwise, sized
		/// from the skill's aoe. Keeps targetable foes whose collision rect touches it; the 0 to
		/// 360 arc uses the whole ellipse.
		/// </summary>
		private bool findTarget (bool pForward)
		{
			this.mTargetList.Clear ();
			float num = 4.5f;
			if (!pForward) {
				num = -num;
			}
			GameCharacterController character = base.getCharacter ();
			Vector3 position = character.transform.position + new Vector3 (num, 0f, 0f);
			Vector2 ellipseRange = LogicGeneral.getEllipseRange (base.getSkillData ().getAoe ());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy ();
			int count = opponentArmy.Count;
			for (int i = 0; i < count; i++) {
				GameCharacterController gameCharacterController = opponentArmy [i];
				bool flag = gameCharacterController.canBeTarget () && MathUtils.intersectOrOverlapEllipseRectangle (position, ellipseRange.x, ellipseRange.y, gameCharacterController.getCollisionRect (), 0f, 360f, true, false);
				if (flag) {
					this.mTargetList.Add (gameCharacterController);
				}
			}
			return this.mTargetList.Count > 0;
		}
	}
}
