/*
 * Tracks tiered achievements that count progress toward a growing target and pay a reward for each
 * tier. AchievementData.create copies an AchievementDataParse record into the runtime object.
 * Counters then arrive through addCount, setCount or addGoldCount. claim pays the current tier,
 * advances mCurrentTarget, and marks the achievement finished once the tier passes max. The tier
 * number in mCurrentTarget drives getNextTarget, getNextGoldTarget and getRewardAmount, so any
 * step that needs the tier being paid must read them before the tier is advanced. Achievement 12
 * keeps its progress as a big gold number saved as a string, and ids 9, 10 and 11 use fixed
 * progress denominators.
 */
using UnityEngine;
using System;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Rank and GoogleID are copied into rank and storeId by create; the other fields copy across
	/// under the same names.
	/// </summary>
	[Serializable]
	public class AchievementDataParse
	{
		public int id;
		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
		public int rewardGrow;
		public string rewardGrowType;
		public bool shouldReset;
		public int count;
		public int grow;
		public string type;
		public int max;
		public int Rank;
		public string GoogleID;
	}
	
	public class AchievementData : ObjectiveData
	{	
		public bool shouldReset;
		public int count;
		public int grow;
		public string type;
		public int max;
		public int rank;
		public string storeId;	
		public int rewardGrow;
		public string rewardGrowType;
		
		private IntegerData mCurrentCount;
		private IntegerData mCurrentTarget;
		private StringData mCurrentGoldCountStr;
		/// <summary>
		/// Working value for achievement 12. Only mCurrentGoldCountStr is registered with addData,
		/// so this number is rebuilt from the string in postLoad and written back as a string after
		/// every change.
		/// </summary>
		private BigNumberAlpha mCurrentGoldCount;
		private BoolData mAchievementUnlockedPosted;

		public AchievementData(int pId): base(pId)
		{
			// Keys 1 to 4 sit beside key 0, which the base class uses for the finished flag. The
			// tier starts at 1, the first target.
			mCurrentCount = addData(IntegerData.create(1, 0));
			mCurrentTarget = addData(IntegerData.create(2, 1)); //index req to get next reward
			mCurrentGoldCountStr = addData(StringData.create(3, "0"));
			mAchievementUnlockedPosted = addData(BoolData.create(4, false));
			mCurrentGoldCount = new BigNumberAlpha();
		}

		public int currentCount
		{
			get
			{
				return mCurrentCount.getValue();
			}
		}
		
		public int currentTaget
		{
			get
			{
				return mCurrentTarget.getValue();
			}
		}

		public bool shouldAdd
		{
			get
			{
				return type == "add";
			}
		}

		public bool shouldMultiply
		{
			get
			{
				return type == "multiply";
			}
		}

		public bool shouldAddReward
		{
			get
			{
				return rewardGrowType == "add";
			}
		}

		public bool shouldMultiplyReward
		{
			get
			{
				return rewardGrowType == "multiply";
			}
		}

		/// <summary>
		/// Grows count by grow for each tier past the first. With count 10, grow 5 and type "add",
		/// tier 3 gives 10 + 5*2 = 20. With "multiply" and grow 2, tier 3 gives 10 * 2^2 = 40. From
		/// tier max on, the formula is pinned at tier max. With grow of 0 or less before that, or
		/// any other type, the result stays count.
		/// </summary>
		public int getNextTarget()
		{
			float value = count;

			if(grow > 0 && hasNextTarget())
			{
				if(shouldAdd)
				{
					value = (currentTaget == 1) ? count : count + grow*(currentTaget - 1);
				}
				else if(shouldMultiply)
				{
					value = count * Mathf.Pow(grow, currentTaget-1);
				}
			}
			else if(!hasNextTarget())
			{
				if(shouldAdd)
				{
					value = count + (max-1)*grow;
				}
				else if(shouldMultiply)
				{
					value = count * Mathf.Pow(grow, max-1);
				}

			}

			// The int cast truncates any fraction from Pow toward zero.
			return (int)value;
		}

		/// <summary>
		/// Same tier formula as getNextTarget but in BigNumberAlpha units, used by achievement 12.
		/// The non-add branches treat every other type as multiplicative. While a next tier exists
		/// and grow is 0 or less, the result is one unit rather than count.
		/// </summary>
		public BigNumberAlpha getNextGoldTarget()
		{			
			BigNumberAlpha value = LogicGeneral.CreateUnit_AA(1);
			
			if(grow > 0 && hasNextTarget())
			{
				if(shouldAdd)
				{
					value = (currentTaget == 1) ? LogicGeneral.CreateUnit_AA(count) : LogicGeneral.CreateUnit_AA(count) + grow * LogicGeneral.CreateUnit_AA(currentTaget - 1);
				}
				else 
				{
					value = LogicGeneral.CreateUnit_AA(count) * LogicGeneral.CreateUnit_AA(grow).Pow(currentTaget-1
					                                                                                 );
				}
			}
			else if(!hasNextTarget())
			{
				if(shouldAdd)
				{
					value = LogicGeneral.CreateUnit_AA(count) + LogicGeneral.CreateUnit_AA(max - 1) * LogicGeneral.CreateUnit_AA(grow);
				}
				else
				{
					value = LogicGeneral.CreateUnit_AA(count) * LogicGeneral.CreateUnit_AA(grow).Pow(max-1);
				}
				
			}
			return value;
		}
		
		/// <summary>
		/// Order matters. The count deduction uses the target of the tier being paid, and the
		/// reward amount is read before mCurrentTarget advances. Finished is set only when the
		/// advance takes the tier past max. With max 3, claiming tier 3 pays the tier-3 reward,
		/// moves the tier to 4 and finishes the achievement. Claimability and the store unlock are
		/// then rechecked against the new tier.
		/// </summary>
		public override void claim()
		{	
			if(isFinished()) return;			
			if(getId() != 12)
			{
				if(shouldReset)
				{
					//reset count when achieve 100%
					mCurrentCount.addValue(-getNextTarget());
					mCurrentCount.save();
				}
			}else{
				// For achievement 12 the gold target is subtracted instead of the integer count,
				// and the result is re-serialized into the saved string.
				if(shouldReset)
				{				
					mCurrentGoldCount.Subtract(getNextGoldTarget());
					mCurrentGoldCountStr.setValue(mCurrentGoldCount.GetString(true));
					mCurrentGoldCountStr.save();
				}
			}
			
			LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, false);
			
			//Increase current target
			mCurrentTarget.addValue(1);
			mCurrentTarget.save();			
			
			//Check if max target is reached
			if(currentTaget > max)
			{
				mFinished.setValue(true);
				mFinished.save();
			}
			
			GameData.getInstance().getObjectiveGroup().checkClaimableObjective();
			
			checkAndUnlockAchievement();
			
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		/// <summary>
		/// Ids 9, 10 and 11 divide by a fixed 5, 3 and 2 rather than by their target, and
		/// achievement 12 is capped at 1. The general case has no cap, so a count of 30 against a
		/// target of 20 yields 1.5. checkClaimableObjective tests for progress of at least 1.
		/// </summary>
		public override float getCurrentProgress()
		{
			if(getId() == 9)
			{
				return currentCount / 5f;
			}else if(getId() == 10)
			{
				return currentCount / 3f;
			}else if(getId() == 11)
			{
				return currentCount / 2f;
			}
			else{
								
				if(getId() == 12)
				{
					BigNumberAlpha nextTarget = getNextGoldTarget();
					BigNumberAlpha val = mCurrentGoldCount / nextTarget;
					// Comparing before converting keeps the returned fraction for the gold
					// achievement at or below 1.
					if(val.CompareTo(1.00f) >= 0)
					{
						return 1.0f;
					}
					return (float)(mCurrentGoldCount / nextTarget).readableValue;
				}else
				{
					return (float)currentCount/(float)getNextTarget();
				}
			} 
			
		}
		
		/// <summary>
		/// The numerator is clamped to the target so the text never reads above it; for example, a
		/// count of 7 on achievement 9 shows 5/5.
		/// </summary>
		public override string getCurrentProgressText()
		{
			if(getId() == 9)
			{
				return string.Format("{0}/{1}", 
				                     (currentCount > 5) ? 5 : currentCount, 5);
			}else if(getId() == 10)
			{
				return string.Format("{0}/{1}", 
				                     (currentCount > 3) ? 3 : currentCount, 3);
			}else if(getId() == 11)
			{
				return string.Format("{0}/{1}", 
				                     (currentCount > 2) ? 2 : currentCount, 2);
			}
			else
			{		
				if(getId() == 12)
				{
					BigNumberAlpha target = getNextGoldTarget();
					BigNumberAlpha val = mCurrentGoldCount.CompareTo(target) > 0 ? target : mCurrentGoldCount;
					return string.Format("{0}/{1}", 
					                     val.GetKKKString() , getNextGoldTarget().GetKKKString());
				}else{
					int nextTarget = getNextTarget();
					int currCount = currentCount > nextTarget ? nextTarget : currentCount;
					return string.Format("{0}/{1}", 
					                     LogicGeneral.formatUnit(currCount.ToString(), 3),
				                     LogicGeneral.formatUnit(getNextTarget().ToString(), 3));
				}
				
			}
			
		}
		
		public override string getName()
		{
			return name;
		}
		
		/// <summary>
		/// description is a format string whose {0} receives the current target, formatted as a big
		/// number for achievement 12. A null or empty description gives an empty string.
		/// </summary>
		public override string getDescription()
		{
			
			if(getId() == 12){
				if(!string.IsNullOrEmpty(description))
				{
					return string.Format(description, getNextGoldTarget().GetKKKString());
				}
			}else{
				if(!string.IsNullOrEmpty(description))
				{
					return string.Format(description, LogicGeneral.formatUnit(getNextTarget().ToString(), 3));
				}
			}				
			return string.Empty;
			
		}

		/// <summary>
		/// Counter changes are saved at once and listeners are notified. The check for whether the
		/// achievement became claimable is left to the ObjectiveGroup methods that call these.
		/// </summary>
		public void addCount(int value)
		{
			mCurrentCount.addValue(value);
			mCurrentCount.save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		public void addGoldCount(BigNumberAlpha gold)
		{
			mCurrentGoldCount.Add(gold);
			mCurrentGoldCountStr.setValue(mCurrentGoldCount.GetString(true));
			mCurrentGoldCountStr.save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		public void setCount(int value)
		{
			mCurrentCount.setValue(value);
			mCurrentCount.save();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		/// <summary>
		/// Rebuilds the gold number from its saved string before base.postLoad runs, then retries
		/// the store unlock against the loaded tier.
		/// </summary>
		public override void postLoad()
		{
			mCurrentGoldCount = new BigNumberAlpha(mCurrentGoldCountStr.getValue());
			base.postLoad();
			checkAndUnlockAchievement();
		}

		/// <summary>
		/// Tiers count from 1. A next tier exists while the current tier is below max, so from tier
		/// max on, the target and reward formulas use their last value.
		/// </summary>
		internal override bool hasNextTarget()
		{
			return currentTaget < max;
		}

		/// <summary>
		/// The reward grows per tier like the target. With rewardAmount 100, rewardGrow 2 and
		/// "add", tier 3 gives 100 + 2*2 = 104. With "multiply" it gives 100 * 2^2 = 400. At or
		/// past max, the tier-max value is paid.
		/// </summary>
		internal override int getRewardAmount()
		{
			float value = rewardAmount;
			
			if(rewardGrow > 0 && hasNextTarget())
			{
				if(shouldAddReward)
				{
					value = (currentTaget == 1) ? rewardAmount : rewardAmount + (currentTaget-1)*rewardGrow;
				}
				else if(shouldMultiplyReward)
				{
					value = (currentTaget == 1) ? rewardAmount : rewardAmount * Mathf.Pow(rewardGrow, currentTaget-1);
				}
			}
			else if(!hasNextTarget())
			{
				if(shouldAddReward)
				{
					value = rewardAmount + (max-1)*rewardGrow;
				}
				else if(shouldMultiplyReward)
				{
					value = rewardAmount * (int)Mathf.Pow(rewardGrow, max-1);
				}
				
			}
			
			return (int)value;
		}

		/// <summary>
		/// Always returns to tier 1; the counter is zeroed only when pAllCount is true.
		/// </summary>
		public override void reset(bool pAllCount)
		{
			base.reset(pAllCount);
			mCurrentTarget.setValue(1);
			mCurrentTarget.save();
			if(pAllCount)
			{
				mCurrentCount.setValue(0);
				save();
			}
			
		}

		/// <summary>
		/// After the final claim mCurrentTarget holds max + 1, so the value is clamped to max.
		/// </summary>
		internal override int getCurrentTarget()
		{
			int value = currentTaget;
			return value > max ? max : value;
		}

		public static AchievementData create(AchievementDataParse fromData)
		{
			return new AchievementData(fromData.id)
			{
				name = fromData.name,
				description = fromData.description,
				count = fromData.count,
				grow = fromData.grow,
				type = fromData.type,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId,
				shouldReset = fromData.shouldReset,
				max = fromData.max,
				rewardGrow = fromData.rewardGrow,
				rewardGrowType = fromData.rewardGrowType,
				rank = fromData.Rank,
				storeId = fromData.GoogleID
			};
		}

		/// <summary>
		/// Posts the store unlock once the tier has passed rank; with rank 2, that happens after
		/// the second claim moves the tier to 3. The callback sets the posted flag without reading
		/// its success argument. Until that callback runs, each call sends the request again.
		/// </summary>
		public void checkAndUnlockAchievement()
		{
			bool isUnlockPosted = mAchievementUnlockedPosted.getValue();

			if(!isUnlockPosted)
			{
				int target = currentTaget;
				{
					if(target > rank)
					{
						GPlayManager gmanager = GPlayManager.getInstance();
						if(gmanager != null)
						{
							gmanager.unlockAchievement(storeId, delegate(bool success) {
								
								mAchievementUnlockedPosted.setValue(true);
							
							});
						}
					}
				}
			}
		}
	}
}
