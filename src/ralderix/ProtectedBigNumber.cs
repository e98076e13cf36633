namespace ralderix
{
    /// <summary>
    /// A BigNumberAlpha kept masked in memory with a random int (see ProtectedInteger); the static
    /// pair masks and unmasks with a mask the caller keeps (BigNumberData).
    /// </summary>
    public class ProtectedBigNumber
    {
        private int mMask;
        private BigNumberAlpha mMaskedValue;

        public ProtectedBigNumber()
        {
            setValue(new BigNumberAlpha());
        }

        public BigNumberAlpha getValue()
        {
            return getValue(mMaskedValue, mMask);
        }

        public ProtectedBigNumber setValue(BigNumberAlpha pValue)
        {
            mMask = ProtectedInteger.seedValue();
            mMaskedValue = setValue(pValue, mMask);
            return this;
        }

        /// <summary>
        /// The true value of a masked one, as a new object.
        /// </summary>
        public static BigNumberAlpha getValue(BigNumberAlpha pMaskedValue, int pMask)
        {
            return pMaskedValue.xor(pMask);
        }

        /// <summary>
        /// The masked form of a true value, as a new object.
        /// </summary>
        public static BigNumberAlpha setValue(BigNumberAlpha pValue, int pMask)
        {
            return pValue.xor(pMask);
        }

        public static ProtectedBigNumber create()
        {
            return new ProtectedBigNumber();
        }
    }
}
