/*
 * Subclasses supply parserValue, which turns one saved piece back into a T. Each mutator marks the
 * data changed and returns this for chaining. loadFromString and the reads set no flag. listValues
 * returns the list itself, not a copy, and changes made through it do not set the changed flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ralderix
{
    /// <summary>
    /// A list of values saved as one comma-separated string. Reading outside the list gives the
    /// default value, writing past its end grows it with defaults, and loading replaces the whole
    /// list.
    /// </summary>
    public abstract class ValueArrayString<T> : FunData
    {
        private T mDefaultValue;
        private List<T> mValues = new List<T>();

        public ValueArrayString(int pId, T pDefaultValue) : base(pId)
        {
            mDefaultValue = pDefaultValue;
        }

        protected abstract T parserValue(string pSaveContent);

        public List<T> listValues()
        {
            return mValues;
        }

        public int getTotalValues()
        {
            return mValues.Count;
        }

        public T getValueAt(int pIndex)
        {
            if (pIndex >= 0 && pIndex < mValues.Count)
            {
                return mValues[pIndex];
            }
            return mDefaultValue;
        }

        public ValueArrayString<T> setValueAt(int pIndex, T pValue)
        {
            // Pads with the default up to pIndex. Setting index 3 on a list of 1 adds entries at
            // 1, 2 and 3, giving a count of 4, then overwrites index 3. A negative index adds
            // nothing, and the list then throws.
            while (mValues.Count <= pIndex)
            {
                mValues.Add(mDefaultValue);
            }
            mValues[pIndex] = pValue;
            setDataChanged(true);
            return this;
        }

        public ValueArrayString<T> addValue(T pValue)
        {
            mValues.Add(pValue);
            setDataChanged(true);
            return this;
        }

        public ValueArrayString<T> clearValue()
        {
            mValues.Clear();
            setDataChanged(true);
            return this;
        }

        public bool containValue(T pValue)
        {
            return mValues.Contains(pValue);
        }

        /// <summary>
        /// -1 when the value is absent.
        /// </summary>
        public int getIndexOf(T pValue)
        {
            return mValues.IndexOf(pValue);
        }

        protected override string getSaveString()
        {
            string[] lValues = new string[mValues.Count];
            for (int i = 0; i < lValues.Length; i++)
            {
                // With the invariant culture, 1.5 saves as "1.5" rather than "1,5", which would
                // split into two items on load.
                lValues[i] = Convert.ToString(mValues[i], CultureInfo.InvariantCulture);
            }
            return string.Join(",", lValues);
        }

        protected override void loadFromString(string pSaveString)
        {
            mValues.Clear();
            // Splitting an empty string would give one empty piece, and parserValue would get it
            // as an item; skipping it loads an empty list.
            if (pSaveString.Length > 0)
            {
                foreach (string lValue in pSaveString.Split(','))
                {
                    mValues.Add(parserValue(lValue));
                }
            }
        }

        /// <summary>
        /// Empties the list, so every index reads as the default.
        /// </summary>
        public override void resetData()
        {
            clearValue();
        }
    }
}
