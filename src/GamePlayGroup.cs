/*
 * Stores per-player game progress as child data of one group: five ally slots, the current wave,
 * silo level, reset count, unlocked worlds, highest stage and a sign-in prompt state. Two gold
 * timestamps, one local in milliseconds and one server in seconds, are written by
 * onGoldReceivedInBattle and read back by getOfflineSeconds to measure time away. onReachWave maps
 * a wave to a world pair and can raise the unlocked world count, and load removes duplicate ally
 * ids after the base data is read.
 */
namespace IdleDefense {
	using ralderix;

	using System.Collections.Generic;
	using UnityEngine;
	
	public class GamePlayGroup : DataGroup{
		public const int LOGIN_STATE_NA = 0;
		public const int LOGIN_STATE_SIGNED_IN = 1;
		public const int LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT = 2;
		const int ID_EQUIP_ALLIES = 0;
		const int ID_CURRENT_WAVE = 1;
		const int ID_MS_GOLD_IN_BATTLE = 2;
		const int ID_SILO_LEVEL = 3;
		const int ID_RESET_TIME = 4;
		const int ID_SERVER_SECOND_GOLD_IN_BATTLE = 5;
		const int ID_TOTAL_WORLD_UNLOCKED = 7;
		const int ID_WORLD_DEVIATION = 8;
		const int ID_HIGHEST_STAGE = 9;
		const int ID_HIGHEST_STAGE_POSTED = 11;
		
		const int ID_LOGIN_PROMPT_STATE = 12;

		IntArrayString mEquippedAllies;
		IntegerData mCurrentWave;
		LongData mLastLocalMsGoldReceivedInBattle;
		IntegerData mSiloLevel;
		IntegerData mResetTime;
		LongData mLastServerSecondGoldReceivedInBattle;
		IntegerData mTotalWorldUnlocked;
		IntegerData mWorldDeviation;
		IntegerData mHighestStage;
		IntegerData mHighestStagePosted;
		IntegerData mPlayServicesLoginPromptStatus;

		public GamePlayGroup(int pId):base(pId) {
			// Five slots are appended with -1, which the getters treat as an empty slot.
			mEquippedAllies = addData(IntArrayString.create(ID_EQUIP_ALLIES, -1));
			for (int i = 0; i < 5; i++) mEquippedAllies.addValue(-1);
			mCurrentWave = addData(IntegerData.create(ID_CURRENT_WAVE,1));
			mLastLocalMsGoldReceivedInBattle = addData(LongData.create(ID_MS_GOLD_IN_BATTLE));
			mSiloLevel = addData(IntegerData.create(ID_SILO_LEVEL, 0));
			mResetTime = addData(IntegerData.create(ID_RESET_TIME, 0));
			mLastServerSecondGoldReceivedInBattle = addData(LongData.create(ID_SERVER_SECOND_GOLD_IN_BATTLE));
			mTotalWorldUnlocked = addData(IntegerData.create(ID_TOTAL_WORLD_UNLOCKED, 3));
			mWorldDeviation = addData(IntegerData.create(ID_WORLD_DEVIATION));
			mHighestStage = addData(IntegerData.create(ID_HIGHEST_STAGE, 0));
			mHighestStagePosted = addData(IntegerData.create(ID_HIGHEST_STAGE_POSTED, 0));
			
			mPlayServicesLoginPromptStatus = addData(IntegerData.create(ID_LOGIN_PROMPT_STATE, 0));
        }

		public IntArrayString getEquippedAllies() {
			return mEquippedAllies;
		}
		
		/// <summary>
		/// Returns the non-negative slot ids in ascending order, joined by ", ", e.g. slots
		/// [3,-1,1,-1,2] give "1, 2, 3"; all-empty slots give an empty string.
		/// </summary>
		public string getIdsEquippedAllies() {
			List<int> listOfId = new List<int>();

			for (int i = 0; i < getEquippedAllies().getTotalValues(); ++i) {
				if (getEquippedAllies().getValueAt(i) >= 0) listOfId.Add(getEquippedAllies().getValueAt(i));
			}

			// Swapping whenever the earlier-index value is smaller, over all pairs, leaves the
			// list ascending.
			for (int i = 0; i < listOfId.Count; ++i) {
				for (int j = 0; j < listOfId.Count; ++j) {
					if (listOfId[i] < listOfId[j]) {
						int temp = listOfId[i];
						listOfId[i] = listOfId[j];
						listOfId[j] = temp;
					}
				}
			}

			string ret = string.Empty;

			for (int i = 0; i < listOfId.Count; ++i) {
				if (i < listOfId.Count - 1) ret += listOfId[i].ToString() + ", ";
				else ret += listOfId[i].ToString();
			}

			return ret;
		}

        internal int getCurrentStage() {
			return LogicGeneral.calcStage(getCurrentWave());
        }

		public int getCurrentWave() {
			return mCurrentWave.getValue();
		}

		public GamePlayGroup setCurrentWave(int pWave) {
			mCurrentWave.setValue(pWave);
			return this;
		}

		public void setHighestStage(int pValue) {
			mHighestStage.setValue(pValue);
		}

		public int getHighestStage() {
			return mHighestStage.getValue();
		}

		public void setHighestStagePosted(int pValue) {
			mHighestStagePosted.setValue(pValue);
		}

		public int getHighestStagePosted() {
			return mHighestStagePosted.getValue();
		}

		public int getSiloLevel() {
			return mSiloLevel.getValue();
		}

		public void upgradeSilo() {
			mSiloLevel.addValue(1);
			mSiloLevel.save();
			return;
		}

