/*
 * Holds designer-set animation curves and two particle effects on a single scene instance, and
 * exposes static helpers that drive them through LeanTween. Each scale helper captures the
 * target's current scale, tweens a value between 0 and 1 on unscaled time, maps it through a curve
 * each update, and restores the captured scale on completion. The helpers read the singleton, so
 * they need an instance whose Awake has run.
 */
using System;
using UnityEngine;

namespace ralderix
{
	public class FXController : MonoBehaviour
	{				
		private static FXController mInstance;
		[Serializable]
		public class CurveAnimation
		{			
			public AnimationCurve curveX;
			public AnimationCurve curveY;
			public float time;
		}
		[SerializeField]
		private CurveAnimation mPopupOpen = null;
		[SerializeField]
		private CurveAnimation mPopupClose = null;
		[SerializeField]
		private CustomParticleFX mFeatherFX = null;
		[SerializeField]
		private CustomParticleFX mStarFX = null;

		[SerializeField]
		private AnimationCurve mBubbleAnim = null;
		[SerializeField]
		private AnimationCurve mBubbleAnim2 = null;
		[SerializeField]
		private AnimationCurve mHightLightAnim = null;

		public static FXController instance
		{
			get {
				return mInstance;
			}
		}

		/// <summary>
		/// The first instance becomes the singleton; any later one destroys its own GameObject.
		/// </summary>
		void Awake()
		{
			if (mInstance == null)
			{
				mInstance = this;
			} else if (mInstance != this) {
				Destroy(this.gameObject); 
			}
		}

		void OnDestroy()
		{
			// Cancels every LeanTween tween, not only those started here.
			LeanTween.cancelAll();
		}

		public delegate void OpenClosePopupDelegate();

		public static int OpenPopup(Transform pTarget, System.Action pOnFinished = null) {
			Vector3 defaulScale = pTarget.transform.localScale;
			pTarget.transform.localScale = Vector3.zero;
			// The tween is bound to the target's GameObject; the returned id lets callers cancel
			// it.
			int i = LeanTween.value(pTarget.gameObject, 0f, 1f, mInstance.mPopupOpen.time)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {					
					float dx = instance.mPopupOpen.curveX.Evaluate(val);
					float dy = instance.mPopupOpen.curveY.Evaluate(val);
					// Assigning a Vector2 sets the z scale to 0 during the tween until completion
					// restores it.
					pTarget.transform.localScale = new Vector2(defaulScale.x * dx, defaulScale.y * dy);
				})
				.setOnComplete(() => {
					pTarget.transform.localScale = defaulScale;
					if (pOnFinished != null)
					{
						pOnFinished.Invoke();
					}
				})
				.id;
			return i;
		}
		public static int ClosePopup(Transform pTarget, System.Action pOnFinished = null)
		{
			Vector3 defaulScale = pTarget.transform.localScale;
			// Runs the value from 1 to 0, so the close curves are sampled backwards, starting from
			// unit scale.
			pTarget.transform.localScale = Vector3.one;
			int i = LeanTween.value(pTarget.gameObject, 1f, 0f, instance.mPopupClose.time)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {					
					float dx = instance.mPopupClose.curveX.Evaluate(val);
					float dy = instance.mPopupClose.curveY.Evaluate(val);
					pTarget.transform.localScale = new Vector2(defaulScale.x * dx, defaulScale.y * dy);
				})
				.setOnComplete(() => {
					pTarget.transform.localScale = defaulScale;
					if (pOnFinished != null)
					{
						pOnFinished.Invoke();
					}
				})
				.id;
			return i;
		}

		public static void Bubble(Transform pTarget, float pTime, System.Action pOnFinished = null)
		{
			Vector3 defaulScale = pTarget.transform.localScale;
			LeanTween.value(pTarget.gameObject, 0f, 1f, pTime)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {
					float val2 = instance.mBubbleAnim.Evaluate(val);
					pTarget.transform.localScale = defaulScale * val2;
				}).setOnComplete(() => {
					pTarget.transform.localScale = defaulScale;
					if (pOnFinished != null)
					{
						pOnFinished.Invoke();
					}
				});
		}

		public static int Bubble2(Transform pTarget, float pTime, float offsetRatio = 0, System.Action pOnFinished = null)
		{
			Vector3 defaulScale = pTarget.transform.localScale;
			int i = LeanTween.value(0, 1, pTime)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {
					// Shifts the curve sample, e.g. offsetRatio 0.2 at val 0.5 samples 0.7.
					if (val > 1)
					{
						val -= offsetRatio;
					}else{
						val += offsetRatio;
					}					
					float val2 = instance.mBubbleAnim2.Evaluate(val);
					pTarget.transform.localScale = defaulScale * val2;
				}).setOnComplete(() => {
					pTarget.transform.localScale = defaulScale;
					if (pOnFinished != null)
					{
						pOnFinished.Invoke();
					}
				}).id;
			return i;
		}

		public static void BubbleLoop(Transform pTarget, float pTime)
		{
			Vector3 defaulScale = pTarget.transform.localScale;
			LeanTween.value(pTarget.gameObject, 0f, 1f, pTime)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {
					float val2 = instance.mBubbleAnim2.Evaluate(val);
					pTarget.transform.localScale = defaulScale * val2;
				}).setOnComplete(() => {
					pTarget.transform.localScale = defaulScale;
					// Restarts itself on each completion, so the pulse repeats until the target's
					// tweens are cancelled.
					BubbleLoop(pTarget, pTime);
				});
		}

		public static int SingleHightLight(UnityEngine.UI.Image pTarget, float pTime, System.Action pOnFinished = null)
		{
			// White's alpha is 1, so the image alpha equals the curve value.
			float defaultAlpha = Color.white.a;
			int idx = LeanTween.value(0, 1, pTime)
				.setIgnoreTimeScale(true)
				.setOnUpdate((float val) => {										
					float dy = instance.mHightLightAnim.Evaluate(val);					
					Color _c = pTarget.color;
					_c.a = defaultAlpha * dy;
					pTarget.color = _c;
				})
				.setOnComplete(() => {					
					if (pOnFinished != null)
					{
						pOnFinished.Invoke();
					}
				})
				.id;
			return idx;
		}
		
		/// <summary>
		/// Moves the shared feather effect to the target, plays it and hands it to the base
		/// auto-deactivation.
		/// </summary>
		public static void PlayFeatherFX(Transform pTarget)
		{
			instance.mFeatherFX.setPosition(pTarget.position);
			instance.mFeatherFX.play();
			instance.mFeatherFX.autoDeactive();
		}

		public static void PlayStarFX(Transform pTarget)
		{
			instance.mStarFX.setPosition(pTarget.position);
			instance.mStarFX.play();
			instance.mStarFX.autoDeactive();
		}
	}	
}
