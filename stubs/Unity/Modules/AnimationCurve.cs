// Stand-in for UnityEngine.AnimationCurve (Unity's engine, headless). A curve is set in a scene or prefab,
// which are not here, so a curve has no keys and evaluates to 0, as Unity's empty curve does.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time)
		{
			return 0f;
		}
	}
}
