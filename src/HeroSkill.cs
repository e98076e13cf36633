/*
 * Holds the ordered skills of one unit, identified by id, and forwards character binding and
 * attribute recalculation to each SkillData. The first entry serves as the active skill.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class HeroSkill
    {
        public int id;

        public List<SkillData> skills;

        public HeroSkill()
        {
            skills = new List<SkillData>();
        }

        public void setCharacter(CharacterData characterData)
        {
            // Bind the character before calling updateAttributes, because each SkillData reads its
            // bonuses from the bound character.
            for (int num = 0; num < skills.Count; num++)
            {
                skills[num].setCharacter(characterData);
            }
        }

        public void updateAttributes()
        {
            for (int num = 0; num < skills.Count; num++)
            {
                skills[num].updateAttributes();
            }
        }

        public SkillData getActiveSkill()
        {
            // An empty list gives null.
            if (skills.Count > 0)
            {
                return skills[0];
            }
            return null;
        }

        public SkillData getSkillByIndex(int pIndex)
        {
            // Out-of-range indexes, including negative ones, return null instead of throwing.
            if (pIndex >= 0 && pIndex < skills.Count)
            {
                return skills[pIndex];
            }
            return null;
        }
    }
}
