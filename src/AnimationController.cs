/*
 * Drives one character's Spine SkeletonAnimation. It maps numeric animation ids to clip names
 * through an AnimCfg, falling back to AnimCfg.BASE_CONFIG, plays clips on track 0 and forwards
 * Spine events to listeners. init must run first: it stores the SkeletonAnimation, resolves the
 * trigger bone and subscribes onEventHandle, and many methods do nothing while no animation is
 * set. Once setCharacterStateController registers onCharacterStateChange, each character state
 * change starts a preset clip. A listener passed to playAnimation takes precedence over handlers
 * added with addAnimationEvent.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Animation = Spine.Animation;
using System.Collections.Generic;
using System;

namespace IdleDefense
{
	public class AnimationController : MonoBehaviour
	{
		private SkeletonAnimation mAnimation;
		/// <summary>
		/// playAnimation and setSideTimeScale write the product of these two factors into
		/// state.TimeScale. For example, a clip played at 2 with a side scale of 0.5 runs at 1.
		/// </summary>
		private float mSideTimeScale = 1, mSetUpTimeScale = 1;
		private Bone mTriggerBone;
		private List<Action<string,string>> mEventHandleList;
		/// <summary>
		/// Every playAnimation call replaces this, possibly with null. A follow-up clip queued by
		/// that call does not reset it, so its events still reach the same listener.
		/// </summary>
		private Action<string,string> mCurrentAnimationEventListener;//for register 
		private AnimCfg mAnimConfig;
		/// <summary>
		/// One-shot start offset: only the state 1 transition reads it, and that transition then
		/// resets it to 0.
		/// </summary>
		private float mAnimationStartSeconds = 0f;
		private bool mBlinked = false;


		/// <summary>
		/// While this is true, blink does not flash.
		/// </summary>
		private bool iSBlockedUIView {
			get { return MenuScene.instance.isThereAnyPanelActive(); }
		}

		public AnimationController setCharacterStateController (CharacterStateController pCharacterState)
		{
			pCharacterState.addStateChangeHandler (onCharacterStateChange);
			return this;
		}

		public float getAnimationSecondDuration(int pAnimationId) {
			return getAnimationSecondDuration(getAnimConfig().get (pAnimationId));
		}

		/// <summary>
		/// Returns 0 when no animation is set, the name is null or the skeleton data has no such
		/// clip. onGetHit and doAttackAnimation treat 0 as "no clip".
		/// </summary>
		public float getAnimationSecondDuration(string pAnimationName) {
			if (mAnimation && pAnimationName != null) {
				Animation anim = getAnimation(pAnimationName);
				if (anim != null) {
					return anim.duration;
				}
			}
			return 0;
		}

		public AnimationController setAnimCfg(AnimCfg pCfg) {
			mAnimConfig = pCfg;
			return this;
		}

		public AnimCfg getAnimConfig() {
			return mAnimConfig != null ? mAnimConfig : AnimCfg.BASE_CONFIG;
		}

		public void setAnimationStartTime(float pSeconds) {
			mAnimationStartSeconds = pSeconds;
		}

		/// <summary>
		/// Writes to the state only when the value changes. It recomputes the product at once, so
		/// the clip already playing changes speed.
		/// </summary>
		public AnimationController setSideTimeScale(float pValue) {
			if (mSideTimeScale != pValue) {
				mSideTimeScale = pValue;
				if (mAnimation) {
					mAnimation.state.TimeScale = mSetUpTimeScale * mSideTimeScale;
				}
			}
			return this;
		}

		public string getCurrentAnimationName() {
			return mAnimation ? mAnimation.AnimationName : null;
		}

		public void enable(bool pValue) {
			mAnimation.enabled = pValue;
		}

		/// <summary>
		/// playAnimation checks names here first, so a missing clip is skipped and never passed to
		/// SetAnimation.
		/// </summary>
		private Animation getAnimation(string pAnimationName) {
			return mAnimation.skeletonDataAsset.GetSkeletonData (true).FindAnimation (pAnimationName);
		}

		public SkeletonAnimation getAnimation() {
			return mAnimation;
		}

		/// <summary>
		/// States 0 and 2 share looping clip id 4. State 1 starts looping clip 5 at the stored
		/// offset, state 3 plays clip 2 once, and any other state leaves the current clip running.
		/// </summary>
		private void onCharacterStateChange(int pState) {
			switch (pState)
			{
			case 0:
				playAnimation (4, true, 1, -1);
				break;
			case 1:
				playAnimation (5, true, 1, -1, mAnimationStartSeconds);
				mAnimationStartSeconds = 0; // clean it
				break;
			case 3:
				playAnimation (2, false, 1, -1);
				break;
			case 2:
				playAnimation (4, true, 1, -1);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Both the clip id and the follow-up id are turned into names through the current config
		/// before the string overload runs.
		/// </summary>
		public void playAnimation(int pAnimationId, bool pLoop = true, float pTimeScale = 1, int pNextAnimationId = AnimCfg.ANIM_NONE, float pStartTimeInSeconds = 0, Action<string,string> pListener = null) {
			playAnimation (getAnimConfig().get (pAnimationId), pLoop, pTimeScale, getAnimConfig().get (pNextAnimationId), pStartTimeInSeconds, pListener);
		}

		/// <summary>
		/// The listener and the set-up scale are stored even when no animation exists. SetAnimation
		/// replaces whatever runs on track 0, and TrackTime starts the clip partway in. A follow-up
		/// is queued only after a non-looping clip, and it always loops.
		/// </summary>
		public void playAnimation(string pAnimationName, bool pLoop = true, float pTimeScale = 1, string pNextAnimationName = null, float pStartTimeInSeconds = 0, Action<string,string> pListener = null) {
			mCurrentAnimationEventListener = pListener;
			mSetUpTimeScale = pTimeScale;
			if (mAnimation) {
				mAnimation.state.TimeScale = mSetUpTimeScale * mSideTimeScale;
				string animName = pAnimationName;
				if (animName != null && getAnimation(animName) != null) {
					mAnimation.state.SetAnimation(0,animName, pLoop).TrackTime = pStartTimeInSeconds;
				}
				if (!pLoop && pNextAnimationName != null && getAnimation(pNextAnimationName) != null) {
					addAnimation(pNextAnimationName, true);
				}
			}
		}

		/// <summary>
		/// Delay 0 queues the clip after the current track 0 entry; the name is not checked against
		/// the skeleton data here.
		/// </summary>
		public void addAnimation(string pAnimationName, bool pLoop) {
			if (mAnimation && pAnimationName != null) {
				mAnimation.state.AddAnimation(0, pAnimationName, pLoop, 0);
			}
		}
			
		public void clearAnimationState() {
			if (mAnimation) {

				mAnimation.state.ClearTracks ();
			}
		}

		/// <summary>
		/// Returns the length of clip id 3 and plays it once only when it exists, so a caller
		/// receives 0 and nothing plays when the clip is absent.
		/// </summary>
		public float onGetHit() {
			float seconds = getAnimationSecondDuration (3);
			if (seconds > 0) {
				playAnimation (3, false, 1f, -1);
			}
			return seconds;
		}

		/// <summary>
		/// Skips the flash when no animation is set, the object is inactive, a flash is running or
		/// a UI panel is open. The 0.15 second tween only drives the callbacks: red on start, white
		/// on completion.
		/// </summary>
		public void blink() {
			if (mAnimation && this.gameObject.activeSelf) {
				if (mBlinked) {
					return;
				}

				if (iSBlockedUIView) {
					return;
				}

				LeanTween.value (0,1,0.15f).setOnStart(()=>{
					mBlinked = true;
					mAnimation.skeleton.SetColor (Color.red);
				}).setOnComplete(()=>{
					mBlinked = false;
					mAnimation.skeleton.SetColor (Color.white);
				});
			}
		}

		/// <summary>
		/// The scale fields are reset but not pushed into state.TimeScale. The next playAnimation
		/// or changed setSideTimeScale applies them.
		/// </summary>
		public void resetGame() {
			mSideTimeScale = 1f;
			mSetUpTimeScale = 1f;
			mCurrentAnimationEventListener = null;
			if (mAnimation) {
				mAnimation.skeleton.SetColor (Color.white);
			}
		}

		/// <summary>
		/// Handlers added before init has created the list are dropped, and every init clears the
		/// list.
		/// </summary>
		public void addAnimationEvent(Action<string,string> pAnimationEventHandle) {
			if (mEventHandleList != null) {
				mEventHandleList.Add (pAnimationEventHandle);
			}
		}

		public void removeAnimationEvent(Action<string,string> pAnimationEventHandle) {
			if (mEventHandleList != null) {
				mEventHandleList.Remove (pAnimationEventHandle);
			}
		}

		/// <summary>
		/// The bone position is in skeleton space, so it goes through the animation's transform
		/// into world space. Without the configured bone, the owner's collision rect centre is
		/// used.
		/// </summary>
		public Vector3 getAttackTriggerPoint(GameCharacterController pOwer) {
			if (mTriggerBone != null) {
				return mAnimation.transform.TransformPoint (new Vector3 (mTriggerBone.WorldX, mTriggerBone.WorldY));
			}
			return pOwer.getCollisionRect().center;
		}

		/// <summary>
		/// Uses the "fxpoint" bone in the same way. Returns Vector3.zero when there is no animation
		/// or no such bone.
		/// </summary>
		public Vector3 getSkillFxPosition() {
			if (mAnimation) {
				Bone bone = mAnimation.Skeleton.FindBone ("fxpoint");
				if (bone != null) {
					return mAnimation.transform.TransformPoint (new Vector3 (bone.WorldX, bone.WorldY));
				}
			}
			return Vector3.zero;
		}

		/// <summary>
		/// The bone name comes from config entry 7, and a missing entry leaves no trigger bone.
		/// Removing onEventHandle before adding it keeps repeated init calls on the same
		/// SkeletonAnimation from subscribing twice.
		/// </summary>
		public AnimationController init(SkeletonAnimation pAnimation) {
			mSideTimeScale = 1f;
			mSetUpTimeScale = 1f;
			mAnimation = pAnimation;
			if (mAnimation) {
				string attackBoneName = getAnimConfig().get (7);
				mTriggerBone = attackBoneName != null ? mAnimation.Skeleton.FindBone (attackBoneName) : null;
				if (mEventHandleList == null) {
					mEventHandleList = new List<Action<string,string>> ();
				}
				mEventHandleList.Clear ();
				mAnimation.state.Event -= onEventHandle; // for sure
				mAnimation.state.Event += onEventHandle;
			}
			return this;
		}


		/// <summary>
		/// Reports the name of the clip now on track 0 rather than trackEntry's. Handlers run from
		/// last to first, so one that removes itself during the call does not make the loop skip
		/// another.
		/// </summary>
		private void onEventHandle(Spine.TrackEntry trackEntry, Spine.Event e) {
			if (mCurrentAnimationEventListener != null) {
				mCurrentAnimationEventListener (mAnimation.AnimationName, e.Data.name);
			} else if (mEventHandleList != null) {
				var total = mEventHandleList.Count;
				for (var i = total - 1; i >= 0; i--) {
					mEventHandleList [i] (mAnimation.AnimationName, e.Data.name);
				}
			}
		}

		/// <summary>
		/// Sets the SkeletonAnimation's own timeScale from the game speed each update. This is a
		/// separate factor from the state.TimeScale product set elsewhere.
		/// </summary>
		public void onManagedUpdate (float pSecondsElapsed)
		{
			if (mAnimation) {
				mAnimation.timeScale = GameProperties.getInstance ().getGameSpeed ();
			}
		}
	}
}
