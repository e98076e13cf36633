/*
 * Tracks how much of a bonus has been bought with power points, converting points to steps at a
 * fixed price and stopping at an optional cap. fillPowerPoint adds whole steps to mCurrentAlloc.
 * It hands back the points it could not place, either because the cap was hit or because they were
 * worth less than one step.
 */
using ralderix;

namespace IdleDefense
{
    public class BonusData
    {
        private int mId;

        private long mStart;

        private float mStep;

        private long mValuePerStep;

        /// <summary>
        /// Negative means uncapped. hasMaxValue and isLimitReached both treat zero or above as a
        /// cap.
        /// </summary>
        private float mMaximum;

        private float mCurrentAlloc;

        private bool mAddToBase;

        private int mTextID;

        public BonusData()
        {
            this.mAddToBase = true;
        }

        public int getId()
        {
            return this.mId;
        }

        public long getStart()
        {
            return this.mStart;
        }

        public float getStep()
        {
            return this.mStep;
        }

        public long getValuePerStep()
        {
            return this.mValuePerStep;
        }

        public float getMaximum()
        {
            return this.mMaximum;
        }

        public bool hasMaxValue()
        {
            return this.mMaximum >= 0f;
        }

        public float getCurrentAlloc()
        {
            return this.mCurrentAlloc;
        }

        public void setCurrentAlloc(float pValue)
        {
            this.mCurrentAlloc = pValue;
        }

        public bool isAddToBase()
        {
            return this.mAddToBase;
        }

        public BonusData setAddToBase(bool pAddToBase)
        {
            this.mAddToBase = pAddToBase;
            return this;
        }

        public int getTextId()
        {
            return this.mTextID;
        }

        public bool isLimitReached()
        {
            float maximum = this.getMaximum();
            return maximum >= 0f && this.mCurrentAlloc >= maximum;
        }

        /// <summary>
        /// Converts points to steps as pPowerPoint / mValuePerStep * mStep, truncated. Example: 250
        /// points at 100 per step with step 1 gives 2 steps. With a cap of 10 and 9 already
        /// allocated, the overflow of 1 sets the allocation to 10 and returns 100 points. With no
        /// cap, the 2 steps are added and 0 is returned. A capped bonus, or input worth less than
        /// one step, returns the input unchanged.
        /// </summary>
        public float fillPowerPoint(float pPowerPoint)
        {
            if (this.isLimitReached())
            {
                return pPowerPoint;
            }
            long num = (long)(pPowerPoint / (float)this.mValuePerStep * this.mStep);
            if (num > 0L)
            {
                if (this.hasMaxValue())
                {
                    float num2 = (float)num - (this.mMaximum - this.mCurrentAlloc);
                    if (num2 > 0f)
                    {
                        this.mCurrentAlloc = this.mMaximum;
                        return (long)(num2 * (float)this.mValuePerStep / this.mStep);
                    }
                    this.mCurrentAlloc += (float)num;
                    return 0f;
                }
                else
                {
                    this.mCurrentAlloc += (float)num;
                    return 0f;
                }
            }
            else
            {
                return pPowerPoint;
            }
        }

        /// <summary>
        /// Protected so that subclasses supply the table values. The int cap is widened to float,
        /// so any negative value keeps the bonus uncapped.
        /// </summary>
        protected void init(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, int pTextID)
        {
            this.mId = pId;
            this.mStart = (long)pStart;
            this.mStep = pStep;
            this.mValuePerStep = (long)pValuePerStep;
            this.mMaximum = (float)pMaximum;
            this.mTextID = pTextID;
        }
    }
}
