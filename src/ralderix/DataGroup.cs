/*
 * A saveable container that owns an ordered list of child FunData items and an IntegerData holding
 * their count. It passes load, save, key, saver, dirty flag, delete, reset and postLoad on to
 * every child. Each child's key is "groupKey.childId", while the count is stored under the group's
 * own key. Child ids must be unique, which insertData enforces. Saving writes every child under
 * one commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralderix
{
    public class DataGroup : FunData
    {
        private List<FunData> mChildList;
        /// <summary>
        /// Created with id 0. setKey gives it the group's key, not a child key.
        /// </summary>
        private IntegerData mChildCount;

        public DataGroup(int pId) : base(pId)
        {
            mChildCount = IntegerData.create(0);
            mChildList = new List<FunData>();
        }

        /// <summary>
        /// Returns null for an index outside the list or when the child is not a T.
        /// </summary>
        public T getDataByIndex<T>(int pIndex) where T: FunData
        {
            if (pIndex >= 0 && pIndex < mChildList.Count)
            {
                return (mChildList[pIndex] as T);
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first child with the id, cast to T. It returns null if no
        /// child has the id or the child is not a T.
        /// </summary>
        public T getDataById<T>(int pId) where T : FunData
        {
            for (int i = mChildList.Count, c = 0; c < i; c++ )
            {
                if (mChildList[c].getId() == pId)
                {
                    return (mChildList[c] as T);
                }
            }
            return null;
        }

        public List<FunData> getChildDatas()
        {
            return mChildList;
        }

        /// <summary>
        /// A child added before the group has a key keeps its own key until setKey runs on the
        /// group, which re-keys every child.
        /// </summary>
        public void setChildKey(FunData pData)
        {
            if (hasKey())
            {
                pData.setKey(formatChildKey(pData.getId()));
            }
        }

        /// <summary>
        /// Returns the stored count, not an index. After three inserts it returns 3. Deletions are
        /// not reflected until the next insert or save refreshes it.
        /// </summary>
        public int getLastChildAdded()
        {
            return mChildCount.getValue();
        }

        /// <summary>
        /// The group itself has no content of its own; its state lives in the count and the
        /// children.
        /// </summary>
        protected override string getSaveString()
        {
            return null;
        }

        protected override void loadFromString(string pSaveString)
        {
        }

        public override void load()
        {
            base.load();
            mChildCount.load();
            for (int i = mChildList.Count, c = 0; c < i; c ++)
            {
                mChildList[c].load();
            }
        }

        /// <summary>
        /// Commits are switched off while the count and every child save, so nothing commits per
        /// item. If committing was enabled, one commit follows, and then the earlier setting is
        /// restored. The count is first refreshed from the list.
        /// </summary>
        public override void save()
        {
            bool enableCommit = isEnableCommit();
            setCommitEnable(false);
            base.save();
            int length = mChildList.Count;
            mChildCount.setValue(length);
            mChildCount.save();
            for (int i = 0; i < length; i++)
            {
                mChildList[i].save();
            }
            if (enableCommit)
            {
                commit();
            }
            setCommitEnable(enableCommit);
        }

        public override FunData setKey(string pKey)
        {
            base.setKey(pKey);
            mChildCount.setKey(pKey); //Store the key of count.
            for (int i = mChildList.Count, c = 0; c < i; c++)
            {
                setChildKey(mChildList[c]);
            }
            return this;
        }

        public override FunData setDataSaver(DataSaver pDataSaver)
        {
            base.setDataSaver(pDataSaver);
            mChildCount.setDataSaver(pDataSaver);
            for (int i = mChildList.Count, c = 0; c < i; c++)
            {
                mChildList[c].setDataSaver(pDataSaver);
            }
            return this;
        }

        public override FunData setDataChanged(bool pChanged)
        {
            base.setDataChanged(pChanged);
            mChildCount.setDataChanged(pChanged);
            for (int i = mChildList.Count, c = 0; c < i; c++)
            {
                mChildList[c].setDataChanged(pChanged);
            }
            return this;
        }

        /// <summary>
        /// Children are deleted from last to first, then the list is emptied.
        /// </summary>
        public override void deleteData()
        {
            base.deleteData();
            int l = mChildList.Count;
            for (int i = l - 1; i >= 0; i--)
            {
                
                mChildList[i].deleteData();
            }
            mChildList.Clear();
        }

        /// <summary>
        /// Resets only the children; the group's own state and the count are left unchanged.
        /// </summary>
        public override void resetData()
        {
            for(int i = mChildList.Count, c = 0; c < i; c++)
            {
                mChildList[c].resetData();
            }
        }

        public override void postLoad()
        {
            base.postLoad();
            for (int i = mChildList.Count, c = 0; c < i; c++)
            {
                mChildList[c].postLoad();
            }
        }

        public T addData<T>(T pData) where T: FunData
        {
            return insertData<T>(-1, pData);
        }

        /// <summary>
        /// A duplicate id throws before the list changes. A negative index appends, and an index
        /// above the current size throws from List.Insert. The new child takes the group's key and
        /// saver, so children added later are wired up the same way. Example: group key "shop" and
        /// child id 7 give the key "shop.7".
        /// </summary>
        public virtual T insertData<T>(int pIndex, T pData) where T : FunData
        {
            if (containsId(pData.getId()))
            {
                throw new Exception(string.Format("{0}.insertData({1}): id {2} is already used.", GetType().Name, pData.GetType().Name, pData.getId()));
            }

            if (pIndex >= 0)
            {
                mChildList.Insert(pIndex, pData);
            }
            else
            {
                mChildList.Add(pData);
            }

            mChildCount.setValue(mChildList.Count);
            setChildKey(pData);
            pData.setDataSaver(getDataSaver());
            return pData;
        }

        public bool containsId(int pId)
        {
            return getDataById<FunData>(pId) != null;
        }

        public int size()
        {
            return mChildList.Count;
        }

        /// <summary>
        /// An unknown id does nothing. The count is not updated here; the next insert or save
        /// corrects it.
        /// </summary>
        public void deleteDataById(int pId)
        {
            FunData child = getDataById<FunData>(pId);
            if (child != null)
            {
                child.deleteData();
                mChildList.Remove(child);
            }
        }

        public void deleteDataByIndex(int pIndex)
        {
            FunData child = getDataByIndex<FunData>(pIndex);
            if (child != null)
            {
                child.deleteData();
                mChildList.Remove(child);
            }
        }

        private string formatChildKey(int pChildId)
        {
            return string.Format("{0}.{1}", getKey(), pChildId);
        }

        public static DataGroup create(int pId)
        {
            return new DataGroup(pId);
        }
    }
}
