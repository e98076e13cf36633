using System.Collections;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Holds the framework services of one game run: events, timers and time. A hidden object
    /// that survives scene loads ticks the timers every frame and runs coroutines for code that
    /// is not a MonoBehaviour.
    /// </summary>
    public class RGame
    {
        private static RGame mInstance;

        private EventDispatcher mEventDispatcher;
        private TimerTaskManager mTimerTaskManager;
        private TimeManager mTimeManager;
        private Host mHost;

        private RGame()
        {
            mEventDispatcher = new EventDispatcher();
            mTimeManager = new TimeManager();
            mTimerTaskManager = new TimerTaskManager();
            GameObject hostObject = new GameObject("RGame");
            Object.DontDestroyOnLoad(hostObject);
            mHost = hostObject.AddComponent<Host>();
            mHost.game = this;
        }

        public static RGame newInstance()
        {
            mInstance = new RGame();
            return mInstance;
        }

        /// <summary>
        /// Null before newInstance. Kept when the host object is destroyed at quit, so the other
        /// objects' OnDestroy still reach the dispatcher.
        /// </summary>
        public static RGame getInstance()
        {
            return mInstance;
        }

        public EventDispatcher getEventDispatcher()
        {
            return mEventDispatcher;
        }

        public TimerTaskManager getTimerTaskManager()
        {
            return mTimerTaskManager;
        }

        public TimeManager getTimeManager()
        {
            return mTimeManager;
        }

        public Coroutine startCoroutine(IEnumerator pRoutine)
        {
            return mHost.StartCoroutine(pRoutine);
        }

        private class Host : MonoBehaviour
        {
            internal RGame game;

            void Update()
            {
                game.mTimerTaskManager.update();
            }
        }
    }
}
