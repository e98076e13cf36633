// Stand-in for UnityEngine.Animator (Unity's engine, headless): it plays the clips that the game starts
// (Play by state name, or a parameter set to the value whose transition starts a clip) on the frame
// loop, after Update and before LateUpdate, while it is active and enabled, in game time or, with
// updateMode UnscaledTime, in unscaled time, times its speed; and it sends each clip's animation events
// by method name to the components on its own GameObject, as Unity's AnimationEvent does. The clips
// are art data, read from Resources/Collections/AnimatorClips.json: for each clip its state name, the
// parameter and value whose transition starts it, its length, its events (method, time) and the
// state that follows it at its end. Nothing is drawn.
using System;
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
		private const string CLIPS_PATH = "Collections/AnimatorClips";

		// The Animators with a clip playing.
		private static readonly List<Animator> sPlaying = new List<Animator>();

		private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
		private object mState;
		private Clip mClip;
		private float mClipTime;

		public float speed = 1f;
		public AnimatorUpdateMode updateMode;

		public void Play(string stateName, int layer = -1)
		{
			mState = stateName;
			startClip(findClip(c => c.name == stateName));
		}

		public void Play(int stateNameHash, int layer = -1) { mState = stateNameHash; }

		public void SetBool(string name, bool value)
		{
			mParameters[name] = value;
			parameterSet(name, value ? 1 : 0);
		}

		public void SetInteger(string name, int value)
		{
			mParameters[name] = value;
			parameterSet(name, value);
		}

		// Back to the default state with default parameters.
		public void Rebind()
		{
			mParameters.Clear();
			mState = null;
			mClip = null;
		}

		/// A transition whose condition the parameter now meets starts its clip, unless it is playing.
		private void parameterSet(string pName, int pValue)
		{
			Clip lClip = findClip(c => c.parameter == pName && c.value == pValue);
			if (lClip != null && lClip != mClip)
			{
				mState = lClip.name;
				startClip(lClip);
			}
		}

		private void startClip(Clip pClip)
		{
			mClip = pClip;
			mClipTime = 0f;
			if (pClip != null && !sPlaying.Contains(this))
			{
				sPlaying.Add(this);
			}
		}

		/// The frame's animation update of every Animator playing a clip (the frame loop calls it).
		internal static void updateAll()
		{
			foreach (Animator lAnimator in sPlaying.ToArray())
			{
				if (lAnimator.mClip == null || lAnimator.mDestroyed || lAnimator.mGameObject.mDestroyed)
				{
					sPlaying.Remove(lAnimator);
				}
				else if (lAnimator.isActiveAndEnabled)
				{
					float lDelta = lAnimator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
					lAnimator.advance(lDelta * lAnimator.speed);
				}
			}
		}

		/// Moves the clip on by pDelta seconds, sending the events passed (the clip's end included
		/// when it is reached), then goes on to the state that follows, if any.
		private void advance(float pDelta)
		{
			Clip lClip = mClip;
			float lFrom = mClipTime;
			mClipTime = Mathf.Min(lFrom + pDelta, lClip.length);
			bool lEnded = mClipTime >= lClip.length;
			foreach (ClipEvent lEvent in lClip.events)
			{
				if (lEvent.time >= lFrom && (lEvent.time < mClipTime || lEnded) && mClip == lClip)
				{
					sendEvent(lClip, lEvent.method);
				}
			}
			// An event may have started another clip; otherwise a clip that has ended hands on.
			if (lEnded && mClip == lClip)
			{
				mClip = null;
				if (!string.IsNullOrEmpty(lClip.next))
				{
					Play(lClip.next);
				}
			}
		}

		/// As Unity's AnimationEvent: the method of that name on each script of this GameObject.
		private void sendEvent(Clip pClip, string pMethod)
		{
			bool lReceived = false;
			foreach (Component lC in mGameObject.mComponents.ToArray())
			{
				if (lC is MonoBehaviour && Lifecycle.findMethod(lC.GetType(), pMethod, 0) != null)
				{
					lReceived = true;
					Lifecycle.send(lC, pMethod);
				}
			}
			if (!lReceived)
			{
				Debug.LogError("'" + name + "' AnimationEvent '" + pMethod + "' on animation '" + pClip.name + "' has no receiver!");
			}
		}

		/// Whether a clip sends an event that a component of that type receives (it has the method).
		internal static bool receives(Type pType)
		{
			return findClip(c => Array.Exists(c.events, e => Lifecycle.findMethod(pType, e.method, 0) != null)) != null;
		}

		private static Clip findClip(Predicate<Clip> pMatch)
		{
			Clips lClips = Resources.Load<Clips>(CLIPS_PATH);
			return lClips == null ? null : Array.Find(lClips.clips, pMatch);
		}

		// The art data: the clips of the game's Animator controllers.
		private class Clips : ScriptableObject
		{
			public Clip[] clips = new Clip[0];
		}

		[Serializable]
		private class Clip
		{
			public string name = "";
			public string parameter = "";
			public int value = 1;
			public float length;
			public ClipEvent[] events = new ClipEvent[0];
			public string next = "";
		}

		[Serializable]
		private class ClipEvent
		{
			public string method = "";
			public float time;
		}
	}
}
