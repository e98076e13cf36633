/*
 * Enemy skill that, on the skill-trigger event, picks one random targetable foe on the side the
 * caster faces. It adds that foe's remaining hp to the caster's, kills the foe, and moves it to
 * (10000, 10000). Targets are searched in the caster's attack range, not the skill's aoe.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class E10OmnomSkillBehavior : BaseSkillBehavior
	{
		private List<GameCharacterController> mTargetList;

		public E10OmnomSkillBehavior ()
		{
			this.mTargetList = new List<GameCharacterController> ();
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
			// Checks only the facing side, the same side dealSkill searches.
			return base.getCharacter ().getOpponentArmy ().Count > 0 && this.findTarget (!base.getCharacter ().isFaceToLeft ());
		}

		protected override bool isSkillAutoActive ()
		{
			return true;
		}

		private void dealSkill<T> (List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			GameCharacterController character = base.getCharacter ();
			this.findTarget (!character.isFaceToLeft ());
			if (this.mTargetList.Count > 0) {
				GameCharacterController opponent = MathUtils.random<GameCharacterController> (this.mTargetList);
				// The foe's hp is read before onDeath, so the caster gains exactly what the foe
				// had left.
				character.getHealthController ().addHpQuantity (opponent.getHealthController ().getHp ());
				opponent.onDeath (character);
				opponent.transform.position = new Vector3 (10000f, 10000f);
			}
		}

		private bool findTarget (bool pRightSide)
		{
			this.mTargetList.Clear ();
			GameCharacterController character = base.getCharacter ();
			SkillData skillData = base.getSkillData ();
			Vector2 center = character.getCollisionRect ().center;
			Vector2 ellipseRange = LogicGeneral.getEllipseRange (character.getAttackController ().getAttackData (false).getMaxAttackRange ());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy ();
			float num = 90f;
			int count = opponentArmy.Count;
			for (int i = 0; i < count; i++) {
				GameCharacterController gameCharacterController = opponentArmy [i];
				// Only the -90 to 90 degree arc on the pRightSide side counts, within an ellipse
				// sized by the caster's max attack range.
				bool flag = gameCharacterController.canBeTarget () && MathUtils.intersectOrOverlapEllipseRectangle (center, ellipseRange.x, ellipseRange.y, gameCharacterController.getCollisionRect (), -num, num, pRightSide, false);
				if (flag) {
					this.mTargetList.Add (gameCharacterController);
				}
			}
			return this.mTargetList.Count > 0;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = base.getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0f, 0f);
		}
	}
}
