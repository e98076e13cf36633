/*
 * Backs up the player's save to Firebase Realtime Database under data/users/<encoded id>, which
 * has three children: gameData, compareData and username. compareData holds a JSON progress
 * summary, BaseCompareData, which is read once and cached in mLastBackUpInfo. Before uploading,
 * writeGameData asks CompareDataToSave whether the local progress beats that summary in any field.
 * CompareDataToLoad does the reverse check to decide whether the cloud copy should replace the
 * local one. Every read and write is asynchronous, and results are returned through UnityAction
 * callbacks.
 */
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
	[System.Serializable]
	public class RFirebaseDatabase : System.IDisposable
	{
		/// <summary>
		/// Progress summary stored as JSON under compareData. JsonUtility writes and reads its
		/// public fields.
		/// </summary>
		[System.Serializable]
		public class BaseCompareData
		{
			public string lastTimeSync;

			public int highestStage;

			public int resetTime;

			public float totalInvestValue;

			public int currentStage;
		}

		/// <summary>
		/// Holds the database references for one user. When available is false, the references stay
		/// null and reads return an empty string.
		/// </summary>
		[System.Serializable]
		public class UserData
		{
			public string id;

			public DatabaseReference gameData;

			public DatabaseReference compareData;

			public DatabaseReference username;

			public bool available;

			public UnityAction<bool> onFinished;

			public bool lastReadFailed;

			public UserData(string pId)
			{
				if (!string.IsNullOrEmpty(pId))
				{
					id = pId;
					// Dots in the id become commas because Realtime Database keys cannot contain
					// '.'.
					DatabaseReference child = FirebaseDatabase.DefaultInstance.GetReference("data").Child("users").Child(RFirebaseDatabase.EncodeString(pId));
					compareData = child.Child("compareData");
					gameData = child.Child("gameData");
					username = child.Child("username");
					available = true;
				}
				else
				{
					Debug.LogWarning("Cannot sync data because user ID is null");
					available = false;
				}
			}

			/// <summary>
			/// The callback gets an empty string when the read fails or the node holds no value.
			/// lastReadFailed lets callers tell these two cases apart. The callback runs from the
			/// task continuation, after this method has returned.
			/// </summary>
			public void getChildData(DatabaseReference pData, UnityAction<string> pOnFinished)
			{
				if (available)
				{
					pData.GetValueAsync().ContinueWith(delegate(Task<DataSnapshot> task)
					{
						string obj = string.Empty;
						lastReadFailed = !task.IsCompleted || task.IsFaulted || task.IsCanceled;
						if (!lastReadFailed && task.Result.Value != null)
						{
							obj = task.Result.Value.ToString();
						}
						if (pOnFinished != null)
						{
							pOnFinished(obj);
						}
						FreeData.downloadDataCount++;
					});
					if (RFirebaseManager.analytics != null)
					{
						// Logged when the request is sent, not when it finishes; downloadDataCount
						// above counts completed reads.
						RFirebaseManager.analytics.LogEvent("download_data");
					}
				}
				else if (pOnFinished != null)
				{
					pOnFinished(string.Empty);
				}
			}

			public void getGameData(UnityAction<string> pOnFinished)
			{
				getChildData(gameData, delegate(string data)
				{
					pOnFinished(data);
				});
			}

			public void getBackUpInfo(UnityAction<string> pOnFinished)
			{
				getChildData(compareData, delegate(string data)
				{
					pOnFinished(data);
				});
			}
		}

		public const string GAMEDATA = "gameData";

		public const string COMPARITION = "compareData";

		public const string USERNAME = "username";

		/// <summary>
		/// Cached server summary. It is null until one is downloaded, and it is replaced after each
		/// successful gameData upload.
		/// </summary>
		private BaseCompareData mLastBackUpInfo;

		private UserData mBackupData;

		private bool mInitialized;

		/// <summary>
		/// Counts uploads that passed every check and were started; it is not tied to whether they
		/// succeeded.
		/// </summary>
		public static int count;

		public void initialize()
		{
			if (!mInitialized)
			{
				mBackupData = new UserData(Temp.loggedPlayServiceUserId);
				mInitialized = true;
			}
		}

		/// <summary>
		/// Reports false when not initialized or not logged in. It uploads only when
		/// CompareDataToSave allows it and the server time is known.
		/// </summary>
		public void writeGameData(string pGameData, int pHighestStage, int pResetTime, float pTotalInvest, int pCurrentStage, UnityAction<bool> pOnFinished)
		{
			if (!mInitialized || !Temp.loggedFirebaseData)
			{
				if (pOnFinished != null)
				{
					pOnFinished(false);
				}
				return;
			}
			if (!mBackupData.available)
			{
				// A user who had no id earlier may have logged in since, so the references are
				// rebuilt before trying again.
				mBackupData = new UserData(Temp.loggedPlayServiceUserId);
			}
			// The server time is taken before the asynchronous comparison starts; with no value,
			// the upload is refused.
			System.DateTime? severTime = RServer.getCurrentTime();
			if (mBackupData.available)
			{
				CompareDataToSave(pHighestStage, pTotalInvest, pResetTime, pCurrentStage, delegate(bool result)
				{
					if (result)
					{
						if (severTime.HasValue)
						{
							count++;
							BaseCompareData baseCompareData = new BaseCompareData();
							baseCompareData.highestStage = pHighestStage;
							baseCompareData.totalInvestValue = pTotalInvest;
							baseCompareData.resetTime = pResetTime;
							baseCompareData.currentStage = pCurrentStage;
							baseCompareData.lastTimeSync = ((!severTime.HasValue) ? System.DateTime.Now.ToString() : severTime.Value.ToString());
							// Only this write decides the callback result and updates the cache.
							// The username and compareData writes below are started without
							// waiting for them.
							mBackupData.gameData.SetValueAsync(pGameData).ContinueWith(delegate(Task task)
							{
								bool succeeded = task.IsCompleted && !task.IsFaulted && !task.IsCanceled;
								if (succeeded)
								{
									mLastBackUpInfo = baseCompareData;
								}
								if (pOnFinished != null)
								{
									pOnFinished(succeeded);
								}
							});
							mBackupData.username.SetValueAsync(Temp.loggedPlayServiceUserName);
							mBackupData.compareData.SetValueAsync(JsonUtility.ToJson(baseCompareData));
							FreeData.uploadDataCount++;
							if (RFirebaseManager.analytics != null)
							{
								RFirebaseManager.analytics.LogEvent("upload_data");
							}
						}
						else if (pOnFinished != null)
						{
							pOnFinished(false);
						}
					}
					else if (pOnFinished != null)
					{
						pOnFinished(false);
					}
				});
			}
			else if (pOnFinished != null)
			{
				pOnFinished(false);
			}
		}

		public void deleteGameData()
		{
			if (mInitialized)
			{
				if (!mBackupData.available)
				{
					mBackupData = new UserData(Temp.loggedPlayServiceUserId);
				}
				if (mBackupData.available)
				{
					mBackupData.gameData.RemoveValueAsync();
				}
			}
		}

		public bool isInitialized()
		{
			return mInitialized;
		}

		public BaseCompareData getLackBackUpInfo()
		{
			return mLastBackUpInfo;
		}

		public void Dispose()
		{
		}

		public UserData getBackUpData()
		{
			return mBackupData;
		}

		/// <summary>
		/// Answers false when there is no user id, or when the summary could not be read.
		/// </summary>
		public void CompareDataToSave(int pHighestStage, float pTotalInvest, int pResetTime, int pCurrentStage, UnityAction<bool> pCanSaveNow)
		{
			if (string.IsNullOrEmpty(Temp.loggedPlayServiceUserId))
			{
				pCanSaveNow(false);
				return;
			}
			GetComparitionData(delegate(bool pFound)
			{
				// The upload is refused when the read failed and nothing was found. An empty but
				// readable backup leaves the cache null, and CompareDataLcToSv then allows the
				// upload.
				pCanSaveNow((pFound || !mBackupData.lastReadFailed) && CompareDataLcToSv(pHighestStage, pTotalInvest, pResetTime, pCurrentStage));
			});
		}

		/// <summary>
		/// Allows the upload if any local value is strictly greater than the cached one. With
		/// cached invest 500, resets 3, highest 40, current 35 and local values 500, 3, 40, 36, the
		/// current stage wins and the result is true. Equal values everywhere give false.
		/// </summary>
		public bool CompareDataLcToSv(int pHighestStage, float pTotalInvest, int pResetTime, int pCurrentStage)
		{
			bool result = false;
			if (mLastBackUpInfo == null)
			{
				result = true;
			}
			else if (pTotalInvest > mLastBackUpInfo.totalInvestValue)
			{
				result = true;
			}
			else if (pResetTime > mLastBackUpInfo.resetTime)
			{
				result = true;
			}
			else if (pHighestStage > mLastBackUpInfo.highestStage)
			{
				result = true;
			}
			else if (pCurrentStage > mLastBackUpInfo.currentStage)
			{
				result = true;
			}
			return result;
		}

		public void CompareDataToLoad(int pHighestStage, float pTotalInvest, int pResetTime, int pCurrentStage, UnityAction<bool> pCanImportNow)
		{
			// When the logged-in account differs from the last one recorded, the cloud copy is
			// imported straight away without reading the summary. An empty id returns without
			// calling back.
			if (FreeData.lastPlayServiceUserId != Temp.loggedPlayServiceUserId && !string.IsNullOrEmpty(Temp.loggedPlayServiceUserId))
			{
				if (pCanImportNow != null)
				{
					pCanImportNow(true);
				}
			}
			else
			{
				if (string.IsNullOrEmpty(Temp.loggedPlayServiceUserId))
				{
					return;
				}
				GetComparitionData(delegate
				{
					bool obj = CompareDataSvToLc(pHighestStage, pTotalInvest, pResetTime, pCurrentStage);
					if (pCanImportNow != null)
					{
						pCanImportNow(obj);
					}
				});
			}
		}

		/// <summary>
		/// The mirror image of CompareDataLcToSv: import if any local value is strictly below the
		/// server's. With no summary cached, the answer is always false.
		/// </summary>
		private bool CompareDataSvToLc(int pHighestStage, float pTotalInvest, int pResetTime, int pCurrentStage)
		{
			bool result = false;
			if (mLastBackUpInfo == null)
			{
				result = false;
			}
			else if (pTotalInvest < mLastBackUpInfo.totalInvestValue)
			{
				result = true;
			}
			else if (pResetTime < mLastBackUpInfo.resetTime)
			{
				result = true;
			}
			else if (pHighestStage < mLastBackUpInfo.highestStage)
			{
				result = true;
			}
			else if (pCurrentStage < mLastBackUpInfo.currentStage)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Downloads the summary only while none is cached, and reuses it after that. With no
		/// backup, the cache stays null, so uploads are allowed and imports refused; a failed read is
		/// marked in lastReadFailed.
		/// </summary>
		public void GetComparitionData(UnityAction<bool> pOnFinish)
		{
			if (mLastBackUpInfo == null)
			{
				mBackupData.getBackUpInfo(delegate(string pData)
				{
					if (!string.IsNullOrEmpty(pData))
					{
						mLastBackUpInfo = JsonUtility.FromJson<BaseCompareData>(pData);
						// The raw JSON is also kept in FreeData.lastBackUp, apart from the parsed
						// cache.
						FreeData.lastBackUp = pData;
						if (pOnFinish != null)
						{
							pOnFinish(true);
						}
					}
					else if (pOnFinish != null)
					{
						pOnFinish(false);
					}
				});
			}
			else if (pOnFinish != null)
			{
				pOnFinish(true);
			}
		}

		/// <summary>
		/// Applied to the user id before it is used as a path key; DecodeString maps commas back to
		/// dots.
		/// </summary>
		public static string EncodeString(string pStr)
		{
			return pStr.Replace(".", ",");
		}

		public static string DecodeString(string pStr)
		{
			return pStr.Replace(",", ".");
		}
	}
}
