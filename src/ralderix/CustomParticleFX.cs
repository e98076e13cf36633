/*
 * Wraps the particle systems under a container object as one effect: the first call to any public
 * method lazily collects the root system, every child system and their renderers, and derives the
 * effect lifetime. Play, stop, clear and sorting order fan out to all collected systems. A
 * separately assigned controllable system can have its live particles snapshotted and pulled
 * toward a target transform, together, eased, or one by one, with callbacks on completion.
 */
using System.Collections;
using UnityEngine;

namespace ralderix
{
	[System.Serializable]
	public class CustomParticleFX : CustomFX
	{
		public System.Action onFinishedMovement = null;
		public System.Action onFinishedMovementSeparately = null;

		private ParticleSystem mParticle = null;
		private ParticleSystem[] mParticleChildren = null;
		[SerializeField]
		private ParticleSystem mControllableParticle = null;
		private ParticleSystem.Particle[] mParticles = null;
		private Renderer[] mRenderers = null;
		private Renderer[] mSubRenderers = null;
		private Vector3[] mParticlesPos = null;

		public CustomParticleFX(GameObject pObj) : base(pObj)
		{
		}

		override protected void initialize()
		{
			if (mInitialized)
			{
				return;
			}
			mInitialized = true;
			var chilLiftime = new System.Collections.Generic.List<float>();
			var childDuration = new System.Collections.Generic.List<float>();

			if (mParticle == null)
			{
				mParticle = mContainer.GetComponent<ParticleSystem>();
				if (mParticle != null)
				{
					mRenderers = mParticle.GetComponents<Renderer>();
					// Includes the root's own renderers, so those receive the sorting order twice
					// in setSortingOrder.
					mSubRenderers = mParticle.GetComponentsInChildren<Renderer>();
					chilLiftime.Add(mParticle.main.startLifetime.constant);
					childDuration.Add(mParticle.main.duration);
				}
			}

			if (mParticleChildren == null || mParticleChildren.Length == 0)
			{
				// Unity includes the container's own system in this search, so it is listed here
				// as well as in mParticle.
				mParticleChildren = mContainer.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i < mParticleChildren.Length; i++)
				{
					chilLiftime.Add(mParticleChildren[i].main.startLifetime.constant);
					childDuration.Add(mParticleChildren[i].main.duration);
				}
			}

			// available stays false when no system is found; otherwise lifetime is the larger of
			// the longest start lifetime and the longest duration, e.g. lifetimes 1 and 2.5 with
			// durations 5 and 1 give 5.
			if (chilLiftime.Count > 0)
			{
				available = true;
				float lftm = chilLiftime[0];
				float dtn = childDuration[0];
				for (int i = 0; i < chilLiftime.Count; i++)
				{
					if (lftm < chilLiftime[i])
					{
						lftm = chilLiftime[i];
					}
					if (dtn < childDuration[i])
					{
						dtn = childDuration[i];
					}
				}
				mLifeTime = lftm > dtn ? lftm : dtn;
			}
			// The deactivation wait is cached once from the lifetime, even when nothing was found.
			mWaitForDeactive = new WaitForSeconds(getLifeTime());
		}

		public override void play()
		{
			if (!mInitialized)
			{
				initialize();
			}
			if (mParticle != null)
			{
				mContainer.SetActive(true);
				// Clearing before Play restarts from an empty system, and emission is re-enabled
				// because stop switches it off.
				mParticle.Clear();
				mParticle.Play();
				var emission = mParticle.emission;
				emission.enabled = true;
			}
			if (mParticleChildren != null && mParticleChildren.Length > 0)
			{
				mContainer.SetActive(true);
				foreach (ParticleSystem p in mParticleChildren)
				{
					p.Clear();
					p.Play();
					var emission = p.emission;
					emission.enabled = true;
				}
			}
		}

		override public void stop()
		{
			if (!mInitialized)
			{
				initialize();
			}
			if (mParticle != null)
			{
				mParticle.Stop();
				var emission = mParticle.emission;
				emission.enabled = false;
			}
			if (mParticleChildren != null && mParticleChildren.Length > 0)
			{
				foreach (ParticleSystem p in mParticleChildren)
				{
					p.Stop();
					var emission = p.emission;
					emission.enabled = false;
				}
			}
		}

		override public void clear()
		{
			if (!mInitialized)
			{
				initialize();
			}
			if (mParticle != null)
			{
				mParticle.Clear();
			}
			if (mParticleChildren != null && mParticleChildren.Length > 0)
			{
				foreach (ParticleSystem p in mParticleChildren)
				{
					p.Clear();
				}
			}
		}

		override public void setSortingOrder(int pValue)
		{
			if (!mInitialized)
			{
				initialize();
			}
			if (mRenderers != null)
			{
				for (int i = 0; i < mRenderers.Length; i++)
				{
					mRenderers[i].sortingOrder = pValue;
				}
			}
			if (mSubRenderers != null)
			{
				for (int i = 0; i < mSubRenderers.Length; i++)
				{
					mSubRenderers[i].sortingOrder = pValue;
				}
			}
		}

		public ParticleSystem GetParticleSystem()
		{
			return mParticle;
		}

		/// <summary>
		/// Allocates a buffer sized to the controllable system's current particle count; it holds
		/// defaults until getEmitsPosition fills it, so the two are called in this order.
		/// </summary>
		private ParticleSystem.Particle[] getEmits()
		{
			if (!mInitialized)
			{
				initialize();
			}
			mParticles = new ParticleSystem.Particle[mControllableParticle.particleCount];
			return mParticles;
		}

