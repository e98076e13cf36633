/*
 * Wraps Unity Ads: the constructor stores one rewarded placement id and initializes the SDK, and
 * the show methods display an ad only when the SDK reports it ready. One shared result handler
 * serves both show methods. It calls the reward callback for a finished view and the finish
 * callback for every result. The callbacks stay stored until setRewardCallback replaces them, so
 * later shows reuse them.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

namespace IdleDefense
{
    /// <summary>
    /// currently there are 2 types:
    /// 1. video ad
    /// 2. reward video ad
    /// </summary>
    public class UnityAdManager
    {
        private System.Action<string> mRewardCallback;
        private System.Action<ShowResult> mOnFinished;
        //ad unit id
        private string mRewardId;

        public UnityAdManager(string pRewardId)
        {
            mRewardId = pRewardId;
            Advertisement.Initialize("YOUR_UNITY_GAME_ID");            
        }

        /// <summary>
        /// set callback when watching an reward ad
        /// </summary>
        /// <param name="pRewardCallback"></param>
        /// <returns></returns>
        public UnityAdManager setRewardCallback(System.Action<string> pRewardCallback, System.Action<ShowResult> pOnFinished)
        {
            mRewardCallback = pRewardCallback;
            mOnFinished = pOnFinished;
            return this;
        }

        /// <summary>
        /// Check our Ad is ready?
        /// </summary>
        /// <returns></returns>
        public bool isAdReady()
        {
            return Advertisement.IsReady();
        }

        public bool isRewardAdReady()
        {
            return Advertisement.IsReady(mRewardId);
        }

        /// <summary>
        /// show a video ad
        /// </summary>
        public void showAd()
        {
            // When no ad is ready, nothing is shown and neither callback runs.
            if (isAdReady())
            {
                Advertisement.Show(new ShowOptions() { resultCallback = handleShowResult });
            }
        }

        /// <summary>
        /// show a video ad
        /// </summary>
        public void showRewardAd()
        {
            if (isRewardAdReady())
            {
                ShowOptions options = new ShowOptions();
                options.resultCallback = handleShowResult;
                Advertisement.Show(mRewardId, options);
            }
        }

        /// <summary>
        /// Only Finished grants the reward, passing the fixed source name UnityAds; Skipped and
        /// Failed grant nothing. The finish callback then receives the result in all three cases,
        /// after any reward.
        /// </summary>
        private void handleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    if (mRewardCallback != null)
                    {
                        mRewardCallback("UnityAds");
                    }
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
            if (mOnFinished != null)
            {
                mOnFinished(result);
            }
        }
    }
}
