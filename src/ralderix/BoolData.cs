/*
 * A saveable boolean field with a default value, stored as "1" or "0".
 */
namespace ralderix
{
    public class BoolData : FunData
    {
        private bool mDefaultValue;
        private bool mValue;

        public BoolData(int pId) : this(pId, false)
        {
        }

        /// <summary>
        /// The value is set, then the flag is cleared, so the starting default is not treated as
        /// unsaved.
        /// </summary>
        public BoolData(int pId, bool pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            setValue(pDefaultValue);
            setDataChanged(false);
        }

        public bool getValue()
        {
            return mValue;
        }

        public BoolData setValue(bool pValue)
        {
            if (getValue() != pValue)
            {
                mValue = pValue;
                setDataChanged(true);
            }
            return this;
        }

        protected override string getSaveString()
        {
            return getValue() ? "1" : "0";
        }

        /// <summary>
        /// Any nonzero integer reads as true. Text that is not an integer throws FormatException.
        /// Because this goes through setValue, loading a different value marks the data changed.
        /// </summary>
        protected override void loadFromString(string pSaveString)
        {
            setValue(int.Parse(pSaveString) != 0);
        }

        public override void resetData()
        {
            setValue(mDefaultValue);
        }

        public static BoolData create(int pId)
        {
            return new BoolData(pId);
        }

        public static BoolData create(int pId, bool pDefaultValue)
        {
            return new BoolData(pId, pDefaultValue);
        }
    }
}
