/*
 * Holds a signed number of any size as one BigInteger equal to the value times one million, which
 * fixes the precision at six decimals. Ints, longs and strings become that scaled form exactly,
 * while floats are rounded to the sixth decimal first. Addition and subtraction work on the scaled
 * values directly. Multiplication divides one SCALE back out and division multiplies one in first,
 * and each cuts the extra digits toward zero. GetString, GetKKKString and ToString divide SCALE
 * back out to produce text.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace ralderix
{
    /// <summary>
    /// A number of any size, kept exactly as a whole count of millionths, so ratios such as 25 of
    /// 100 give 0.25. Operators return new objects; Add, Subtract and Multiply change this one.
    /// ToString gives plain digits (and a fraction only when there is one) that the string
    /// constructor reads back unchanged.
    /// </summary>
    public class BigNumberAlpha
    {
        /// <summary>
        /// The string constructor's padding and ToString's padding both depend on this count, so
        /// changing it changes the text format as well as the precision.
        /// </summary>
        private const int FRACTION_DIGITS = 6;
        private static readonly BigInteger SCALE = BigInteger.Pow(10, FRACTION_DIGITS);

        // The value times SCALE.
        private BigInteger mValue;

        public BigNumberAlpha()
        {
        }

        public BigNumberAlpha(int pValue)
        {
            // An int times a BigInteger is done in BigInteger, so no int range is exceeded here or
            // in the long constructor and CompareTo(int).
            mValue = pValue * SCALE;
        }

        public BigNumberAlpha(long pValue)
        {
            mValue = pValue * SCALE;
        }

        /// <summary>
        /// Reads "[-]digits[.digits]"; an empty string is zero. Digits past the sixth decimal are
        /// dropped.
        /// </summary>
        public BigNumberAlpha(string pValue)
        {
            if (pValue.Length == 0)
            {
                return;
            }
            bool lNegative = pValue[0] == '-';
            // "-1.5" splits into "1" and "5", and ".25" gives an empty whole part, which becomes
            // "0" on the next line.
            string[] lParts = pValue.TrimStart('-').Split('.');
            string lWhole = lParts[0].Length > 0 ? lParts[0] : "0";
            string lFraction = lParts.Length > 1 ? lParts[1] : string.Empty;
            // The fraction is cut, not rounded, to six digits ("1.2345678" keeps "234567") or
            // padded with zeros ("5" becomes "500000"). The parsed "1" + "500000" is then 1500000,
            // which is 1.5.
            lFraction = lFraction.Length > FRACTION_DIGITS ? lFraction.Substring(0, FRACTION_DIGITS) : lFraction.PadRight(FRACTION_DIGITS, '0');
            mValue = BigInteger.Parse(lWhole + lFraction, CultureInfo.InvariantCulture);
            if (lNegative)
            {
                mValue = -mValue;
            }
        }

        // pScaled only tells this constructor from the public ones.
        private BigNumberAlpha(BigInteger pScaledValue, bool pScaled)
        {
            mValue = pScaledValue;
        }

        private static BigInteger scale(float pValue)
        {
            // Rounded to the sixth decimal, which also drops the float's binary noise (1.1f is
            // 1.100000).
            return new BigInteger(Math.Round((double)pValue * (double)SCALE));
        }

        public static BigNumberAlpha Create(int pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        public static BigNumberAlpha Create(long pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        public static BigNumberAlpha Create(float pValue)
        {
            return new BigNumberAlpha(scale(pValue), true);
        }

        public static BigNumberAlpha Create(string pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        // A new instance each time, so changing one in place never changes another.
        public static BigNumberAlpha One { get { return new BigNumberAlpha(1); } }

        public static BigNumberAlpha Two { get { return new BigNumberAlpha(2); } }

        public static BigNumberAlpha Ten { get { return new BigNumberAlpha(10); } }

        public static BigNumberAlpha OneHundred { get { return new BigNumberAlpha(100); } }

        public static BigNumberAlpha Max(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            // On a tie pA is returned, and the result is one of the inputs rather than a copy, so
            // an in-place Add on it changes that input.
            return pA.CompareTo(pB) >= 0 ? pA : pB;
        }

        public BigNumberAlpha Add(BigNumberAlpha pValue)
        {
            mValue += pValue.mValue;
            return this;
        }

        public BigNumberAlpha Subtract(BigNumberAlpha pValue)
        {
            mValue -= pValue.mValue;
            return this;
        }

        public BigNumberAlpha Multiply(BigNumberAlpha pValue)
        {
            // SCALE appears in both factors, so one SCALE is removed: 1.5 × 2.5 is 1500000 ×
            // 2500000 / 1000000 = 3750000, which is 3.75.
            mValue = mValue * pValue.mValue / SCALE;
            return this;
        }

        /// <summary>
        /// A new value; the exponent must not be negative.
        /// </summary>
        public BigNumberAlpha Pow(int pExponent)
        {
            if (pExponent == 0)
            {
                return One;
            }
            BigInteger lFraction;
            // When the fraction is zero the whole part is raised exactly: 3 to the 4th is 81 ×
            // SCALE.
            BigInteger lWhole = BigInteger.DivRem(mValue, SCALE, out lFraction);
            if (lFraction.IsZero)
            {
                return new BigNumberAlpha(BigInteger.Pow(lWhole, pExponent) * SCALE, true);
            }
            // SCALE appears n times in mValue^n, so n − 1 of them are divided out, with truncation
            // only once at the end. For 1.5 squared this is 1500000² / 1000000 = 2250000, which is
            // 2.25.
            return new BigNumberAlpha(BigInteger.Pow(mValue, pExponent) / BigInteger.Pow(SCALE, pExponent - 1), true);
        }

        public int CompareTo(BigNumberAlpha pValue)
        {
            return mValue.CompareTo(pValue.mValue);
        }

        public int CompareTo(int pValue)
        {
            return mValue.CompareTo(pValue * SCALE);
        }

        public int CompareTo(float pValue)
        {
            return mValue.CompareTo(scale(pValue));
        }

        /// <summary>
        /// The whole part, cut toward zero.
        /// </summary>
        public int ToInt()
        {
            // Converting a BigInteger that does not fit an int throws an OverflowException.
            return (int)(mValue / SCALE);
        }

        public double readableValue
        {
            // This is only approximate once the value exceeds double's exact range, so it is for
            // display or rough math, not for comparisons.
            get { return (double)mValue / (double)SCALE; }
        }

        /// <summary>
        /// With pWholePart the digits of the whole part only (cut toward zero), else as ToString.
        /// </summary>
        public string GetString(bool pWholePart)
        {
            if (pWholePart)
            {
                return (mValue / SCALE).ToString(CultureInfo.InvariantCulture);
            }
            return ToString();
        }

        /// <summary>
        /// The whole part shortened as LogicGeneral.formatUnit does: three leading digits and K, M,
        /// B, T, then letter pairs from 16 digits on ("1234567" gives "1.23M").
        /// </summary>
        public string GetKKKString()
        {
            // The fraction is dropped before formatting, so 999.9 shows as "999".
            BigInteger lWhole = mValue / SCALE;
            string lDigits = BigInteger.Abs(lWhole).ToString(CultureInfo.InvariantCulture);
            string lSign = lWhole.Sign < 0 ? "-" : string.Empty;
            int lLength = lDigits.Length;
            if (lLength <= 3)
            {
                return lSign + lDigits;
            }
            // This is the digit count of the leading group, 1 to 3. For 12345 it is 2, giving "12"
            // + "." + "3" + 'K' = "12.3K". The following digits are cut, not rounded.
            int lFirst = (lLength - 1) % 3 + 1;
            StringBuilder lBuilder = new StringBuilder(lSign).Append(lDigits, 0, lFirst);
            if (lFirst < 3)
            {
                lBuilder.Append('.').Append(lDigits, lFirst, 3 - lFirst);
            }
            if (lLength > 15)
            {
                // From 16 digits on, each further three digits move one letter, and after 26
                // letters the pair grows by one: 16 digits give "AA", 19 give "BB", and 94 give
                // "AAA".
                int lRepeat = (lLength - 16) / (25 * 3 + 3) + 2;
                lBuilder.Append((char)('A' + ((lLength - 16) / 3) % 26), lRepeat);
            }
            else
            {
                lBuilder.Append("KMBT"[(lLength - 4) / 3]);
            }
            return lBuilder.ToString();
        }

        public override string ToString()
        {
            // The remainder is taken of the absolute value, so the fraction digits stay positive
            // for negative numbers.
            BigInteger lFraction = BigInteger.Remainder(BigInteger.Abs(mValue), SCALE);
            string lWhole = (mValue / SCALE).ToString(CultureInfo.InvariantCulture);
            if (lFraction.IsZero)
            {
                return lWhole;
            }
            // For values between −1 and 0 the whole part divides to 0, which has no sign, so "-0"
            // is forced: −500000 becomes "-0.5".
            if (mValue.Sign < 0 && mValue > -SCALE)
            {
                lWhole = "-0";
            }
            // Padding restores leading zeros that the remainder loses, and trimming drops trailing
            // zeros: 0.05 has remainder 50000, padded to "050000" and trimmed to "05".
            return lWhole + "." + lFraction.ToString(CultureInfo.InvariantCulture).PadLeft(FRACTION_DIGITS, '0').TrimEnd('0');
        }

        public override bool Equals(object pObject)
        {
            BigNumberAlpha lValue = pObject as BigNumberAlpha;
            // Equality compares scaled values, so "1" and "1.000000" are equal, and GetHashCode
            // agrees because it hashes the same field.
            return !ReferenceEquals(lValue, null) && mValue == lValue.mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        /// <summary>
        /// Masks the scaled value with an int (ProtectedBigNumber); applying it twice gives back
        /// the value.
        /// </summary>
        internal BigNumberAlpha xor(int pMask)
        {
            return new BigNumberAlpha(mValue ^ pMask, true);
        }

        public static bool operator ==(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            // Two nulls are equal, and a null left side never reaches Equals.
            if (ReferenceEquals(pA, null))
            {
                return ReferenceEquals(pB, null);
            }
            return pA.Equals(pB);
        }

        public static bool operator !=(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return !(pA == pB);
        }

        /// <summary>
        /// Unlike Add, the operators leave both inputs unchanged.
        /// </summary>
        public static BigNumberAlpha operator +(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return new BigNumberAlpha(pA.mValue + pB.mValue, true);
        }

        public static BigNumberAlpha operator +(BigNumberAlpha pA, float pB)
        {
            // The float is first rounded to six decimals by scale, as in every float overload.
            return new BigNumberAlpha(pA.mValue + scale(pB), true);
        }

        public static BigNumberAlpha operator -(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return new BigNumberAlpha(pA.mValue - pB.mValue, true);
        }

        public static BigNumberAlpha operator -(BigNumberAlpha pA, float pB)
        {
            return new BigNumberAlpha(pA.mValue - scale(pB), true);
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return new BigNumberAlpha(pA.mValue * pB.mValue / SCALE, true);
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, int pB)
        {
            // The int is not scaled, so no SCALE is divided out: 1.5 × 3 is 1500000 × 3 = 4500000.
            return new BigNumberAlpha(pA.mValue * pB, true);
        }

        public static BigNumberAlpha operator *(int pA, BigNumberAlpha pB)
        {
            return pB * pA;
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, long pB)
        {
            return new BigNumberAlpha(pA.mValue * pB, true);
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, float pB)
        {
            return new BigNumberAlpha(pA.mValue * scale(pB) / SCALE, true);
        }

        public static BigNumberAlpha operator /(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            // Multiplying by SCALE before dividing keeps six decimals: 25 / 100 is 25000000 ×
            // 1000000 / 100000000 = 250000, which is 0.25.
            return new BigNumberAlpha(pA.mValue * SCALE / pB.mValue, true);
        }

        public static BigNumberAlpha operator /(BigNumberAlpha pA, int pB)
        {
            // The quotient is truncated at the sixth decimal: 7 / 2 is 3500000, which is 3.5.
            return new BigNumberAlpha(pA.mValue / pB, true);
        }

        public static BigNumberAlpha operator /(BigNumberAlpha pA, float pB)
        {
            // As with division by a BigNumberAlpha, the float is scaled, so 2 / 0.5f is 2000000 ×
            // 1000000 / 500000 = 4000000, which is 4.
            return new BigNumberAlpha(pA.mValue * SCALE / scale(pB), true);
        }
    }
}
