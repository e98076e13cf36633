/*
 * An int-valued ValueArrayString: each saved piece of text is read back as an int.
 */
using System.Globalization;

namespace ralderix
{
    public class IntArrayString : ValueArrayString<int>
    {
        public IntArrayString(int pId, int pDefaultValue)
            : base(pId, pDefaultValue)
        {
        }

        /// <summary>
        /// Invariant culture keeps parsing independent of the device locale; malformed text throws
        /// FormatException, and out-of-range text throws OverflowException.
        /// </summary>
        protected override int parserValue(string pSaveContent)
        {
            return int.Parse(pSaveContent, CultureInfo.InvariantCulture);
        }

        public static IntArrayString create(int pId, int pDefaultValue)
        {
            return new IntArrayString(pId, pDefaultValue);
        }
    }
}
