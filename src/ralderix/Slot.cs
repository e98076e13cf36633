using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ralderix
{
    /// <summary>
    /// Holds at most one item, as a child. A dropped item coming from another slot trades places
    /// with this slot's item; otherwise this slot's item is freed.
    /// </summary>
    public class Slot<T> : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler where T : DragableItem
    {
        private T mCurrentItem;
        private Action<Slot<T>, T, bool> mOnSlotItemChanged;

        public T getCurrentItem()
        {
            return mCurrentItem;
        }

        /// <summary>
        /// Called with the item and true when one is put in, false when it is taken out.
        /// </summary>
        public void setOnSlotItemChanged(Action<Slot<T>, T, bool> pListener)
        {
            mOnSlotItemChanged = pListener;
        }

        public void OnDrop(PointerEventData pEventData)
        {
            OnDrop();
        }

        /// <summary>
        /// Takes MyDragHandeler.itemBeingDragged.
        /// </summary>
        public virtual void OnDrop()
        {
            T item = MyDragHandeler<T>.itemBeingDragged;
            if (item == null || item == mCurrentItem)
            {
                return;
            }
            Slot<T> fromSlot = item.getSlot() as Slot<T>;
            T oldItem = mCurrentItem;
            if (fromSlot != null)
            {
                fromSlot.unEquipItem();
            }
            if (oldItem != null)
            {
                unEquipItem();
                if (fromSlot != null)
                {
                    fromSlot.equipItem(oldItem);
                }
                else
                {
                    MyDragHandeler<T>.freeItem(oldItem);
                }
            }
            equipItem(item);
        }

        public virtual void OnPointerEnter(PointerEventData pEventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData pEventData)
        {
        }

        public void equipItem(T pItem)
        {
            mCurrentItem = pItem;
            pItem.setSlot(this);
            pItem.transform.SetParent(transform, false);
            pItem.transform.localPosition = Vector3.zero;
            pItem.setEquipped(true);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, pItem, true);
            }
        }

        public void unEquipItem()
        {
            T item = mCurrentItem;
            if (item == null)
            {
                return;
            }
            mCurrentItem = null;
            item.setSlot(null);
            item.setEquipped(false);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, item, false);
            }
        }
    }
}
