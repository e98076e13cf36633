/*
 * Reads each saved value as a float in the invariant culture, so a dot decimal separator parses
 * the same on any device locale.
 */
using System.Globalization;

namespace ralderix
{
    public class FloatArrayString : ValueArrayString<float>
    {
        public FloatArrayString(int pId, float pDefaultValue)
            : base(pId, pDefaultValue)
        {
        }

        protected override float parserValue(string pSaveContent)
        {
            return float.Parse(pSaveContent, CultureInfo.InvariantCulture);
        }

        public static FloatArrayString create(int pId, float pDefaultValue)
        {
            return new FloatArrayString(pId, pDefaultValue);
        }
    }
}
