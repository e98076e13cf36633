/*
 * A pooled projectile that flies a ballistic arc and resolves its hit on arrival. release sets
 * start, velocity, gravity and flight time; Update advances time by the game delta, places the
 * bullet at start + v·t − g·t²/2 and turns it along the current velocity. Once the flight time is
 * reached it checks the intended target, then the relevant army, heals or damages what it finds,
 * notifies the hit listener and returns to the pool. On a miss it shows hit effects and frees at
 * once, or waits one second first when no effect exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class ProjectileBulletController : MonoBehaviour, ralderix.IPoolItem
    {
        /// <summary>
        /// Bullet hit box in local terms: x is an offset from the bullet's x, and width and height
        /// give the size.
        /// </summary>
        public Rect collisionRect;
        public ParticleSystem hitFx;

        private Vector3 mStartPosition;
        private Vector3 mVelocity;
        private float mGravity;
        private float mMoveTime;
        private float mRoadHitY;
        private float mSecondsElapsed;
        private bool mMoving;
        private ralderix.Pool<ProjectileBulletController> mPool;
        private ralderix.BigNumberAlpha mNormalDamge;
        private GameCharacterType mOwerType;
        private GameCharacterController mIntendTarget;
        /// <summary>
        /// -1 after reset means no free is pending; a positive value counts down to a delayed free.
        /// </summary>
        private float mSecondsDelayToFree;
        private bool mHealing;
        private bool mCrit;
        private GameCharacterController mOwer;
        /// <summary>
        /// When set, the arrival skips all target checks and is treated as a miss.
        /// </summary>
        private bool mIgnoreLiveTarget;
        private Action<ProjectileBulletController, GameCharacterController> mOnHitListener;
        private float mTanApha;
        private bool mUseSkill;
        private Renderer[] mRenderers;


        /// <summary>
        /// Needed before the first free; createPool sets it on each new instance.
        /// </summary>
        public ProjectileBulletController setPool(ralderix.Pool<ProjectileBulletController> pPool)
        {
            mPool = pPool;
            return this;
        }


        /// <summary>
        /// Cleared on every obtain and free, so set it after obtaining and before release.
        /// </summary>
        public ProjectileBulletController setIgnoreLiveTarget(bool pIgnore)
        {
            mIgnoreLiveTarget = pIgnore;
            return this;
        }


        public ProjectileBulletController setOnHitListener(Action<ProjectileBulletController, GameCharacterController> pHitListener)
        {
            mOnHitListener = pHitListener;
            return this;
        }


        public GameCharacterController getIntendTarget()
        {
            return mIntendTarget;
        }


        void Start()
        {
            TrailRenderer lTrail = GetComponent<TrailRenderer>();
            if(lTrail != null)
            {
                lTrail.sortingLayerName = "Character";
            }

            // Only renderers on this object are collected, not those on children.
            mRenderers = GetComponents<Renderer>();
        }


        void Update()
        {
            if (mMoving)
            {
                var lDT = GameProperties.getInstance().getGameTimeDelta();
                // While a delayed free is pending the bullet stays in place.
                if (mSecondsDelayToFree > 0)
                {
                    mSecondsDelayToFree -= lDT;
                    if (mSecondsDelayToFree <= 0)
                    {
                        freeBullet();
                    }
                }
                else
                {
                    mSecondsElapsed += lDT;


                    var lX = calcX(mStartPosition, mSecondsElapsed);
                    var lY = calcY(mStartPosition, mSecondsElapsed);
                    transform.position = new Vector3(lX, lY, transform.position.z);
                    updateRotation();


                    // Hits are resolved only at arrival, not during flight.
                    if (mSecondsElapsed >= mMoveTime)
                    {
                        GameCharacterController lHitTarget = null;
                        if (!mIgnoreLiveTarget)
                        {
                            // The intended target is tried first; the whole army is scanned only
                            // if it misses.
                            bool lHit = mIntendTarget != null && mIntendTarget.canBeTarget() ? isTargetHit(mIntendTarget) : false;
                            if (lHit)
                            {
                                lHitTarget = mIntendTarget;
                            }
                            else
                            {
                                // Healing bullets scan the owner's own side, damaging ones the
                                // opponents.
                                lHit = checkCollisionWithTarget(mHealing ? mOwer.getMySideArmy() : mOwer.getOpponentArmy(), out lHitTarget);
                            }
                        }


                        if (lHitTarget != null)
                        {
                            var lDmg = mNormalDamge;
                            if(mHealing)
                            {
                                lHitTarget.getHealthController().addHpQuantity(lDmg);
                                lHitTarget.showPassiveBuffFx("def");
                                // Healing effect shown for 0.6 seconds, one unit above the target.
                                lHitTarget.showFx(lHitTarget.getGameManager().getPoolsManager().getHealingFxPrefab(), 0.6f).container.transform.localPosition = new Vector3(0, 1, 0);
                            }
                            else
                            {
                                lHitTarget.getHit(new AttackInfo(mOwer, lDmg, mCrit, mUseSkill), false);
                                showHitFx(lHitTarget);
                            }


                            if(mOnHitListener != null)
                            {
                                mOnHitListener(this, lHitTarget);
                            }
                            freeBullet();
                        }
                        else if (lY <= mRoadHitY || mSecondsElapsed >= mMoveTime)
                        {
                            if (mOnHitListener != null)
                            {
                                mOnHitListener(this, null);
                            }
                            // With a hit effect the bullet frees now; without one, a one-second
                            // delay is scheduled once.
                            if (showHitFx(mIntendTarget))
                            {
                                freeBullet();
                            }
                            else if (mSecondsDelayToFree < 0)
                            {
                                mSecondsDelayToFree = 1;
                            }
                        }
                    }
                }
            }
        }




        #region CREATE POOL
        /// <summary>
        /// Builds a pool that creates bullets from the prefab on demand under pParent. Each bullet
        /// is reset and activated when obtained, and reset and deactivated when freed.
        /// </summary>
        public static ralderix.Pool<ProjectileBulletController> createPool(ProjectileBulletController pPrefab, Transform pParent)
        {
            Action<ralderix.Pool<ProjectileBulletController>, ProjectileBulletController> lObtainListener = (ralderix.Pool<ProjectileBulletController> pPool, ProjectileBulletController pBullet) =>
            {
                pBullet.onItemObtain();
            };


            Action<ralderix.Pool<ProjectileBulletController>, ProjectileBulletController> lFreeListener = (ralderix.Pool<ProjectileBulletController> pPool, ProjectileBulletController pBullet) =>
            {
                pBullet.onItemFree();
            };




            var lPoolCfg = pPrefab;
            var lPool = ralderix.Pool<ProjectileBulletController>.create((ralderix.Pool<ProjectileBulletController> pPool) =>
            {
                return ralderix.UIHelper.instantiate<ProjectileBulletController>(pPrefab, PoolsManager.formatName<ProjectileBulletController>(pPrefab, pPool), pParent).setPool(pPool);
            });
            lPool.setOnObtainListener(lObtainListener).setOnFreeListener(lFreeListener);
            return lPool;








        }
        #endregion


        #region ITEM
        public void onItemObtain()
        {
            resetBullet();
            gameObject.SetActive(true);
        }


        public void onItemFree()
        {
            resetBullet();
            gameObject.SetActive(false);
        }
        #endregion


        public void setSortingOrder(int pValue)
        {
            if(mRenderers != null)
            {
                for (int i = 0; i < mRenderers.Length; i++)
                {
                    mRenderers[i].sortingOrder = pValue;
                }
            }
        }


        /// <summary>
        /// Call after obtaining from the pool; the owner must be non-null because its type is read
        /// at once.
        /// </summary>
        public void release(GameCharacterController pOwer, Vector3 pStartPosition, Vector3 pVelocity, float pGravity, float pMoveTime, float pRoadHitY 
            , GameCharacterController pIntendTarget, bool pHealing, bool pCrit, bool pUseSkill, ralderix.BigNumberAlpha pNormalDamge)
        {
            mNormalDamge = pNormalDamge;
            mOwer = pOwer;
            mOwerType = mOwer.getCharacterType();
            mStartPosition = pStartPosition;
            mVelocity = pVelocity;
            mGravity = pGravity;
            mMoveTime = pMoveTime;
            mRoadHitY = pRoadHitY;
            mIntendTarget = pIntendTarget;
            mHealing = pHealing;
            mCrit = pCrit;
            mUseSkill = pUseSkill;


            var lX = calcX(Vector3.zero, pMoveTime);
            var lY = calcY(Vector3.zero, pMoveTime);
            mTanApha = lX != 0 ? lY / lX : 0;


            transform.position = pStartPosition;
            mSecondsElapsed = 0;
            mMoving = true;


            // Orienting now keeps the first rendered frame aligned with the launch velocity.
            updateRotation();
        }


        private void resetBullet()
        {
            mMoving = false;
            mSecondsElapsed = 0;
            mIntendTarget = null;
            mSecondsDelayToFree = -1f;
            mIgnoreLiveTarget = false;
        }




        private bool checkCollisionWithTarget<T>(List<T> pTargets, out GameCharacterController pHitTarget) where T: GameCharacterController
        {
            var lSize = pTargets.Count;
            // Scans from the end of the list, so later entries are tested first.
            for(var j = lSize - 1; j >= 0; j--)
            {
                var lThisInfo = pTargets[j];
                if (isTargetHit(lThisInfo))
                {
                    pHitTarget = lThisInfo;
                    return true;
                }
            }


            pHitTarget = null;
            return false;
        }




        /// <summary>
        /// Builds the bullet's box from collisionRect around the bullet's x, mirrored when its
        /// rotation points left (between 90 and 270 degrees), and centered vertically on the
        /// target's box, so in practice only horizontal overlap decides. Example: collisionRect x
        /// 0.2 and width 0.3 with the bullet at x 5 span 5.2 to 5.5, or 4.5 to 4.8 when flipped.
        /// </summary>
        private bool isTargetHit(GameCharacterController pTarget)
        {
            if (pTarget.canBeTarget())
            {
                var lRect = pTarget.getCollisionRect();
                var lX = transform.position.x;


                var lR = collisionRect;
                var lAbsRot = ralderix.MathUtils.abs(transform.eulerAngles.z);
                var lFlip = lAbsRot > 90 && lAbsRot < 270;


                var lThisRect = new Rect(lX + (lFlip ? -lR.x - lR.width : lR.x), lRect.y + 0.5f * (lRect.height - lR.height), lR.width,lR.height);
                return lRect.Overlaps(lThisRect);
            }
            return false;
        }


        /// <summary>
        /// Resets state before handing the bullet back to the pool.
        /// </summary>
        private void freeBullet()
        {
            resetBullet();
            mPool.free(this);
        }



        private void updateRotation()
        {
            // Angle of the current velocity: vertical speed vy − g·t, the derivative of calcY,
            // against vx.
            var lAngle = ralderix.MathUtils.atanDeg(mVelocity.y - mGravity * mSecondsElapsed, mVelocity.x);
            transform.rotation = Quaternion.AngleAxis(lAngle, Vector3.forward);
        }


        #region CALCULATE
        private float calcX(Vector3 pStartPosition, float dt)
        {
            return pStartPosition.x + mVelocity.x * dt;
        }


        private float calcY(Vector3 pStartPosition, float dt)
        {
            // Example: vy 4, g 10 and t 0.4 give 1.6 − 0.8 = 0.8 above the start.
            return pStartPosition.y + mVelocity.y * dt - mGravity * dt * dt * 0.5f;
        }
        #endregion


        /// <summary>
        /// Returns true whenever a hit-effect prefab is set, even if the pool yields no instance.
        /// The effect draws one z-order above the target, or above the owner when there is no
        /// target.
        /// </summary>
        private bool showHitFx(GameCharacterController pTarget)
        {
            if(hitFx != null)
            {
                var lHitFx = mOwer.getGameManager().getPoolsManager().obtainHitFx(hitFx.transform);
                if(lHitFx != null)
                {
                    lHitFx.show(transform.position, pTarget != null ? pTarget.getCurrentZOrder() + 1 : mOwer.getCurrentZOrder() + 1);
                }
                return true;
            }
            return false;
        }
    }
}
