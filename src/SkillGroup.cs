/*
 * Loads every skill once, when constructed, from "Data/Skills" into three lists (allies, enemies
 * and big bosses). It looks up HeroSkill entries by id in the list for the requested side.
 */
using System.Collections.Generic;

namespace IdleDefense
{
    public class SkillGroup
    {
        private List<HeroSkill> mAlliesSkills;

        private List<HeroSkill> mEnemySkills;

        private List<HeroSkill> mBigBossSkills;

        public SkillGroup()
        {
            mAlliesSkills = new List<HeroSkill>();
            mEnemySkills = new List<HeroSkill>();
            mBigBossSkills = new List<HeroSkill>();
            SkillParser.parser("Data/Skills", mAlliesSkills, mEnemySkills, mBigBossSkills);
        }

        public HeroSkill getAlliesSkillById(int pId)
        {
            return getUnitSkillById(pId, mAlliesSkills);
        }

        public HeroSkill getEnemySkillById(int pId)
        {
            return getUnitSkillById(pId, mEnemySkills);
        }

        public HeroSkill getBigBossSkillById(int pId)
        {
            return getUnitSkillById(pId, mBigBossSkills);
        }

        /// <summary>
        /// A linear search that returns the first HeroSkill with a matching id. If two skills share
        /// an id, the later one is never returned, and an unknown id gives null.
        /// </summary>
        private HeroSkill getUnitSkillById(int pId, List<HeroSkill> pList)
        {
            int count = pList.Count;
            for (int i = 0; i < count; i++)
            {
                HeroSkill @HeroSkill = pList[i];
                if (@HeroSkill.id == pId)
                {
                    return @HeroSkill;
                }
            }
            return null;
        }
    }
}
