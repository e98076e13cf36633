/*
 * Describes one item bonus: the base setup goes through init, and create adds an add-to-base flag
 * and a per-star gain.
 */
namespace IdleDefense {
	public class ItemBonus : BonusData {
		public const int GOLD_HOLDER = ID.BUFF_BOUNTY;
		public const int BOSS_GOLD_HOLDER = ID.BUFF_BOSS_BOUNTY;
		public const int CASTING_LUCK = ID.BUFF_SKILL_POWER;
		public const int DEF = ID.BUFF_BLOCK;
		public const int EVASION = ID.BUFF_EVASION;

		float mGainPerStar;
		
		public ItemBonus() {}

		public float getGainPerStar() { return mGainPerStar; }

		public static ItemBonus create(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, string pType, int pTextID, float pGainPerStar) {
			ItemBonus bonus = new ItemBonus();
			bonus.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
			// Only the type codes "B" and "X" set the bonus to add to the base value; any other
			// string, null included, leaves it unset.
			bonus.setAddToBase(pType == "B" || pType == "X");
			bonus.mGainPerStar = pGainPerStar;
			return bonus;
		}
	}
}
