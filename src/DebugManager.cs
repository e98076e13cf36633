/*
 * Holds references to a debug panel, wave and day-timer labels, an FPS display object and a set of
 * cheat buttons and toggles, exposed through a static instance accessor. When Start runs, the
 * manager destroys its own GameObject. The skip-day handler reaches the daily timer through
 * GameData's play-tracking group and restarts it.
 */
using UnityEngine.UI;
using UnityEngine;

namespace IdleDefense
{
    public class DebugManager : MonoBehaviour
    {
        private static DebugManager mInstance;

        /// <summary>
        /// Returns mInstance as stored; the getter neither searches the scene nor creates a
        /// manager.
        /// </summary>
        public static DebugManager instance
        {
            get
            {
                return mInstance;
            }
        }
        public GameObject debugUI;

        public Toggle toggleShowDebug;
        public Text waveCurrent;
        public Text waveCoolDown;

        public Text txtRemainSecondsOfDay;

        public GameObject fpsDisplay;

        public int skipStage;

        /// <summary>
        /// Header draws a '* Cheats' caption in the inspector above the cheat buttons and toggles
        /// that follow.
        /// </summary>
        [Header("* Cheats")]
        public Button btnCheat_1mGold;
        public Button btnCheat_1kGem;
        public Button btnCheat_1kRune;
        public Button btnCheat_1kCrytal;
        public Button btnCheat_SkipStage;
        public Button btnCheat_UnlockAllAllies;
        public Button btnCheat_CollectableAll;
        public Button btnCheat_LockAllAllies;
        public Button btnCheat_ResetAchs;
        public Button btnCheat_ResetMilestone;
        public Button btnCheat_ResetDailyQ;
        public Button btnCheat_UnlockAllItems;
        public Button btnCheat_ResetFreeSpin;
        public Button btnCheat_ResetObjectives;
        public Button btnTest_SkipDayTime;
        public Button btnCheat_AddTickets;
        public Button btnCheat_ResetStarterPack;
        public Button btnCheat_ResetStarterPackTime;

        public Toggle chkCheat_AutoSkill;
        public Toggle chkCheat_X2Speed;
        public Toggle chkCheat_AutoCatchChicken;
        public Toggle chkCheat_AutoWatchAds;
        public Toggle chkCheat_60sPerDay;
        private GameManager mGameManager;

        /// <summary>
        /// One cached one-second WaitForSeconds; yielding a shared instance avoids allocating a new
        /// wait object on each yield.
        /// </summary>
        private WaitForSeconds mDelayUpdate = new WaitForSeconds(1f);
        private void OnEnable()
        {
        }

        void Start()
        {
            // Destroy on gameObject removes this manager, every other component on its object and
            // any child objects at the end of the current frame.
            Destroy(gameObject);
        }

        void OnDestroy()
        {
        }

        private void btnTest_SkipDayTime_Pressed()
        {
            // The daily timer is reached only through the GameData singleton and its play-tracking
            // group, and start receives 60 on every press.
            PlayTrackingGroup vTrackingGroup = GameData.getInstance().getPlayTrackingGroup();
            vTrackingGroup.getDailyTimerTask().start(60);
        }

        public void onClickPause()
        {

        }

        private void btnCheat_10mGold_Pressed()
        {
        }

        private void btnCheat_1kGem_Pressed()
        {
        }

        private void btnCheat_1kRune_Pressed()
        {
        }

        private void btnCheat_SkipStage_Pressed()
        {
        }

        private void btnCheat_UnlockAllAllies_Pressed()
        {
        }

        private void btnCheat_CollectableAll_Pressed()
        {
        }

        private void btnChest_LockAllAllies_Pressed()
        {
        }

        private void btnCheat_UnclaimMilestone_Pressed()
        {
        }
        private void btnCheat_UnclaimDailyQ_Pressed()
        {
        }
        private void btnCheat_UnclaimAchs_Pressed()
        {
        }

        private void btnCheat_UnlockAllItems_Pressed()
        {
        }

        private void btnCheat_ResetFreeSpin_Pressed()
        {
        }

        private void btnCheat_ResetObjectives_Pressed()
        {

        }

        private void LoadCurrentScene()
        {
        }

        public void updateWaveInfo(string pInfo)
        {
        }

        private void btnCheat_AddTickets_Pressed()
        {
        }

        private void btnCheat_ResetStarterPack_Pressed()
        {
        }

        private void btnCheat_ResetStarterPackTime_Pressed()
        {
        }

        private void btnCheat_Crytal_Pressed()
        {
        }
    }
}
