// Stand-in for Unity's engine (headless): Component, Behaviour and MonoBehaviour
// (coroutines and Invoke run on the frame loop of EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        internal void attach(GameObject pGo)
        {
            mGameObject = pGo;
        }

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject?.transform; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type pType)
        {
            return mGameObject.GetComponent(pType);
        }

        public T[] GetComponents<T>()
        {
            return mGameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool pIncludeInactive = false)
        {
            return mGameObject.GetComponentInChildren<T>(pIncludeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            return mGameObject.GetComponentsInChildren<T>(pIncludeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                if (mGameObject != null && mGameObject.activeInHierarchy && !mDestroyed)
                {
                    Lifecycle.enabledChanged(this, value);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && !mDestroyed && mGameObject != null && mGameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> mInvokes = new List<InvokeEntry>();

        internal class InvokeEntry
        {
            public string method;
            public float time;
        }

        /// <summary>
        /// Only the IEnumerator form exists here; Unity's StartCoroutine and StopCoroutine also
        /// take a method name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (!mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine lCoroutine = new Coroutine(this, pRoutine);
            mCoroutines.Add(lCoroutine);
            lCoroutine.step();
            return lCoroutine;
        }

        public void StopCoroutine(Coroutine pCoroutine)
        {
            if (pCoroutine != null)
            {
                pCoroutine.stop();
            }
        }

        public void StopCoroutine(IEnumerator pRoutine)
        {
            foreach (Coroutine lC in mCoroutines.ToArray())
            {
                if (lC.mRoot == pRoutine)
                {
                    lC.stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine lC in mCoroutines.ToArray())
            {
                lC.stop();
            }
        }

        /// <summary>
        /// Unity also offers InvokeRepeating and IsInvoking; this stub keeps only one-shot calls,
        /// which runInvokes sends once game time reaches the due time.
        /// </summary>
        public void Invoke(string pMethodName, float pTime)
        {
            mInvokes.Add(new InvokeEntry { method = pMethodName, time = Time.time + pTime });
        }

        public void CancelInvoke()
        {
            mInvokes.Clear();
        }

        public void CancelInvoke(string pMethodName)
        {
            mInvokes.RemoveAll(e => e.method == pMethodName);
        }

        /// Runs the Invoke calls that are due; called by the frame loop.
        internal void runInvokes()
        {
            foreach (InvokeEntry lEntry in mInvokes.ToArray())
            {
                if (mDestroyed || !mInvokes.Contains(lEntry) || lEntry.time > Time.time)
                {
                    continue;
                }
                mInvokes.Remove(lEntry);
                Lifecycle.send(this, lEntry.method);
            }
        }
    }
}
