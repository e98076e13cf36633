// Stand-in for UnityEngine.AudioSource (Unity's engine, headless): no sound is heard. It keeps its settings,
// and a clip that does not loop stops playing once its length has passed (unscaled time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool mPlaying;
		private float mStartTime;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (mPlaying && !loop && (clip == null || Time.unscaledTime - mStartTime >= clip.length))
				{
					mPlaying = false;
				}
				return mPlaying;
			}
		}

		public void Play()
		{
			mPlaying = true;
			mStartTime = Time.unscaledTime;
		}

		public void Stop() { mPlaying = false; }
	}
}
