using System;
using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// Reuses objects: obtain takes a cached one, or makes a new one with the creator, and free
    /// puts it back. The pool only keeps the lists; showing, hiding and resetting the objects is
    /// left to the obtain and free listeners.
    /// </summary>
    public class Pool<T>
    {
        private Func<Pool<T>, T> mCreator;
        private List<T> mAlives = new List<T>();
        private List<T> mCaches = new List<T>();
        private Action<Pool<T>, T> mOnObtainListener;
        private Action<Pool<T>, T> mOnFreeListener;

        private Pool(Func<Pool<T>, T> pCreator)
        {
            mCreator = pCreator;
        }

        public static Pool<T> create(Func<Pool<T>, T> pCreator)
        {
            return new Pool<T>(pCreator);
        }

        public Pool<T> setOnObtainListener(Action<Pool<T>, T> pListener)
        {
            mOnObtainListener = pListener;
            return this;
        }

        public Pool<T> setOnFreeListener(Action<Pool<T>, T> pListener)
        {
            mOnFreeListener = pListener;
            return this;
        }

        public T obtain()
        {
            T item;
            int last = mCaches.Count - 1;
            if (last >= 0)
            {
                item = mCaches[last];
                mCaches.RemoveAt(last);
            }
            else
            {
                item = mCreator(this);
            }
            mAlives.Add(item);
            if (mOnObtainListener != null)
            {
                mOnObtainListener(this, item);
            }
            return item;
        }

        /// <summary>
        /// False, and nothing done, when the item is not a live item of this pool.
        /// </summary>
        public bool free(T pItem)
        {
            if (!mAlives.Remove(pItem))
            {
                return false;
            }
            mCaches.Add(pItem);
            if (mOnFreeListener != null)
            {
                mOnFreeListener(this, pItem);
            }
            return true;
        }

        public void freeAll()
        {
            while (mAlives.Count > 0)
            {
                free(mAlives[mAlives.Count - 1]);
            }
        }

        public List<T> getAlives()
        {
            return mAlives;
        }

        public int getCacheTotal()
        {
            return mCaches.Count;
        }
    }
}
