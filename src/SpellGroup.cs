/*
 * A group of SpellData cards filled from "Data/Spells" when constructed. It provides helpers that
 * give every spell an artifact bonus and re-check each spell's unlock against a wave.
 */
using ralderix;

namespace IdleDefense
{
	public class SpellGroup : DataGroup
	{
		public SpellGroup(int pId)
			: base(pId)
		{
			SpellParser.parser("Data/Spells", this);
		}

		public void setArtifactBonus(BuffData pBonus)
		{
			int num = size();
			for (int i = 0; i < num; i++)
			{
				getDataByIndex<SpellData>(i).setArtifactBonus(pBonus);
			}
		}

		public void checkToCardUnlock(long pWave)
		{
			for (int i = 0; i < size(); i++)
			{
				getDataByIndex<SpellData>(i).checkToUnlock(pWave);
			}
		}
	}
}
