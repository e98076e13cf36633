/*
 * Pops mTarget in each time the object is enabled. Scale starts at zero and then follows mCurve
 * sampled over a 0 to 1 tween lasting mCurveTime, ignoring time scale so it also plays while time
 * is stopped.
 */
using UnityEngine;

namespace IdleDefense
{
    public class MessageBoardFX : MonoBehaviour
    {
        [SerializeField]
        private float mCurveTime;
        [SerializeField]
        private AnimationCurve mCurve;
        [SerializeField]
        private Transform mTarget;

        private void OnEnable()
        {
            mTarget.localScale = Vector3.zero;

            LeanTween.value(0, 1, mCurveTime)
            .setIgnoreTimeScale(true)
            .setOnUpdate((float val) =>
            {
                var targetScale = mCurve.Evaluate(val);
                mTarget.localScale = Vector3.one * targetScale;
            });
        }
    }
}
