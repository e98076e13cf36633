using System;
using System.Collections;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// An effect living on one GameObject, the container. Subclasses find what they drive in the
    /// container on initialize, set available when there is something to play, and set the
    /// lifetime after which autoDeactive hides the container.
    /// </summary>
    [Serializable]
    public class CustomFX
    {
        [SerializeField]
        protected GameObject mContainer = null;
        protected bool mInitialized = false;
        public bool available = false;
        protected float mLifeTime = 0f;
        protected WaitForSeconds mWaitForDeactive = null;
        private Coroutine mDeactiveCoroutine = null;

        public CustomFX(GameObject pObj)
        {
            mContainer = pObj;
            initialize();
        }

        public GameObject container
        {
            get
            {
                return mContainer;
            }
        }

        public Transform transform
        {
            get
            {
                return mContainer.transform;
            }
        }

        public bool enabled
        {
            get
            {
                return mContainer.activeSelf;
            }
            set
            {
                mContainer.SetActive(value);
            }
        }

        public float getLifeTime()
        {
            return mLifeTime;
        }

        protected virtual void initialize()
        {
        }

        public virtual void play()
        {
        }

        public virtual void stop()
        {
        }

        public virtual void clear()
        {
        }

        public virtual void setSortingOrder(int pValue)
        {
        }

        public void setPosition(Vector3 pPosition)
        {
            mContainer.transform.position = pPosition;
        }

        /// <summary>
        /// Hides the container once the lifetime (plus pDelay) has passed, then calls
        /// pOnDeactive. Asking again before that restarts the wait.
        /// </summary>
        public void autoDeactive(float pDelay = 0f, Action pOnDeactive = null)
        {
            if (!mInitialized)
            {
                initialize();
            }
            if (mDeactiveCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mDeactiveCoroutine);
            }
            mDeactiveCoroutine = CoroutineUtil.StartCoroutine(iEAutoDeactive(pDelay, pOnDeactive));
        }

        private IEnumerator iEAutoDeactive(float pDelay, Action pOnDeactive)
        {
            if (pDelay > 0f)
            {
                yield return new WaitForSeconds(pDelay);
            }
            yield return mWaitForDeactive;
            mDeactiveCoroutine = null;
            mContainer.SetActive(false);
            if (pOnDeactive != null)
            {
                pOnDeactive();
            }
        }
    }
}
