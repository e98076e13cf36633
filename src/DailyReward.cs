/*
 * Defines serializable row records for daily check-in and chest rewards, and the persistent
 * DataGroup objects that static factories build from those rows. Only the claimed flag and the
 * chest buy count are stored as child data; the other fields are copied from the row each time.
 * Claim saves the flag before it grants the reward through LogicGeneral and then calls onClaimed.
 * ChestRewardData turns '#'-separated string columns into int arrays.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Integer codes for the int rewardKind field, so parsed values need no cast.
	/// </summary>
	public class CheckinRewardKind{
		public const int FIRST_WEEK = 0;
		public const int WEEKLY = 1;
		public const int MONTHLY = 2;
	}

	[Serializable]
	public class DailyRewardDataParse{
		public int id;
		public int day;
		public int rewardKind;
		public int rewardType;
		public int rewardId;
		public float rewardAmount;
		public int idDescription;
		public string defaultDescription;
	}

	public class DailyRewardData : DataGroup {
		public Action onClaimed;
		public int day;
		public int rewardKind;
		public int rewardType;
		public int rewardId;
		public float rewardAmount;
		public int idDescription;
		public string defaultDescription;

		/// <summary>
		/// The only persisted state of a daily reward: child id 0, starting false.
		/// </summary>
		private BoolData mClaimed;

		public DailyRewardData(int pId) : base(pId)
		{
			mClaimed = addData<BoolData>(BoolData.create(0, false));
		}

		public bool claimed
		{
			get{ return mClaimed.getValue ();}
			set{ mClaimed.setValue(value);}
		}

		/// <summary>
		/// Claimed rewards return at once, so repeat calls never save, grant or notify twice. The
		/// flag is stored before the reward and the callback run.
		/// </summary>
		public void Claim()
		{
			if(claimed)
			{
				return;
			}
			claimed = true;
			save();

			LogicGeneral.collectRewardsFixedFX(rewardType, rewardAmount, rewardId, false);

			if(onClaimed != null)
			{
				onClaimed();
			}
		}

		/// <summary>
		/// The row id becomes the DataGroup id. claimed is not in the row and keeps the constructor
		/// default of false.
		/// </summary>
		public static DailyRewardData Create(DailyRewardDataParse fromData)
		{
			return new DailyRewardData(fromData.id)
			{
				day = fromData.day,
				rewardKind = fromData.rewardKind,
				rewardType = fromData.rewardType,
				rewardId = fromData.rewardId,
				rewardAmount = fromData.rewardAmount,
				defaultDescription = fromData.defaultDescription,
				idDescription = fromData.idDescription
			};
		}
	}

	[Serializable]
	public class ChestRewardDataParse{
		public int id;
		public int chestId;
		public string name;
		public int chance;
		public string rewardTypes;
		public string ratios;
		public string rewardAmountMin;
		public string rewardAmountMax;
		public string rewardId;
		public string description;
	}

	public class ChestRewardData : DataGroup {
		public int chestId;
		public string name;
		public int chance;
		public int[] rewardTypes;
		public int[] ratios;
		public int[] rewardAmountMin;
		public int[] rewardAmountMax;
		public int[] rewardId;
		public string description;


		private IntegerData mBuyCount;
		public ChestRewardData(int pId) : base(pId)
		{
		// Child id 0, starting at 1 rather than 0.
		mBuyCount = addData<IntegerData>(IntegerData.create(0, 1));
		}
		public int buyCount
		{
			get{ return mBuyCount.getValue ();}
			set{ mBuyCount.setValue(value);}
		}
		/// <summary>
		/// Each of the five array columns must be integers joined by '#'. For example, "10#20#30"
		/// becomes {10, 20, 30}.
		/// </summary>
		public static ChestRewardData create(ChestRewardDataParse fromData)
		{
			return new ChestRewardData(fromData.id){
				chestId = fromData.chestId,
				name = fromData.name,
				chance = fromData.chance,
				rewardTypes = getIntArray(fromData.rewardTypes),
				ratios = getIntArray(fromData.ratios),
				rewardAmountMin = getIntArray(fromData.rewardAmountMin),
				rewardAmountMax = getIntArray(fromData.rewardAmountMax),
				rewardId = getIntArray(fromData.rewardId),
				description = fromData.description
			};
		}


		/// <summary>
		/// A column with no '#' gives a one-element array. An empty string splits into one empty
		/// piece, and int.Parse throws FormatException on it.
		/// </summary>
		static int[] getIntArray(string str)
		{
			string[] array = str.Split('#');
			int[] result = new int[array.Length];
			for(int i = 0; i < array.Length; ++i)
			{
				result[i] = int.Parse(array[i]);
			}
			return result;
		}
	}
}
