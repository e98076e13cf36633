/*
 * Plays canvas particle effects from anywhere through static methods that forward to one
 * persistent instance. Each effect is a preassigned CustomParticleFX that is repositioned and
 * replayed, not spawned, so calling the same effect again restarts it. Each call returns that
 * effect so callers can clear or disable it. Gold, gem and crystal effects can carry a "+value"
 * label, which animateText lifts and fades while cancelling the label tweens started earlier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class CanvasFX : MonoBehaviour
	{
		/// <summary>
		/// Null until the first instance's Awake runs, so the static play methods need a CanvasFX
		/// in a loaded scene before they are called.
		/// </summary>
		private static CanvasFX mInstance;

		[SerializeField]
		private ralderix.CustomParticleFX mGemParticle;
		[SerializeField]
		private ralderix.CustomParticleFX mGoldParticle;
		[SerializeField]
		private ralderix.CustomParticleFX mCrytalParticle;
		[SerializeField]
		private ralderix.CustomParticleFX mStarParticle;
		[SerializeField]
		private ralderix.CustomParticleFX mUpgradeParticle;
		[SerializeField]
		private ralderix.CustomParticleFX mGemParticleMinimal;
        [SerializeField]
        private ralderix.CustomParticleFX mGoldParticleMinimal;
        [SerializeField]
        private ralderix.CustomParticleFX mCrytalParticleMinimal;
        [SerializeField]
        private ralderix.CustomParticleFX mRuneParticleMinimal;
        [SerializeField]
        private ralderix.CustomParticleFX mStarParticleMinimal;
        [SerializeField]
        private ralderix.CustomParticleFX mRankUpFX;
        [SerializeField]
        private AnimationCurve mTextAnimCurve;

		[SerializeField]
		private Text mTxtGold;
        [SerializeField]
        private Text mTxtMinimalGold;
        [SerializeField]
        private Text mTxtGem;
		[SerializeField]
		private Text mTxtMinimalGem;
        [SerializeField]
        private Text mTxtCrytal;
        [SerializeField]
        private Text mTxtMinimalCrytal;

        /// <summary>
        /// Collects the id of every label tween started, so the next animateText can cancel them
        /// all.
        /// </summary>
        private List<int> mTweenIds = new List<int>();

		/// <summary>
		/// The first instance survives scene loads and later duplicates destroy themselves, so
		/// mInstance keeps pointing at one object.
		/// </summary>
		private void Awake()
		{
			if (mInstance == null)
			{
				mInstance = this;
				DontDestroyOnLoad(gameObject);
			}
			else if (mInstance != null)
			{
				Destroy(gameObject);
			}
		}

		public static ralderix.CustomParticleFX playGoldFX (Vector3 position, string pGold="")
		{
			return mInstance.goldFX(position, pGold);
		}

		private ralderix.CustomParticleFX goldFX(Vector3 position, string pGold="")
		{
			// An index equal to childCount places this object last among its siblings, so the
			// effect draws above sibling UI. This needs a parent transform.
			transform.SetSiblingIndex(transform.parent.childCount);
			mGoldParticle.setPosition(position);
			mGoldParticle.play();
			// Passes a callback that hides the label, tying it to the particle's deactivation.
			mGoldParticle.autoDeactive(0f, () => {
				mTxtGold.SetActive(false);
			});
			// Parenting the label to the particle makes it follow the effect's position. SetParent
			// keeps the world position by default, so the local position and scale are reset to
			// sit exactly on the particle.
			mTxtGold.transform.SetParent(mGoldParticle.transform);
			mTxtGold.transform.localPosition = Vector3.zero;
			mTxtGold.transform.localScale = Vector3.one;
			// An empty value plays the particle without showing a label. For example, "1.2K" is
			// displayed as "+1.2K".
			if (!string.IsNullOrEmpty(pGold))
			{
				mTxtGold.SetActive(true);
				pGold = "+" + pGold;
				mTxtGold.text = pGold;
				animateText(mTxtGold);
			}

			return mGoldParticle;
		}

		public static ralderix.CustomParticleFX playGemFX (Vector3 position, string pGem="")
		{
			return mInstance.gemFX(position, pGem);
		}

		private ralderix.CustomParticleFX gemFX(Vector3 position, string pGem="")
		{
			transform.SetSiblingIndex(transform.parent.childCount);
			mGemParticle.setPosition(position);
			mGemParticle.play();
			mGemParticle.autoDeactive(0f, () => {
				mTxtGem.SetActive(false);
			});
			mTxtGem.transform.SetParent(mGemParticle.transform);
            mTxtGem.transform.localPosition = Vector3.zero;
			mTxtGem.transform.localScale = Vector3.one;
            if (!string.IsNullOrEmpty(pGem))
            {
				mTxtGem.SetActive(true);
                pGem = "+" + pGem;
                mTxtGem.text = pGem;
                animateText(mTxtGem);
            }

			return mGemParticle;
		}

        /// <summary>
        /// Follows the same steps as goldFX and gemFX, using the crystal particle and its label.
        /// </summary>
        private ralderix.CustomParticleFX crytalFX(Vector3 position, string pValue)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mCrytalParticle.setPosition(position);
            mCrytalParticle.play();
            mCrytalParticle.autoDeactive(0f, () =>
            {
                mTxtCrytal.SetActive(false);
            });
            mTxtCrytal.transform.SetParent(mCrytalParticle.transform);
            mTxtCrytal.transform.localPosition = Vector3.zero;
            mTxtCrytal.transform.localScale = Vector3.one;
            if (!string.IsNullOrEmpty(pValue))
            {
                mTxtCrytal.SetActive(true);
                pValue = "+" + pValue;
                mTxtCrytal.text = pValue;
                animateText(mTxtCrytal);
            }

            return mCrytalParticle;
        }

        public static ralderix.CustomParticleFX playCrytalFX(Vector3 position, string pValue)
        {
            return mInstance.crytalFX(position, pValue);
        }

		public static ralderix.CustomParticleFX playGoldMinimalFX (Vector3 position, string pGold="")
		{
			return mInstance.goldMinimalFX(position, pGold);
		}

        /// <summary>
        /// Unlike goldFX, the label is moved onto the particle only when a value is given. An empty
        /// value leaves it wherever it was last parented.
        /// </summary>
        private ralderix.CustomParticleFX goldMinimalFX(Vector3 position, string pGold="")
		{
            transform.SetSiblingIndex(transform.parent.childCount);
			mGoldParticleMinimal.setPosition(position);
			mGoldParticleMinimal.play();
            mGoldParticleMinimal.autoDeactive(0f, () => {
                mTxtMinimalGold.SetActive(false);
            });
            if (!string.IsNullOrEmpty(pGold))
            {
				mTxtMinimalGold.transform.SetParent(mGoldParticleMinimal.transform);
				mTxtMinimalGold.transform.localPosition = Vector3.zero;
				mTxtMinimalGold.transform.localScale = Vector3.one;
                mTxtMinimalGold.SetActive(true);
                pGold = "+" + pGold;
				mTxtMinimalGold.text = pGold;
                animateText(mTxtMinimalGold);
            }
			return mGoldParticleMinimal;
		}

		public static ralderix.CustomParticleFX playGemMinimalFX (Vector3 position, string pValue="")
		{
			return mInstance.gemMinimalFX(position, pValue);
		}

		/// <summary>
		/// Follows goldMinimalFX's pattern for the gem label, reparenting only when a value is
		/// given.
		/// </summary>
		private ralderix.CustomParticleFX gemMinimalFX(Vector3 position, string pValue)
		{
			transform.SetSiblingIndex(transform.parent.childCount);
			mGemParticleMinimal.setPosition(position);
			mGemParticleMinimal.play();
			mGemParticleMinimal.autoDeactive(0f, () => {
				mTxtMinimalGem.SetActive(false);
			});
            if (!string.IsNullOrEmpty(pValue))
            {
				mTxtMinimalGem.transform.SetParent(mGemParticleMinimal.transform);
				mTxtMinimalGem.transform.localPosition = Vector3.zero;
				mTxtMinimalGem.transform.localScale = Vector3.one;
                mTxtMinimalGem.SetActive(true);
                pValue = "+" + pValue;
				mTxtMinimalGem.text = pValue;
                animateText(mTxtMinimalGem);
            }
			return mGemParticleMinimal;
		}

        /// <summary>
        /// Follows the same minimal pattern for the crystal particle and its label.
        /// </summary>
        private ralderix.CustomParticleFX crytalMinimalFX(Vector3 position, string pValue)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mCrytalParticleMinimal.setPosition(position);
            mCrytalParticleMinimal.play();
            mCrytalParticleMinimal.autoDeactive(0f, () =>
            {
                mTxtMinimalCrytal.SetActive(false);
            });
            if (!string.IsNullOrEmpty(pValue))
            {
				mTxtMinimalCrytal.transform.SetParent(mCrytalParticleMinimal.transform);
				mTxtMinimalCrytal.transform.localPosition = Vector3.zero;
				mTxtMinimalCrytal.transform.localScale = Vector3.one;
                mTxtMinimalCrytal.SetActive(true);
                pValue = "+" + pValue;
                mTxtMinimalCrytal.text = pValue;
                animateText(mTxtMinimalCrytal);
            }
            return mCrytalParticleMinimal;
        }

        public static ralderix.CustomParticleFX playCrytalMinimalFX(Vector3 position, string pValue="")
        {
            return mInstance.crytalMinimalFX(position, pValue);
        }

		public static ralderix.CustomParticleFX playStarFX (Vector3 position)
		{
			return mInstance.starFX(position);
		}

		/// <summary>
		/// Star, rune, rank-up and upgrade effects have no label, so they pass a null callback and
		/// only reposition and play.
		/// </summary>
		private ralderix.CustomParticleFX starFX(Vector3 position)
		{
			transform.SetSiblingIndex(transform.parent.childCount);
			mStarParticle.setPosition(position);
			mStarParticle.play();
			mStarParticle.autoDeactive(0f, null);

			return mStarParticle;
		}

		public static ralderix.CustomParticleFX playStarMinimalFX (Vector3 position)
		{
			return mInstance.starMinimalFX(position);
		}

		private ralderix.CustomParticleFX starMinimalFX(Vector3 position)
		{
			transform.SetSiblingIndex(transform.parent.childCount);
			mStarParticleMinimal.setPosition(position);
            mStarParticleMinimal.play();
            mStarParticleMinimal.autoDeactive(0f, null);

			return mStarParticleMinimal;
		}

        public static ralderix.CustomParticleFX playRuneMinimalFX(Vector3 position)
        {
            return mInstance.runeMinimalFX(position);
        }

        private ralderix.CustomParticleFX runeMinimalFX(Vector3 position)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mRuneParticleMinimal.setPosition(position);
            mRuneParticleMinimal.play();
            mRuneParticleMinimal.autoDeactive(0f, null);

            return mRuneParticleMinimal;
        }

        private ralderix.CustomParticleFX rankUpFX(Vector3 pPosition)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mRankUpFX.setPosition(pPosition);
            mRankUpFX.play();
            mRankUpFX.autoDeactive(0f, null);

            return mRankUpFX;
        }

        public static ralderix.CustomParticleFX playRankUpFX(Vector3 pPosition)
        {
            return mInstance.rankUpFX(pPosition);
        }

        private ralderix.CustomParticleFX upgradeFX(Vector3 pPosition)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mUpgradeParticle.setPosition(pPosition);
            mUpgradeParticle.play();
            mUpgradeParticle.autoDeactive(0f, null);

            return mUpgradeParticle;
        }

        public static ralderix.CustomParticleFX playUpgradeFX(Vector3 pPosition)
        {
            return mInstance.upgradeFX(pPosition);
        }

        private void animateText(Text pText)
        {
            // Stops every earlier label tween, so a new label does not keep rising or fading from
            // a previous animation.
            foreach(int id in mTweenIds)
            {
                LeanTween.cancel(id);
            }
            // Alpha goes back to 1 because an earlier fade may have left the text transparent.
            Color tempColor = pText.color;
            tempColor.a = 1f;
            pText.color = tempColor;
            RectTransform rect = pText.GetComponent<RectTransform>();
            // The rise is measured from wherever the label is when this call starts.
            float defaultY = rect.anchoredPosition.y;

			ralderix.FXController.Bubble(pText.transform, 0.5f);

            // Over 0.5 s the curve is sampled from 0 to 1, and each value is scaled to 100 UI
            // units above the start. A curve value of 0.5 puts the label 50 units up.
            int tweenId = LeanTween.value(0f, 1f, 0.5f).setOnUpdate((float val) => {
                float offset = mTextAnimCurve.Evaluate(val);
                rect.SetY(defaultY + (100 * offset));
            }).id;

            mTweenIds.Add(tweenId);

            // After a 1 s delay, alpha falls from 1 to 0 over 1 s, so a label is gone about 2 s
            // after it appears. The closure writes to the same tempColor each frame.
            tweenId = LeanTween.value(1f, 0f, 1f).setDelay(1).setOnUpdate((float val) => {
                tempColor.a = val;
                pText.color = tempColor;
            }).id;

            mTweenIds.Add(tweenId);
        }
	}
}
