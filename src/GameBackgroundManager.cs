/*
 * Keeps exactly one background visible under backgroundLayer and reuses the instances it has
 * already spawned. setCurrentBackground hides the current background, looks for a cached instance
 * with the requested index, and instantiates the prefab from PrefabCollection only on a miss. It
 * then records the index and follow camera on the new instance and activates whichever instance
 * was chosen. Normal and boss backgrounds live in separate caches, so switching from normal 2 to
 * boss 2 and back to normal 2 creates two instances and reuses the first.
 */
using System.Collections.Generic;
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameBackgroundManager : MonoBehaviour
    {
        public Camera followCamera;
        public Transform backgroundLayer;

        BackgroundController mCurrengBackground;
        int mCurrentBackgroundIndex = -1;
        /// <summary>
        /// Each instance spawned in normal mode is kept here for reuse, identified by the index
        /// stored through setIndex.
        /// </summary>
        List<BackgroundController> mUsedBackgrounds = new List<BackgroundController>();
        /// <summary>
        /// A separate cache is needed because a boss index refers to the bossbackgrounds array, not
        /// the normal one.
        /// </summary>
        List<BackgroundController> mUsedBossBackgrounds = new List<BackgroundController>();

        static bool mJustStartedGame = true;

        public void setCurrentBackground(int pBgIndex, int pGameMode)
        {

            // No background is active yet on the first call.
            if (mCurrengBackground != null)
            {
                mCurrengBackground.SetActive(false);
            }
            // Clearing the field lets the later null checks tell a cache hit from a miss.
            mCurrengBackground = null;

            mCurrentBackgroundIndex = pBgIndex;

            // Only mode 1 selects the boss arrays; every other value is treated as normal mode.
            bool lIsBossMode = pGameMode == 1;

            if (!lIsBossMode)
            {
                for (int i = 0; i < mUsedBackgrounds.Count; i++)
                {
                    if (mUsedBackgrounds[i] != null
                        && mUsedBackgrounds[i].getIndex() == pBgIndex)
                    {
                        mCurrengBackground = mUsedBackgrounds[i];
                        break;
                    }
                }

                if (mCurrengBackground == null)
                {
                    // pBgIndex must be a valid index into this array, or the lookup throws.
                    BackgroundController lBGController = PrefabCollection.instance.backgrounds[pBgIndex];

                    if (lBGController != null)
                    {
                        var lInsController = Instantiate(lBGController, backgroundLayer);
                        mUsedBackgrounds.Add(lInsController);

                        mCurrengBackground = lInsController;
                        mCurrengBackground.setIndex(pBgIndex);
                        // Index and camera are set only when an instance is first made; cached
                        // instances keep them.
                        mCurrengBackground.setFollowCamera(followCamera);
                    }
                }
            }
            else
            {
                for (int i = 0; i < mUsedBossBackgrounds.Count; i++)
                {
                    if (mUsedBossBackgrounds[i] != null
                        && mUsedBossBackgrounds[i].getIndex() == pBgIndex)
                    {
                        mCurrengBackground = mUsedBossBackgrounds[i];
                        break;
                    }
                }

                if (mCurrengBackground == null)
                {
                    BackgroundController lBGController = PrefabCollection.instance.bossbackgrounds[pBgIndex];

                    if (lBGController != null)
                    {
                        var lInsController = Instantiate(lBGController, backgroundLayer);
                        mUsedBossBackgrounds.Add(lInsController);

                        mCurrengBackground = lInsController;
                        mCurrengBackground.setIndex(pBgIndex);
                        mCurrengBackground.setFollowCamera(followCamera);
                    }
                }
            }

            mCurrengBackground.SetActive(true);
        }
    }
}
