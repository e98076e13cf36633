/*
 * Turns the bar's animated effect on or off by enabling the Animator and showing or hiding its
 * animated image together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ProcessBarFX : MonoBehaviour
    {
        [SerializeField]
        private Animator mAnimator;
        [SerializeField]
        private Image mAnimatedObj;

        public void activeFX(bool pValue)
        {
            mAnimator.enabled = pValue;
            mAnimatedObj.SetActive(pValue);
        }
    }
}