		private Vector3[] getEmitsPosition()
		{
			if (!mInitialized)
			{
				initialize();
			}
			mParticlesPos = new Vector3[mControllableParticle.particleCount];
			// GetParticles copies into the buffer and returns how many were copied; these snapshot
			// positions are the fixed start points of every later lerp.
			int count = mControllableParticle.GetParticles(mParticles);
			for (int i = 0; i < count; i++)
			{
				mParticlesPos[i] = mParticles[i].position;
			}
			return mParticlesPos;
		}

		/// <summary>
		/// Moves every snapshotted particle in a straight line to the destination over pDuration of
		/// scaled time, re-reading the destination each frame so it may move meanwhile.
		/// </summary>
		public IEnumerator iEMoveEmits(Transform pDestination, float pDuration, float pDelay = 0)
		{
			if (pDelay > 0)
			{
				yield return new WaitForSeconds(pDelay);
			}
			getEmits();
			getEmitsPosition();
			float lerpTime = 0;
			while (true)
			{
				lerpTime += Time.deltaTime;
				// Clamping makes the last frame land exactly on perc 1 and lets the equality test
				// end the loop.
				if (lerpTime > pDuration)
				{
					lerpTime = pDuration;
				}
				float perc = lerpTime / pDuration;
				for (int i = 0; i < mParticles.Length; i++)
				{
					mParticles[i].position = Vector3.Lerp(mParticlesPos[i], pDestination.position, perc);
				}
				mControllableParticle.SetParticles(mParticles, mParticles.Length);
				if (lerpTime == pDuration)
				{
					break;
				}
				yield return null;
			}
			if (onFinishedMovement != null)
			{
				onFinishedMovement.Invoke();
			}
		}

		public IEnumerator iEMoveEmitsEase(Transform pDestination, float pDuration
		, float pDelay = 0, LeanTweenType easeType = LeanTweenType.linear)
		{
			if (pDelay > 0)
			{
				yield return new WaitForSeconds(pDelay);
			}
			getEmits();
			getEmitsPosition();
			bool process = true;
			// LeanTween supplies the eased 0..1 fraction; the coroutine only waits for its
			// completion flag.
			LeanTween.value(0, 1, pDuration).setEase(easeType).setOnUpdate((float perc) => {
				for (int i = 0; i < mParticles.Length; i++)
				{
					mParticles[i].position = Vector3.Lerp(mParticlesPos[i], pDestination.position, perc);
				}
				mControllableParticle.SetParticles(mParticles, mParticles.Length);
			}).setOnComplete(() => {
				process = false;
			});
			yield return new WaitUntil(() => {
				return !process;
			});
			if (onFinishedMovement != null)
			{
				onFinishedMovement.Invoke();
			}
		}

		/// <summary>
		/// Freezes the controllable particles in place by zeroing their velocities and writing them
		/// back.
		/// </summary>
		public void stopMovement()
		{
			getEmits();
			getEmitsPosition();
			for (int i = 0; i < mParticles.Length; i++)
			{
				mParticles[i].velocity = Vector3.zero;
			}
			mControllableParticle.SetParticles(mParticles, mParticles.Length);
		}

		public IEnumerator iEmoveEmitsSeparately(Transform pDestination, float pDuration
		, float pDelay = 0, LeanTweenType easeType = LeanTweenType.linear)
		{
			if (pDelay > 0)
			{
				yield return new WaitForSeconds(pDelay);
			}
			getEmits();
			getEmitsPosition();
			// With no particles the loop is skipped and the callback fires at once.
			bool process = mParticles.Length > 0;
			// One tween starts every pDuration/n, and after the last start this extra wait of
			// pDuration - pDuration/n lets the callback land when the last tween ends; pDuration 1
			// and 4 particles start at 0, 0.25, 0.5, 0.75 and finish at 1.75.
			WaitForSeconds mDelayEach = new WaitForSeconds(pDuration - pDuration / mParticles.Length);
			for (int i = 0; i < mParticles.Length; i++)
			{
				moveEmit(pDestination, pDuration, i, easeType);
				yield return new WaitForSeconds(pDuration / mParticles.Length);
				if (i == mParticles.Length - 1)
				{
					yield return mDelayEach;
					process = false;
				}
			}
			yield return new WaitUntil(() => {
				return !process;
			});
			if (onFinishedMovement != null)
			{
				onFinishedMovement.Invoke();
			}
		}

		/// <summary>
		/// Tweens one particle, but every update writes the whole shared buffer back, so concurrent
		/// tweens of other indices carry each other's positions.
		/// </summary>
		private void moveEmit(Transform pDestination, float pDuration, int pIndex
		, LeanTweenType easeType = LeanTweenType.linear)
		{
			try
			{
			if (mParticles.Length > pIndex)
			{
				bool tweenBreaked = false;
				LeanTween.value(0, 1, pDuration).setEase(easeType).setOnUpdate((float perc) => {
					// After the first failure the tween stops touching particles; failures are
					// reported to Crashlytics with their stack trace and never rethrown.
					if (tweenBreaked)
					{
						return;
					}
					try {
					mParticles[pIndex].position = Vector3.Lerp(mParticlesPos[pIndex], pDestination.position, perc);
					mControllableParticle.SetParticles(mParticles, mParticles.Length);
					}catch(System.Exception e){
						tweenBreaked = true;
						Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception",  string.Empty, e.StackTrace.ToString());
					}
				}).setOnComplete(() => {
					try{
					// Completion makes the particle transparent in the shared buffer and fires the
					// per-particle callback.
					mParticles[pIndex].startColor = Color.clear;
					if (onFinishedMovementSeparately != null)
					{
						onFinishedMovementSeparately.Invoke();
					}
					}catch(System.Exception e){
						Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception",  string.Empty, e.StackTrace.ToString());
					}
				});
			}
			}catch(System.Exception e){
				Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception",  string.Empty, e.StackTrace.ToString());
			}
		}
	}
}
