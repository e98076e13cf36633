using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on a hidden object that survives
    /// scene loads.
    /// </summary>
    public static class CoroutineUtil
    {
        private static Host mHost;
        private static Dictionary<int, Coroutine> mWaits = new Dictionary<int, Coroutine>();

        private class Host : MonoBehaviour
        {
        }

        /// <summary>
        /// Makes the host object; StartCoroutine makes it too when called first.
        /// </summary>
        public static void init()
        {
            if (mHost == null)
            {
                GameObject hostObject = new GameObject("CoroutineUtil");
                UnityEngine.Object.DontDestroyOnLoad(hostObject);
                mHost = hostObject.AddComponent<Host>();
            }
        }

        public static Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            init();
            return mHost.StartCoroutine(pRoutine);
        }

        public static void StopCoroutine(Coroutine pCoroutine)
        {
            mHost.StopCoroutine(pCoroutine);
        }

        /// <summary>
        /// Waits in real time, so it ends on time whatever Time.timeScale is.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float pSeconds)
        {
            float end = Time.realtimeSinceStartup + pSeconds;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs pAction once, on the first frame pCondition holds. One wait is kept per key: a new
        /// wait with the same key replaces the one still pending.
        /// </summary>
        public static void WaitUntil(int pKey, Action pAction, ConditionalDelegate pCondition)
        {
            startWait(pKey, iEWaitUntil(pAction, pCondition));
        }

        /// <summary>
        /// Runs pAction once after pSeconds, in real time when pRealTime is set, else in game
        /// time; keyed like the form above.
        /// </summary>
        public static void WaitUntil(int pKey, Action pAction, float pSeconds, bool pRealTime)
        {
            startWait(pKey, iEWaitSeconds(pAction, pSeconds, pRealTime));
        }

        private static void startWait(int pKey, IEnumerator pRoutine)
        {
            Coroutine pending;
            if (mWaits.TryGetValue(pKey, out pending) && pending != null)
            {
                StopCoroutine(pending);
            }
            mWaits[pKey] = StartCoroutine(pRoutine);
        }

        private static IEnumerator iEWaitUntil(Action pAction, ConditionalDelegate pCondition)
        {
            while (!pCondition())
            {
                yield return null;
            }
            pAction();
        }

        private static IEnumerator iEWaitSeconds(Action pAction, float pSeconds, bool pRealTime)
        {
            if (pRealTime)
            {
                yield return WaitForRealSeconds(pSeconds);
            }
            else
            {
                yield return new WaitForSeconds(pSeconds);
            }
            pAction();
        }
    }
}
