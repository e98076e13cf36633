// Stand-in for UnityEngine.ParticleSystem (Unity's engine, headless): nothing is emitted or simulated.
// It keeps its playing state, its module settings and the particles given to SetParticles.
namespace UnityEngine
{
	/// <summary>
	/// Holds playing state, settings and given particles without simulating anything: unlike Unity,
	/// Play emits no particles and time never advances on its own, so particleCount changes only
	/// through SetParticles and Clear.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		private bool mPlaying;
		private Particle[] mParticles = new Particle[0];
		[SerializeField] private float mDuration = 5f;
		[SerializeField] private MinMaxCurve mStartLifetime = 5f;
		[SerializeField] private MinMaxCurve mStartSize = 1f;
		[SerializeField] private MinMaxCurve mStartRotation = 0f;
		[SerializeField] private bool mEmissionEnabled = true;

		public bool isPlaying => mPlaying;
		public float time { get; set; }
		public int particleCount => mParticles.Length;
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		public void Play() { mPlaying = true; }
		public void Stop() { mPlaying = false; }
		public void Clear() { mParticles = new Particle[0]; }

		public int GetParticles(Particle[] particles)
		{
			int lCount = System.Math.Min(particles.Length, mParticles.Length);
			System.Array.Copy(mParticles, particles, lCount);
			return lCount;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			mParticles = new Particle[size];
			System.Array.Copy(particles, mParticles, size);
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color32 startColor { get; set; }
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		// Views on the system's settings: a copy still writes to the system, as in Unity.
		public struct MainModule
		{
			private readonly ParticleSystem mSystem;

			internal MainModule(ParticleSystem pSystem) { mSystem = pSystem; }

			public float duration => mSystem.mDuration;
			public MinMaxCurve startLifetime { get => mSystem.mStartLifetime; set => mSystem.mStartLifetime = value; }
			public MinMaxCurve startSize { get => mSystem.mStartSize; set => mSystem.mStartSize = value; }
			public MinMaxCurve startRotation { get => mSystem.mStartRotation; set => mSystem.mStartRotation = value; }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem mSystem;

			internal EmissionModule(ParticleSystem pSystem) { mSystem = pSystem; }

			public bool enabled { get => mSystem.mEmissionEnabled; set => mSystem.mEmissionEnabled = value; }
		}
	}
}
