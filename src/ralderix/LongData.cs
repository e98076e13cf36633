/*
 * Holds one long for a FunData entry, flagged as changed only on a real difference, and saved as
 * invariant-culture text.
 */
using System.Globalization;

namespace ralderix
{
    public class LongData : FunData
    {
        private long mDefaultValue;
        private long mValue;

        public LongData(int pId) : this(pId, 0)
        {
        }

        public LongData(int pId, long pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            setValue(pDefaultValue);
            // Drops the flag raised when a nonzero default was set, so a fresh object counts as
            // unchanged.
            setDataChanged(false);
        }

        public long getValue()
        {
            return mValue;
        }

        public LongData setValue(long pValue)
        {
            if (getValue() != pValue)
            {
                mValue = pValue;
                setDataChanged(true);
            }
            return this;
        }

        public LongData addValue(long pValue)
        {
            // A negative pValue subtracts; a zero one leaves both the value and the flag as they
            // are.
            return setValue(getValue() + pValue);
        }

        protected override string getSaveString()
        {
            return getValue().ToString(CultureInfo.InvariantCulture);
        }

        protected override void loadFromString(string pSaveString)
        {
            // Malformed or out-of-range text throws from long.Parse before anything changes.
            setValue(long.Parse(pSaveString, CultureInfo.InvariantCulture));
        }

        public override void resetData()
        {
            setValue(mDefaultValue);
        }

        public static LongData create(int pId)
        {
            return new LongData(pId);
        }
    }
}
