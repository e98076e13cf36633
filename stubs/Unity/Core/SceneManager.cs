// Stand-in for Unity's engine (headless): SceneManagement. Scenes are not written; the start registers,
// for each scene name, a builder that creates the scene's root objects. Loading a scene destroys the
// objects of the previous one (except DontDestroyOnLoad ones) and runs the builder, at the start of
// the next frame, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> sPending = new List<KeyValuePair<string, AsyncOperation>>();

        /// The name of the last scene loaded.
        public static string activeSceneName { get; private set; } = "";

        /// Registers the builder that creates the root objects of the scene of that name.
        public static void registerScene(string pName, Action pBuild)
        {
            sBuilders[pName] = pBuild;
        }

        public static void LoadScene(string pName)
        {
            LoadSceneAsync(pName);
        }

        public static AsyncOperation LoadSceneAsync(string pName)
        {
            if (!sBuilders.ContainsKey(pName))
            {
                Debug.LogError("Scene '" + pName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            AsyncOperation lOperation = new AsyncOperation();
            sPending.Add(new KeyValuePair<string, AsyncOperation>(pName, lOperation));
            return lOperation;
        }

        /// Called at the start of each frame: a pending load reaches 90%, and completes once its
        /// scene activation is allowed.
        internal static void processLoads()
        {
            foreach (KeyValuePair<string, AsyncOperation> lPending in sPending.ToArray())
            {
                if (!lPending.Value.allowSceneActivation)
                {
                    lPending.Value.setProgress(0.9f);
                    continue;
                }
                sPending.Remove(lPending);
                EngineLoop.destroySceneObjects();
                activeSceneName = lPending.Key;
                sBuilders[lPending.Key]();
                lPending.Value.complete();
            }
        }

        internal static void reset()
        {
            sPending.Clear();
            activeSceneName = "";
        }
    }
}
