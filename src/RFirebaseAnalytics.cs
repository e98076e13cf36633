/*
 * Sends gameplay analytics to Firebase Analytics. initialize turns on collection, logs a login
 * event, sets the player_state user property and subscribes to stage-change and hero-unlock events
 * from the game's dispatcher; Dispose removes those subscriptions. Every LogEvent overload and
 * SetUserProperty pass their call on only while mDependencyStatus equals Available. Pass-stage
 * events fire once per milestone stage, using flags kept through PrimitiveSaver until
 * ResetDailyLogStages clears them. The courier methods turn a reward type and id into one of the
 * fixed chicken event names.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using ralderix;
using UnityEngine;
namespace IdleDefense
{
	public class RFirebaseAnalytics : System.IDisposable
	{
		internal const string EVENT_PASS_HOME = "pass_home";

		internal const string EVENT_START_TUTORIAL = "start_tutorial";

		internal const string EVENT_PASS_TUTORIAL = "pass_tutorial";

		internal const string EVENT_BUY_HERO = "buy_hero";

		internal const string EVENT_OPEN_CHEST_FREE = "open_chest_free";

		internal const string EVENT_BUY_CHEST = "buy_chest";

		internal const string EVENT_USE_FREE_SPIN = "use_casino_spin_free";

		internal const string EVENT_BUY_SPIN = "buy_casino_spin";

		internal const string EVENT_BUY_POWER_UP = "buy_power_up";

		internal const string EVENT_HERO_USE_SKILL = "hero_use_skill";

		internal const string EVENT_PASS_STAGE = "pass_stage";

		internal const string EVENT_CHICKEN_APPEAR = "chicken_appear";

		internal const string EVENT_CHICKEN_TAPPED = "chicken_tapped";

		internal const string EVENT_CHICKEN_WATCH_ADS_GOLD = "chicken_reward_gold_video";

		internal const string EVENT_CHICKEN_WATCH_ADS_GEM = "chicken_reward_gem_video";

		internal const string EVENT_CHICKEN_WATCH_ADS_ITEM = "chicken_reward_item_video";

		internal const string EVENT_X2_OFFLINE_GOLD = "x2_offline_gold";

		internal const string EVENT_RESET = "reset";

		internal const string EVENT_REROLL_ARTIFACT = "reroll_artifact";

		internal const string EVENT_BUY_ARTIFACT = "buy_artifact";

		internal const string EVENT_UNLOCK_HERO = "unlock_hero";

		internal const string EVENT_PLAY_TIME = "play_time";

		internal const string EVENT_RESET_AT_N_TIME = "reset_at_n_time";

		internal const string EVENT_LOST_FIRST_TIME_AT_STAGE = "lost_first_time";

		internal const string EVENT_CHICKEN_SHOW_ADS_GEM = "chicken_show_ads_gem";

		internal const string EVENT_CHICKEN_SHOW_ADS_GOLD = "chicken_show_ads_gold";

		internal const string EVENT_CHICKEN_SHOW_ADS_POWER_SPEED_UP = "chicken_show_ads_fastforward";

		internal const string EVENT_CHICKEN_WATCH_ADS_POWER_SPEED_UP = "chicken_watch_ads_fastforward";

		internal const string EVENT_CHICKEN_SHOW_ADS_POWER_DMG = "chicken_show_ads_attack_up";

		internal const string EVENT_CHICKEN_WATCH_ADS_POWER_DMG = "chicken_watch_ads_attack_up";

		internal const string EVENT_CHICKEN_SHOW_ADS_ITEM = "chicken_show_ads_item";

		internal const string EVENT_TOTAL_GEM_CHICKEN = "total_gem_from_chicken";

		internal const string EVENT_TOTAL_GEM_CHICKEN_ADS = "total_gem_from_chicken_ads";

		internal const string EVENT_TOTAL_GEM_ACHIEVEMENT = "total_gem_from_achievements";

		internal const string EVENT_TOTAL_GEM_DAILY_QUEST = "total_gem_from_daily_quests";

		internal const string EVENT_TOTAL_GEM_MILESTONE = "total_gem_from_milestones";

		internal const string EVENT_TOTAL_GEM_DAILY_CHECKIN = "total_gem_from_daily_checkin";

		internal const string EVENT_TOTAL_GEM_SPENT_CHEST = "total_gem_spent_to_chests";

		internal const string EVENT_TOTAL_GEM_SPENT_OFFER = "total_gem_spent_to_offer";

		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_SPEED = "total_gem_spent_to_speed_up";

		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_DMG = "total_gem_spent_to_boost_dmg";

		internal const string EVENT_TOTAL_GEM_SPENT_GOLD_PACK = "total_gem_spent_to_gold";

		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_AUTO_SKILL = "total_gem_spent_to_auto_skill";

		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_X2_GOLD = "total_gem_spent_to_x2_gold";

		internal const string EVENT_BUY_GEM_PACK_ = "total_buy_gem_pack_{0}";

		internal const string EVENT_QUIT_GAME = "quit_game";

		internal const string EVENT_WATCH_AD_IN_SHOP = "watch_ad_in_shop";

		internal const string EVENT_UPLOAD_DATA = "upload_data";

		internal const string EVENT_DOWNLOAD_DATA = "download_data";

		internal const string PARAM_TOTAL_GEM = "total_gem";

		internal const string PARAM_HERO_NAME = "hero_name";

		internal const string PARAM_HERO_RARITY = "hero_rarity";

		internal const string PARAM_STAGE = "stage";

		internal const string PARAM_POWER_UP_NAME = "power_up_name";

		internal const string PARAM_CHEST_NAME = "chest_name";

		internal const string PARAM_RESET_TIME_AND_CURRENT_TEAM = "reset_time_and_current_team";

		internal const string PARAM_TUTORIAL_ID = "tutorial_id";

		internal const string PARAM_QUIT_GAME_DATA = "quit_game_data";

		internal const string USER_PROP_STATE = "player_state";

		internal const string USER_PROP_RESET_TIMES = "reset_times";

		/// <summary>
		/// Checked by every LogEvent overload and SetUserProperty; unless it holds Available, those
		/// calls send nothing.
		/// </summary>
		private DependencyStatus mDependencyStatus;

		/// <summary>
		/// Makes initialize run its body once, so the dispatcher listeners are not added twice.
		/// </summary>
		private bool mInitialized;

		/// <summary>
		/// Milestone stages that produce a pass_stage event: every 10 up to 200, every 20 up to
		/// 400, then every 50 up to 1000. Stages in between are never logged.
		/// </summary>
		private List<int> stagesNeedToLog = new List<int>
		{
			10, 20, 30, 40, 50, 60, 70, 80, 90, 100,
			110, 120, 130, 140, 150, 160, 170, 180, 190, 200,
			220, 240, 260, 280, 300, 320, 340, 360, 380, 400,
			450, 500, 550, 600, 650, 700, 750, 800, 850, 900,
			950, 1000
		};

		/// <summary>
		/// Looked up from RGame on each access, so it always reflects the game's current
		/// dispatcher.
		/// </summary>
		private EventDispatcher eventDispatcher
		{
			get
			{
				return RGame.getInstance().getEventDispatcher();
			}
		}

		/// <summary>
		/// Sends the check-in count and the stage worked out from the current wave, formatted like
		/// "day: 5, stage: 42", as one string parameter of quit_game.
		/// </summary>
		public void OnApplicationQuit()
		{
			int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
			int stage = LogicGeneral.calcStage(currentWave);
			int dailyCheckinCount = GameData.getInstance().getPlayTrackingGroup().dailyCheckinCount;
			string pParameterValue = string.Format("day: {0}, stage: {1}", dailyCheckinCount, stage);
			LogEvent("quit_game", new Parameter("quit_game_data", pParameterValue));
		}

		public void initialize()
		{
			if (!mInitialized)
			{
				this.mInitialized = true;
                // Collection is enabled before the first event so that the login event below can
                // be recorded.
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
				LogEvent(FirebaseAnalytics.EventLogin);
				SetUserProperty("player_state", "release");
				// Both handlers stay subscribed until Dispose removes them.
				eventDispatcher.addListener<StageChangeEvent>(onStageChanged);
				eventDispatcher.addListener<UnlockNewCharactersEvent>(onUnlocdkNewCharacter);
			}
		}

		private void onUnlocdkNewCharacter(UnlockNewCharactersEvent e)
		{
			if (this == null)
			{
				return;
			}
			LogEvent("unlock_hero", new Parameter("hero_name", e.newCharacter.getName()));
		}

		/// <summary>
		/// The event carries the stage just entered, so the stage passed is currentStage - 1. For
		/// example, currentStage 21 means stage 20 was passed; 20 is in the list, so the key is
		/// "pass_stage20".
		/// </summary>
		private void onStageChanged(StageChangeEvent e)
		{
			if (this == null || !stagesNeedToLog.Contains(e.currentStage - 1))
			{
				return;
			}
			string pKey = string.Format("pass_stage{0}", e.currentStage - 1);
			// The saved flag stops the same milestone from being logged again when the stage is
			// re-entered, for example after a reset, until ResetDailyLogStages clears it.
			if (!IsSaved(pKey))
			{
				LogEvent("pass_stage", new Parameter("stage", (e.currentStage - 1).ToString()));
				Save(pKey);
			}
		}

		public void PrepareEvents()
		{
		}

		/// <summary>
		/// Each overload below passes straight through to the matching FirebaseAnalytics.LogEvent
		/// overload, and only when the dependency status is Available; otherwise the event is
		/// dropped.
		/// </summary>
		public void LogEvent(string name, string parameterName, string parameterValue)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
			}
		}

		public void LogEvent(string name, string parameterName, double parameterValue)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
			}
		}

		public void LogEvent(string name, params Parameter[] parameters)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name, parameters);
			}
		}

		public void LogEvent(string name)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name);
			}
		}

		public void LogEvent(string name, string parameterName, int parameterValue)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
			}
		}

		public void LogEvent(string name, string parameterName, long parameterValue)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
			}
		}

		public void SetUserProperty(string name, string property)
		{
			if (mDependencyStatus == DependencyStatus.Available)
			{
				FirebaseAnalytics.SetUserProperty(name, property);
			}
		}

		/// <summary>
		/// Sets every milestone flag back to "false", so each milestone can be logged once more.
		/// PlayerPrefs.Save writes the change to disk straight away.
		/// </summary>
		public void ResetDailyLogStages()
		{
			foreach (int stage in stagesNeedToLog)
			{
				Reset(string.Format("pass_stage{0}", stage));
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reward types 2, 11 and 15 all count as gold. Type 14 logs only for id 0 or id 2, and any
		/// other type or id logs nothing.
		/// </summary>
		public void LogCourierRewardShow(int pRewardType, int pRewardId)
		{
			switch (pRewardType)
			{
			case 2:
			case 11:
			case 15:
				// Goes through the shared RFirebaseManager.analytics instance rather than this
				// one, so it depends on that static being assigned.
				RFirebaseManager.analytics.LogEvent("chicken_show_ads_gold");
				break;
			case 1:
				RFirebaseManager.analytics.LogEvent("chicken_show_ads_gem");
				break;
			case 3:
				RFirebaseManager.analytics.LogEvent("chicken_show_ads_item");
				break;
			case 14:
				if (pRewardId == 0)
				{
					RFirebaseManager.analytics.LogEvent("chicken_show_ads_fastforward");
				}
				else if (pRewardId == 2)
				{
					RFirebaseManager.analytics.LogEvent("chicken_show_ads_attack_up");
				}
				break;
			}
		}

		/// <summary>
		/// Uses the same type and id mapping as LogCourierRewardShow, but records the reward as
		/// collected after the video rather than shown.
		/// </summary>
		public void LogCourierRewardGet(int pRewardType, int pRewardId)
		{
			switch (pRewardType)
			{
			case 2:
			case 11:
			case 15:
				RFirebaseManager.analytics.LogEvent("chicken_reward_gold_video");
				break;
			case 1:
				RFirebaseManager.analytics.LogEvent("chicken_reward_gem_video");
				break;
			case 3:
				RFirebaseManager.analytics.LogEvent("chicken_reward_item_video");
				break;
			case 14:
				if (pRewardId == 0)
				{
					RFirebaseManager.analytics.LogEvent("chicken_watch_ads_fastforward");
				}
				else if (pRewardId == 2)
				{
					RFirebaseManager.analytics.LogEvent("chicken_watch_ads_attack_up");
				}
				break;
			}
		}

		private bool IsSaved(string pKey)
		{
			// A key that was never written reads as false, so a milestone with no flag counts as
			// not yet logged.
			return PrimitiveSaver.loadBool(pKey, false);
		}

		private void Save(string pKey)
		{
			// The flag is stored as the string "true", which loadBool reads back as set.
			PrimitiveSaver.save(pKey, "true");
		}

		private void Reset(string pKey)
		{
			// Only keys that already exist are written, so a reset does not create entries for
			// milestones that were never reached.
			if (PrimitiveSaver.hasKey(pKey))
			{
				PrimitiveSaver.save(pKey, "false");
			}
		}

		/// <summary>
		/// Unsubscribes the same two handlers that initialize added, so the dispatcher no longer
		/// calls into this object.
		/// </summary>
		public void Dispose()
		{
			if (eventDispatcher != null)
			{
				eventDispatcher.removeListener<StageChangeEvent>(onStageChanged);
				eventDispatcher.removeListener<UnlockNewCharactersEvent>(onUnlocdkNewCharacter);
			}
		}
	}
}
