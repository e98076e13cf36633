/*
 * Tracks one daily quest: a counter toward a fixed count that is cleared each new day, with the
 * base claim paying the reward and setting finished. Quest 6 counts how many other daily quests
 * are finished, and every claim of another quest recomputes that count.
 */
using UnityEngine;
using System;
using ralderix;


namespace IdleDefense
{
	[Serializable]
	public class DailyQuestDataParse
	{
		public int id;
		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
		public int count;
	}
	
	public class DailyQuestData : ObjectiveData
	{
		public int count;
		
		private IntegerData mCurrentCount;
		
		public DailyQuestData(int pId): base(pId)
		{
			mCurrentCount = addData(IntegerData.create(1, 0));
		}
		
		public int currentCount
		{
			get
			{
				return mCurrentCount.getValue();
			}
		}
		
		#region implemented abstract members of ObjectiveData
		public override string getDescription()
		{
			if(!string.IsNullOrEmpty(description))
			{
				return string.Format(description, count);
			}
			
			return string.Empty;
		}
		
		/// <summary>
		/// A count of 0 reports full progress, which also avoids dividing by zero. Progress can go
		/// above 1 when the counter exceeds count.
		/// </summary>
		public override float getCurrentProgress()
		{
			if(count == 0) return 1;
			return (float)currentCount / (float)count;
		}
		
		/// <summary>
		/// The numerator is clamped so the text never shows more than count.
		/// </summary>
		public override string getCurrentProgressText()
		{
			int currCount = currentCount > count ? count : currentCount;
			return string.Format("{0}/{1}", currCount, count);
		}
		#endregion
		
		public void addCount(int pValue)
		{
			mCurrentCount.addValue(pValue);
			mCurrentCount.save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}
		
		public void setCount(int pValue)
		{
			mCurrentCount.setValue(pValue);
			mCurrentCount.save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}
		
		/// <summary>
		/// Clears the counter and the finished flag so the quest can be earned and claimed again;
		/// passing false does nothing.
		/// </summary>
		public void setNewDay(bool pIsNewDay)
		{
			if(pIsNewDay)
			{
				mCurrentCount.setValue(0);
				mFinished.setValue(false);
				save();
				if(onProgressChanged != null)
				{
					onProgressChanged();
				}
			}
		}
		
		/// <summary>
		/// The base claim marks this quest finished first, so the recount includes it; three
		/// finished quests set quest 6's counter to 3. Claiming quest 6 itself skips the recount.
		/// </summary>
		public override void claim ()
		{
			if(isFinished()) return;
			base.claim();
			//Additional process for completion quests.

			int compID = 6;
			if(getId() != compID)
			{
				int c = 0;
				DataGroup all = GameData.getInstance().getObjectiveGroup().dailyQuestsData;
				foreach(DailyQuestData d in all.getChildDatas())
				{
					if(d.isFinished() && d.getId() != compID)
					{
						c++;
					}
				}

				DailyQuestData comp = all.getDataById<DailyQuestData>(compID);
				if(comp != null)
				{
					comp.setCount(c);
				}else{
					Debug.LogError("Daily Quest " + compID + " is null");
				}
			}
		}

		public override void reset(bool pAllCount)
		{
			base.reset(pAllCount);
			if(pAllCount)
			{
				mCurrentCount.setValue(0);
				save();
			}
		}
		
		public static DailyQuestData create(DailyQuestDataParse fromData)
		{	
			return new DailyQuestData(fromData.id)
			{
				name = fromData.name,
				description = fromData.description,
				count = fromData.count,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId
			};
		}

		/// <summary>
		/// Fills the counter to count and saves it, without notifying listeners.
		/// </summary>
		public void cheatFinish()
		{
			mCurrentCount.setValue(count);
			mCurrentCount.save();
		}
	}
}
