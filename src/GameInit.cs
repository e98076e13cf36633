/************
 * THIS IS THE BASE FOR ALL OTHER INSTANCE, ALL OTHER SINGLETONS MUST BE INITIALIZED HERE
 ************/

using UnityEngine;
using System.Collections;
using ralderix;
using UnityEngine.Advertisements;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// Persistent singleton that builds the game's core services once and signs in to the platform
    /// game service and then Firebase. It also saves data on pause and when it is destroyed.
    /// </summary>
    public class GameInit : MonoBehaviour
    {
        private static GameInit mInstance;
        private bool mInitGameCore = false;

        public static GameInit instance {
			get {
				return mInstance;
			}
		}

        /// <summary>
        /// Keeps the first instance across scene loads; any later copy destroys itself so the core
        /// is built from one object only.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(this.gameObject);
				return;
            }
        }

        private void Start()
        {
            // When no loading scene exists, initialization starts here; otherwise init waits for
            // an explicit call.
            if (LoadingScene.instance == null)
            {
                init();
            }
        }

        void OnDestroy()
        {
            // Only the live singleton saves; copies destroyed in Awake skip this, and game data is
            // saved only if it was created.
            if (mInstance == this)
            {
                var gameData = GameData.getInstance();
                if (gameData != null)
                {
                    gameData.save();
                }
				FreeSaver.instance.save();
            }
        }

        void OnApplicationPause(bool pause)
        {
            FreeSaver.instance.save();
        }

        /// <summary>
        /// May run more than once: the core is built only on the first call, while the payment
        /// check, sign-in and loading-scene steps run on every call.
        /// </summary>
        public void init()
        {
            Time.timeScale = 1;
            initGameCore();
            // GameScene drops the payment instance when it is destroyed, so it is made again on
            // every init, including the one after a cloud restore.
            if (GamePayment.getInstance() == null)
            {
                GamePayment.newInstance();
            }
            if (LoadingScene.instance != null)
            {
                // The loading screen stays in its waiting state until both sign-in steps finish;
                // it is then told to load.
                LoadingScene.instance.waitForConnection(true);
            }
            StartCoroutine(iEWaitForSyncServices(
                () =>
                {
                    if (LoadingScene.instance != null)
                    {
                        LoadingScene.instance.waitForConnection(false);
                        LoadingScene.instance.load();
                    }
                }));
        }

        private void initGameCore()
        {
            if (mInitGameCore)
            {
                return;
            }
            // The flag is set before anything is built, so any repeated call returns at once.
            mInitGameCore = true;
            Application.targetFrameRate = 60;
            RGame.newInstance();
            RLog.setEnable(GameConfig.isLogEnable());
            Lang.load(ParserUtils.getTextContent("Data/lang", true));
            // Order matters: the saver and game data are created and the version record is loaded,
            // and if it marks stored data as stale the save is wiped before gameData.load reads
            // it.
            var dataSaver = OneKeyDataSaver.create("gD", PrefFileData.create());
            var gameData = GameData.newInstance("g0", dataSaver);
            VersionManager version = gameData.getVersionManager();
            version.load();
            if (version.isSaveDataNeedToBeCleared())
            {
                dataSaver.clearData();
                version.recordVersion();
            }
            gameData.load();
            gameData.postLoad();
            AdManager.newInstance();
            SoundManager.newInstance(gameObject).setSoundEnable(FreeData.enableSFX).setMusicEnable(FreeData.enableMusic);
            CoroutineUtil.init();
            FreeSaver.NewInstance();
            // The Firebase component is added only when no instance exists yet.
            if (RFirebaseManager.instance == null)
            {
                gameObject.AddComponent<RFirebaseManager>();
            }
        }

        private IEnumerator iEWaitForSyncServices(UnityAction pOnFinished)
        {
            // Game-service sign-in finishes before the Firebase step, which relies on the
            // logged-in flag and user id it sets.
            yield return StartCoroutine(iELoginGameSevice());
            yield return StartCoroutine(iELoginFirebase());
            if (pOnFinished != null)
            {
                pOnFinished();
            }
        }

        private IEnumerator iELoginGameSevice()
        {
            bool waitSync = false;
            // On Android the coroutine waits only when it creates the manager with auto sign-in
            // on; the login callback then clears the wait.
            if (Application.platform == RuntimePlatform.Android)
            {
                waitSync = true;
                if (GPlayManager.getInstance() == null)
                {
                    GPlayManager.newInstance();
                    if (GameData.getInstance().getGamePlayGroup().isAutoSignedInWhenStartingGame())
                    {
                        // continue to sign in
                        GPlayManager.getInstance().signIn(false);
                        GPlayManager.onLogin += delegate(bool success)
                        {
                            Temp.loggedGameService = success;
                            waitSync = false;
                        };
                    }
                    else
                    {
                        if (GPlayManager.getInstance().isSignIn() || GPlayManager.getInstance().isAuthenticated())
                        {
                            Temp.loggedGameService = true;
                        }
                        else
                        {
                            Temp.loggedGameService = false;
                        }
                        waitSync = false;
                    }
                    // An already signed-in or authenticated session ends the wait at once, without
                    // waiting for the callback.
                    if (GPlayManager.getInstance().isSignIn() || GPlayManager.getInstance().isAuthenticated())
                    {
                        Temp.loggedGameService = true;
                        waitSync = false;
                    }
                }
                else
                {
                    // ignore the time for waiting
                    waitSync = false;
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // The editor reports a signed-in session that uses the test user id as both id and
                // name.
                Temp.loggedGameService = true;
                Temp.loggedPlayServiceUserId = FreeData.testUserId;
                Temp.loggedPlayServiceUserName = FreeData.testUserId;
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Temp.loggedGameService = false;
                GPlayManager.newInstance();
                GPlayManager.getInstance().signIn(true);
            }
            // Paths that never set waitSync pass this at once.
            yield return new WaitUntil(() => { return !waitSync; });
            RServer.loginToRalderixServer(null);
        }

        private IEnumerator iELoginFirebase()
        {
            // Firebase work happens only after a game-service sign-in.
            if (Temp.loggedGameService)
            {
                var gameData = GameData.getInstance();
                OneKeyDataSaver saver = gameData.getDataSaver() as OneKeyDataSaver;
                // Cloud data is fetched when nothing is saved locally or the save belongs to
                // another user id; otherwise only comparison data is requested.
                var savedData = saver.getFullDataContent();
                // check if we need to get data from firebase
                if (string.IsNullOrEmpty(savedData) || FreeData.lastPlayServiceUserId != Temp.loggedPlayServiceUserId)
                {
                    // this is the condition for waiting for the result
					bool waitSync = true;

					// Set on timeout; once true, late Firebase callbacks return early and cannot
					// change loadData or the wait.
					var canceled = false;

					string loadData = null;

                    if (LoadingScene.instance != null)
                    {
                        LoadingScene.instance.showCheckingDataText();
                    }
                    // try to login to firebase
                    RFirebaseManager.instance.initialize((result) =>
                    {
						if (canceled)
						{
							return;
						}
                        if (result)
                        {
                            // try to get time compare
                            RFirebaseManager.database.GetComparitionData((sucess) =>
                            {
                                // logged in with or without a summary: a first backup is allowed
                                Temp.loggedFirebaseData = true;
                            });

                            // get latest data
                            RFirebaseManager.database.getBackUpData().getGameData((data) =>
							{
								if (canceled)
								{
									return;
								}
                                loadData = data;
                                waitSync = false;
                            });
                        }
                        else
                        {
                            // A failed initialize ends the wait with no data.
                            waitSync = false;
                        }
                    });

					// A 15-second timer: if the wait is still pending when onDone runs, the
					// attempt is marked canceled, the Firebase data flag is cleared and the wait
					// is released.
					var waitCoroutine = new CustomWait();
					waitCoroutine.breakCondition = () => { return !waitSync; };
					waitCoroutine.onBreak = () => { };
					waitCoroutine.onDone = () => {
						if (waitSync && !canceled)
						{
							Temp.loggedFirebaseData = false;
							canceled = true;
							waitSync = false;
						}
					};
					waitCoroutine.time = 15f;
					waitCoroutine.Run();

                    // wait for the result
                    yield return new WaitUntil(() => { return !waitSync; });

					if (canceled)
					{
						if (LoadingScene.instance != null)
						{
							LoadingScene.instance.showTimeOutText();
						}
						// After a timeout a message is shown and the coroutine pauses 1.5 seconds,
						// then continues with the local data.
						yield return new WaitForSeconds(1.5f);
					}

                    // Only data that arrived before the timeout replaces the local save; an empty
                    // result leaves the local data in place.
                    if (!canceled && !string.IsNullOrEmpty(loadData))
                    {
						// save last user id of the save data
                        FreeData.lastPlayServiceUserId = Temp.loggedPlayServiceUserId;

                        // save the data
                        var _gameData = GameData.getInstance();
                        // The downloaded text is written, re-read into the saver, then loaded and
                        // post-loaded into game data, the same pair of steps as at startup.
                        saver.saveTextContent(loadData);
                        saver.loadTextContent();
                        _gameData.load();
                        _gameData.postLoad();
                    }
                }
                else // check data for comparation
                {
                    // Same user with local data: Firebase is still initialized and comparison data
                    // requested, but nothing is downloaded or awaited.
                    RFirebaseManager.instance.initialize((result) =>
                    {
                        if (result)
                        {
                            // try to get time compare
                            RFirebaseManager.database.GetComparitionData((sucess) =>
                            {
                                Temp.loggedFirebaseData = true;
                            });
                        }
                    });
                }
            }
        }
    }
}
