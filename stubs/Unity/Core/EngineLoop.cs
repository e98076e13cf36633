// Stand-in for Unity's engine (headless): the frame loop that Unity's player runs. The start program
// and the tests drive it: EngineLoop.Step / Run advance the clock and run one or more frames.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> sPendingDestroys = new List<KeyValuePair<Object, float>>();
        private static float sFixedTime;
        private static bool sQuitRequested;
        private static bool sQuitDone;

        /// True once Application.Quit was called; Run stops at the end of that frame.
        public static bool quitRequested
        {
            get { return sQuitRequested; }
        }

        internal static void requestQuit()
        {
            sQuitRequested = true;
        }

        internal static void registerObject(GameObject pGo)
        {
            sObjects.Add(pGo);
        }

        internal static void unregisterObject(GameObject pGo)
        {
            sObjects.Remove(pGo);
        }

        internal static void registerComponent(Component pComponent)
        {
            if (pComponent is MonoBehaviour lBehaviour)
            {
                sBehaviours.Add(lBehaviour);
            }
        }

        internal static void unregisterComponent(Component pComponent)
        {
            if (pComponent is MonoBehaviour lBehaviour)
            {
                sBehaviours.Remove(lBehaviour);
            }
        }

        internal static GameObject[] allObjects()
        {
            return sObjects.ToArray();
        }

        /// Live components (or GameObjects) of that type, in creation order.
        internal static List<Object> findObjects(Type pType, bool pIncludeInactive, bool pFirstOnly)
        {
            List<Object> lResult = new List<Object>();
            foreach (GameObject lGo in sObjects)
            {
                if (!pIncludeInactive && !lGo.activeInHierarchy)
                {
                    continue;
                }
                if (pType.IsInstanceOfType(lGo))
                {
                    lResult.Add(lGo);
                }
                foreach (Component lC in lGo.mComponents)
                {
                    if (pType.IsInstanceOfType(lC) && !lC.mDestroyed)
                    {
                        lResult.Add(lC);
                    }
                }
                if (pFirstOnly && lResult.Count > 0)
                {
                    break;
                }
            }
            return lResult;
        }

        internal static void scheduleDestroy(Object pObj, float pDelay)
        {
            sPendingDestroys.Add(new KeyValuePair<Object, float>(pObj, Time.time + pDelay));
        }

        /// Destroys every scene object except those kept by DontDestroyOnLoad (a scene change).
        internal static void destroySceneObjects()
        {
            foreach (GameObject lGo in sObjects.ToArray())
            {
                if (!lGo.mDestroyed && lGo.transform.parent == null && !lGo.mDontDestroyOnLoad)
                {
                    Lifecycle.destroy(lGo);
                }
            }
        }

        /// One frame of pDeltaTime real seconds: scene loads, Start, FixedUpdate (Time.deltaTime is then
        /// Time.fixedDeltaTime), Update, Invoke,
        /// coroutines, the Animators' clips, LateUpdate, then the destroys that are due.
        public static void Step(float pDeltaTime)
        {
            // The frame runs on the main thread's scheduler: a task continuation the game's code
            // schedules there (a service's answer) runs at the start of the next frame.
            Task lFrame = new Task(() => stepFrame(pDeltaTime));
            lFrame.RunSynchronously(MainThreadScheduler.instance);
            lFrame.GetAwaiter().GetResult();
        }

        private static void stepFrame(float pDeltaTime)
        {
            MainThreadScheduler.instance.runPending();
            SceneManager.processLoads();
            Time.advance(pDeltaTime);

            MonoBehaviour[] lBehaviours = sBehaviours.ToArray();
            foreach (MonoBehaviour lB in lBehaviours)
            {
                if (lB.mAwoken && !lB.mStarted && lB.isActiveAndEnabled)
                {
                    lB.mStarted = true;
                    Lifecycle.send(lB, "Start");
                }
            }
            float lDeltaTime = Time.deltaTime;
            sFixedTime += lDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            // At most ten FixedUpdate passes run in one frame, and any backlog still due after
            // them is dropped when sFixedTime is set to 0 below. Unity bounds this catch-up
            // through Time.maximumDeltaTime instead. For example, a 0.5 s step with the default
            // 0.02 s fixed step makes 25 passes due: ten run, and the remaining 0.3 s is
            // discarded.
            for (int i = 0; sFixedTime >= Time.fixedDeltaTime && i < 10; i++)
            {
                sFixedTime -= Time.fixedDeltaTime;
                foreach (MonoBehaviour lB in sBehaviours.ToArray())
                {
                    if (lB.mStarted && lB.isActiveAndEnabled)
                    {
                        Lifecycle.send(lB, "FixedUpdate");
                    }
                }
            }
            Time.deltaTime = lDeltaTime;
            if (sFixedTime >= Time.fixedDeltaTime)
            {
                sFixedTime = 0f;
            }

            foreach (MonoBehaviour lB in lBehaviours)
            {
                if (lB.mStarted && lB.isActiveAndEnabled)
                {
                    Lifecycle.send(lB, "Update");
                }
            }
            foreach (MonoBehaviour lB in sBehaviours.ToArray())
            {
                if (lB.mInvokes.Count > 0 && !lB.mDestroyed)
                {
                    lB.runInvokes();
                }
            }
            foreach (MonoBehaviour lB in sBehaviours.ToArray())
            {
                foreach (Coroutine lC in lB.mCoroutines.ToArray())
                {
                    if (lC.ready())
                    {
                        lC.step();
                    }
                }
            }
            Animator.updateAll();
            foreach (MonoBehaviour lB in lBehaviours)
            {
                if (lB.mStarted && lB.isActiveAndEnabled)
                {
                    Lifecycle.send(lB, "LateUpdate");
                }
            }

            foreach (KeyValuePair<Object, float> lPending in sPendingDestroys.ToArray())
            {
                if (lPending.Value <= Time.time)
                {
                    sPendingDestroys.Remove(lPending);
                    Lifecycle.destroy(lPending.Key);
                }
            }
        }

        /// Runs frames of pDeltaTime until pSeconds of real time have passed or the game quits.
        public static void Run(float pSeconds, float pDeltaTime = 1f / 30f)
        {
            for (float lElapsed = 0f; lElapsed < pSeconds && !sQuitRequested; lElapsed += pDeltaTime)
            {
                Step(pDeltaTime);
            }
            if (sQuitRequested)
            {
                Quit();
            }
        }

        /// The app goes to the background (true) or comes back (false): OnApplicationPause.
        public static void Pause(bool pPaused)
        {
            sendAll("OnApplicationFocus", !pPaused);
            sendAll("OnApplicationPause", pPaused);
        }

        /// The application quits: OnApplicationQuit on every live component, once, then OnDestroy.
        public static void Quit()
        {
            if (sQuitDone)
            {
                return;
            }
            sQuitDone = true;
            sQuitRequested = true;
            sendAll("OnApplicationQuit");
            // Then every root object is destroyed, the newest first, as the player shuts down.
            GameObject[] lObjects = sObjects.ToArray();
            for (int i = lObjects.Length - 1; i >= 0; i--)
            {
                if (!lObjects[i].mDestroyed && lObjects[i].transform.parent == null)
                {
                    Lifecycle.destroy(lObjects[i]);
                }
            }
            PlayerPrefs.Save();
        }

        private static void sendAll(string pMessage, params object[] pArgs)
        {
            foreach (MonoBehaviour lB in sBehaviours.ToArray())
            {
                if (lB.mAwoken && !lB.mDestroyed)
                {
                    Lifecycle.send(lB, pMessage, pArgs);
                }
            }
        }

        /// Forgets every object, the clock, the quit state, the pending scene loads and the loaded
        /// resources (between tests).
        /// Registered scenes, persistentDataPath and the PlayerPrefs file are kept.
        public static void Reset()
        {
            foreach (GameObject lGo in sObjects.ToArray())
            {
                lGo.mDestroyed = true;
            }
            foreach (MonoBehaviour lB in sBehaviours)
            {
                lB.mDestroyed = true;
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sPendingDestroys.Clear();
            MainThreadScheduler.instance.clear();
            sFixedTime = 0f;
            sQuitRequested = false;
            sQuitDone = false;
            Time.reset();
            SceneManager.reset();
            Resources.clear();
            PlayerPrefs.reload();
        }
    }

    public static class Time
    {
        private static float sTimeScale = 1f;

        /// <summary>
        /// Time.time does not switch to a fixed clock during the FixedUpdate passes of Step. Unity,
        /// by contrast, returns Time.fixedTime when Time.time is read inside FixedUpdate.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This value grows only by the deltas given to Step, so it is simulated time. In Unity,
        /// realtimeSinceStartup follows the real clock, whether or not frames run.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value; }
        }

        internal static void advance(float pDeltaTime)
        {
            unscaledDeltaTime = pDeltaTime;
            // The step is scaled but never clamped. Unity limits deltaTime to
            // Time.maximumDeltaTime, so a long step here moves time and deltaTime further in one
            // frame than the player would.
            deltaTime = pDeltaTime * sTimeScale;
            time += deltaTime;
            unscaledTime += pDeltaTime;
            realtimeSinceStartup += pDeltaTime;
            frameCount++;
        }

        internal static void reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            sTimeScale = 1f;
        }
    }

    /// The main thread's task scheduler: tasks queued to it run in the frame loop, in order.
    internal sealed class MainThreadScheduler : TaskScheduler
    {
        internal static readonly MainThreadScheduler instance = new MainThreadScheduler();
        private readonly Queue<Task> mPending = new Queue<Task>();

        protected override void QueueTask(Task pTask)
        {
            lock (mPending)
            {
                mPending.Enqueue(pTask);
            }
        }

        protected override bool TryExecuteTaskInline(Task pTask, bool pWasQueued)
        {
            return !pWasQueued && TryExecuteTask(pTask);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (mPending)
            {
                return mPending.ToArray();
            }
        }

        internal void clear()
        {
            lock (mPending)
            {
                mPending.Clear();
            }
        }

        internal void runPending()
        {
            for (int lCount = mPending.Count; lCount > 0; lCount--)
            {
                Task lTask;
                lock (mPending)
                {
                    lTask = mPending.Dequeue();
                }
                TryExecuteTask(lTask);
            }
        }
    }
}
