/*
 * A saveable big-number field that never holds its true value as is. Each change draws a new seed
 * from ProtectedInteger.seedValue and keeps ProtectedBigNumber's encoded form, and getValue
 * decodes it with that seed. The save string is "seed,encoded", so loading restores both parts
 * without encoding again.
 */
namespace ralderix
{

    public class BigNumberData : FunData
    {
        private int mXorValue;
        private BigNumberAlpha mVirtualValue = new BigNumberAlpha();
        private ProtectedBigNumber mDefaultValue;

        public BigNumberData(int pId) : this(pId, new BigNumberAlpha())
        {
        }

        /// <summary>
        /// The default is also kept in protected form. The dirty flag is cleared so that
        /// construction does not count as a change to save.
        /// </summary>
        public BigNumberData(int pId, BigNumberAlpha pDefaultValue) : base(pId)
        {
            mDefaultValue = ProtectedBigNumber.create().setValue(pDefaultValue);
            seedValue(pDefaultValue);
            setDataChanged(false);
        }

        public BigNumberAlpha getValue()
        {
            return ProtectedBigNumber.getValue(mVirtualValue, mXorValue);
        }

        /// <summary>
        /// Uses BigNumberAlpha's != operator. An equal value keeps the current seed and leaves the
        /// dirty flag untouched.
        /// </summary>
        public BigNumberData setValue(BigNumberAlpha pValue)
        {
            if (getValue() != pValue)
            {
                seedValue(pValue);
                setDataChanged(true);
            }
            return this;
        }

        public BigNumberData addValue(BigNumberAlpha pValue)
        {
            return setValue(getValue() + pValue);
        }

        protected override string getSaveString()
        {
            return string.Format("{0},{1}", mXorValue, mVirtualValue);
        }

        /// <summary>
        /// Assigns the fields directly, so the dirty flag does not change. Input missing the comma
        /// throws IndexOutOfRangeException, and a non-integer seed throws FormatException.
        /// </summary>
        protected override void loadFromString(string pSaveString)
        {
            string[] lObjects = pSaveString.Split(',');
            mXorValue = int.Parse(lObjects[0]);
            mVirtualValue = new BigNumberAlpha(lObjects[1]);
        }

        public override void resetData()
        {
            setValue(mDefaultValue.getValue());
        }

        private void seedValue(BigNumberAlpha pTrueValue)
        {
            mXorValue = ProtectedInteger.seedValue();
            mVirtualValue = ProtectedBigNumber.setValue(pTrueValue, mXorValue);
        }

        public static BigNumberData create(int pId)
        {
            return new BigNumberData(pId);
        }

        public static BigNumberData create(int pId, BigNumberAlpha pDefaultValue)
        {
            return new BigNumberData(pId, pDefaultValue);
        }
    }
}
