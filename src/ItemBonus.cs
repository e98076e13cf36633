namespace IdleDefense {
	public class ItemBonus : BonusData {
		float mGainPerStar;
		
		public ItemBonus() {}

		public float getGainPerStar() { return mGainPerStar; }

		/// <summary>
		/// Types "B" and "X" add to the base value; every other type does not.
		/// </summary>
		public static ItemBonus create(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, string pType, int pTextID, float pGainPerStar) {
			ItemBonus bonus = new ItemBonus();
			bonus.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
			bonus.setAddToBase(pType == "B" || pType == "X");
			bonus.mGainPerStar = pGainPerStar;
			return bonus;
		}
	}
}
