/*
 * Wraps one UnityAdManager behind a static instance that newInstance creates and getInstance
 * returns, so newInstance must run first or getInstance yields null. Showing a rewarded video
 * pauses the game, and the ad's result callback resumes it.
 */
using UnityEngine;
using System;

namespace IdleDefense
{
    public class AdManager
    {
        private static AdManager mInstance;
        private UnityAdManager mUnityAdManager;

        private AdManager()
        {
            //init our ads
            mUnityAdManager = new UnityAdManager("sh_rewarded_video");
        }

        public static void newInstance()
        {
            mInstance = new AdManager();
        }

        public static AdManager getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// Check our Ad is ready?
        /// </summary>
        /// <returns></returns>
        public bool isAdReady()
        {
            return mUnityAdManager.isRewardAdReady();
        }

        /// <summary>
        /// show a video ad
        /// </summary>
        public void showVideoAd(System.Action<string> pRewardCallback)
        {
            // The pause is undone only by the result callback below, which fires for finished,
            // skipped and failed results alike.
            GameManager.instance.pauseGame(true);
            mUnityAdManager.setRewardCallback(pRewardCallback, (UnityEngine.Advertisements.ShowResult reult) =>
            {
                GameManager.instance.pauseGame(false);
            });
            mUnityAdManager.showRewardAd();
        }
    }
}
