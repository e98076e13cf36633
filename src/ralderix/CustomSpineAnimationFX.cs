/*
 * Finds a SkeletonAnimation on the container and keeps its starting animation name and renderer.
 * That animation's duration becomes the lifetime autoDeactive waits for. play shows the container
 * and restarts the animation, stop clears the tracks, and setSortingOrder moves the renderer.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Replays, once, the animation the container's skeleton starts with; its length is the
    /// lifetime.
    /// </summary>
    [Serializable]
    public class CustomSpineAnimationFX : CustomFX
    {
        private SkeletonAnimation mSkeleton = null;
        private Renderer mRenderer = null;
        private string mAnimationName = null;

        public CustomSpineAnimationFX(GameObject pObj) : base(pObj)
        {
        }

        /// <summary>
        /// The base constructor already runs this, so the flag turns the later calls from play,
        /// stop and setSortingOrder into no-ops.
        /// </summary>
        protected override void initialize()
        {
            if (mInitialized)
            {
                return;
            }
            mInitialized = true;
            mSkeleton = mContainer.GetComponent<SkeletonAnimation>();
            if (mSkeleton != null)
            {
                available = true;
                mRenderer = mSkeleton.GetComponent<Renderer>();
                mAnimationName = mSkeleton.AnimationName;
                if (mAnimationName != null)
                {
                    // Without a starting animation name the lifetime stays 0.
                    mLifeTime = mSkeleton.Skeleton.Data.FindAnimation(mAnimationName).duration;
                }
            }
            // Built once from the lifetime; autoDeactive yields this same object each time.
            mWaitForDeactive = new WaitForSeconds(getLifeTime());
        }

        public override void play()
        {
            if (!mInitialized)
            {
                initialize();
            }
            mContainer.SetActive(true);
            if (mAnimationName != null)
            {
                // Track 0 with looping off, so it plays once from the start.
                mSkeleton.AnimationState.SetAnimation(0, mAnimationName, false);
            }
        }

        public override void stop()
        {
            if (!mInitialized)
            {
                initialize();
            }
            mSkeleton.AnimationState.ClearTracks();
        }

        public override void setSortingOrder(int pValue)
        {
            if (!mInitialized)
            {
                initialize();
            }
            if (mRenderer != null)
            {
                mRenderer.sortingOrder = pValue;
            }
        }
    }
}
