/*
 * A unit group that resolves each character's skill from the big-boss skill table by that
 * character's skill id.
 */
namespace IdleDefense
{
    public class BigBossGroup : UnitGroup
    {
        public BigBossGroup(int pId) : base(pId)
        {
        }

        protected override HeroSkill getCharSkill(CharacterData pCharData, SkillGroup pSkillGroup)
        {
            return pSkillGroup.getBigBossSkillById(pCharData.getSkillId());
        }
    }
}
