/*
 * Equips only the slam skill, only for boss id 0, and sets its cooldown from the skill data right
 * away; any other id gets no skill.
 */
namespace IdleDefense
{
	public class BigBossSkillController : BaseSkillController
	{
		public override void refreshEquip (CharacterData pCharacterData)
		{
			HeroSkill skillData = pCharacterData.getSkillData ();
			int id = pCharacterData.getId ();
			if (id == 0) {
				EB1SlamSkillBehavior eB1SlamSkillBehavior = new EB1SlamSkillBehavior ();
				this.equipSkill (eB1SlamSkillBehavior, skillData, 0);
				eB1SlamSkillBehavior.setSkillCooldown (eB1SlamSkillBehavior.getSkillData ().getCooldown ());
				return;
			}
		}
	}
}
