/*
 * Counts down one timed effect identified by an integer id and carrying a power value. The effect
 * is active while its remaining time is nonzero, and a negative duration keeps it active
 * indefinitely because updates only count down positive remainders. Subclasses react through
 * onSkillStart and onSkillFinished, and an override of the latter must call the base to zero the
 * timer.
 */
using UnityEngine;

namespace IdleDefense
{
    public class DurationEffect
    {
        public enum ABNORMAL_TYPE { POISON = ID.EFFECT_HP_REGEN }

        private int mId;
        private float mSecondsRemain = 0;
        private float mEffectPower;

        public DurationEffect(int pId)
        {
            mId = pId;
        }

        public bool isActive()
        {
            return mSecondsRemain == 0 ? false : true;
        }

        public int getId()
        {
            return mId;
        }

        public float getEffectValue()
        {
            return isActive() ? mEffectPower:0;
        }

        public virtual void onManagedUpdate(float pSecondsElapsed)
        {
            if (mSecondsRemain > 0)
            {
                mSecondsRemain -= pSecondsElapsed;              
                if (mSecondsRemain <= 0)
                {
                    onSkillFinished();
                }
            }
        }

        public void reset()
        {
            mSecondsRemain = 0;
            mEffectPower = 0;
        }

        public DurationEffect startEffect(float pDuration, float pPower)
        {
            // Restarting stacks time: 3 seconds left plus a new 5 gives 8, while an endless
            // negative remainder is first reset so that a finite duration replaces it.
            if (mSecondsRemain < 0)
            {
                mSecondsRemain = 0;
            }           

            if (pDuration < 0)// duration = -1 will never finish effect
            {
                mSecondsRemain = pDuration;
            }
            else
            {
                mSecondsRemain += pDuration;
            }
            // Power is replaced, not summed.
            mEffectPower = pPower;
            onSkillStart();
            return this;
        }

        protected virtual void onSkillStart()
        {
        }

        protected virtual void onSkillFinished()
        {
            mSecondsRemain = 0;
        }
    }
}
