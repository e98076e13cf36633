using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Base of the game tests: starts the game as the start program does (its scenes, the player's
    /// tap on the loading screen) on a fresh engine and save folder. No game server runs here: the
    /// server address points at a closed port on this machine.
    /// </summary>
    public abstract class GameTest : TestWorld
    {
        protected GameTest()
        {
            resetSession();
            Application.platform = RuntimePlatform.LinuxPlayer;
            RServer.URL_MAIN = "http://127.0.0.1:9";
            Program.registerScenes();
        }

        /// <summary>
        /// The session state as a new process on a fresh device starts it: no server connection or
        /// time, no sign-in, no notification scheduled, the first start's intro still to play.
        /// </summary>
        private static void resetSession()
        {
            LocalNotification.ClearNotifications();
            typeof(IntroManager).GetField("mJustStartedGame", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            RServer.connected = false;
            RServer.severTime = null;
            typeof(RServer).GetField("isProcessing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Temp.loggedFirebaseData = Temp.loggedGameService = false;
            Temp.loggedPlayServiceUserId = Temp.loggedPlayServiceUserName = string.Empty;
        }

        /// <summary>
        /// Loads the first scene and runs frames until the battle is playing (false if it never is).
        /// </summary>
        protected static bool startGame(int pMaxFrames = 3000)
        {
            SceneManager.LoadScene("LoadingScene");
            for (int i = 0; i < pMaxFrames; i++)
            {
                step();
                if (LoadingScene.instance != null && LoadingScene.instance.btnTapAnyWhere.gameObject.activeSelf)
                {
                    LoadingScene.instance.btnTapAnyWhere.onClick.Invoke();
                }
                if (GameManager.instance != null && GameManager.instance.isGameState(GameState.PLAYING))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a new game as a player who has been through the first tutorials (intro, skill,
        /// upgrade), so game time runs: they are recorded before the tutorial manager launches them.
        /// </summary>
        protected static void startPastFirstTutorials()
        {
            Assert.True(startGame());
            GameData.getInstance().getTutGroup().setTutCompleted(TutGroup.TUT_INTRO).setTutCompleted(TutGroup.TUT_ACTIVE_SKILL).setTutCompleted(TutGroup.TUT_UPGRADE_HERO);
            step(5);
            Assert.False(TutorialManager.getInstance().isProcessing());
        }

        /// <summary>
        /// Runs frames until pCondition holds (false if it never does within pMaxFrames).
        /// </summary>
        protected static bool stepUntil(System.Func<bool> pCondition, int pMaxFrames = 3000)
        {
            for (int i = 0; i < pMaxFrames && !pCondition(); i++)
            {
                step();
            }
            return pCondition();
        }

        /// <summary>
        /// Runs pTest with the server stand-in serving on a free port of this machine and the game
        /// pointed at it, signed in as the editor's test account; the server settings come back after.
        /// </summary>
        protected static void withServer(System.Action<HttpListener> pTest)
        {
            TcpListener lFree = new TcpListener(IPAddress.Loopback, 0);
            lFree.Start();
            int lPort = ((IPEndPoint)lFree.LocalEndpoint).Port;
            lFree.Stop();
            FieldInfo[] lFields = typeof(RServer).GetFields(BindingFlags.Public | BindingFlags.Static);
            object[] lSettings = System.Array.ConvertAll(lFields, pField => pField.GetValue(null));
            HttpListener lServer = GameServer.Program.serve(lPort);
            try
            {
                RServer.URL_MAIN = "http://127.0.0.1:" + lPort;
                Application.platform = RuntimePlatform.WindowsEditor;
                FreeData.testUserId = "tester";
                pTest(lServer);
            }
            finally
            {
                lServer.Close();
                for (int i = 0; i < lFields.Length; i++)
                {
                    lFields[i].SetValue(null, lSettings[i]);
                }
            }
        }

        /// <summary>
        /// Runs frames until pCondition holds, for at most ten seconds of real time (false if it
        /// never does): for what waits on an HTTP answer, which comes in real time, however fast
        /// the frames run.
        /// </summary>
        protected static bool stepUntilAnswered(System.Func<bool> pCondition)
        {
            return System.Threading.SpinWait.SpinUntil(() =>
            {
                step();
                return pCondition();
            }, 10000);
        }
    }
}
