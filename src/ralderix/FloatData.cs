/*
 * Holds one saved float with a default. Every change goes through setValue, which marks the entry
 * changed only when the value differs. Text is written and read in the invariant culture.
 */
using System.Globalization;

namespace ralderix
{
    public class FloatData : FunData
    {
        private float mDefaultValue;
        private float mValue;

        public FloatData(int pId) : this(pId, 0f)
        {
        }

        public FloatData(int pId, float pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            setValue(pDefaultValue);
            // Cleared here so that a fresh entry holding its default is not written until a real
            // change.
            setDataChanged(false);
        }

        public float getValue()
        {
            return mValue;
        }

        public FloatData setValue(float pValue)
        {
            if (getValue() != pValue)
            {
                mValue = pValue;
                setDataChanged(true);
            }
            return this;
        }

        public FloatData addValue(float pValue)
        {
            // Goes through setValue, so addValue(0) leaves the flag alone, while 2 plus 0.5 stores
            // 2.5 and marks the entry changed.
            return setValue(getValue() + pValue);
        }

        protected override string getSaveString()
        {
            return getValue().ToString(CultureInfo.InvariantCulture);
        }

        protected override void loadFromString(string pSaveString)
        {
            setValue(float.Parse(pSaveString, CultureInfo.InvariantCulture));
        }

        public override void resetData()
        {
            setValue(mDefaultValue);
        }

        public static FloatData create(int pId)
        {
            return new FloatData(pId);
        }

        public static FloatData create(int pId, float pDefaultValue)
        {
            return new FloatData(pId, pDefaultValue);
        }
    }
}
