/*
 * Records tutorial progress in three parallel int arrays stored as child data: tutorial ids,
 * completed flags and ready flags. The same index in each array refers to one tutorial. An id is
 * appended to all three arrays together the first time it is marked ready or completed, which
 * keeps their lengths equal. Every query also returns true when GameConfig.isTutorialSkip() is
 * set.
 */
using ralderix;

namespace IdleDefense
{
	public class TutGroup : DataGroup
	{
		public const int TUT_ACTIVE_SKILL = 0;

		public const int TUT_UPGRADE_HERO = 1;

		public const int TUT_EQUIP_HERO = 2;

		public const int TUT_RECIEVE_ITEM = 3;

		public const int TUT_GO_HOME = 5;

		public const int TUT_AFTER_GO_HOME = 6;

		public const int TUT_POWER_UP = 7;

		public const int TUT_FREE_CHEST = 8;

		public const int TUT_INTRO = 9;

		public const int TUT_UNLOCK_BOSS_MODE = 10;

		public const int TUT_RANK_UP_ITEM = 11;

		public const int TUT_LEVEL_UP_ITEM = 12;

		private IntArrayString mTutIds;

		private IntArrayString mTutCompleteStates;

		private IntArrayString mTutReady;

		public TutGroup(int pId)
			: base(pId)
		{
			mTutIds = addData(IntArrayString.create(0, 0));
			mTutCompleteStates = addData(IntArrayString.create(1, 0));
			mTutReady = addData(IntArrayString.create(2, 0));
		}

		public void setTutReady(int pId)
		{
			int indexOf = mTutIds.getIndexOf(pId);
			// For a known id, only its ready flag is set. A new id is appended with completed 0
			// and ready 1. Either way the group is saved.
			if (indexOf >= 0)
			{
				mTutReady.setValueAt(indexOf, 1);
			}
			else
			{
				mTutIds.addValue(pId);
				mTutCompleteStates.addValue(0);
				mTutReady.addValue(1);
			}
			save();
		}

		public TutGroup setTutCompleted(int pId)
		{
			int indexOf = mTutIds.getIndexOf(pId);
			if (indexOf >= 0)
			{
				mTutCompleteStates.setValueAt(indexOf, 1);
			}
			else
			{
				mTutIds.addValue(pId);
				mTutCompleteStates.addValue(1);
				mTutReady.addValue(0);
			}
			save();
			return this;
		}

		public bool isTutCompleted(int pId)
		{
			int indexOf = mTutIds.getIndexOf(pId);
			bool result = false;
			// An unknown id counts as not completed unless tutorials are being skipped.
			if (indexOf >= 0)
			{
				result = mTutCompleteStates.getValueAt(indexOf) != 0;
			}
			return GameConfig.isTutorialSkip() || result;
		}

		public bool isReady(params int[] pIds)
		{
			// The result is true if any listed id is known and marked ready. Once the flag is true
			// the loop breaks, e.g. ids (3, 5) with 3 unknown and 5 ready give true.
			bool flag = false;
			for (int i = 0; i < pIds.Length; i++)
			{
				if (flag)
				{
					break;
				}
				int indexOf = mTutIds.getIndexOf(pIds[i]);
				if (indexOf >= 0)
				{
					flag = mTutReady.getValueAt(indexOf) != 0;
				}
			}
			return GameConfig.isTutorialSkip() || flag;
		}

		public bool isReadyOrComplete(params int[] pIds)
		{
			// The result is true if any listed id is completed or ready. An empty argument list
			// gives false unless tutorials are being skipped.
			bool flag = false;
			for (int i = 0; i < pIds.Length; i++)
			{
				int indexOf = mTutIds.getIndexOf(pIds[i]);
				if (indexOf >= 0)
				{
					flag = mTutCompleteStates.getValueAt(indexOf) != 0;
					if (flag)
					{
						break;
					}
					flag = mTutReady.getValueAt(indexOf) != 0;
					if (flag)
					{
						break;
					}
				}
			}
			return GameConfig.isTutorialSkip() || flag;
		}

		public void resetAllTutorial()
		{
			// Clears both flags for every recorded tutorial but keeps the ids, saving after each
			// index.
			for (int i = 0; i < mTutCompleteStates.getTotalValues(); i++)
			{
				mTutCompleteStates.setValueAt(i, 0);
				mTutReady.setValueAt(i, 0);
				save();
			}
		}

		public void resetTutorial(int pId)
		{
			// Unlike resetAllTutorial, this does not call save.
			int indexOf = mTutIds.getIndexOf(pId);
			mTutCompleteStates.setValueAt(indexOf, 0);
			mTutReady.setValueAt(indexOf, 0);
		}
	}
}
