/*
 * Drives the horizontal position of a view camera. Each managed update eases the camera toward a
 * target x taken from the follow target, or the minimum bound when there is none. That x is
 * clamped to a range that setUp builds from the two tower positions, unless free transition is on,
 * and can also be held up by a one-shot lower limit. setUp must run first because it measures the
 * camera and sets the bounds. A separate timed move, startMoveTo followed by
 * updateCameraMovingAnimation each frame, slides the camera along an ease-out curve.
 */
using UnityEngine;

using ralderix;

namespace IdleDefense
{
	public class CameraFollower : MonoBehaviour
	{

		public Camera viewCamera;

		private Transform mFollowTarget;

		private float mLastTargetX;
		private float mCameraTargetX;
		private float mMinCameraX;
		private float mMaxCameraX;

		private Vector2 mCameraSize;

		/// <summary>
		/// When set, the follow target can never pull the target x below the minimum bound, even
		/// with free transition on.
		/// </summary>
		private bool mIgnoreLowerMinPlayer = true;
		private bool mFreeTransition;

		/// <summary>
		/// One-shot lower limit: the target is held at or above it until the follow target reaches
		/// it unaided, and then it switches itself off.
		/// </summary>
		private float mMinCameraXForNow;
		private bool mMinCameraXForNowEnable;

		private float mCameraMovingSecondsTotals;
		private float mCameraMovingSecondsElapsed;
		private float mCameraMovingTargetX;
		private Vector3 mCamearMovingStartPosition;


		public void setFreeTransition(bool pFree)
		{
			mFreeTransition = pFree;
		}

		public bool isFreeTransition()
		{
			return mFreeTransition;
		}

		public bool isInLegalRange(Transform pAlliesTower)
		{
			// True once the camera center is at least 2.5 world units right of the given tower.
			return (viewCamera.transform.position.x >= (pAlliesTower.position.x + 2.5f));
		}

		public void setFollowTarget(Transform pTarget)
		{
			mFollowTarget = pTarget;
		}

		public Vector2 getSize()
		{
			return mCameraSize;
		}

		public void setIgnoreLowerMinPlayer(bool pIgnore)
		{
			mIgnoreLowerMinPlayer = pIgnore;
		}

		public float getMinCameraX()
		{
			return mMinCameraX;
		}

		public void applyMinCameraXForNow(float pValue)
		{
			mMinCameraXForNow = pValue;
			mMinCameraXForNowEnable = true;
		}

		public void setCameraRange(Vector2 pRange)
		{
			mMinCameraX = pRange.x;
			mMaxCameraX = pRange.y;
		}

		public void setUp(Transform pAlliesTower, Transform pEnemyTower)
		{
			mCameraSize = UIHelper.getCameraSize(viewCamera);
			// Bounds sit 3 units beyond each tower, moved inward by half the view width so the
			// view edge, not the center, lands there.
			mMinCameraX = pAlliesTower.transform.position.x - 3f + mCameraSize.x * .5f;
			mMaxCameraX = pEnemyTower.transform.position.x + 3f - mCameraSize.x * .5f;
			mMinCameraXForNowEnable = false;
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			Vector3 camPos = viewCamera.transform.position;
			float viewCameraX = camPos.x;
			float followTargetX = mFollowTarget != null ? mFollowTarget.transform.position.x : mMinCameraX;

			if (mIgnoreLowerMinPlayer)
			{
				followTargetX = MathUtils.max(mMinCameraX, followTargetX);
			}

			if (mMinCameraXForNowEnable)
			{
				if (followTargetX < mMinCameraXForNow)
				{
					followTargetX = mMinCameraXForNow;
				}
				else
				{
					mMinCameraXForNowEnable = false;
				}
			}

			// Work is skipped only when the target is unchanged and the camera already sits
			// exactly on it.
			if (mLastTargetX != followTargetX || viewCameraX != mCameraTargetX)
			{
				mLastTargetX = followTargetX;
				mCameraTargetX = followTargetX;
				if (!mFreeTransition)
				{
					if (mCameraTargetX < mMinCameraX)
					{
						mCameraTargetX = mMinCameraX;
					}

					if (mCameraTargetX > mMaxCameraX)
					{
						mCameraTargetX = mMaxCameraX;
					}
				}

				// Closes a share of the gap each frame (gap / 0.5 times frame time): at 60 frames
				// per second a 10-unit gap shrinks by about 0.33, so the camera slows as it nears
				// the target.
				viewCameraX += ((mCameraTargetX - viewCameraX) / 0.5f) * pSecondsElapsed;
				viewCamera.transform.position = new Vector3(viewCameraX, camPos.y, camPos.z);
			}
		}

		public void moveToStartPosition()
		{
			Vector3 pos = viewCamera.transform.position;
			viewCamera.transform.position = new Vector3(mMinCameraX, pos.y, pos.z);
		}

		public void startMoveTo(float pCameraX, float pSecondDuration)
		{
			mCameraMovingSecondsTotals = pSecondDuration;
			mCameraMovingSecondsElapsed = 0;
			mCamearMovingStartPosition = viewCamera.transform.position;
			// Stores the distance still to travel, not the destination x.
			mCameraMovingTargetX = pCameraX - mCamearMovingStartPosition.x;
		}

		public void updateCameraMovingAnimation(float pSecondsElapsed)
		{
			mCameraMovingSecondsElapsed += pSecondsElapsed;
			float alpha = mCameraMovingSecondsElapsed / mCameraMovingSecondsTotals;
			if (alpha >= 1)
			{
				alpha = 1;
			}

			float currentTime = mCameraMovingSecondsElapsed;
			float totalDuration = mCameraMovingSecondsTotals;
			float startX = mCamearMovingStartPosition.x;
			float totalXDelta = mCameraMovingTargetX;

			if (currentTime >= totalDuration)
			{
				currentTime = totalDuration;
			}

			// Normalized time minus one runs from -1 to 0, so sqrt(1 - t*t) rises quickly and then
			// slows, a circular ease-out; halfway through, t = -0.5 gives about 0.87 of the
			// distance.
			currentTime = currentTime / totalDuration;
			currentTime -= 1;

			float targetX = totalXDelta * Mathf.Sqrt(1 - currentTime * currentTime) + startX;
			viewCamera.transform.position = new Vector3(targetX, mCamearMovingStartPosition.y, mCamearMovingStartPosition.z);
		}
	}
}
