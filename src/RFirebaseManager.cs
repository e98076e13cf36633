/*
 * Holds one scene-wide object that creates the Firebase auth, database and analytics wrappers,
 * starts them once Firebase reports its dependencies available, and saves game data through the
 * database wrapper. The static properties return null until Awake has set the instance. The
 * wrappers stay null until initialize runs, so saveGameData does nothing before then.
 * Initialization runs as a chain of task continuations: dependency check, then service setup, then
 * anonymous sign-in outside the editor. The caller's callback is invoked at the end of that chain.
 * OnDestroy disposes whichever wrappers exist.
 */
using UnityEngine;
using System.Collections;
using IdleDefense;
using Firebase;

namespace IdleDefense
{
    public class RFirebaseManager : MonoBehaviour
    {
        private static RFirebaseManager mInstance;

        private RFirebaseAnalytics mAnalytics;
        private RFirebaseDatabase mDatabase;
        private RFirebaseAuth mAuth;

        public static RFirebaseManager instance
        {
            get
            {
                return mInstance;
            }
        }

        public static RFirebaseAnalytics analytics
        {
            get
            {
                if (mInstance != null)
                {
                    return mInstance.mAnalytics;
                }
                return null;
            }

        }

        public static RFirebaseDatabase database
        {
            get
            {
                if (mInstance != null)
                {
                    return mInstance.mDatabase;
                }
                return null;
            }
        }

        public static RFirebaseAuth auth
        {
            get
            {
                if (mInstance != null)
                {
                    return mInstance.mAuth;
                }
                return null;
            }
        }

        private bool mReady = false;
        //time last data sent
        public float lastTimeSentData { get; private set; }
        private bool mInitialized;

        /// <summary>
        /// Keeps the first instance and destroys the whole GameObject of any later copy, returning
        /// early so the copy never touches lastTimeSentData.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null) //if not, set instance to this
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            lastTimeSentData = Time.time;
        }

        /// <summary>
        /// must check anonymously first then check for database service
        /// </summary>
        /// <param name="pOnfinished"></param>
        public void initialize(UnityEngine.Events.UnityAction<bool> pOnfinished)
        {
            mAuth = new RFirebaseAuth();
            mDatabase = new RFirebaseDatabase();
            mAnalytics = new RFirebaseAnalytics();

            // The callback receives false when dependencies are not available; services are then
            // never set up and isInitialized stays false.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                mReady = true;
                if (task.Result.Equals(DependencyStatus.Available))
                {
                    initServices(pOnfinished);
                }
                else
                {
                    if (pOnfinished != null)
                    {
                        pOnfinished.Invoke(false);
                    }
                }
            });
        }

        void initServices(UnityEngine.Events.UnityAction<bool> pOnfinished)
        {
            // In the Windows editor only the database is set up: analytics and auth are skipped
            // and the callback always gets true.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                mDatabase.initialize();
                mInitialized = true;
                if (pOnfinished != null)
                {
                    pOnfinished.Invoke(true);
                }
            }
            else
            {
                mAnalytics.initialize();
                mAuth.initialize();
                // The database is initialized and mInitialized set whether or not sign-in
                // succeeded; only the callback's argument reports a faulted or cancelled sign-in.
                mAuth.signinAnnonymously().ContinueWith(task =>
                {
                    mDatabase.initialize();
                    mInitialized = true;
                    if (pOnfinished != null)
                    {
                        pOnfinished.Invoke(!task.IsFaulted && !task.IsCanceled);
                    }
                });
            }
        }

        void OnDestroy()
        {
            if (mAuth != null)
            {
                mAuth.Dispose();
            }
            if (mAnalytics != null)
            {
                mAnalytics.Dispose();
            }
            if (mDatabase != null)
            {
                mDatabase.Dispose();
            }
        }

        public bool isInitialized()
        {
            return mInitialized;
        }

        void OnApplicationQuit()
        {
            if (analytics != null)
            {
                analytics.OnApplicationQuit();
            }
        }

        public void saveGameData(UnityEngine.Events.UnityAction<bool> pOnFinished = null)
        {
            if (database != null)
            {
                StartCoroutine(iESaveGameData(pOnFinished));
            }
        }

        /// <summary>
        /// Commits the saver, then sends the full data plus four summary figures and waits for the
        /// write callback before reading its result. lastTimeSentData is stamped at the start of
        /// the attempt, so a failed write still updates it.
        /// </summary>
        IEnumerator iESaveGameData(UnityEngine.Events.UnityAction<bool> pOnFinished = null)
        {
            lastTimeSentData = Time.time;
            GameData gameData = GameData.getInstance();
            // The game's data saver must be a ralderix.OneKeyDataSaver for this cast to give a
            // usable object.
            ralderix.OneKeyDataSaver saver = gameData.getDataSaver() as ralderix.OneKeyDataSaver;
            saver.commit();
            string dataContent = saver.getFullDataContent();
            int highestStage = gameData.getGamePlayGroup().getHighestStage();
            int resetTime = gameData.getGamePlayGroup().getResetTimes();
            float totalInvest = gameData.getPlayTrackingGroup().totalMoneyInvest;
            int currentStage = LogicGeneral.calcStage(gameData.getGamePlayGroup().getCurrentWave());

            // The write callback clears pWaiting, which ends the WaitUntil below; until that
            // callback runs, the coroutine stays suspended.
            bool pWaiting = true;
            bool result = false;
            database.writeGameData(dataContent, highestStage, resetTime, totalInvest, currentStage, (bool _result)=>
                {
                    pWaiting = false;
                    result = _result;
                });
            yield return new WaitUntil(() => !pWaiting);

            if (result)
            {
                // On success the current play-service user id and the database's backup info,
                // serialized to JSON, are stored in FreeData, the same JSON that
                // TestFirebaseDatabase reads back as BaseCompareData.
                FreeData.lastPlayServiceUserId = Temp.loggedPlayServiceUserId;
                FreeData.lastBackUp = JsonUtility.ToJson(database.getLackBackUpInfo());
                if (pOnFinished != null)
                {
                    pOnFinished.Invoke(true);
                }
            }
            else
            {
                if (pOnFinished != null)
                {
                    pOnFinished.Invoke(false);
                }
            }
        }
    }
}
