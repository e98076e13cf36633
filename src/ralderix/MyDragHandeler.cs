using UnityEngine;
using UnityEngine.EventSystems;

namespace ralderix
{
    /// <summary>
    /// Drags its item with the pointer, under the drag root, when the item's dragging is enabled.
    /// A Slot under the pointer takes the item on drop (Unity sends the drop before the end of
    /// the drag); an item dropped elsewhere goes back where it was.
    /// </summary>
    public class MyDragHandeler<T> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler where T : DragableItem
    {
        public static T itemBeingDragged;

        protected T mItem;
        protected Camera mCamera;
        protected Transform mDragRoot;
        protected Pool<T> mPool;
        private bool mDragging;
        private Transform mStartParent;
        private int mStartSiblingIndex;
        private Vector3 mStartLocalPosition;

        public void OnBeginDrag(PointerEventData pEventData)
        {
            if (mItem.isDragEnabled())
            {
                OnBeginDrag();
            }
        }

        public virtual void OnBeginDrag()
        {
            beginDrag(mItem);
        }

        public void OnDrag(PointerEventData pEventData)
        {
            if (mDragging && itemBeingDragged != null)
            {
                Vector3 position = mCamera.ScreenToWorldPoint(pEventData.position);
                position.z = itemBeingDragged.transform.position.z;
                itemBeingDragged.transform.position = position;
            }
        }

        public void OnEndDrag(PointerEventData pEventData)
        {
            if (mDragging)
            {
                OnEndDrag();
            }
        }

        public virtual void OnEndDrag()
        {
            mDragging = false;
            T item = itemBeingDragged;
            itemBeingDragged = null;
            if (item == null)
            {
                return;
            }
            item.setBlocksRaycasts(true);
            if (item.transform.parent == mDragRoot)
            {
                item.transform.SetParent(mStartParent, false);
                item.transform.SetSiblingIndex(mStartSiblingIndex);
                item.transform.localPosition = mStartLocalPosition;
            }
        }

        protected void beginDrag(T pItem)
        {
            mDragging = true;
            itemBeingDragged = pItem;
            mStartParent = pItem.transform.parent;
            mStartSiblingIndex = pItem.transform.GetSiblingIndex();
            mStartLocalPosition = pItem.transform.localPosition;
            pItem.transform.SetParent(mDragRoot, true);
            pItem.setBlocksRaycasts(false);
        }

        /// <summary>
        /// Hides an item and gives it back to the pool of its handler; an item not from that pool
        /// is left as it is.
        /// </summary>
        public static void freeItem(T pItem)
        {
            if (pItem.GetComponent<MyDragHandeler<T>>().mPool.free(pItem))
            {
                pItem.gameObject.SetActive(false);
            }
        }
    }
}
