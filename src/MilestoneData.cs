/*
 * Stage milestones: each one is reached when the player's stage hits its stage value, and it is
 * paid once through claim or claimFromPopup. Progress uses the larger of the current stage,
 * derived from the current wave, and the highest stage reached, capped at the milestone's stage.
 * postLoad links each milestone to the one with the next lower stage. shouldDisplay uses that link
 * to hide milestones beyond an unclaimed earlier one.
 */
using UnityEngine;
using System;
using ralderix;

namespace IdleDefense
{
	[Serializable]
	public class MilestoneDataParse
	{
		public int id;
		public int stage;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
	}

	public class MilestoneData : ObjectiveData
	{
		public int stage;

		public MilestoneData previous;

		/// <summary>
		/// Each instance subscribes to stage changes so its listeners refresh as the stage moves.
		/// </summary>
		public MilestoneData(int pId): base(pId)
		{
			RGame.getInstance().getEventDispatcher().addListener<StageChangeEvent>(onStageChanged);
		}

		private void onStageChanged(StageChangeEvent e)
		{
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		public static MilestoneData create(MilestoneDataParse fromData)
		{
			return new MilestoneData(fromData.id)
			{
				stage = fromData.stage,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId
			};
		}

		public override void postLoad()
		{
			// getPreviousMilestone scans every milestone's stage, so the milestone group must
			// already be filled when this runs.
			base.postLoad();
			ObjectiveGroup oGroup = GameData.getInstance().getObjectiveGroup();
			previous = oGroup.getPreviousMilestone(this.stage);
		}

		#region implemented abstract members of ObjectiveData
		
		public override string getName()
		{
			
			return "Reach stage " + stage;
		}
		
		public override string getDescription()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// With stage 50 and a latest stage of 20, progress is 0.4; the text shows 40% through
		/// integer division.
		/// </summary>
		public override float getCurrentProgress()
		{
			if(isFinished()) return 1;
			int currStage = GetLastestStage();
			return (currStage*1f)/stage;
		}
		
		public override string getCurrentProgressText()
		{
			if(!shouldDisplay()) return string.Empty;
			int currStage = GetLastestStage();
			return ((currStage*100) / stage) + "%";
		}

		/// <summary>
		/// Takes the higher of the current and highest stage, then caps it at this milestone's
		/// stage so progress never exceeds 1.
		/// </summary>
		private int GetLastestStage()
		{
			int currStage = getCurrentStage();
			int h = GameData.getInstance().getGamePlayGroup().getHighestStage();
			if(currStage < h)
			{
				currStage = h;
			}

			if(currStage > stage)
			{
				return stage;
			}
			return currStage;
		}
		
		private int getCurrentStage()
		{
			int wave = GameData.getInstance().getGamePlayGroup().getCurrentWave();		
			int currStage = LogicGeneral.calcStage(wave);
			return currStage;
		}
		
		/// <summary>
		/// Finished is saved before the claimable-milestone scan, so this milestone drops out of
		/// it. The milestone with the next id is then notified. Claiming a boss-unlock reward once
		/// the unlock stage is reached starts the boss-mode tutorial.
		/// </summary>
		public override void claim()
		{
			if(isFinished()) return;
			LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, true);
			mFinished.setValue(true);
			mFinished.save();
			ObjectiveGroup oGroup = GameData.getInstance().getObjectiveGroup();
			MilestoneData nMilestone = oGroup.getMileStoneById(getId()+1);
			oGroup.checkClaimableMilestone();
			if(nMilestone != null)
			{
				nMilestone.raiseEvent();
			}
			GameData.getInstance().getObjectiveGroup().checkClaimableObjective();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}

			if(rewardType == ID.REWARD_TYPE_UNLOCK_BIG_BOSS && LogicGeneral.checkReachStage(GameConstants.STAGE_TO_UNLOCK_BOSS_MODE))
			{
				TutorialManager.getInstance().launch(TutGroup.TUT_UNLOCK_BOSS_MODE, 1);
			}
		}

		/// <summary>
		/// Same steps as claim, but the reward goes through collectRewards and no tutorial is
		/// launched.
		/// </summary>
		public void claimFromPopup()
		{
			if(isFinished()) return;
			LogicGeneral.collectRewards(rewardType, getRewardAmount(), rewardId, false, null, true, false);
			mFinished.setValue(true);
			mFinished.save();
			ObjectiveGroup oGroup = GameData.getInstance().getObjectiveGroup();
			MilestoneData nMilestone = oGroup.getMileStoneById(getId()+1);
			oGroup.checkClaimableMilestone();
			if(nMilestone != null)
			{
				nMilestone.raiseEvent();
			}
			GameData.getInstance().getObjectiveGroup().checkClaimableObjective();
			if(onProgressChanged != null)
			{
				onProgressChanged();
			}
		}

		/// <summary>
		/// Hidden only when the previous milestone and this one are both unclaimed and the highest
		/// stage is below this stage or not positive. Even then, it shows once the current stage
		/// reaches this stage.
		/// </summary>
		internal override bool shouldDisplay()
		{
			int h = GameData.getInstance().getGamePlayGroup().getHighestStage();
			
			if(previous != null && !previous.isFinished() &&
			   (h < this.stage || h <= 0) && !this.isFinished())
			{
				return getCurrentStage() >= this.stage && getCurrentStage() > 0;
			}
			
			return true;

		}
		
		#endregion
	}
}
