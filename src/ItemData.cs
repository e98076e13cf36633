/*
 * Wraps an item instance. It resolves the item's static attributes through a cached ItemAtt and
 * recomputes its real power whenever the allies' artifact bonus changes. getStars maps that power
 * onto ranks 1 to 25.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class ItemData : BaseItemData
	{
		private ItemAtt mInfo;
		private ItemCraftInfo mCraft;

		private float mLastArtifactBuff;

		public ItemData(int pId): base(pId)
		{
		}

		#region BaseStatsInterface implementation
		public override Sprite getIcon()
		{
			ItemAtt data = getInfoData();
			if(data != null)
			{
				return data.getIcon();
			}
			return null;
		}
		
		public override string getInfo()
		{
			return GameData.getInstance().getItemInfo(getBaseBuffData());
		}
		
		public override string getName()
		{
			return getInfoData().getName();
		}

		/// <summary>
		/// Refreshes the buffed power first so the rank reflects the current artifact bonus.
		/// </summary>
		public override int getStars()
		{
			updateRealAtt();

			float power = getRealPower();

			int maxRank = 25;
			for(int i = 1; i <= maxRank; i++)
			{
				// Rank i covers power up to 50*(4+2^i): rank 1 ends at 300, rank 2 at 400, rank 3
				// at 600. Power above the rank-25 limit falls through to 25.
				float limit = 50f * (4 + MathUtils.pow(2f, i));
				if(power <= limit)
				{
					return i;
				}
			}

			return maxRank;
		}
		#endregion


		/// <summary>
		/// Returns -1 when no info record is found for the item.
		/// </summary>
		public int getItemType()
		{
			ItemAtt data = getInfoData();
			if(data != null)
			{
				return getInfoData().itemType;
			}
			return -1;
		}

		/// <summary>
		/// The cached record is fetched again whenever its id no longer matches the item's info id.
		/// </summary>
		public ItemAtt getInfoData()
		{
			if(mInfo == null ||
			   mInfo.id != getInfoId())
			{
				mInfo = GameData.getInstance().getItemAtt(getInfoId());
			}
			return mInfo;
		}

		private void buffPower(float pPerentage)
		{
			BuffData buff = this.getBaseBuffData();
			
			setRealData(LogicGeneral.calcBonusValue(getBasePower(), pPerentage, true), buff);
		}

		/// <summary>
		/// The bonus from artifact attribute 14 is reapplied only when it changed since the last
		/// call, when no buffed data exists yet, or when pForce is set.
		/// </summary>
		public override void updateRealAtt(bool pForce = false)
		{
			float currBuff = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute(14);
			if(pForce || mLastArtifactBuff != currBuff || mRealBuffData == null)
			{
				mLastArtifactBuff = currBuff;
				buffPower(mLastArtifactBuff);
			}
		}

		public void setCraftInfo(ItemCraftInfo pCraft)
		{
			mCraft = pCraft;
		}
	}
}
