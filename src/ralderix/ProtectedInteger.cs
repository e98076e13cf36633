using System;

namespace ralderix
{
    /// <summary>
    /// An int kept masked in memory: a new random mask is drawn on every change, and the true value
    /// exists only when read.
    /// </summary>
    public class ProtectedInteger
    {
        private static readonly Random mRandom = new Random();

        private int mMask;
        private int mMaskedValue;

        public ProtectedInteger()
        {
            setValue(0);
        }

        public int getValue()
        {
            return mMaskedValue ^ mMask;
        }

        public ProtectedInteger setValue(int pValue)
        {
            mMask = seedValue();
            mMaskedValue = pValue ^ mMask;
            return this;
        }

        /// <summary>
        /// A new random mask.
        /// </summary>
        public static int seedValue()
        {
            return mRandom.Next(int.MinValue, int.MaxValue);
        }

        public static ProtectedInteger create()
        {
            return new ProtectedInteger();
        }
    }
}
