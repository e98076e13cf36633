using System;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// A view that can be dragged (MyDragHandeler) and held by a Slot.
    /// </summary>
    public class DragableItem : MonoBehaviour
    {
        private CanvasGroup mCanvasGroup;
        private bool mDragEnabled = true;
        private bool mEquipped;
        private Component mSlot;
        private Action<DragableItem, bool> mOnEquipStateChange;

        /// <summary>
        /// The group is told to let the pointer through while the item is dragged, so the slot
        /// under it gets the drop.
        /// </summary>
        public void setCanvasGroup(CanvasGroup pCanvasGroup)
        {
            mCanvasGroup = pCanvasGroup;
        }

        public void setDragEnabled(bool pEnabled)
        {
            mDragEnabled = pEnabled;
        }

        public bool isDragEnabled()
        {
            return mDragEnabled;
        }

        /// <summary>
        /// Called with the new state whenever setEquipped changes it.
        /// </summary>
        public void setOnEquipStateChange(Action<DragableItem, bool> pListener)
        {
            mOnEquipStateChange = pListener;
        }

        public virtual void setEquipped(bool pEquipped)
        {
            if (mEquipped != pEquipped)
            {
                mEquipped = pEquipped;
                if (mOnEquipStateChange != null)
                {
                    mOnEquipStateChange(this, pEquipped);
                }
            }
        }

        /// <summary>
        /// True while a Slot holds the item.
        /// </summary>
        public bool isEquippToASlot()
        {
            return mSlot != null;
        }

        /// <summary>
        /// Called on a copy made to be dragged in place of this item.
        /// </summary>
        public virtual void onCloned()
        {
        }

        internal Component getSlot()
        {
            return mSlot;
        }

        internal void setSlot(Component pSlot)
        {
            mSlot = pSlot;
        }

        internal void setBlocksRaycasts(bool pBlocks)
        {
            if (mCanvasGroup != null)
            {
                mCanvasGroup.blocksRaycasts = pBlocks;
            }
        }
    }
}
