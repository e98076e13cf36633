/*
 * Reads one decrypted JSON document holding allies, enemy and bigboss lists. Each hero entry
 * becomes a HeroSkill whose skills list gets one SkillData per skill row, and the results are
 * appended to the three caller lists in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class SkillParser
    {
        public static void parser(string pFilePath, List<HeroSkill> pAlliesSkills, List<HeroSkill> pEnemySkills,
            List<HeroSkill> pBigBossSkills)
        {
            string text = ParserUtils.getTextContent(pFilePath);
            SkillListHelper datas = JsonUtility.FromJson<SkillListHelper>(text);
            // Results are appended, so parsing twice into the same lists duplicates every hero.
            addData(datas.allies, pAlliesSkills);
            addData(datas.enemy, pEnemySkills);
            addData(datas.bigboss, pBigBossSkills);
            datas = null;
        }

        private static void addData(List<HeroSkillHelper> pData, List<HeroSkill> pList)
        {
            for (int i = 0; i < pData.Count; i++)
            {
                HeroSkillHelper obj = pData[i];
                HeroSkill heroSkill = new HeroSkill();
                heroSkill.id = obj.id;
                List<SkillDataHelper> skillsData = obj.skills;
                for (int j = 0; j < skillsData.Count; j++)
                {
                    SkillDataHelper skill = skillsData[j];
                    // The call's argument order differs from the helper's field order: cooldown
                    // comes before duration, and skillType is reduced to a bool that is true only
                    // for 1.
                    SkillData sData = SkillData.create(
                        skill.id,
                        skill.nameKey,
                        skill.desKey,
                        skill.cooldown,
                        skill.duration,
                        skill.aoe,
                        skill.power,
                        skill.effectDamage,
                        skill.arc,
                        skill.effectChance,
                        skill.skillGroup,
                        skill.rankToUnlock,
                        skill.skillType == 1,
                        skill.buffPower,
                        skill.iconName);
                    heroSkill.skills.Add(sData);
                }
                pList.Add(heroSkill);
            }
        }
    }

    [System.Serializable]
    internal class SkillListHelper
    {
        /// <summary>
        /// Field names must match the JSON keys exactly, since JsonUtility maps fields by name.
        /// </summary>
        public List<HeroSkillHelper> allies;
        public List<HeroSkillHelper> enemy;
        public List<HeroSkillHelper> bigboss;
    }

    [System.Serializable]
    internal class HeroSkillHelper
    {
        public int id;
        public List<SkillDataHelper> skills;
    }
    
    [System.Serializable]
    internal class SkillDataHelper
    {
        public int id;
        public int nameKey;
        public int desKey;
        /// <summary>
        /// Stored as an int in the data; addData turns it into a bool.
        /// </summary>
        public int skillType;
        public int power;
        public float duration;
        public float cooldown;
        public float aoe;
        public int effectDamage;
        public int arc;
        public int effectChance;
        public int skillGroup;
        public int rankToUnlock;
        public bool buffPower;
        public string iconName;
    }
}
