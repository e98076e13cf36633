/*
 * Holds one saved string, written to and read from the save as the text itself through FunData.
 * setValue compares the texts and sets the changed flag only when they differ. resetData goes
 * through setValue, so restoring a value that already equals the default marks nothing.
 */
namespace ralderix
{
    public class StringData : FunData
    {
        private string mDefaultValue;
        private string mValue;

        public StringData(int pId) : this(pId, string.Empty)
        {
        }

        public StringData(int pId, string pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            setValue(pDefaultValue);
            // setValue just above marks the default as a change when it differs from the initial
            // null; clearing the flag here means a freshly built value does not count as changed.
            setDataChanged(false);
        }

        public string getValue()
        {
            return mValue;
        }

        public StringData setValue(string pValue)
        {
            // The string != operator compares the text, not the reference, so setting equal text
            // leaves the changed flag as it was.
            if (getValue() != pValue)
            {
                mValue = pValue;
                setDataChanged(true);
            }
            return this;
        }

        protected override string getSaveString()
        {
            return getValue();
        }

        protected override void loadFromString(string pSaveString)
        {
            setValue(pSaveString);
        }

        public override void resetData()
        {
            setValue(mDefaultValue);
        }

        public static StringData create(int pId)
        {
            return new StringData(pId);
        }

        public static StringData create(int pId, string pDefaultValue)
        {
            return new StringData(pId, pDefaultValue);
        }
    }
}
