// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity's engine, headless).
// Evaluate interpolates linearly between keys (tangents are kept but not used) and clamps outside them.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public AnimationCurve() : this(new Keyframe[0]) { }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			int last = keys.Length - 1;
			if (time >= keys[last].time) return keys[last].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float span = b.time - a.time;
			return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
		}
	}
}
