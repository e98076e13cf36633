/*
 * Turns a character's skill set into equipped skill behaviors. refreshEquip picks the hero or
 * enemy table from isHero and the character id. Each table builds behavior objects and passes them
 * to equipSkill with a slot index, and equipSkill pairs each one with that slot's SkillData before
 * handing it to the base controller. onSkillPostEquip runs after every equip pass, so subclasses
 * can configure the behaviors just added.
 */
using UnityEngine;

namespace IdleDefense
{
	public class BaseSkillController : SkillController
	{
		public override void refreshEquip(CharacterData pCharacterData)
		{
			HeroSkill heroSkill = pCharacterData.getSkillData ();
			// A null skill set skips both the equipping and onSkillPostEquip.
			if (heroSkill != null) {
				int characterId = pCharacterData.getId ();
				if (pCharacterData.isHero ()) {
					this.equipAlliesSkill (characterId, heroSkill);
				} else {
					this.equipEnemySkill (characterId, heroSkill);
				}
				// Runs last, so overrides that look up behaviors with getSkill find them already
				// equipped.
				this.onSkillPostEquip ();
			}
		}

		/// <summary>
		/// Hero ids 0 to 14 each map to three behaviors in slots 0, 1 and 2, and any other id
		/// equips nothing. equipSkill skips a slot that has no SkillData, so that hero simply gets
		/// fewer behaviors.
		/// </summary>
		private void equipAlliesSkill (int pCharacterId, HeroSkill pSkillData)
		{
			switch (pCharacterId) {
			case 0:
				this.equipSkill (new A0BuffAtkSpeedSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A0HeadShotSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A0BuffDmgSkillBehavior (), pSkillData, 2);
				break;
			case 1:
				this.equipSkill (new A1ComboAtkSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A1SummonRabbitSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A1MoreRabbitSkillBehavior (), pSkillData, 2);
				break;
			case 2:
				this.equipSkill (new A2TripleArrowSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A2DoubleShotSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A2BonusShotsSkillBehaviour (), pSkillData, 2);
				break;
			case 3:
				this.equipSkill (new A3PigTransformSkillBehavior (), pSkillData, 0);
				// The same class also serves hero 11 in slot 1, where it is configured with race 3
				// instead of 2.
				this.equipSkill (new A3MoreDmgRaceSkillBehavior ().setRace (2), pSkillData, 1);
				this.equipSkill (new A3SpeedUpAfterCastSkillBehavior (), pSkillData, 2);
				break;
			case 4:
				this.equipSkill (new A4HealingSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A4HeallingAoeSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A4HpRegenSkillBehavior (), pSkillData, 2);
				break;
			case 5:
				this.equipSkill (new A5HeallingSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A5EvasionSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A5ReturnDamageSkillBehavior (), pSkillData, 2);
				break;
			case 6:
				this.equipSkill (new A6SuperBulletSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A6BuffCritSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A6MoreDmgOnBossSkillBehavior (), pSkillData, 2);
				break;
			case 7:
				this.equipSkill (new A7BuffDmgSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A7BuffDmgLowHpSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A7BuffAtkLowHpSkillBehavior (), pSkillData, 2);
				break;
			case 8:
				this.equipSkill (new A8DmgSlowBehavior (), pSkillData, 0);
				this.equipSkill (new A8BuffMaxHpSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A8BuffSkillPowerSkillBehavior (), pSkillData, 2);
				break;
			case 9:
				this.equipSkill (new A9FireBallSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A9FireBreathSkillController (), pSkillData, 1);
				this.equipSkill (new A9BurningAttackSkillBehavior (), pSkillData, 2);
				break;
			case 10:
				this.equipSkill (new A10EvasionSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A10BoostEvationSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A10ChainAttackSkillBehavior (), pSkillData, 2);
				break;
			case 11:
				this.equipSkill (new A11PullGoldSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A3MoreDmgRaceSkillBehavior ().setRace (3), pSkillData, 1);
				this.equipSkill (new A11LuckyHookSkillBehavior (), pSkillData, 2);
				break;
			case 12:
				this.equipSkill (new A12PoisonSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A12PoisonAttackSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A12PoisonCloudSkillBehavior (), pSkillData, 2);
				break;
			case 13:
				this.equipSkill (new A13SpawnTinkerBellSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A13FairyRevengeSkillBehavior (), pSkillData, 1);
				this.equipSkill (new A13FairyBlessingSkillBehavior (), pSkillData, 2);
				break;
			case 14:
				this.equipSkill (new A14HealingSkillBehavior (), pSkillData, 0);
				this.equipSkill (new A14MultiBlockSkillController (), pSkillData, 1);
				this.equipSkill (new A14CleaveSkillController (), pSkillData, 2);
				break;
			}
		}

		/// <summary>
		/// Enemies get at most one behavior, always in slot 0. Only ids 0, 5, 10, 15 and 20 have
		/// one; any other id leaves skillBehavior null.
		/// </summary>
		private void equipEnemySkill (int pCharacterId, HeroSkill pSkillData)
		{
			SkillBehavior skillBehavior = null;
			switch (pCharacterId) {
			case 0:
				skillBehavior = new E0DmgStunSkillBehavior ();
				break;
			case 5:
				skillBehavior = new E5BurningSkillBehavior ();
				break;
			case 10:
				skillBehavior = new E10OmnomSkillBehavior ();
				break;
			case 15:
				skillBehavior = new E15PoisonSkillBehavior ();
				break;
			case 20:
				skillBehavior = new E20MinionThrowSkillBehavior ();
				break;
			}
			// This is reached with null too, and the null check in equipSkill turns that into a
			// no-op.
			this.equipSkill (skillBehavior, pSkillData, 0);
		}

		/// <summary>
		/// Equips only when both the behavior and the SkillData at pSlotIndex exist, attaching the
		/// data with setSkillData first. Example: hero 2 with data in slots 0 and 1 only gets the
		/// TripleArrow and DoubleShot behaviors.
		/// </summary>
		protected void equipSkill (SkillBehavior pSkillBehavior, HeroSkill pSkillData, int pSlotIndex)
		{
			if (pSkillBehavior != null) {
				SkillData skillData = pSkillData.getSkillByIndex (pSlotIndex);
				if (skillData != null) {
					this.equipSkill (pSkillBehavior.setSkillData (skillData));
				}
			}
		}

		protected virtual void onSkillPostEquip ()
		{
		}
	}
}
