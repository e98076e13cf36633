/*
 * Holds an upgradable unit's persisted state as a DataGroup. It contains a level (id 0), an
 * equipment group (id 1) with equipped slot ids and per-slot ItemData, and an item craft group (id
 * 5) with one ItemCraftInfo for each of the three item slots. The bonuses of equipped items are
 * gathered into mItemBonus, and together with the artifact bonus they feed the upgrade cost. load
 * creates ItemData for crafted slots before the equipment group loads. postLoad then rebuilds item
 * attributes and recalculates everything through setLevel.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class UpgradableData : DataGroup
	{
		private const int MAX_ITEMS = 3;

		private const int ID_LEVEL = 0;

		private const int ID_EQUIP_GROUP = 1;

		private const int ID_ITEM_CRAFT_GROUP = 5;

		private const int ID_EQUIP_GROUP_SLOT_ID = 0;

		private const int ID_EQUIP_GROUP_ITEMS_DATA = 1;

		private IntegerData mLevel;

		private BigNumberAlpha mUpgradeCost;

		private BigNumberAlpha mBaseUpgradeCost;

		private IntArrayString mEquippedSlotId;

		private DataGroup mEquippedItems;

		private DataGroup mItemCraftInfo;

		private BuffData mArtifactBonus;

		private BuffData mItemBonus;

		public UpgradableData(int pId)
			: base(pId)
		{
			mLevel = addData(IntegerData.create(0, 1));
			DataGroup dataGroup = addData(DataGroup.create(1));
			mEquippedSlotId = dataGroup.addData(IntArrayString.create(0, -1));
			mEquippedItems = dataGroup.addData(DataGroup.create(1));
			mItemCraftInfo = addData(DataGroup.create(5));
			// Slot ids 0 to 2 double as item types: ItemCraftInfo i gets both id i and item type
			// i.
			for (int i = 0; i < 3; i++)
			{
				mItemCraftInfo.addData(new ItemCraftInfo(i, i, this));
			}
			mItemBonus = new BuffData(0);
			// The artifact bonus starts as the shared BuffData.ZERO until setArtifactBonus
			// replaces it. mItemBonus belongs to this instance; updateAttributes resets and
			// refills it.
			mArtifactBonus = BuffData.ZERO;
		}

		public int getLevel()
		{
			return mLevel.getValue();
		}

		public void setLevel(int pLevel)
		{
			mLevel.setValue(pLevel);
			// Every level change recalculates the attributes and the upgrade cost straight away.
			refreshAttributes();
		}

		public UpgradableData setUpgradeCost(int pBaseCost)
		{
			// A base cost of 0 leaves mBaseUpgradeCost as it was, so with no earlier cost
			// calcUpgradeCost returns a new BigNumberAlpha.
			if (pBaseCost != 0)
			{
				mBaseUpgradeCost = BigNumberAlpha.Create(pBaseCost);
			}
			return this;
		}

		public BigNumberAlpha getUpgradeCost()
		{
			// Cached by updateAttributes and null until the first refresh.
			return mUpgradeCost;
		}

		public UpgradableData setArtifactBonus(BuffData pArtifactBonus)
		{
			mArtifactBonus = pArtifactBonus;
			return this;
		}

		public BuffData getArtifactBonus()
		{
			return mArtifactBonus;
		}

		public BuffData getItemBonus()
		{
			return mItemBonus;
		}

		public ItemData getEquippedItemAtSlot(int pSlotId)
		{
			ItemData dataById = mEquippedItems.getDataById<ItemData>(pSlotId);
			// A slot whose ItemData gives no buff effect counts as empty, so getTotalEquippedItems
			// counts only items that give a buff.
			return (dataById != null && dataById.hasBuffEffect()) ? dataById : null;
		}

		public int getTotalEquippedItems()
		{
			int num = 0;
			for (int i = 0; i < 3; i++)
			{
				if (getEquippedItemAtSlot(i) != null)
				{
					num++;
				}
			}
			return num;
		}

		public ItemCraftInfo getItemInfoAtSlot(int pSlotId)
		{
			return mItemCraftInfo.getDataById<ItemCraftInfo>(pSlotId);
		}

		public override void load()
		{
			base.load();
			for (int i = 0; i < 3; i++)
			{
				ItemCraftInfo itemInfoAtSlot = getItemInfoAtSlot(i);
				// Items must exist before mEquippedItems.load() so their saved data has an object
				// to load into; only slots with a craft level above 0 get one here.
				if (itemInfoAtSlot.getLevel() > 0 && !mEquippedItems.containsId(i))
				{
					mEquippedItems.addData(new ItemData(i));
				}
			}
			mEquippedItems.load();
			for (int j = 0; j < 3; j++)
			{
				ItemCraftInfo itemInfoAtSlot2 = getItemInfoAtSlot(j);
				// Slots with no crafted item have their ItemData reset through prestige; pickSlot
				// creates that ItemData if it is missing.
				if (itemInfoAtSlot2.getLevel() <= 0)
				{
					ItemData itemData = pickSlot(j);
					if (itemData != null)
					{
						itemData.prestige();
					}
				}
			}
		}

		public override void postLoad()
		{
			base.postLoad();
			// Calling setLevel with the loaded level, after base.postLoad, triggers a full
			// refreshAttributes.
			setLevel(getLevel());
			for (int i = 0; i < 3; i++)
			{
				if (getItemInfoAtSlot(i).getLevel() > 0)
				{
					LogicGeneral.createItemAtt(getItemInfoAtSlot(i), pickSlot(i), -1, -1);
				}
			}
		}

		protected virtual void updateAttributes(int pLevel, int pWave)
		{
			// mItemBonus is cleared and then refilled from each equipped item's real attributes,
			// so an item that was removed leaves no stale bonus behind.
			mItemBonus.resetAllAtt();
			for (int i = 0; i < mEquippedItems.size(); i++)
			{
				ItemData dataByIndex = mEquippedItems.getDataByIndex<ItemData>(i);
				if (dataByIndex != null)
				{
					dataByIndex.updateRealAtt(false);
					dataByIndex.fillTo(mItemBonus);
				}
			}
			mUpgradeCost = calcUpgradeCost(pLevel);
		}

		public BigNumberAlpha calcUpgradeCost(int pLevel)
		{
			if (mBaseUpgradeCost != null)
			{
				// The raw cost comes from calcCostToUpgrade using the level and base cost, and is
				// then adjusted by the artifact and item bonuses, with 23 passed as the last
				// argument.
				return LogicGeneral.calcBonusValue(LogicGeneral.calcCostToUpgrade(pLevel, mBaseUpgradeCost, 182, 10, 2), getArtifactBonus(), getItemBonus(), 23);
			}
			return new BigNumberAlpha();
		}

		public void prestige()
		{
			setLevel(1);
		}

		public void refreshAttributes()
		{
			// The current wave is read from the global GameData, so GameData must be set up before
			// a refresh.
			updateAttributes(getLevel(), GameData.getInstance().getGamePlayGroup().getCurrentWave());
		}

		public ItemData pickSlot(int pSlotId)
		{
			// Creates the slot's ItemData if needed and always re-binds its craft info, so callers
			// get an item tied to the current ItemCraftInfo.
			ItemData itemData = mEquippedItems.getDataById<ItemData>(pSlotId);
			if (itemData == null)
			{
				itemData = mEquippedItems.addData(new ItemData(pSlotId));
			}
			itemData.setCraftInfo(getItemInfoAtSlot(pSlotId));
			return itemData;
		}

		public void equipItem(int pSlotId)
		{
			// Each slot id is recorded once; repeated equips only refresh the attributes.
			if (!mEquippedSlotId.containValue(pSlotId))
			{
				mEquippedSlotId.addValue(pSlotId);
			}
			refreshAttributes();
		}

		public virtual void collectItemCraft(int pItemType, int pQuantity)
		{
			ItemCraftInfo itemInfoAtSlot = getItemInfoAtSlot(pItemType);
			itemInfoAtSlot.collectItemCraft(pQuantity);
			itemInfoAtSlot.save();
		}
	}
}
