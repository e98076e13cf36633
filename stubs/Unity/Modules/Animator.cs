// Stand-in for UnityEngine.Animator (Unity's engine, headless): no clip is played and no animation event is
// sent; it keeps its parameters, speed, update mode and the last state asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
		private object mState;

		public float speed = 1f;
		public AnimatorUpdateMode updateMode;

		public void Play(string stateName, int layer = -1) { mState = stateName; }
		public void Play(int stateNameHash, int layer = -1) { mState = stateNameHash; }
		public void SetBool(string name, bool value) { mParameters[name] = value; }
		public void SetInteger(string name, int value) { mParameters[name] = value; }

		// Back to the default state with default parameters.
		public void Rebind()
		{
			mParameters.Clear();
			mState = null;
		}
	}
}
