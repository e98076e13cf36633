/*
 * Pairs a particle effect and a spine animation effect built over the same container at
 * construction, and forwards play, stop, auto-deactivation and sorting order to whichever of them
 * reports itself available.
 */
using UnityEngine;

namespace ralderix
{
	[System.Serializable]
	public class ParticleSpineFX
	{
		public GameObject container = null;
		public CustomParticleFX particleFX = null;
		public CustomSpineAnimationFX spineFX = null;
		private bool mInitialized = false;

		public ParticleSpineFX(GameObject pObj)
		{
			container = pObj;
			initialize();
		}

		internal bool enabled
		{
			set {
				container.SetActive(value);
			}

			get {
				// activeSelf ignores parent objects, so this can be true while the container is
				// hidden.
				return container.activeSelf;
			}
		}

		internal Transform transform
		{
			get {
				return container.transform;
			}
		}

		public void initialize() {
			if (mInitialized)
			{
				return;
			}
			mInitialized = true;
			particleFX = new CustomParticleFX(container);
			spineFX = new CustomSpineAnimationFX(container);
		}

		public void play()
		{
			// Each part is driven only when its available flag is set, so a container holding just
			// one kind of effect still works.
			if (particleFX.available)
			{
				particleFX.play();
			}
			if (spineFX.available)
			{
				spineFX.play();
			}
		}

		public void stop()
		{
			if (particleFX.available)
			{
				particleFX.stop();
			}
			if (spineFX.available)
			{
				spineFX.stop();
			}
		}

		public void autoDeactive()
		{
			if (particleFX.available)
			{
				particleFX.autoDeactive();
			}
			if (spineFX.available)
			{
				spineFX.autoDeactive();
			}
		}

		internal void setSortingOrder(int pValue)
		{
			if (particleFX.available)
			{
				particleFX.setSortingOrder(pValue);
			}
			if (spineFX.available)
			{
				spineFX.setSortingOrder(pValue);
			}
		}

		internal ParticleSystem GetParticleSystem()
		{
			return particleFX.GetParticleSystem();
		}
	}
}
