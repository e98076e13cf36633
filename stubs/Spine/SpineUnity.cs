// Stand-in for the Spine runtime's Unity components (namespace Spine.Unity): SkeletonAnimation (world)
// and SkeletonGraphic (UI) hold a Skeleton and an AnimationState (see Spine.cs) and move the state on
// from their Update with the frame's game time times their timeScale. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public interface ISkeletonAnimation
	{
	}

	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

	public class SkeletonDataAsset : ScriptableObject
	{
		public SkeletonData GetSkeletonData(bool pQuiet)
		{
			return SkeletonData.nominal;
		}
	}

	/// The world skeleton; like Unity's it comes with a MeshRenderer.
	public class SkeletonAnimation : MonoBehaviour, ISkeletonAnimation
	{
		public SkeletonDataAsset skeletonDataAsset;
		public float timeScale = 1f;
		private Skeleton mSkeleton;
		private AnimationState mState;

		public event UpdateBonesDelegate UpdateLocal;

		public Skeleton skeleton { get { Initialize(false); return mSkeleton; } }
		public Skeleton Skeleton { get { return skeleton; } }
		public AnimationState state { get { Initialize(false); return mState; } }
		public AnimationState AnimationState { get { return state; } }

		public string AnimationName
		{
			get { return state.GetCurrent(0)?.Animation.name; }
		}

		public void Initialize(bool pOverwrite)
		{
			if (mSkeleton != null && !pOverwrite)
			{
				return;
			}
			SkeletonData lData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : SkeletonData.nominal;
			mSkeleton = new Skeleton(lData);
			mState = new AnimationState(lData);
		}

		void Awake()
		{
			if (GetComponent<MeshRenderer>() == null)
			{
				gameObject.AddComponent<MeshRenderer>();
			}
			Initialize(false);
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
			UpdateLocal?.Invoke(this);
		}
	}

	/// The UI skeleton, a graphic with a colour and a material.
	public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic, ISkeletonAnimation
	{
		public SkeletonDataAsset skeletonDataAsset;
		public float timeScale = 1f;
		private Skeleton mSkeleton;
		private AnimationState mState;

		public Skeleton Skeleton { get { Initialize(false); return mSkeleton; } }
		public AnimationState AnimationState { get { Initialize(false); return mState; } }

		public void Initialize(bool pOverwrite)
		{
			if (mSkeleton != null && !pOverwrite)
			{
				return;
			}
			SkeletonData lData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : SkeletonData.nominal;
			mSkeleton = new Skeleton(lData);
			mState = new AnimationState(lData);
		}

		void Awake()
		{
			Initialize(false);
		}

		// On real time: the game stops game time (Time.timeScale 0) while its UI skeletons play,
		// e.g. an intro that ends only on its skeleton's "end" event.
		void Update()
		{
			AnimationState.Update(Time.unscaledDeltaTime * timeScale);
		}
	}

	/// Inspector picker of an animation name; no effect at run time.
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimation : PropertyAttribute
	{
		public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true)
		{
		}
	}

	/// Inspector picker of a skin name; no effect at run time.
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineSkin : PropertyAttribute
	{
	}
}
