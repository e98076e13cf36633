/*
 * A save type for arrays of BigNumberAlpha values. The base class handles storage, and parserValue
 * rebuilds each saved element from its string through BigNumberAlpha's string constructor.
 */
namespace ralderix
{
    public class BigNumberArrayString : ValueArrayString<BigNumberAlpha>
    {
        public BigNumberArrayString(int pId, BigNumberAlpha pDefaultValue)
            : base(pId, pDefaultValue)
        {
        }

        protected override BigNumberAlpha parserValue(string pSaveContent)
        {
            return new BigNumberAlpha(pSaveContent);
        }

        public static BigNumberArrayString create(int pId, BigNumberAlpha pDefaultValue)
        {
            return new BigNumberArrayString(pId, pDefaultValue);
        }
    }
}
