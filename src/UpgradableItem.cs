/*
 * ItemCraftInfo holds the persisted crafting progress of one item slot belonging to an
 * UpgradableData owner: level, collected pieces, attribute ids, sub-attribute powers and star
 * rank, stored as child data 0 to 4. Collecting, ranking up and leveling up change these values,
 * then rebuild the slot's ItemData through LogicGeneral.createItemAtt and have the owner refresh
 * its attributes. getNextInfo builds a preview that compares the current item with a temporary one
 * at the next level or star, returned as text rows in ItemAttDescription.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class ItemCraftInfo : DataGroup
	{
		public Action onUpgraded;

		private IntegerData mLevel;

		private LongData mQuantity;

		private IntArrayString mAtts;

		private IntArrayString mSubAttPower;

		private IntegerData mStar;

		private UpgradableData mOwer;

		private int mItemType;

		public ItemCraftInfo(int pID, int pItemType, UpgradableData pOwer)
			: base(pID)
		{
			mLevel = addData(IntegerData.create(0));
			mQuantity = addData(LongData.create(1));
			mAtts = addData(IntArrayString.create(2, -1));
			mSubAttPower = addData(IntArrayString.create(3, -1));
			mStar = addData(IntegerData.create(4, 1));
			mOwer = pOwer;
			mItemType = pItemType;
		}

		public void collectItemCraft(int pQuantity)
		{
			mQuantity.addValue(pQuantity);
			// The first collection of any quantity crafts the item: the level goes from 0 to 1,
			// and calcItemAtt builds and equips it. Later collections only add pieces.
			if (getLevel() <= 0)
			{
				mLevel.setValue(1);
				calcItemAtt();
			}
		}

		public long getQuantity()
		{
			return mQuantity.getValue();
		}

		public int getLevel()
		{
			return mLevel.getValue();
		}

		public int getStar()
		{
			return mStar.getValue();
		}

		public int getItemType()
		{
			return mItemType;
		}

		public bool isCollected()
		{
			// An item counts as collected once it has a level or any pieces.
			return getLevel() > 0 || getQuantity() > 0;
		}

		public UpgradableData getOwer()
		{
			return mOwer;
		}

		public long getPiecesToRankUp()
		{
			// Pieces needed grow by 1.5 times per star and are truncated: star 1 needs 3, star 2
			// needs 4 (from 4.5), and star 3 needs 6 (from 6.75).
			return (long)(3f * MathUtils.pow(1.5f, getStar() - 1));
		}

		public long getCostToLevelUp()
		{
			// The cost grows linearly: level 1 costs 100, level 2 costs 150, and level 5 costs
			// 300.
			return 100 + 50 * (getLevel() - 1);
		}

		public long getCostToRankUp()
		{
			// For example, star 2 costs 200.
			return 100 * getStar();
		}

		private void calcItemAtt()
		{
			// The slot item's attributes are built first, then the slot is equipped, then the
			// owner refreshes, so mItemBonus includes the new values.
			LogicGeneral.createItemAtt(this, mOwer.pickSlot(mItemType), -1, -1);
			mOwer.equipItem(mItemType);
			mOwer.refreshAttributes();
		}

		public void rankUp()
		{
			// No piece check is made here, so callers should compare getQuantity() with
			// getPiecesToRankUp() before calling.
			mQuantity.addValue(-getPiecesToRankUp());
			mStar.addValue(1);
			calcItemAtt();
			// onUpgraded is invoked by rankUp but not by levelUp.
			if (onUpgraded != null)
			{
				onUpgraded();
			}
		}

		public void levelUp()
		{
			mLevel.addValue(1);
			LogicGeneral.createItemAtt(this, mOwer.pickSlot(mItemType), -1, -1);
			// A level-up saves the owner group before refreshing it.
			mOwer.save();
			mOwer.refreshAttributes();
		}

		public List<ItemAttDescription> getNextInfo(bool pLevelUp)
		{
			GameData gameData = GameData.getInstance();
			ItemAtt itemInfo = gameData.getItemInfo(getOwer(), getItemType());
			ItemData itemData = mOwer.pickSlot(mItemType);
			// A temporary ItemData with id 0 receives the previewed attributes, so the real slot
			// item is not changed. The preview raises the level by one when pLevelUp is set, and
			// otherwise raises the star by one.
			ItemData itemData2 = new ItemData(0);
			LogicGeneral.createItemAtt(this, itemData2, pLevelUp ? (getLevel() + 1) : getLevel(), pLevelUp ? getStar() : (getStar() + 1));
			return new List<ItemAttDescription>
			{
				getNextInfo(gameData.getItemBonus(itemInfo.mainAtt), itemData, itemData2),
				getNextInfo(gameData.getItemBonus(itemInfo.subAtt1), itemData, itemData2),
				getNextInfo(gameData.getItemBonus(itemInfo.subAtt2), itemData, itemData2)
			};
		}

		private ItemAttDescription getNextInfo(ItemBonus mainBonus, ItemData pCurrent, ItemData pNext)
		{
			string text = Lang.get(mainBonus.getTextId());
			float attribute = pCurrent.getBaseBuffData().getAttribute(mainBonus.getId());
			float attribute2 = pNext.getBaseBuffData().getAttribute(mainBonus.getId());
			string text2 = Utils.formatString("+{0}%", LogicGeneral.formatUnit(attribute.ToString(), 3));
			// A next value is shown only when it is higher than the current one.
			string text3 = (attribute2 <= attribute) ? string.Empty : Utils.formatString("+{0}%", LogicGeneral.formatUnit(attribute2.ToString(), 3));
			// When both values are zero or less, both columns are blank. Otherwise, if the bonus
			// has a maximum and the next value reaches it, "MAX" is shown, e.g. a maximum of 50
			// and a next value of 50 show "MAX".
			if (attribute <= 0f && attribute2 <= 0f)
			{
				text2 = string.Empty;
				text3 = string.Empty;
			}
			else if (attribute2 >= mainBonus.getMaximum() && mainBonus.hasMaxValue())
			{
				text3 = "MAX";
			}
			return new ItemAttDescription(text, text2, text3);
		}
	}

	public class ItemAttDescription
	{
		public string name;

		public string current;

		public string next;

		public ItemAttDescription(string pName, string pCurrent, string pNext)
		{
			name = pName;
			current = pCurrent;
			next = pNext;
		}
	}
}
