using System;
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    /// <summary>
    /// Drag handler of an item in a scrolling list. Unless set to move the item itself, it drags a
    /// copy taken from the pool (mAltItem), so the list keeps its item; a copy that no Slot took
    /// goes back to the pool at the end.
    /// </summary>
    public class DragHandelerInScroll<T> : MyDragHandeler<T> where T : DragableItem
    {
        protected T mAltItem;
        private bool mMove;
        private ScrollRect mScrollRect;
        private Action<T, T> mOnCloneCreated;

        /// <summary>
        /// pOnCloneCreated(copy, item) fills a copy from the item.
        /// </summary>
        public void setUp(Camera pCamera, T pItem, bool pMove, ScrollRect pScrollRect, Transform pDragRoot, Pool<T> pPool, Action<T, T> pOnCloneCreated)
        {
            mCamera = pCamera;
            mItem = pItem;
            mMove = pMove;
            mScrollRect = pScrollRect;
            mDragRoot = pDragRoot;
            mPool = pPool;
            mOnCloneCreated = pOnCloneCreated;
        }

        public override void OnBeginDrag()
        {
            mScrollRect.StopMovement();
            if (mMove)
            {
                base.OnBeginDrag();
                return;
            }
            mAltItem = mPool.obtain();
            mOnCloneCreated(mAltItem, mItem);
            mAltItem.onCloned();
            mAltItem.transform.position = mItem.transform.position;
            beginDrag(mAltItem);
        }

        public override void OnEndDrag()
        {
            T altItem = mAltItem;
            mAltItem = null;
            base.OnEndDrag();
            if (altItem != null && !altItem.isEquippToASlot())
            {
                freeItem(altItem);
            }
        }
    }
}
