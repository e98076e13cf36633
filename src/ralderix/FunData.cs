namespace ralderix
{
    /// <summary>
    /// Base of every saved entry: an id, the key it is stored under and the saver it is written to.
    /// Only a changed entry is written, and nothing is stored without a key and a saver.
    /// </summary>
    public abstract class FunData
    {
        private int mId;
        private string mKey;
        private DataSaver mDataSaver;
        private bool mDataChanged;
        private bool mEnableCommit = true;

        public FunData(int pId)
        {
            mId = pId;
        }

        public int getId()
        {
            return mId;
        }

        public string getKey()
        {
            return mKey;
        }

        public bool hasKey()
        {
            return !string.IsNullOrEmpty(mKey);
        }

        public virtual FunData setKey(string pKey)
        {
            mKey = pKey;
            return this;
        }

        public DataSaver getDataSaver()
        {
            return mDataSaver;
        }

        public virtual FunData setDataSaver(DataSaver pDataSaver)
        {
            mDataSaver = pDataSaver;
            return this;
        }

        public virtual FunData setDataChanged(bool pChanged)
        {
            mDataChanged = pChanged;
            return this;
        }

        public bool isEnableCommit()
        {
            return mEnableCommit;
        }

        public void setCommitEnable(bool pEnable)
        {
            mEnableCommit = pEnable;
        }

        public void commit()
        {
            if (mDataSaver != null)
            {
                mDataSaver.commit();
            }
        }

        /// <summary>
        /// Null means the entry has no value of its own (a group), and nothing is stored for it.
        /// </summary>
        protected abstract string getSaveString();

        protected abstract void loadFromString(string pSaveString);

        /// <summary>
        /// A key missing from the saver keeps the present value: it is passed as the default.
        /// </summary>
        public virtual void load()
        {
            string lSaveString = getSaveString();
            if (lSaveString == null || !hasKey() || mDataSaver == null)
            {
                return;
            }
            loadFromString(mDataSaver.getString(mKey, lSaveString));
            mDataChanged = false;
        }

        /// <summary>
        /// The flag is cleared on this entry alone: a group's override would clear its children
        /// before they save.
        /// </summary>
        public virtual void save()
        {
            if (!mDataChanged || !hasKey() || mDataSaver == null)
            {
                return;
            }
            string lSaveString = getSaveString();
            if (lSaveString == null)
            {
                return;
            }
            mDataSaver.setString(mKey, lSaveString);
            mDataChanged = false;
            if (isEnableCommit())
            {
                commit();
            }
        }

        /// <summary>
        /// Puts back the default value and marks it to be written on the next save.
        /// </summary>
        public virtual void deleteData()
        {
            resetData();
            mDataChanged = true;
        }

        public virtual void resetData()
        {
        }

        public virtual void postLoad()
        {
        }
    }
}
