/*
 * Holds one int for a FunData entry, flagged as changed only when a set really alters it, and
 * saved as invariant-culture text.
 */
using System.Globalization;

namespace ralderix
{
    public class IntegerData : FunData
    {
        private int mDefaultValue;
        private int mValue;

        public IntegerData(int pId) : this(pId, 0)
        {
        }

        public IntegerData(int pId, int pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            setValue(pDefaultValue);
            // Clearing the flag here makes a new object count as unchanged; with a default of 5,
            // setValue raises the flag and this line drops it.
            setDataChanged(false);
        }

        public int getValue()
        {
            return mValue;
        }

        public IntegerData setValue(int pValue)
        {
            if (getValue() != pValue)
            {
                mValue = pValue;
                setDataChanged(true);
            }
            return this;
        }

        public IntegerData addValue(int pValue)
        {
            return setValue(getValue() + pValue);
        }

        protected override string getSaveString()
        {
            return getValue().ToString(CultureInfo.InvariantCulture);
        }

        protected override void loadFromString(string pSaveString)
        {
            // Loading a value equal to the current one leaves the flag untouched; malformed text
            // throws FormatException.
            setValue(int.Parse(pSaveString, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Goes through setValue, so resetting a value that already equals the default raises no
        /// flag.
        /// </summary>
        public override void resetData()
        {
            setValue(mDefaultValue);
        }

        public static IntegerData create(int pId)
        {
            return new IntegerData(pId);
        }

        public static IntegerData create(int pId, int pDefaultValue)
        {
            return new IntegerData(pId, pDefaultValue);
        }
    }
}
