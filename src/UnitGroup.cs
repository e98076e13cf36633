/*
 * A DataGroup of CharacterData units. Its bulk operations run over every unit in index order:
 * applying an artifact bonus, prestige, refreshing attributes, counting unlocked units, and
 * default equipping with skills.
 */
using ralderix;

namespace IdleDefense
{
	public class UnitGroup : DataGroup
	{
		public UnitGroup(int pId)
			: base(pId)
		{
		}

		public UnitGroup setArtifactBonus(BuffData pBonus)
		{
			int num = size();
			for (int i = 0; i < num; i++)
			{
				getDataByIndex<CharacterData>(i).setArtifactBonus(pBonus);
			}
			return this;
		}

		public CharacterData getUnitById(int pId)
		{
			return getDataById<CharacterData>(pId);
		}

		public CharacterData getUnitByIndex(int pIndex)
		{
			return getDataByIndex<CharacterData>(pIndex);
		}

		public int getTotalUnit()
		{
			return size();
		}

		public int getUnlockedUnits()
		{
			int num = 0;
			for (int i = 0; i < size(); i++)
			{
				if (getDataByIndex<CharacterData>(i).isUnlocked())
				{
					num++;
				}
			}
			return num;
		}

		public void prestige()
		{
			int num = size();
			for (int i = 0; i < num; i++)
			{
				getDataByIndex<CharacterData>(i).prestige();
			}
		}

		public void refreshAttributes()
		{
			int num = size();
			for (int i = 0; i < num; i++)
			{
				getDataByIndex<CharacterData>(i).refreshAttributes();
			}
		}

		public void defaultEquip(IntArrayString pEquipInfo, SkillGroup pSkillGroup)
		{
			// num counts the unlocked units written so far, which packs their ids into pEquipInfo
			// from index 0 in group order. For example, if units 0 and 2 are unlocked, slots 0 and
			// 1 receive their ids.
			int num = 0;
			for (int i = 0; i < getTotalUnit(); i++)
			{
				CharacterData unitByIndex = getUnitByIndex(i);
				if (pEquipInfo != null && unitByIndex.isUnlocked())
				{
					pEquipInfo.setValueAt(num, unitByIndex.getId());
					num++;
				}
				// Every unit gets its skill set, whether it is locked or not and even when
				// pEquipInfo is null.
				unitByIndex.setSkillData(getCharSkill(unitByIndex, pSkillGroup));
			}
		}

		protected virtual HeroSkill getCharSkill(CharacterData pCharData, SkillGroup pSkillGroup)
		{
			// Heroes take skills from the allies list and all other units from the enemies list,
			// both looked up by the unit's skill id. An id with no match gives null.
			return pCharData.isHero() ? pSkillGroup.getAlliesSkillById(pCharData.getSkillId()) : pSkillGroup.getEnemySkillById(pCharData.getSkillId());
		}
	}
}
