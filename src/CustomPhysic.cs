/*
 * Moves an object along a hand-computed 2D arc: Release sets launch speed, ground height and
 * bounce settings, and each FixedUpdate recomputes position from the current arc's start using
 * game-speed-scaled time. Ground contacts restart the arc with reflected, damped vertical speed
 * until the bounce budget is spent, then friction and a speed threshold bring it to rest and fire
 * onStopped.
 */
using UnityEngine;
using System;
using ralderix;

namespace IdleDefense
{
	public class CustomPhysic : MonoBehaviour {

		const float ACCELERATOR_GRAVITY = -9.8f;
		const float VELOCITY_THRESSHOLD_Y = 0.1f;
		const float VELOCITY_THRESSHOLD_X = 0.1f;

		public System.Action onStopped = null;
		public System.Action onHitGround = null;

		[Header("* Default config")]
		public bool enableRotation = true;
		[Range(0,1)]
		public int maxBounce = 4;	
		[Range(0,1)]
		public float bounciness = 0.5f;	
		[Range(0,1)]
		public float friction = 0.01f;

		public float height;
		public float dx;
		public float dy;

		public Vector2 speed;
		public bool fixedZIndex;
		public float zIndex;

		public Vector2 accelerator;
		public bool absoluteFiction;

		private bool mIsPushingUp = false;
		private bool mIsFalling = false;
		private Vector2 mCurrentVelocity;
		private Vector3 mStartPosition;
		private bool mStoped = false;
		private int mBouncingCount;	
		private float mDelay;
		/// <summary>
		/// Game-speed-scaled time since release or the last bounce; it includes mDelay, so the arc
		/// time is eslapedTime minus mDelay.
		/// </summary>
		private float eslapedTime;
		private float mGroundPosY;

		void OnEnable()
		{
			// Ground sits height units below wherever the object is when enabled; Release
			// recomputes it from its own height argument.
			mGroundPosY = this.transform.position.y - height;
			mStoped = false;
			mBouncingCount = 0;
			eslapedTime = 0;
		}

		void FixedUpdate()
		{
			if (mStoped)
			{
				return;
			}

			eslapedTime += Time.deltaTime * GameProperties.getInstance().getGameSpeed();
			if (eslapedTime < mDelay)
			{
				return;
			}

			float dt = eslapedTime - mDelay;

			float newX = this.transform.position.x;
			float newY = this.transform.position.y;

			// Determine falling state
			if (mCurrentVelocity.y <= 0)
			{
				this.mIsFalling = true;
			} else if (mCurrentVelocity.y > 0)
			{
				mIsPushingUp = true;
			}

			// Closed-form kinematics from the arc start: speed.y 5 at dt 0.5 gives y0 + 2.5 -
			// 1.225 = y0 + 1.275.
			newX = mStartPosition.x + speed.x * dt + 0.5f * accelerator.x * Mathf.Pow(dt, 2);
			newY = mStartPosition.y + speed.y * dt + 0.5f * (accelerator.y + ACCELERATOR_GRAVITY) * Mathf.Pow(dt, 2);

			mCurrentVelocity.x = (newX - this.transform.position.x) / Time.deltaTime / GameProperties.getInstance().getGameSpeed();
			mCurrentVelocity.y = (newY - this.transform.position.y) / Time.deltaTime / GameProperties.getInstance().getGameSpeed();

			if (mIsFalling && newY <= mGroundPosY)
			{   					
				// Stop the movement	
				newY = mGroundPosY;
				// Bounces are counted from zero with <=, so maxBounce 4 allows five; later
				// contacts only zero speed.y. Each bounce flips and damps speed.y, e.g. -4 with
				// bounciness 0.5 becomes 2.
				if (mBouncingCount <= maxBounce)
				{
					// Bouncing physic
					speed.y *= -1;	
					speed.y *= bounciness;
					// Restarting the clock and arc origin makes the next step begin at dt zero
					// from the pre-contact position.
					eslapedTime = mDelay;
					mStartPosition = this.transform.position;
					// The impact callback fires only for vertical speeds above 3 units per second.
					if (Math.Abs(mCurrentVelocity.y) > 3 && onHitGround != null)
					{
						onHitGround.Invoke();
					}
					mBouncingCount++;
				} else {
					speed.y = 0;
				}
			}

			if (mBouncingCount > 0 && newY <= mGroundPosY)
			{
				if (absoluteFiction)
				{
					speed.x = 0;
				} else {
					// Each grounded step after the first bounce removes a fraction of horizontal
					// speed, e.g. 2 with friction 0.01 becomes 1.98.
					speed.x -= speed.x * friction;
				}
			}

			// Rest needs both measured velocity components within 0.1 and the object already at or
			// below ground.
			if (Math.Abs(mCurrentVelocity.x) <= VELOCITY_THRESSHOLD_X 
				&& Math.Abs(mCurrentVelocity.y) <= VELOCITY_THRESSHOLD_Y)
			{
				if (this.transform.position.y <= mGroundPosY)
				{
					this.transform.SetY(mGroundPosY);
					mStoped = true;
					speed = Vector3.zero;
					mCurrentVelocity = Vector3.zero;
					if (onStopped != null)
					{
						onStopped.Invoke();
					}
				} 
			}

			if (fixedZIndex)
			{						
				this.transform.position = new Vector3(newX, newY, zIndex);
			} else {
				this.transform.position = new Vector3(newX, newY, newY);
			}

			if (enableRotation)
			{
				// Spin is proportional to horizontal velocity and reverses direction while the
				// object is not rising.
				int dirY = mCurrentVelocity.y > 0 ? 1 : -1;
				this.transform.Rotate(Vector3.forward * dirY * mCurrentVelocity.x);
			} else {
				this.transform.rotation = Quaternion.identity;
			}
		}

		public void Release(Vector2 pSpeed, float pHeight, int pMaxBounce, float pBounciness
			, float pDelay = 0, float pFriction = 0, Vector2 pAccelerator = default(Vector2))
		{
			speed = pSpeed;
			mCurrentVelocity = pSpeed;
			mStartPosition = this.transform.position;
			height = pHeight;
			mGroundPosY = this.transform.position.y - pHeight;
			bounciness = pBounciness;
			maxBounce = pMaxBounce;
			mDelay = pDelay;
			accelerator = pAccelerator;
		}

		public float GetCurrentHeight()
		{
			return this.transform.position.y - mGroundPosY;
		}

		public Vector2 GetVelocity()
		{
			return mCurrentVelocity;
		}

		public float GetDestinationY()
		{
			return mStartPosition.y - height;
		}

		/// <summary>
		/// Signed angle in degrees from +x to the vec1-to-vec2 direction, negative when vec2 is
		/// lower: (0,0) to (1,-1) gives -45.
		/// </summary>
		protected float AngleBetween2Vector(Vector2 vec1, Vector2 vec2) {
			Vector2 v2 = vec2 - vec1;
			float mDir =  vec2.y < vec1.y ? -1.0f : 1.0f;
			return Vector2.Angle(Vector2.right, v2) * mDir;
		}
	}
}
