/*
 * A card for a spell that has a mana cost and a damage multiplier applied to tap damage.
 */
using ralderix;

namespace IdleDefense
{
	public class SpellData : CardData
	{
		private int mManaCost;

		private BigNumberAlpha mDamageMultiplier;

		public SpellData(int pId)
			: base(pId)
		{
		}

		public int getManaCost()
		{
			// A negative stored cost is reported as 0, e.g. -5 gives 0; the stored value itself is
			// not changed.
			int num = mManaCost;
			if (num < 0)
			{
				num = 0;
			}
			return num;
		}

		public BigNumberAlpha getDamage(BigNumberAlpha pTapDamage)
		{
			// Scales the given tap damage by the multiplier, e.g. a multiplier of 3 and tap damage
			// of 50 give 150.
			return mDamageMultiplier * pTapDamage;
		}

		protected SpellData init(int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
		{
			init(pNameKey);
			mManaCost = pManaCost;
			mDamageMultiplier = BigNumberAlpha.Create(pDamangeMultiplier);
			setWaveToUnlock(pWaveToUnlock);
			return this;
		}

		public static SpellData create(int pId, int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
		{
			return new SpellData(pId).init(pNameKey, pDamangeMultiplier, pManaCost, pWaveToUnlock) as SpellData;
		}
	}
}
