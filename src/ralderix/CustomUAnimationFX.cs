/*
 * Looks up the container's Animator once. available records whether one was found, and play(int)
 * always shows the container but plays the state hash only when an Animator exists.
 */
using System;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Plays states of the Animator on the container; without one it only shows the container.
    /// </summary>
    [Serializable]
    public class CustomUAnimationFX : CustomFX
    {
        private Animator mAnimator = null;

        public CustomUAnimationFX(GameObject pObj) : base(pObj)
        {
        }

        protected override void initialize()
        {
            if (mInitialized)
            {
                return;
            }
            mInitialized = true;
            mAnimator = mContainer.GetComponent<Animator>();
            available = mAnimator != null;
            // Nothing here sets the lifetime, so this wait is built from 0 seconds.
            mWaitForDeactive = new WaitForSeconds(getLifeTime());
        }

        /// <summary>
        /// An overload; the parameterless play inherited from CustomFX does nothing.
        /// </summary>
        public void play(int pStateHash)
        {
            if (!mInitialized)
            {
                initialize();
            }
            mContainer.SetActive(true);
            if (available)
            {
                mAnimator.Play(pStateHash);
            }
        }
    }
}