		public int getResetTimes() {
			return mResetTime.getValue();
		}

		public void prestige() {
			mResetTime.addValue(1);
			mWorldDeviation.setValue(0);
		}

		/// <summary>
		/// Takes the larger of a local and a server elapsed time in seconds, or 0 when neither
		/// timestamp has been recorded.
		/// </summary>
		public long getOfflineSeconds() {
			TimeManager timeManager = RGame.getInstance().getTimeManager();
			long localMax = 0;
			{
				long lastTimeReceivedGold = mLastLocalMsGoldReceivedInBattle.getValue();
				if (lastTimeReceivedGold > 0) {
					long currentMs = timeManager.getMillisSinceBoot();
					// If the boot clock is not past the stored value, the whole current uptime is
					// used as the gap instead of a negative one.
					long deltaMs = currentMs > lastTimeReceivedGold ? currentMs - lastTimeReceivedGold : currentMs;
					localMax = deltaMs / 1000;
				}
			}

			long onlineSeconds = 0;
			{
				long lastServerSecondReceivedGold = mLastServerSecondGoldReceivedInBattle.getValue();
				if (lastServerSecondReceivedGold > 0) {
					long currentTime = timeManager.getCurrentServerSeconds();
					if (currentTime > 0) {
						onlineSeconds = currentTime - lastServerSecondReceivedGold;
						// Advancing the stored server time means a second call measures only from
						// this call, e.g. 300 seconds first, near 0 right after.
						mLastServerSecondGoldReceivedInBattle.setValue(currentTime);
						mLastServerSecondGoldReceivedInBattle.save();
					}
				}
			}

			if (localMax < onlineSeconds) localMax = onlineSeconds;

			return localMax;
		}

		public long getMaxOfflineSeconds() {
			// 28800 seconds is 8 hours.
			return 28800L;
		}

		int getTotalWorldUnlocked() {
			return mTotalWorldUnlocked.getValue();
		}

		public override void load() {
			base.load();

			safeCheckEquipInfo();
			printEquipInfo();
		}

		public void onGoldReceivedInBattle() {
			TimeManager timeManager = RGame.getInstance().getTimeManager();
			mLastLocalMsGoldReceivedInBattle.setValue(timeManager.getMillisSinceBoot());
			long currentTime = timeManager.getCurrentServerSeconds();
			if (currentTime > 0) {
				// A non-positive server time is treated as unavailable and leaves the last stored
				// server value in place.
				mLastServerSecondGoldReceivedInBattle.setValue(currentTime);
			}
			save();
		}

		/// <summary>
		/// Keeps the first occurrence of each id and sets later repeats to -1, e.g. [2,2,-1,2,5]
		/// becomes [2,-1,-1,-1,5].
		/// </summary>
		public void safeCheckEquipInfo() {
			int totalEquipSlots = mEquippedAllies.getTotalValues();

			for (int i = 0; i < totalEquipSlots; ++i) {
				int current = mEquippedAllies.getValueAt(i);
				for (int j = i + 1; j < totalEquipSlots; ++j) {
					if (mEquippedAllies.getValueAt(j) == current) mEquippedAllies.setValueAt(j, -1);
				}
			}
		}

		public void printEquipInfo() {
		}

		public Vector2 onReachWave(int pWave) {
			int pStage = LogicGeneral.calcStage(pWave);

			int minOuterWorld = 0;
			int outerWorlsDeviation = 0;

			// Stages 281 and up require 5 worlds with offset 14, stages 121 to 280 require 4 with
			// offset 6; lower stages require nothing.
			if (pStage >= 281) {
				minOuterWorld = 5;
				outerWorlsDeviation = 14;
			} else if (pStage >= 121) {
				minOuterWorld = 4;
				outerWorlsDeviation = 6;
			}

			// The world count only grows here; prestige zeroes the offset but leaves this count.
			if (minOuterWorld > getTotalWorldUnlocked()) {
				mWorldDeviation.setValue(outerWorlsDeviation);
				mTotalWorldUnlocked.setValue(minOuterWorld);
				save();
			}

			int totalWorldInUse = getTotalWorldUnlocked();
			int step = LogicGeneral.calcWorldStep(pWave) - mWorldDeviation.getValue();
			if (step < 0) step = 0;

			// With 4 worlds, step 6 gives worldId 2 and, since 6 % 8 is at least 4, a sub id of 7;
			// step 2 gives 2 and 2.
			int worldId = step % totalWorldInUse;

			//We alternate the world type after each block
			int worldSubId = (step % (totalWorldInUse * 2)) >= totalWorldInUse ? (worldId + 5) : worldId;

			return new Vector2(worldId, worldSubId);
		}

		public bool isAutoSignedInWhenStartingGame() {
			// Only an explicit sign-out after signing in stops auto sign-in; the initial state 0
			// still signs in.
			return mPlayServicesLoginPromptStatus.getValue() != LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT;
		}

		public void onSignedIn() {
			mPlayServicesLoginPromptStatus.setValue(LOGIN_STATE_SIGNED_IN);
			mPlayServicesLoginPromptStatus.save();
		}
		
		public void onSignedOut() {
			// Moves only from signed-in to signed-out, so a player who never signed in stays in
			// state 0.
			if (mPlayServicesLoginPromptStatus.getValue() == LOGIN_STATE_SIGNED_IN) mPlayServicesLoginPromptStatus.setValue(LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT);
			mPlayServicesLoginPromptStatus.save();
			return;
		}
	}
}
