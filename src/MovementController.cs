/*
 * Moves its object in a straight line at constant velocity for a computed time. moveToTarget turns
 * a target and speed into a velocity and travel time; onManagedUpdate, driven by a caller each
 * tick, adds velocity times elapsed time and stops once the travel time is used up. setVelocity
 * enables the component and stopMoving disables it.
 */
using UnityEngine;

using ralderix;

namespace IdleDefense
{
    public class MovementController : MonoBehaviour
    {
        private float mAceleration;

        private Vector2 mVelocity;

        private float mMoveSecondsElapsed;

        private float mTotalMovingTime;

        public MovementController setVelocity(float pVelocityX, float pVelocityY)
        {
            enabled = true;
            mVelocity.Set(pVelocityX, pVelocityY);
            return this;
        }

        public bool isMoving()
        {
            return mVelocity.x != 0 || mVelocity.y != 0;
        }

        public Vector2 getVelocity()
        {
            return mVelocity;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (isMoving())
            {
                float timePassed = pSecondsElapsed;

                mMoveSecondsElapsed += timePassed;

                float dx = mVelocity.x * timePassed;
                float dy = mVelocity.y * timePassed;

                Vector3 currentPosition = transform.position;
                Vector3 newPosition = currentPosition + new Vector3(dx, dy, 0);

                // The final step applies the full tick, so the object can pass slightly beyond the
                // target; the position is not snapped to it.
                if (mMoveSecondsElapsed >= mTotalMovingTime)
                {
                    transform.position = newPosition;
                    stopMoving();
                }
                else
                {
                    transform.position = newPosition;
                }
            }
            else
            {
                // With zero velocity every tick re-runs stopMoving, keeping the component
                // disabled.
                stopMoving();
            }
        }

        public float moveToTarget(Vector3 pTargetPosition, float pVelocity)
        {
            Vector3 currentPosition = transform.position;
            bool sameXY = MathUtils.approximately(currentPosition.x, pTargetPosition.x) &&
                          MathUtils.approximately(currentPosition.y, pTargetPosition.y);
            // Already at the target's x/y: snaps to it, including z, and reports zero travel time.
            if (sameXY)
            {
                transform.position = pTargetPosition;
                stopMoving();
                return 0;
            }

            float distanceX = pTargetPosition.x - currentPosition.x;
            float distanceY = pTargetPosition.y - currentPosition.y;

            // E.g. speed 5 toward a point offset (3, 4) gives velocity (3, 4) and a travel time of
            // 1 s.
            float rad = MathUtils.atanRad(distanceY, distanceX);

            float newVx = pVelocity * MathUtils.cosRad(rad);
            float newVy = pVelocity * MathUtils.sinRad(rad);

            mMoveSecondsElapsed = 0;

            // Uses the x axis unless the move is purely vertical, in which case vx is zero and y
            // is used instead.
            mTotalMovingTime = MathUtils.abs(newVx != 0 ? distanceX / newVx : distanceY / newVy);

            setVelocity(newVx, newVy);

            return mTotalMovingTime;
        }

        public void stopMoving()
        {
            // setVelocity enables the component, so disabling must come after it.
            setVelocity(0, 0);
            enabled = false;
        }
    }
}
