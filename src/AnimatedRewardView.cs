/*
 * Shows one reward card with an icon, an "x" quantity and a star count. It plays an appear
 * animation and switches to idle after one second. show may be called while a previous run is
 * still playing, and it restarts cleanly. isAvailable is false only during the one-second appear
 * phase. playRankUpFx adds a star particle and a bloom highlight, and the next show clears both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class AnimatedRewardView : MonoBehaviour
    {
        [SerializeField] private Image mImgRewardIcon;
        [SerializeField] private Text mTxtRewardQuantity;
        [SerializeField] private CustomUAnimationFX mAnimatorController;
        [SerializeField] private Image mImgBloom;

        public StarViewer starViewerPrefab;

        private Coroutine mCoroutine;
        private bool mIsBussy;
        private StarViewer mStarViewer;
        private CustomParticleFX mRankUpParticle;
        private List<int> mCurrentTweenIds = new List<int>();

        private void Start()
        {}

        public void show(Sprite pIcon, int pQuantity, int pStars = 0)
        {
            StarViewer.showStar(ref mStarViewer, pStars, starViewerPrefab, transform, 1);
            gameObject.SetActive(true);
            if (mRankUpParticle != null)
            {
                mRankUpParticle.clear();
            }
            mImgRewardIcon.sprite = pIcon;
            mTxtRewardQuantity.text = "x" + pQuantity;

            // A repeated show cuts the previous run short: its rank-up tweens are cancelled, the
            // bloom image is reset to white and the coroutine is stopped before a new one starts.
            if(mCoroutine != null)
            {
                foreach (int lID in mCurrentTweenIds)
                {
                    LeanTween.cancel(lID);
                }
                mCurrentTweenIds.Clear();

                mImgBloom.color = Color.white;
                StopCoroutine(mCoroutine);
            }
            mCoroutine = StartCoroutine(iEPlayFX());
        }

        /// <summary>
        /// GetHashCode on these int-backed enum values returns the value itself, so Appear plays
        /// state 1 and Idle state 2; the card reports busy for the one second in between.
        /// </summary>
        IEnumerator iEPlayFX()
        {
            mIsBussy = true;
            mAnimatorController.play(RewardCardAnimationState.Appear.GetHashCode());


            yield return new WaitForSeconds(1f);

            mAnimatorController.play(RewardCardAnimationState.Idle.GetHashCode());
            mIsBussy = false;
        }

        public bool isAvailable()
        {
            return !mIsBussy;
        }

        /// <summary>
        /// Tween ids are kept so that a later show can cancel the bloom highlight mid-run.
        /// </summary>
        internal void playRankUpFx()
        {
            mRankUpParticle = CanvasFX.playStarFX(transform.position);

            int lId = FXController.SingleHightLight(mImgBloom ,0.25f);
            mCurrentTweenIds.Add(lId);
        }

        public enum RewardCardAnimationState
        {
            Appear = 1,
            Idle = 2
        }
    }
}
