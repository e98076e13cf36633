// Stand-in for the Spine runtime (namespace Spine), a skeletal animation renderer, so a plain one:
// no bones are posed and nothing is drawn. Every skeleton has every animation, each lasting a
// nominal 1 second, skins "default" and "1".."5", and every bone (at the origin). An AnimationState
// moves its tracks on as the owning component updates: Start fires on an entry's first update,
// each pass fires its events halfway and Complete at its end, End fires when the entry is replaced.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public string name;
		public float duration;
	}

	public class EventData
	{
		public string name;
	}

	public class Event
	{
		public EventData data;

		public EventData Data
		{
			get { return data; }
		}
	}

	public class Skin
	{
		public string name;
	}

	public class Bone
	{
		public float X, Y, WorldX, WorldY;
	}

	public class SkeletonData
	{
		/// The events each clip fires halfway through a pass besides the one named after the clip
		/// itself: the skeletons' event keys that the game's handlers wait for.
		public static readonly Dictionary<string, string[]> clipEvents = new Dictionary<string, string[]>
		{
			{ "attackMelee", new[] { "attack" } },
			{ "attackRange", new[] { "attack" } },
			{ "1turn2", new[] { "dust" } },
			{ "2turn1", new[] { "dust" } },
			{ "hit", new[] { "turnout" } },
			{ "play", new[] { "end" } },
		};

		public static readonly SkeletonData nominal = new SkeletonData();

		public readonly List<Skin> Skins = new List<Skin>();
		private readonly Dictionary<string, Animation> mAnimations = new Dictionary<string, Animation>();

		public SkeletonData()
		{
			foreach (string lName in new[] { "default", "1", "2", "3", "4", "5" })
			{
				Skins.Add(new Skin { name = lName });
			}
		}

		public Animation FindAnimation(string pName)
		{
			lock (mAnimations)
			{
				if (!mAnimations.TryGetValue(pName, out Animation lAnimation))
				{
					lAnimation = new Animation { name = pName, duration = 1f };
					mAnimations[pName] = lAnimation;
				}
				return lAnimation;
			}
		}
	}

	public class Skeleton
	{
		private readonly Dictionary<string, Bone> mBones = new Dictionary<string, Bone>();
		public SkeletonData Data;
		public Color color = Color.white;

		public Skeleton(SkeletonData pData)
		{
			Data = pData;
		}

		public void SetSkin(string pSkinName)
		{
		}

		public void SetColor(Color pColor)
		{
			color = pColor;
		}

		public Bone FindBone(string pName)
		{
			if (!mBones.TryGetValue(pName, out Bone lBone))
			{
				lBone = new Bone();
				mBones[pName] = lBone;
			}
			return lBone;
		}
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float TrackTime;
		public float TimeScale = 1f;
		internal float mDelay;
		internal bool mStarted;
		internal TrackEntry mNext;

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void fireStart() { Start?.Invoke(this); }
		internal void fireEnd() { End?.Invoke(this); }
		internal void fireComplete() { Complete?.Invoke(this); }
		internal void fireEvent(Event pEvent) { Event?.Invoke(this, pEvent); }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		public float TimeScale = 1f;
		private readonly SkeletonData mData;
		private readonly List<TrackEntry> mTracks = new List<TrackEntry>();

		public AnimationState(SkeletonData pData)
		{
			mData = pData;
		}

		public TrackEntry GetCurrent(int pTrackIndex)
		{
			return pTrackIndex < mTracks.Count ? mTracks[pTrackIndex] : null;
		}

		public TrackEntry SetAnimation(int pTrackIndex, string pAnimationName, bool pLoop)
		{
			return setCurrent(pTrackIndex, new TrackEntry { Animation = mData.FindAnimation(pAnimationName), Loop = pLoop });
		}

		public TrackEntry SetEmptyAnimation(int pTrackIndex, float pMixDuration)
		{
			return setCurrent(pTrackIndex, new TrackEntry { Animation = new Animation { name = "<empty>", duration = pMixDuration } });
		}

		/// Queued behind the last entry of the track: it starts pDelay seconds into that entry, or,
		/// with a delay of 0 or less, that much before the entry's end.
		public TrackEntry AddAnimation(int pTrackIndex, string pAnimationName, bool pLoop, float pDelay)
		{
			TrackEntry lLast = GetCurrent(pTrackIndex);
			if (lLast == null)
			{
				return SetAnimation(pTrackIndex, pAnimationName, pLoop);
			}
			while (lLast.mNext != null)
			{
				lLast = lLast.mNext;
			}
			TrackEntry lEntry = new TrackEntry { Animation = mData.FindAnimation(pAnimationName), Loop = pLoop };
			lEntry.mDelay = pDelay > 0 ? pDelay : Math.Max(0f, lLast.Animation.duration + pDelay);
			lLast.mNext = lEntry;
			return lEntry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				setCurrent(i, null);
			}
		}

		private TrackEntry setCurrent(int pTrackIndex, TrackEntry pEntry)
		{
			while (mTracks.Count <= pTrackIndex)
			{
				mTracks.Add(null);
			}
			TrackEntry lOld = mTracks[pTrackIndex];
			mTracks[pTrackIndex] = pEntry;
			if (lOld != null)
			{
				lOld.fireEnd();
				End?.Invoke(lOld);
			}
			return pEntry;
		}

		/// Moves every track on by pDelta seconds (before the state's and the entry's time scales).
		public void Update(float pDelta)
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry lEntry = mTracks[i];
				if (lEntry != null)
				{
					updateEntry(i, lEntry, pDelta);
				}
			}
		}

		private void updateEntry(int pTrackIndex, TrackEntry pEntry, float pDelta)
		{
			if (!pEntry.mStarted)
			{
				pEntry.mStarted = true;
				pEntry.fireStart();
				Start?.Invoke(pEntry);
				if (mTracks[pTrackIndex] != pEntry)
				{
					return;
				}
			}
			float lBefore = pEntry.TrackTime;
			pEntry.TrackTime += pDelta * TimeScale * pEntry.TimeScale;
			float lAfter = pEntry.TrackTime;
			float lDuration = pEntry.Animation.duration;
			if (lDuration > 0f)
			{
				// Passes whose middle (events) or end (Complete) lie in (lBefore, lAfter]; a one-shot
				// clip has only its first pass.
				int lLastPass = pEntry.Loop ? (int)Math.Floor(lAfter / lDuration) : 0;
				for (int lPass = Math.Max(0, (int)Math.Floor(lBefore / lDuration)); lPass <= lLastPass; lPass++)
				{
					float lMiddle = (lPass + 0.5f) * lDuration, lEnd = (lPass + 1f) * lDuration;
					if (lBefore < lMiddle && lMiddle <= lAfter && !fireEvents(pTrackIndex, pEntry))
					{
						return;
					}
					if (lBefore < lEnd && lEnd <= lAfter)
					{
						pEntry.fireComplete();
						Complete?.Invoke(pEntry);
						if (mTracks[pTrackIndex] != pEntry)
						{
							return;
						}
					}
				}
			}
			else if (!pEntry.Loop && lBefore <= 0f && lAfter > 0f)
			{
				pEntry.fireComplete();
				Complete?.Invoke(pEntry);
				if (mTracks[pTrackIndex] != pEntry)
				{
					return;
				}
			}
			TrackEntry lNext = pEntry.mNext;
			if (lNext != null && lAfter >= lNext.mDelay)
			{
				pEntry.mNext = null;
				setCurrent(pTrackIndex, lNext);
			}
		}

		private bool fireEvents(int pTrackIndex, TrackEntry pEntry)
		{
			List<string> lNames = new List<string> { pEntry.Animation.name };
			if (SkeletonData.clipEvents.TryGetValue(pEntry.Animation.name, out string[] lExtra))
			{
				lNames.AddRange(lExtra);
			}
			foreach (string lName in lNames)
			{
				Event lEvent = new Event { data = new EventData { name = lName } };
				pEntry.fireEvent(lEvent);
				Event?.Invoke(pEntry, lEvent);
				if (mTracks[pTrackIndex] != pEntry)
				{
					return false;
				}
			}
			return true;
		}
	}
}
