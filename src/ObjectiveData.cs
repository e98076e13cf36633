/*
 * Base for achievements, daily quests and milestones. It stores a saved finished flag under key 0
 * and supplies default progress, claim and reset behaviour that subclasses override.
 * onProgressChanged is the callback through which state changes notify listeners.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class ObjectiveData : DataGroup
	{
		public class AchivementType
		{
			public const int UsedPowerUp = ID.ID_ACHI_USE_POWER_UP_TIMES;
		}

		public OnProgressChangedDelegate onProgressChanged;
		
		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
		
		protected BoolData mFinished;
		
		public ObjectiveData(int pId):base(pId)
		{
			mFinished = addData(BoolData.create(0, false));
		}

		public virtual string getName()
		{
			return name;
		}
		
		public virtual string getDescription()
		{
			return description;
		}
		
		public virtual float getCurrentProgress()
		{
			return 0;
		}
		
		public virtual string getCurrentProgressText()
		{
			return string.Empty;
		}
		
		public virtual bool isFinished()
		{
			return mFinished.getValue();
		}
		
		/// <summary>
		/// Pays the fixed reward once; the isFinished guard prevents paying twice.
		/// </summary>
		public virtual void claim()
		{
			if(isFinished()) return;
			LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, false);
			mFinished.setValue(true);
			mFinished.save();
			GameData.getInstance().getObjectiveGroup().checkClaimableObjective();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}
		
		/// <summary>
		/// pAllCount is unused here; subclasses use it to decide whether to clear their counters.
		/// </summary>
		public virtual void reset(bool pAllCount)
		{
			mFinished.setValue(false);
			save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		internal virtual bool hasNextTarget()
		{
			return false;
		}

		internal virtual int getRewardAmount()
		{
			return rewardAmount;
		}

		internal virtual int getCurrentTarget()
		{
			return 1;
		}

		internal virtual bool shouldDisplay()
		{
			return true;
		}

		/// <summary>
		/// Lets other objectives trigger this one's listeners, as a milestone claim does for the
		/// next milestone.
		/// </summary>
		internal void raiseEvent()
		{
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}
		
		public delegate void OnProgressChangedDelegate();
	}
}
