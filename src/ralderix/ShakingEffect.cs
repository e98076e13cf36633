using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Shakes a transform (the battle camera) around wherever it is moved meanwhile: each update
    /// takes back the last offset and adds a new random one, until the time is up.
    /// </summary>
    public class ShakingEffect
    {
        private Transform mTarget;
        private float mSecondsRemain;
        private float mIntensity;
        private Vector3 mOffset;

        private ShakingEffect(Transform pTarget)
        {
            mTarget = pTarget;
        }

        public static ShakingEffect create(Transform pTarget)
        {
            return new ShakingEffect(pTarget);
        }

        /// <summary>
        /// pIntensity is the largest offset, in world units, on each axis.
        /// </summary>
        public void shake(float pDuration, float pIntensity)
        {
            mSecondsRemain = pDuration;
            mIntensity = pIntensity;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mSecondsRemain <= 0f)
            {
                return;
            }
            mSecondsRemain -= pSecondsElapsed;
            mTarget.localPosition -= mOffset;
            mOffset = mSecondsRemain > 0f
                ? new Vector3(MathUtils.random(-mIntensity, mIntensity), MathUtils.random(-mIntensity, mIntensity), 0f)
                : Vector3.zero;
            mTarget.localPosition += mOffset;
        }
    }
}
