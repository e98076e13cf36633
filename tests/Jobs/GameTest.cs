using UnityEngine;
using UnityEngine.SceneManagement;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Base of the job tests: starts the game as the start program does (its scenes, the player's
    /// tap on the loading screen) on a fresh engine and save folder. No game server runs here: the
    /// server address points at a closed port on this machine.
    /// </summary>
    public abstract class GameTest : TestWorld
    {
        protected GameTest()
        {
            RServer.URL_MAIN = "http://127.0.0.1:9";
            Program.registerScenes();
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
    }
}
