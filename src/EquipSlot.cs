/*
 * Shows or hides an equipment slot and sets the rank skin on the Spine graphic found among its
 * children.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using Spine;
using System.Linq;
using System.Collections.Generic;

namespace IdleDefense
{
    public class EquipSlot : MonoBehaviour
    {
        public Transform slot;
        public Transform characterRoot;
        public Transform hoverRoot;
        SkeletonGraphic mAnimation;

        /// <summary>
        /// Hides slot when locked and returns this so calls can be chained.
        /// </summary>
        public EquipSlot setLock(bool pLock)
        {
            slot.setVisible(!pLock);
            return this;
        }

        public void setSkin(int pRank)
        {
            // The SkeletonGraphic is looked up once and cached; without one the method does
            // nothing.
            if (mAnimation == null)
                mAnimation = GetComponentInChildren<SkeletonGraphic>();
            if (mAnimation == null)
                return;
            if (mAnimation != null && mAnimation.Skeleton == null)
                mAnimation.Initialize(true);
            List<int> skins = new List<int>();
            // Only skins whose names parse as integers count as ranks. At least one must exist,
            // because Max and Min throw on an empty list.
            foreach (Skin skin in mAnimation.Skeleton.Data.Skins) {
                int num = 0;
                if (int.TryParse(skin.name, out num)) {
                    skins.Add(num);
                }
            }
            int lMaxNumSkin = skins.Max();
            int lMinNumSkin = skins.Min();
            // Clamps the rank to the numeric skins. Example: skins "1", "2", "3" with rank 5 give
            // "3", and rank 0 gives "1".
            if (pRank >= lMaxNumSkin)
            {
                pRank = lMaxNumSkin;
            }
            else if (pRank <= lMinNumSkin)
            {
                pRank = lMinNumSkin;
            }
            mAnimation.Skeleton.SetSkin(pRank.ToString());
        }
    }
}
