/*
 * Owns every objective in three child groups, for achievements, milestones and daily quests, each
 * filled from a JSON resource during construction. Gameplay code pushes counters in through the
 * add and set methods or checkAchievements. checkClaimableObjective then raises a
 * FinishedObjectiveEvent if an achievement or daily quest is ready. Stage changes trigger
 * milestone checks, and the end-of-day event resets all daily quests. The codes 3, 1 and 2 used in
 * events and in getListData select achievements, daily quests and milestones.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class ObjectiveGroup : DataGroup
	{
		private const string ACHIEVEMENT_FILE_PATH = "Data/AchievementData";
		private const string MILESTONE_FILE_PATH = "Data/MilestoneData";
		private const string DAILQUEST_FILE_FPATH = "Data/DailyQuestData";
		
		public DataGroup achievementsData;
		public DataGroup milestonesData;
		public DataGroup dailyQuestsData;
		
		public ObjectiveGroup(int pId) : base(pId)
		{
			// The child groups take keys 0, 1 and 2 within this group.
			achievementsData = addData(DataGroup.create(0));
			milestonesData = addData(DataGroup.create(1));
			dailyQuestsData = addData(DataGroup.create(2));
			
			// Each resource is parsed as a JSON array, and objectives are added in file order.
			string lateDataContent = ParserUtils.getTextContent(ACHIEVEMENT_FILE_PATH, true);
			
			AchievementDataParse[] achievementDataParse = JsonHelper.getJsonArray<AchievementDataParse>(lateDataContent);
			
			for(int i=0; i < achievementDataParse.Length; i++)
			{
				AchievementData data = AchievementData.create(achievementDataParse[i]);
				achievementsData.addData(data);
			}			
			
			lateDataContent = ParserUtils.getTextContent(MILESTONE_FILE_PATH, true);
			
			MilestoneDataParse[] milestoneDataParse = JsonHelper.getJsonArray<MilestoneDataParse>(lateDataContent);
			
			for(int i=0; i < milestoneDataParse.Length; i++)
			{
				MilestoneData data = MilestoneData.create(milestoneDataParse[i]);
				milestonesData.addData(data);
			}

			
			lateDataContent = ParserUtils.getTextContent(DAILQUEST_FILE_FPATH, true);
			DailyQuestDataParse[] dailyQuestDataParse = JsonHelper.getJsonArray<DailyQuestDataParse>(lateDataContent);
			
			for(int i=0; i < dailyQuestDataParse.Length; i++)
			{
				DailyQuestData data = DailyQuestData.create(dailyQuestDataParse[i]);
				dailyQuestsData.addData(data);
			}

			// Listeners are registered once, during construction.
			RGame.getInstance().getEventDispatcher().addListener<StageChangeEvent>(onStageChanged);
			RGame.getInstance().getEventDispatcher().addListener<EndOfDayEvent>(onEndOfDay);
		}

		private void onEndOfDay(EndOfDayEvent e)
		{
			setNewDailyQuest();
		}

		private void onStageChanged(StageChangeEvent e)
		{
			checkClaimableMilestone(e.currentStage);
		}

		/// <summary>
		/// An unknown id is logged, and the claimable check runs in either case.
		/// </summary>
		public void addAchievementCount(int achievementId, int count)
		{
			AchievementData data = achievementsData.getDataById<AchievementData>(achievementId);
			if(data != null)
			{
				data.addCount(count);
			}else{
				Debug.LogError("Achievement " + achievementId + " is null");
			}
			checkClaimableObjective();
		}

		public void setAchievementCount(int achievementId, int count)
		{
			AchievementData data = achievementsData.getDataById<AchievementData>(achievementId);
			if(data != null)
			{
				data.setCount(count);
			}else{
				Debug.LogError("Achievement " + achievementId + " is null");
			}
			checkClaimableObjective();
		}

		public void addDailyQuestCount(int dailyQuestId, int value)
		{
			DailyQuestData data = dailyQuestsData.getDataById<DailyQuestData>(dailyQuestId);
			data.addCount(value);
			checkClaimableObjective();
		}
		
		/// <summary>
		/// Gold progress goes only to achievement 12; an absent achievement is skipped silently.
		/// </summary>
		public void addAchievementGoldCount(BigNumberAlpha gold)
		{
			AchievementData data = achievementsData.getDataById<AchievementData>(12);
			if(data != null)
			{
				data.addGoldCount(gold);
			}
		}

		/// <summary>
		/// Achievements are scanned first and the first ready one ends the search. At most one
		/// event is raised, and a ready achievement takes precedence over a ready daily quest.
		/// Milestones are not checked here.
		/// </summary>
		public void checkClaimableObjective()
		{		
			bool claimable = false;
			int type = -1;		
			
			foreach(AchievementData data in achievementsData.getChildDatas())
			{
				if(data.getCurrentProgress() >= 1 && !data.isFinished())
				{
					claimable = true;
					type = 3;
					break;
				}
			}
			
			if(!claimable)
			{
				foreach(DailyQuestData data in dailyQuestsData.getChildDatas())
				{
					if(data.getCurrentProgress() >= 1 && !data.isFinished())
					{
						claimable = true;
						type = 1;
						break;
					}
				}
			}
			
			
			if(claimable)
			{
				FinishedObjectiveEvent e = new FinishedObjectiveEvent();
				e.objectiveType = type;
				RGame.getInstance().getEventDispatcher().raise(e);
			}		
			
		}

		/// <summary>
		/// The stage is raised to the highest stage reached. Only the first claimable milestone in
		/// child order goes into the event.
		/// </summary>
		public void checkClaimableMilestone(int pStage)
		{
			GamePlayGroup gpGroup = GameData.getInstance().getGamePlayGroup();
			if(pStage < gpGroup.getHighestStage())
			{
				pStage = gpGroup.getHighestStage();
			}

			foreach(MilestoneData data in milestonesData.getChildDatas())
			{
				if(pStage >= data.stage && data.getCurrentProgress() >= 1 && !data.isFinished())
				{
					FinishedMilestonesEvent e = new FinishedMilestonesEvent();
					
					e.milestonesData = new List<MilestoneData>{data};
					RGame.getInstance().getEventDispatcher().raise(e);
					break;
				}
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds before ||, a milestone qualifies when its stage is below the
		/// highest stage and it is unclaimed, or when its progress is at least 1. The inner check
		/// then drops finished ones. Sorting by stage puts the lowest milestone first in the event.
		/// </summary>
		public void checkClaimableMilestone()
		{			
			List<MilestoneData> claimables = new List<MilestoneData>();
			int h = GameData.getInstance().getGamePlayGroup().getHighestStage();
			
			foreach(MilestoneData data in milestonesData.getChildDatas())
			{
				if(data.stage < h && !data.isFinished() || data.getCurrentProgress() >= 1)
				{
					if(!data.isFinished())
					{
						claimables.Add(data);
					}
				}
			}
			
			if(claimables.Count > 0)
			{
				claimables = claimables.OrderBy(m => m.stage).ToList();
			}
			
			if(claimables.Count > 0)
			{
				FinishedMilestonesEvent e = new FinishedMilestonesEvent();
				
				e.milestonesData = claimables;
				RGame.getInstance().getEventDispatcher().raise(e);
			}
		}

		//Check all and save them if there is any differences.
		public void checkAchievements(int pObjectiveId = -1)
		{
			// Recomputes achievement counters from game state. Achievement 3 comes from unlocked
			// allies, 4 from the current stage, 2 from the highest rank and 1 from the highest
			// level. Achievements 9, 10 and 11 come from countCharactersHigherRank with first
			// argument 0, 1 and 2 and each achievement's next target. An id of -1 refreshes all of
			// them; any other id refreshes only that one.
			GameData gData = GameData.getInstance();
			AlliesGroup aGroup = gData.getAlliesGroup();
			int wave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
			int currStage = LogicGeneral.calcStage(wave);

			if(pObjectiveId == -1 || pObjectiveId == 3)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(3);
				if(data != null)
				{
					data.setCount(aGroup.countUnlocked());
				}else{
					Debug.LogError("Achievement " + 3 + " is null");
				}
			}

			if(pObjectiveId == -1 || pObjectiveId == 4)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(4);
				if(data != null)
				{
					data.setCount(currStage);
				}else{
					Debug.LogError("Achievement " + 4 + " is null");
				}
			}

			if(pObjectiveId == -1 || pObjectiveId == 2)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(2);
				if(data != null)
				{
					data.setCount(aGroup.getHighestRank());
				}else{
					Debug.LogError("Achievement " + 2 + " is null");
				}
			}	
			
			if(pObjectiveId == -1 || pObjectiveId == 1)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(1);
				if(data != null)
				{
					data.setCount(aGroup.getHighestLevel());
				}else{
					Debug.LogError("Achievement " + 1 + " is null");
				}
			}

			if(pObjectiveId == -1 || pObjectiveId == 11)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(11);
				if(data != null)
				{					
					data.setCount(aGroup.countCharactersHigherRank(2, data.getNextTarget()));
				}else{
					Debug.LogError("Achievement " + 11 + " is null");
				}
			}

			if(pObjectiveId == -1 || pObjectiveId == 10)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(10);
				if(data != null)
				{					
					data.setCount(aGroup.countCharactersHigherRank(1, data.getNextTarget()));
				}else{
					Debug.LogError("Achievement " + 10 + " is null");
				}
			}

			if(pObjectiveId == -1 || pObjectiveId == 9)
			{
				AchievementData data = achievementsData.getDataById<AchievementData>(9);
				if(data != null)
				{					
					data.setCount(aGroup.countCharactersHigherRank(0, data.getNextTarget()));
				}else{
					Debug.LogError("Achievement " + 9 + " is null");
				}
			}

			checkClaimableObjective();
		}
		
		public MilestoneData getMileStoneById(int id)
		{
			return milestonesData.getDataById<MilestoneData>(id);
		}

		/// <summary>
		/// Picks the milestone with the largest stage below pStage; with stages 10, 20 and 30 and
		/// pStage 30, it returns the stage-20 milestone. When none lies below, the lookup uses id
		/// -1.
		/// </summary>
		public MilestoneData getPreviousMilestone(int pStage)
		{
			int maxStage = -1;
			int id = -1;

			foreach(MilestoneData m in milestonesData.getChildDatas())
			{
				if(m.stage < pStage && m.stage > maxStage)
				{
					maxStage = m.stage;
					id = m.getId();
				}
			}

			return milestonesData.getDataById<MilestoneData>(id);
		}

		public List<MilestoneData> getMilestones()
		{
			List<MilestoneData> milestones = new List<MilestoneData>();
			foreach(MilestoneData m in milestonesData.getChildDatas())
			{
				milestones.Add(m);
			}
			// Sorting by stage makes lists show milestones in stage order.
			return milestones.OrderBy(m => m.stage).ToList();
		}

		public void setNewDailyQuest()
		{
			foreach(DailyQuestData data in dailyQuestsData.getChildDatas())
			{
				data.setNewDay(true);
			}
		}

		/// <summary>
		/// Any pType other than 3, 1 or 2 gives an empty list.
		/// </summary>
		public List<ObjectiveData> getListData(int pType)
		{
			List<ObjectiveData> list = new List<ObjectiveData>();

			switch(pType)
			{
				case 3:
					foreach(ObjectiveData data in achievementsData.getChildDatas())
					{
						list.Add(data);
					}
					break;
				case 1:
					foreach(ObjectiveData data in dailyQuestsData.getChildDatas())
					{
						list.Add(data);
					}
					break;
				case 2:
					foreach(ObjectiveData data in getMilestones())
					{
						list.Add(data);
					}
					break;
			}

			return list;
		}

		/// <summary>
		/// Resets each child group, then saves the whole group.
		/// </summary>
		public void reset(bool pAllCount)
		{
			resetMilestone(pAllCount);
			resetAchievement(pAllCount);
			resetDailyQuests(pAllCount);
			save();
		}

		public void resetMilestone(bool pAllCount)
		{
			foreach(MilestoneData data in milestonesData.getChildDatas())
			{
				data.reset(pAllCount);
			}
		}

		public void resetAchievement(bool pAllCount)
		{
			foreach(AchievementData data in achievementsData.getChildDatas())
			{
				data.reset(pAllCount);
			}
		}

		public void resetDailyQuests(bool pAllCount)
		{
			foreach(DailyQuestData data in dailyQuestsData.getChildDatas())
			{
				data.reset(pAllCount);
			}
		}

		/// <summary>
		/// Fills every quest's counter without notifying listeners or checking claimability.
		/// </summary>
		public void finishAllDailyQuest()
		{
			foreach(DailyQuestData data in dailyQuestsData.getChildDatas())
			{
				data.cheatFinish();
			}
		}

		/// <summary>
		/// Returns 0 when no milestone unlocks the given boss.
		/// </summary>
		public int getUnlockedBossStage(int pBossId)
		{
			foreach(MilestoneData data in milestonesData.getChildDatas())
			{
				if(data.rewardType == ID.REWARD_TYPE_UNLOCK_BIG_BOSS && data.rewardId == pBossId)
				{
					return data.stage;
				}
			}
			return 0;
		}

		/// <summary>
		/// Counts unclaimed milestones whose reward type is 19.
		/// </summary>
		public int getRemainArtifactFromMilestone()
		{
			int total = 0;
			foreach(MilestoneData data in milestonesData.getChildDatas())
			{
				if(data.rewardType == 19 && !data.isFinished())
				{
					total ++;
				}
			}
			return total;
		}
	}
}
