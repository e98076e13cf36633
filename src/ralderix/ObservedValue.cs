using System;
using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// A value that calls onValueChange whenever it is set to something different. The starting
    /// value is set without a call.
    /// </summary>
    public class ObservedValue<T>
    {
        public Action onValueChange;

        private T mValue;

        public ObservedValue(T pValue)
        {
            mValue = pValue;
        }

        public T Value
        {
            get
            {
                return mValue;
            }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(mValue, value))
                {
                    mValue = value;
                    if (onValueChange != null)
                    {
                        onValueChange();
                    }
                }
            }
        }
    }
}
