/*
 * Drives one pooled projectile that a skill launches at an opponent. release aims it from a start
 * point at a fixed speed, and Update moves it in a straight line using game time. Update also
 * checks at a fixed interval whether it overlaps any unit in the owner's opponent army. On the
 * first overlap, or when the predicted flight time runs out, the bullet stops and plays its hit
 * animation; an overlap also damages and blocks every opponent inside the skill's AoE ellipse
 * around the struck unit. When the Spine animation emits the turnout event, a unit is spawned at a
 * skeleton bone and the bullet goes back to its pool. init must run before release, and setPool
 * must run before the bullet is freed.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class E20Bullet : MonoBehaviour
    {
        /// <summary>
        /// Collision is tested at most once per frame, and only after this much game time has built
        /// up. With 0.04 s frames the accumulator goes 0.04 → 0.015 after one check, then 0.055 →
        /// 0.03, so a long frame never runs two checks.
        /// </summary>
        private const float CHECK_COLLISION_INTERVAL = 0.025f;

        /// <summary>
        /// Hit box relative to the bullet's position: x and y are offsets, width and height are the
        /// size. At position (10, 2), an offset of (-0.5, -0.5) and a 1×1 size give the world rect
        /// (9.5, 1.5, 1, 1) that isTargetHit tests.
        /// </summary>
        public Rect collisionRect;
        public ParticleSystem hitFx;
        public Spine.Unity.SkeletonAnimation animationCtr;

        /// <summary>
        /// Effect prefab passed to the pools manager when the turnout event spawns a unit.
        /// </summary>
        public Transform spawnAlliesFx;

        Vector3 mStartPosition;
        Vector3 mTargetPosition;

        /// <summary>
        /// Filled by predictiveAim in release; each position is the start point plus this velocity
        /// times the elapsed time.
        /// </summary>
        Vector3 mVelocity;
        /// <summary>
        /// Flight time from predictiveAim; once the elapsed time reaches it without a hit, kickBack
        /// ends the flight.
        /// </summary>
        float mMoveTime;
        float mSecondsElapsed;

        float mCheckCollisionDt;

        /// <summary>
        /// True only between release and kickBack; otherwise Update does nothing, so the bullet
        /// stays in place while its hit animation plays.
        /// </summary>
        bool mMoving;

        Pool<Transform> mPool;

        BigNumberAlpha mNormalDamge;

        /// <summary>
        /// While positive, Update counts this down instead of moving the bullet and frees it at
        /// zero; resetBullet sets it to -1 so the movement branch runs.
        /// </summary>
        float mSecondsDelayToFree;

        GameCharacterController mOwer;

        /// <summary>
        /// Guards init so its one-time setup survives the object being reused from the pool.
        /// </summary>
        bool mInit = false;

        SkillBehavior mSkillBehavior;

        Renderer animationRenderer;

        public E20Bullet()
        {
        }

        public E20Bullet setPool(Pool<Transform> pPool)
        {
            mPool = pPool;
            return this;
        }

        void Update()
        {
            if (mMoving)
            {
                float dt = GameProperties.getInstance().getGameTimeDelta();
                if (mSecondsDelayToFree > 0)
                {
                    mSecondsDelayToFree -= dt;
                    if (mSecondsDelayToFree <= 0)
                    {
                        freeBullet();
                    }
                }
                else
                {
                    mSecondsElapsed += dt;

                    // The position is recomputed from the start point each frame, not incremented,
                    // so per-frame rounding does not add up. Start x 0, velocity x 40 and elapsed
                    // 0.5 give x 20. z keeps the transform's current value.
                    float x = calcX(mStartPosition, mSecondsElapsed);
                    float y = calcY(mStartPosition, mSecondsElapsed);
                    this.transform.position = new Vector3(x, y, this.transform.position.z);

                    mCheckCollisionDt += dt;
                    if (mCheckCollisionDt >= CHECK_COLLISION_INTERVAL)
                    {
                        mCheckCollisionDt -= CHECK_COLLISION_INTERVAL;

                        GameCharacterController tmpTarget;
                        // Only the out target matters here: a non-null target means the bullet's
                        // box overlaps a targetable opponent.
                        bool hit = checkCollisionWithTarget<GameCharacterController>(mOwer.getOpponentArmy(), out tmpTarget);
                        if (tmpTarget != null)
                        {
                            AttackController attackController = mOwer.getAttackController();
                            // Damage is worked out at impact from the owner's biggest-attack
                            // release damage scaled by skill power, so it uses the owner's stats
                            // at that moment, not at launch.
                            BigNumberAlpha normalDamge = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
                            BigNumberAlpha damage = LogicGeneral.calcPercentage(normalDamge, mSkillBehavior.getSkillPower());

                            AttackInfo pInfo = new AttackInfo(mOwer, damage, false, true);

                            // Splash: every targetable opponent whose rect touches the AoE ellipse
                            // centred on the struck unit takes the same hit, the struck unit
                            // included. Only survivors are blocked for the skill duration.
                            Vector2 dropRange = LogicGeneral.getEllipseRange(mSkillBehavior.getSkillData().getAoe());
                            Vector2 dropCenter = tmpTarget.getCollisionRect().center;
                            var opponents = mOwer.getOpponentArmy();
                            for (int i = 0; i < opponents.Count; ++i)
                            {
                                var target = opponents[i];
                                if (target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(dropCenter, dropRange.x, dropRange.y, target.getCollisionRect(), 0, 360, true))
                                {
                                    target.getHit(pInfo, false);
                                    if (!target.getCharacterState().isDead())
                                    {
                                        float blockDuration = mSkillBehavior.getSkillDuration();
                                        target.onBlocked(blockDuration, true);
                                    }
                                }
                            }

                            // Draws the hit animation above the struck unit; release only placed
                            // the bullet one order above its owner.
                            animationRenderer.sortingOrder = tmpTarget.getCurrentZOrder() + 10;
                            kickBack();
                        }
                        else if (mSecondsElapsed >= mMoveTime)
                        {
                            kickBack();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs init to have run, because it writes the cached renderer. resetBullet runs first to
        /// clear the timers and restart the looping run animation before the new flight starts.
        /// </summary>
        public void release(GameCharacterController pOwer, Vector3 pStartPosition, Vector3 pTargetPosition, Vector2 pTargetVelocity, SkillBehavior pSkillBehavior)
        {
            resetBullet();

            mSkillBehavior = pSkillBehavior;

            mOwer = pOwer;
            animationRenderer.sortingOrder = mOwer.getCurrentZOrder() + 1;

            mStartPosition = pStartPosition;
            mTargetPosition = pTargetPosition;

            float speed = 40;
            mMoveTime = 2.0f;
            // Aims with a fixed speed of 40 and a zero target velocity; predictiveAim fills both
            // the velocity and the flight time.
            LogicGeneral.predictiveAim(mStartPosition, speed, mTargetPosition, Vector3.zero, 0, out mVelocity, out mMoveTime);

            // Mirrors the sprite horizontally when the bullet flies left: a negative x velocity
            // gives scale x -1.
            this.transform.localScale = new Vector3(mVelocity.x > 0 ? 1 : -1, 1, 1);
            this.transform.position = pStartPosition;

            mSecondsElapsed = 0;
            mMoving = true;
        }

        void resetBullet()
        {
            mMoving = false;
            mSecondsElapsed = 0;
            mSecondsDelayToFree = -1;

            // Clearing the tracks first drops a hit animation still playing from an earlier use of
            // this pooled object.
            animationCtr.AnimationState.ClearTracks();
            animationCtr.AnimationState.SetAnimation(0, "run", true);
        }

        private bool checkCollisionWithTarget<T>(List<T> pTargets, out GameCharacterController pHitTarget) where T : GameCharacterController
        {
            int targetCount = pTargets.Count;

            // Scans from the last entry to the first and stops at the first overlap, so when
            // several units overlap, the later list entry becomes the splash centre.
            for (int i = targetCount - 1; i >= 0; --i)
            {
                var target = pTargets[i];

                if (isTargetHit(target))
                {
                    pHitTarget = target;
                    return true;
                }
            }

            pHitTarget = null;
            return false;
        }

        bool isTargetHit(GameCharacterController pTarget)
        {
            if (pTarget.canBeTarget())
            {
                Rect targetRect = pTarget.getCollisionRect();
                Vector3 p = this.transform.position;
                Rect myRect = new Rect(p.x + collisionRect.x, p.y + collisionRect.y, collisionRect.width, collisionRect.height);
                return targetRect.Overlaps(myRect);
            }
            return false;
        }

        /// <summary>
        /// Resets before returning to the pool, so the next user gets a stopped bullet looping its
        /// run animation.
        /// </summary>
        void freeBullet()
        {
            resetBullet();
            mPool.free(this.transform);
        }

        float calcX(Vector3 pStartPosition, float dt)
        {
            return pStartPosition.x + mVelocity.x * dt;
        }

        float calcY(Vector3 pStartPosition, float dt)
        {
            return pStartPosition.y + mVelocity.y * dt;
        }

        /// <summary>
        /// Stops the movement in Update and plays the hit animation once; the bullet stays on
        /// screen until it is freed.
        /// </summary>
        void kickBack()
        {
            mMoving = false;
            animationCtr.AnimationState.SetAnimation(0, "hit", false);
        }

        /// <summary>
        /// The skill calls this on every pooled obtain; the flag keeps the Spine event handler from
        /// being attached again each time the object is reused.
        /// </summary>
        public void init()
        {
            if (!mInit)
            {
                mInit = true;

                animationCtr.AnimationState.Event += onEventHandle;

                animationRenderer = animationCtr.GetComponent<Renderer>();
            }
        }

        /// <summary>
        /// On the turnout event, spawnEnemy(1) on the owner's game manager creates a unit. The unit
        /// is placed at the ref bone, whose skeleton-space position is turned into world space
        /// through the animation's transform. The spawn effect is drawn above the new unit's
        /// z-order, then the bullet returns to the pool. Any other event is ignored.
        /// </summary>
        void onEventHandle(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.name == "turnout")
            {
                GameCharacterController ally = mOwer.getGameManager().spawnEnemy(1);

                Spine.Bone bone = animationCtr.Skeleton.FindBone("ref");
                Vector3 spawnPos = animationCtr.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
                ally.transform.position = spawnPos;
                ally.setInsideGameView(true);

                var fx = mOwer.getGameManager().getPoolsManager().obtainHitFx(spawnAlliesFx);
                if (fx != null)
                {
                    fx.show(spawnPos, ZOrderController.calcZOrder(ally.transform) + 10);
                }

                freeBullet();
            }
        }
    }
}
