/*
 * Runs one pooled battle character. It adds its own state, health, movement, z-order and
 * crit-attack controllers to its GameObject, and takes its animation, attack and skill controllers
 * from whichever GameCharacterInfo view is active, swapping them when the character transforms.
 * Unity's Update passes the game-time delta to onManagedUpdate. Once the character is ready, that
 * method ticks animation, health and movement, then updateBaseInfo (entering the view, facing,
 * death countdown, sorting order), and, while the game runs, updateBattleLogic (stun, duration
 * effects, skills, attacks). Damage arrives through getHit or lostHp, passes evasion, defence and
 * optional TinkerBell absorption, and may end in onDeath, which drops gold, raises events and
 * starts the countdown to freeCharacter. onCreate must run before most other calls, because it
 * stores the GameManager, the default info and the DurationEffectManager that later methods
 * dereference.
 */
using ralderix;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Subclasses must implement onCharacterGetDeath and may override targeting, type setup,
    /// facing, reset, update, hit and damage-text hooks. IPoolItem lets a Pool reuse one instance
    /// across many spawns.
    /// </summary>
    public abstract class GameCharacterController : MonoBehaviour, IPoolItem
    {
        /// <summary>
        /// Active view and config, replaced only through setCharacterInfo. It supplies the local
        /// collision, visible and touch rects and the animation, attack and skill controllers.
        /// </summary>
        private GameCharacterInfo mCharacterInfo;
        /// <summary>
        /// The single state controller for this character; setCharacterInfo hands it to each new
        /// animation controller, so state survives a transform.
        /// </summary>
        private CharacterStateController mCharacterState;
        private HealthController mHealthController;
        private MovementController mMovementController;
        private ZOrderController mZOrderController;
        /// <summary>
        /// This reference and the attack and skill references below come from the active info and
        /// are swapped by setCharacterInfo. The skill controller may be null and is checked before
        /// every use.
        /// </summary>
        private AnimationController mAnimationController;
        private AttackController mAttackController;
        private CritAttackController mCritAttackController;
        private SkillController mSkillController;
        private CharacterDebugController mCharacterDebugController;
        /// <summary>
        /// Replaced only when setData runs with pResetHp true. A transform keeps it, so max HP,
        /// bounty, boss type and item bonuses still come from the data stored here.
        /// </summary>
        private CharacterData mCharacterData;

        private GameManager mGameManager;

        private GameCharacterType mCharacterType;

        /// <summary>
        /// Gates all work in onManagedUpdate and is required by canBeTarget. startGame sets it and
        /// onItemFree clears it.
        /// </summary>
        private bool mCharacterReady;

        /// <summary>
        /// Cached world-space rects, rewritten from the active info's local rects on every getter
        /// call.
        /// </summary>
        private Rect mCollisionRect;
        private Rect mVisibleRect;
        private Rect mTouchRect;

        /// <summary>
        /// True after turnFaceTo leaves the view's x scale negative. It mirrors the rects and is
        /// what isFaceToLeft reports.
        /// </summary>
        private bool mFlipHorizontal;

        /// <summary>
        /// Countdown set by onDeath. When it drops to zero or below in updateBaseInfo, the
        /// character is handed back to its pool.
        /// </summary>
        private float mSecondsDelayToFree;
        /// <summary>
        /// Remaining stun time. onBlocked adds to it and the STUN branch of updateBattleLogic
        /// counts it down.
        /// </summary>
        private float mSecondsBlocked;
        /// <summary>
        /// Counts down in updateBaseInfo; isAnimationFinished is true once it reaches zero or
        /// below.
        /// </summary>
        private float mSecondsToFinishAnimation;

        private int mLane;
        /// <summary>
        /// updateBaseInfo only ever sets this to true, once the character is past its own tower.
        /// resetCharacter and setInsideGameView are the ways it goes back to false.
        /// </summary>
        private bool mInsideGameView;

        /// <summary>
        /// Point the character walks to whenever continueMoving runs.
        /// </summary>
        private Vector3 mStandPosition;
        /// <summary>
        /// Pending standing point. It is applied on the next setToIdle, or in the WALK update while
        /// outside the view once movement has stopped.
        /// </summary>
        private bool mStandingPointChange;
        private Vector3 mNewStandingPosition;

        /// <summary>
        /// Set to 1 by onCreate and multiplied into the facing in turnFaceTo; a value of -1 swaps
        /// which scale sign counts as facing left.
        /// </summary>
        private int mInitDirection;

        //attack
        private int mAttackDirection;

        //fx
        private readonly List<ParticleSpineFX> mCurrentFXs = new List<ParticleSpineFX>();

        /// <summary>
        /// Created in onCreate and cleared by resetCharacter. Its effect values feed evasion,
        /// defence and move speed.
        /// </summary>
        private DurationEffectManager mDurationEffectManager;

        /// <summary>
        /// Info that was active before the last switch; setCharacterInfo deactivates its view.
        /// </summary>
        private GameCharacterInfo mLastCharacterInfo;
        /// <summary>
        /// Set by preCreate or onCreate. onItemObtain and transformAgain switch back to it.
        /// </summary>
        private GameCharacterInfo mDefaultCharacterInfo;

        /// <summary>
        /// Pool that freeCharacter returns this instance to; when it is null, freeCharacter does
        /// nothing.
        /// </summary>
        private Pool<GameCharacterController> mPool;

        //tinkerbell
        private A13TinkerBell mTinkerBell;
        /// <summary>
        /// When true, getHit skips TinkerBell absorption even though a TinkerBell is attached.
        /// </summary>
        private bool mHoldingForTinkerBell;

        //events
        public delegate void onGetHitDelegate(AttackInfo pAttackInfo);
        /// <summary>
        /// Invoked near the end of each getHit that gets past the damage-state, evasion and defence
        /// checks, whether or not the hit kills.
        /// </summary>
        public onGetHitDelegate onGetHitEvent;

        //cheat
        private bool mInvincible;

        /// <summary>
        /// Falls back to 0 until a ZOrderController has been added.
        /// </summary>
        public int getCurrentZOrder()
        {
            return mZOrderController != null ? mZOrderController.getCurrentZOrder() : 0;
        }

        /// <summary>
        /// Setters like this return the instance so spawn code can chain them.
        /// </summary>
        public GameCharacterController setPool(Pool<GameCharacterController> pPool)
        {
            this.mPool = pPool;
            return this;
        }

        public DurationEffectManager getDurationEffectManager()
        {
            return mDurationEffectManager;
        }


        public GameCharacterInfo getGameCharacterInfo()
        {
            return this.mCharacterInfo;
        }

        public GameCharacterInfo getDefaultCharacterInfo()
        {
            return this.mDefaultCharacterInfo;
        }

        public CharacterData getData()
        {
            return mCharacterData;
        }

        public CharacterStateController getCharacterState()
        {
            return mCharacterState;
        }

        public MovementController getMovementController()
        {
            return mMovementController;
        }

        public HealthController getHealthController()
        {
            return mHealthController;
        }

        public AnimationController getAnimationController()
        {
            return mAnimationController;
        }

        public AttackController getAttackController()
        {
            return mAttackController;
        }

        public SkillController getSkillController()
        {
            return mSkillController;
        }

        public GameManager getGameManager()
        {
            return mGameManager;
        }

        /// <summary>
        /// Measures the gap between the facing edges of the two collision rects, not between their
        /// centres. When my centre x is at or right of the target's, my xMin is paired with the
        /// target's xMax; otherwise my xMax is paired with its xMin. Both points keep their own
        /// rect's centre y. Example: my rect spans x 5..7 and the target's spans 0..2, both with
        /// centre y 1; the points are (5,1) and (2,1).
        /// </summary>
        public float getDistanceToTarget(GameCharacterController pTarget)
        {
            Rect myCollisionRect = getCollisionRect();
            Rect targetCollisionRect = pTarget.getCollisionRect();

            Vector2 myCollisionCenter = myCollisionRect.center;
            Vector2 targetCollisionCenter = targetCollisionRect.center;

            bool myCollisionOnLeft = myCollisionCenter.x >= targetCollisionCenter.x;

            Vector3 mySidePoint = myCollisionOnLeft ?
                    new Vector3(myCollisionRect.xMin, myCollisionCenter.y) : new Vector3(myCollisionRect.xMax, myCollisionCenter.y);

            Vector3 targetSidePoint = myCollisionOnLeft ?
                    new Vector3(targetCollisionRect.xMax, targetCollisionCenter.y) : new Vector3(targetCollisionRect.xMin, targetCollisionCenter.y);

            return MathUtils.distance(mySidePoint, targetSidePoint);
        }

        public GameCharacterController setCharacterReady(bool pReady)
        {
            mCharacterReady = pReady;
            return this;
        }

        public bool isCharacterReady()
        {
            return mCharacterReady;
        }

        /// <summary>
        /// A character can be targeted only after startGame, once it is inside the view, and while
        /// it is neither dead nor parked in the pool.
        /// </summary>
        public virtual bool canBeTarget()
        {
            if (isCharacterReady() && mInsideGameView)
            {
                var lCharacterState = getCharacterState();
                return lCharacterState.notState(CharacterState.DEATH) && lCharacterState.notState(CharacterState.IN_POOL);
            }
            return false;
        }

        public GameCharacterType getCharacterType()
        {
            return mCharacterType;
        }

        /// <summary>
        /// MY_SIDE gives attack direction +1 and every other type gives -1; updateBaseInfo uses
        /// that sign to tell when the character has left its tower. The HP bar colour is updated at
        /// the same time, so the health controller must already exist.
        /// </summary>
        public virtual GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            this.mCharacterType = pCharacterType;
            mAttackDirection = mCharacterType == GameCharacterType.MY_SIDE ? 1 : -1;
            getHealthController().updateHpProgressColor(this.mCharacterType);
            return this;
        }

        private int getAttackDirection()
        {
            return mAttackDirection;
        }

        /// <summary>
        /// Recomputed on each call from the current position and facing. Rect is a struct, so the
        /// caller gets a copy that reflects only this moment.
        /// </summary>
        public Rect getCollisionRect()
        {
            updateRectTransform(ref mCollisionRect, ref mCharacterInfo.collisionRect);
            return mCollisionRect;
        }

        public Rect getVisibleRect()
        {
            updateRectTransform(ref mVisibleRect, ref mCharacterInfo.visibleRect);
            return mVisibleRect;
        }

        public Rect getTouchRect()
        {
            updateRectTransform(ref mTouchRect, ref mCharacterInfo.touchRect);
            return mTouchRect;
        }

        /// <summary>
        /// Offsets are stored for a character facing right; when flipped, the x offset is mirrored
        /// around the position and y is left unchanged. Example: position x 10, base x 1, width 2
        /// gives x 11..13 unflipped and 7..9 flipped.
        /// </summary>
        private void updateRectTransform(ref Rect pUpdateRect, ref Rect pBaseRect)
        {
            Vector3 lPosition = this.transform.position;
            if (mFlipHorizontal)
            {
                pUpdateRect.Set(lPosition.x - pBaseRect.x - pBaseRect.width, lPosition.y + pBaseRect.y, pBaseRect.width, pBaseRect.height);
            }
            else
            {
                pUpdateRect.Set(lPosition.x + pBaseRect.x, lPosition.y + pBaseRect.y, pBaseRect.width, pBaseRect.height);
            }
        }

        /// <summary>
        /// The touch point must be in world coordinates, the same space as the rect.
        /// </summary>
        public bool checkTouchCollision(Vector2 pTouchPosition)
        {
            return getTouchRect().Contains(pTouchPosition);
        }

        public int getLane()
        {
            return mLane;
        }

        public GameCharacterController setLane(int pLane)
        {
            this.mLane = pLane;
            return this;
        }

        public Vector3 getStandingPosition()
        {
            return mStandPosition;
        }

        public GameCharacterController setStandingPosition(Vector3 pPosition)
        {
            this.mStandPosition = pPosition;
            return this;
        }

        /// <summary>
        /// The new point is not used at once; it waits for setToIdle or the walking update in
        /// updateBaseInfo.
        /// </summary>
        public GameCharacterController setNextStandingPosition(Vector3 pPosition)
        {
            this.mNewStandingPosition = pPosition;
            mStandingPointChange = true;
            return this;
        }

        public GameCharacterController setInsideGameView(bool pInside)
        {
            this.mInsideGameView = pInside;
            return this;
        }

        public bool isInsideGameView()
        {
            return this.mInsideGameView;
        }

        /// <summary>
        /// The value counts down with game time in updateBaseInfo.
        /// </summary>
        public GameCharacterController setSecondsDelayToFinishAnimation(float pSeconds)
        {
            this.mSecondsToFinishAnimation = pSeconds;
            return this;
        }

        public bool isAnimationFinished()
        {
            return this.mSecondsToFinishAnimation <= 0;
        }

        /// <summary>
        /// Stops movement and faces the current enemy. With no enemy, MY_SIDE faces right and every
        /// other side faces left. Any pending standing point is applied here.
        /// </summary>
        public void setToIdle()
        {
            this.getCharacterState().setCurrentState(CharacterState.IDLE);

            this.getMovementController().stopMoving();

            GameCharacterController lCurrentEnemy = getAttackController().getCurrentEnemy();
            if (lCurrentEnemy != null)
            {
                turnFaceToTarget(lCurrentEnemy);
            }
            else
            {
                turnFaceTo(getCharacterType() == GameCharacterType.MY_SIDE ? false : true);
            }

            if (mStandingPointChange)
            {
                this.mStandPosition = mNewStandingPosition;
                mStandingPointChange = false;
            }
        }

        /// <summary>
        /// CAST blocks damage, stuns and transforms: canReceiveDamage, onBlocked and canTransformTo
        /// all test for it.
        /// </summary>
        public void setToCastingSkill()
        {
            this.getCharacterState().setCurrentState(CharacterState.CAST);

            this.getMovementController().stopMoving();
        }

        /// <summary>
        /// With pResetHp false, the stored data and HP are kept, yet the attack controller, and the
        /// skills when pResetSkill is true, still take the new data. transformTo relies on this to
        /// swap stats without healing.
        /// </summary>
        public GameCharacterController setData(CharacterData pCharacterData, bool pResetHp = true, bool pResetSkill = true)
        {
            if (pResetHp)
            {
                this.mCharacterData = pCharacterData;

                mHealthController.resetData(mCharacterData.getHp(), null);
            }
            getAttackController().setCharacterData(pCharacterData);
            if (mSkillController != null && pResetSkill)
            {
                mSkillController.clearAllSkills();
                mSkillController.refreshEquip(pCharacterData);
            }
            return this;
        }

        /// <summary>
        /// Switches the visible view. It deactivates the old info's object, activates and
        /// initialises the new one, resets the old animation and attack controllers, then takes the
        /// new info's controllers and HP bar parts. pCharacterInfo must not be null, and
        /// mHealthController must already exist, as onCreate ensures.
        /// </summary>
        private void setCharacterInfo(GameCharacterInfo pCharacterInfo)
        {
            // Passing the info that is already active does nothing, so controllers and their state
            // are left alone.
            if (mCharacterInfo == null || mCharacterInfo != pCharacterInfo)
            {
                this.mLastCharacterInfo = this.mCharacterInfo;
                if (mLastCharacterInfo != null)
                {
                    mLastCharacterInfo.gameObject.SetActive(false);
                }
                this.mCharacterInfo = pCharacterInfo;
                mCharacterInfo.gameObject.SetActive(true);
                mCharacterInfo.init(getGameManager());

                // The outgoing controllers are reset while the fields still point at them; after
                // the reassignment below they could no longer be reached from here.
                if (mAnimationController != null)
                    mAnimationController.resetGame();
                if (mAttackController != null)
                    mAttackController.resetGame();

                this.mAnimationController = mCharacterInfo.getAnimationController();
                this.mAttackController = mCharacterInfo.getAttackController();
                this.mSkillController = mCharacterInfo.getSkillController();

                // The shared health controller draws into the new view's HP frame and progress
                // objects.
                mHealthController.hpFrame = mCharacterInfo.hpFrame;
                mHealthController.hpProgress = mCharacterInfo.hpProgress;

                //share the stateController
                getAnimationController().setCharacterStateController(mCharacterState);
                // The new attack controller gets this character and the crit controller owned by
                // this object.
                mAttackController.setInfo(this, mCritAttackController);
                if (mSkillController != null)
                {
                    mSkillController.setCharacter(this);
                }
            }
        }

        public bool canTransformTo(GameCharacterInfo pCharacterInfo)
        {
            // This is true only outside CAST, and then when no info is set or the info name
            // differs.
            return getCharacterState().notState(CharacterState.CAST) && (mCharacterInfo == null || mCharacterInfo.name != pCharacterInfo.name);
        }

        /// <summary>
        /// The point comes from the active animation controller, so it changes with the view.
        /// </summary>
        public Vector3 getAttackTriggerPoint()
        {
            return getAnimationController().getAttackTriggerPoint(this);
        }

        public bool isFaceToLeft()
        {
            return this.mFlipHorizontal;
        }

        public void setInitDirection(int pDirection)
        {
            this.mInitDirection = pDirection;
        }

        /// <summary>
        /// The army and tower lookups are all relative to getCharacterType, so they flip meaning
        /// when the type is changed.
        /// </summary>
        public List<GameCharacterController> getMySideArmy()
        {
            return getGameManager().getMySideArmy(getCharacterType());
        }

        public List<GameCharacterController> getOpponentArmy()
        {
            return getGameManager().getOpponentArmy(getCharacterType());
        }

        public TowerController getMyTower()
        {
            return getGameManager().getMyTower(getCharacterType());
        }

        public TowerController getOpponentTower()
        {
            return getGameManager().getOpponentTower(getCharacterType());
        }

        /// <summary>
        /// The TinkerBell absorbs damage in getHit unless pHolding is true.
        /// </summary>
        public GameCharacterController setTinkerBell(A13TinkerBell pTinkerBell, bool pHolding)
        {
            this.mTinkerBell = pTinkerBell;
            this.mHoldingForTinkerBell = pHolding;
            return this;
        }

        /// <summary>
        /// Only drops the reference; mHoldingForTinkerBell keeps its last value.
        /// </summary>
        public GameCharacterController releaseTinker()
        {
            this.mTinkerBell = null;
            return this;
        }

        public bool hasTinkerBell()
        {
            return this.mTinkerBell != null;
        }

        /// <summary>
        /// Called by onDeath after gold has been thrown and before the GameCharacterDeath event is
        /// raised.
        /// </summary>
        protected abstract void onCharacterGetDeath(GameCharacterController pKiller);

        public ZOrderController getZOrderController()
        {
            return mZOrderController;
        }


        public GameCharacterController setInvincible(bool pEnable)
        {
            mInvincible = pEnable;
            return this;
        }

        #region Lifecycle
        /// <summary>
        /// Subscribes to rank-up events for the object's lifetime; OnDestroy removes the same
        /// handler.
        /// </summary>
        private void Start()
        {
            RGame.getInstance().getEventDispatcher().addListener<CharacterRankedUpEvent>(onCharacterRankedUp);
        }

        /// <summary>
        /// Removal is skipped when no RGame instance exists.
        /// </summary>
        void OnDestroy()
        {
            if (RGame.getInstance() != null)
            {
                RGame.getInstance().getEventDispatcher().removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            }
        }

        /// <summary>
        /// Uses the game's own time delta rather than Unity's frame time, so every timer driven
        /// from onManagedUpdate follows game time.
        /// </summary>
        private void Update()
        {
            onManagedUpdate(GameProperties.getInstance().getGameTimeDelta());
        }
        #endregion

        #region Interface PoolItem
        /// <summary>
        /// The pool hands out a reused instance. resetCharacter clears leftover effects and timers,
        /// then any dummy tied to the current info is freed while mCharacterInfo still points at
        /// it, and only then does the view revert to the default info.
        /// </summary>
        public virtual void onItemObtain()
        {
            this.gameObject.SetActive(true);
            this.transform.localRotation = Quaternion.identity;
            resetCharacter();
            mGameManager.getPoolsManager().freeDummyPig(this.mCharacterInfo);
            setCharacterInfo(mDefaultCharacterInfo);
        }

        /// <summary>
        /// FX are cleared and attacks and movement are stopped before the character is marked not
        /// ready and parked in IN_POOL.
        /// </summary>
        public virtual void onItemFree()
        {
            clearAllFx();

            getAttackController().resetGame();
            getMovementController().stopMoving();
            setCharacterReady(false);

            // Important to call after stopping all movement!
            this.mCharacterState.setCurrentState(CharacterState.IN_POOL);

            this.gameObject.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Adds only the controllers that are still missing, so it can be called before onCreate
        /// without creating duplicate components. Unlike onCreate, it sets only the default info,
        /// not the active one.
        /// </summary>
        public void preCreate(GameCharacterInfo pInfo)
        {
            if (mCharacterState == null)
            {
                mCharacterState = this.gameObject.AddComponent<CharacterStateController>();
            }
            if (mHealthController == null)
            {
                mHealthController = this.gameObject.AddComponent<HealthController>().init(this);
            }
            if (mMovementController == null)
            {
                mMovementController = this.gameObject.AddComponent<MovementController>();
            }
            if (mCritAttackController == null)
            {
                mCritAttackController = this.gameObject.AddComponent<CritAttackController>();
            }
            if (mZOrderController == null)
            {
                mZOrderController = this.gameObject.AddComponent<ZOrderController>();
                mZOrderController.init(this);
            }
            mDefaultCharacterInfo = pInfo;
        }

        /// <summary>
        /// Sets the GameManager and init direction, adds any missing per-object controllers, then
        /// activates pCharacterInfo as both default and current view. The health controller is
        /// added before setCharacterInfo because that method writes to it.
        /// </summary>
        public virtual GameCharacterController onCreate(GameManager pGameManager,
                                                GameCharacterInfo pCharacterInfo)
        {
            this.mGameManager = pGameManager;
            mInitDirection = 1;

            var gameObject = this.gameObject;
            if (mCharacterState == null)
            {
                mCharacterState = gameObject.AddComponent<CharacterStateController>();
            }
            if (mHealthController == null)
            {
                mHealthController = gameObject.AddComponent<HealthController>().init(this);
            }
            if (mMovementController == null)
            {
                mMovementController = gameObject.AddComponent<MovementController>();
            }
            if (mCritAttackController == null)
            {
                mCritAttackController = gameObject.AddComponent<CritAttackController>();
            }
            if (mZOrderController == null)
            {
                mZOrderController = gameObject.AddComponent<ZOrderController>();
                mZOrderController.init(this);
            }
            this.mDefaultCharacterInfo = pCharacterInfo;
            setCharacterInfo(pCharacterInfo);
            this.mDurationEffectManager = new DurationEffectManager(this);

            mCollisionRect = new Rect();
            mVisibleRect = new Rect();
            mTouchRect = new Rect();

            return this;
        }

        /// <summary>
        /// The view is switched first so that resetGame and setData reach the new attack and skill
        /// controllers. With a skill, the transform is also recorded as a duration effect. HP and
        /// the stored data are kept; the health bar is refreshed, the character goes idle and its
        /// sorting order is forced to update.
        /// </summary>
        public void transformTo(GameCharacterInfo pCharacterInfo, CharacterData pCharacterData, SkillBehavior pSkill, bool pResetSkill = true)
        {
            setCharacterInfo(pCharacterInfo);
            if (pSkill != null)
            {
                addEffect(this, EffectController.BUFF_CHARACTER_TRANSFORM_ID, pSkill);
            }
            getAttackController().resetGame();
            setData(pCharacterData, false, pResetSkill);
            mHealthController.refresh();
            setToIdle();
            mZOrderController.updateZ(true);
        }

        /// <summary>
        /// The dummy for the current info is freed before switching back to the default view.
        /// Skills are not reset, and the character keeps its current data.
        /// </summary>
        public void transformAgain()
        {
            mGameManager.getPoolsManager().freeDummyPig(this.mCharacterInfo);
            this.transformTo(this.mDefaultCharacterInfo, this.getData(), null, false);
        }

        /// <summary>
        /// Resets the active animation, attack and optional skill controllers, then clears the
        /// TinkerBell, visibility, stun, death and animation timers, the pending standing point, FX
        /// and duration effects. mDurationEffectManager must exist, so onCreate has to have run.
        /// </summary>
        protected virtual GameCharacterController resetCharacter()
        {
            this.mAnimationController.resetGame();
            getAttackController().resetGame();

            var lSkillController = getSkillController();
            if (lSkillController)
            {
                lSkillController.resetGame();
            }
            
            this.mTinkerBell = null;

            this.mInsideGameView = false;
            mSecondsDelayToFree = 0;
            mSecondsBlocked = 0;
            setSecondsDelayToFinishAnimation(0);
            mStandingPointChange = false;

            clearAllFx();

            mDurationEffectManager.reset();

            return this;
        }

        /// <summary>
        /// Only the sign of the view's x scale changes; its magnitude is kept. Example: with
        /// mInitDirection -1 and pLeft true, the direction is +1, the scale becomes positive and
        /// mFlipHorizontal is false.
        /// </summary>
        public virtual void turnFaceTo(bool pLeft)
        {
            float lDirection = (pLeft ? -1 : 1) * mInitDirection;
            Vector3 lOriginalScale = mCharacterInfo.characterView.transform.localScale;
            mCharacterInfo.characterView.transform.localScale = new Vector3(
                                                                           MathUtils.abs(lOriginalScale.x) * lDirection,
                                                                           lOriginalScale.y,
                                                                           lOriginalScale.z
            );
            this.mFlipHorizontal = lDirection < 0;
        }

        /// <summary>
        /// If both x positions are equal, the character faces right.
        /// </summary>
        public void turnFaceToTarget(GameCharacterController pTarget)
        {
            this.turnFaceTo(pTarget.transform.position.x < this.transform.position.x);
        }

        /// <summary>
        /// Animation, health and movement tick whenever the character is ready. Battle logic also
        /// needs a running game, a character inside the view, and a state other than DEATH.
        /// </summary>
        protected virtual void onManagedUpdate(float pSecondsElapsed)
        {
            if (isCharacterReady())
            {
                getAnimationController().onManagedUpdate(pSecondsElapsed);
                getHealthController().onManagedUpdate(pSecondsElapsed);
                getMovementController().onManagedUpdate(pSecondsElapsed);

                updateBaseInfo(pSecondsElapsed);

                bool battling = mGameManager.isGameRunning();
                if (battling && isInsideGameView() && getCharacterState().notState(CharacterState.DEATH))
                {
                    updateBattleLogic(pSecondsElapsed);
                }
            }
        }

        /// <summary>
        /// Handles per-frame housekeeping that runs even outside battle: view entry, the animation
        /// timer, walking direction and resume, the death-to-pool countdown, and FX sorting.
        /// </summary>
        private void updateBaseInfo(float pSecondsElapsed)
        {
            if (!mInsideGameView)
            {
                Vector3 towerPosition = getGameManager().getMyTower(getCharacterType()).transform.position;
                float defLineOffset = 1f;
                // The character enters the view once it is at least one unit past its tower in its
                // attack direction. Example: for the -1 side with the tower at x 20, x 18.5 gives
                // (18.5 - 20) * -1 = 1.5, so it is inside.
                mInsideGameView = ((this.transform.position.x - towerPosition.x) * getAttackDirection() >= defLineOffset);
            }

            if (mSecondsToFinishAnimation > 0)
            {
                mSecondsToFinishAnimation -= pSecondsElapsed;
            }
            switch (getCharacterState().getCurrentState())
            {
                case CharacterState.WALK:
                    // Facing follows the sign of the horizontal velocity; a velocity of exactly
                    // zero keeps the current facing.
                    float mphv = getMovementController().getVelocity().x;
                    bool flh = mFlipHorizontal == true;
                    if (mphv > 0)
                    {
                        flh = false;
                    }
                    else if (mphv < 0)
                    {
                        flh = true;
                    }
                    if (flh != mFlipHorizontal)
                    {
                        turnFaceTo(flh);
                    }

                    // Before entering the view, a character that has stopped walking picks up any
                    // pending standing point and walks on.
                    if (!mInsideGameView && !getMovementController().isMoving())
                    {
                        if (mStandingPointChange)
                        {
                            this.mStandPosition = mNewStandingPosition;
                            mStandingPointChange = false;
                        }
                        continueMoving();
                    }
                    break;
                case CharacterState.DEATH:
                    // onDeath always sets a positive delay, so this branch runs and the character
                    // is freed once the delay has passed.
                    if (mSecondsDelayToFree > 0)
                    {
                        mSecondsDelayToFree -= pSecondsElapsed;
                        if (mSecondsDelayToFree <= 0)
                        {
                            freeCharacter();
                        }
                    }
                    break;
            }

            // When updateZ reports a change, each tracked FX is drawn one sorting step above the
            // character.
            if (mZOrderController != null && mZOrderController.updateZ(false))
            {
                //update fx order
                var lEffectCount = mCurrentFXs.Count;
                for (var i = lEffectCount - 1; i >= 0; --i)
                {
                    var lFx = mCurrentFXs[i];
                    if (lFx != null)
                    {
                        lFx.setSortingOrder(getCurrentZOrder() + 1);
                    }
                }
            }
        }
        /// <summary>
        /// STUN ends by going idle once the accumulated block time runs out. Then the casting-luck
        /// discount is pushed into the effect manager, effects tick, and skills and attacks update.
        /// </summary>
        protected virtual void updateBattleLogic(float pSecondsElapsed)
        {
            switch (getCharacterState().getCurrentState())
            {
                case CharacterState.STUN:
                    if (mSecondsBlocked > 0)
                    {
                        mSecondsBlocked -= pSecondsElapsed;
                    }
                    if (mSecondsBlocked <= 0)
                    {
                        setToIdle();
                    }
                    break;
            }

            // This call runs every battle frame with the current CASTING_LUCK attribute as its
            // power and -1 as its duration.
            addEffect(this, EffectController.BUFF_DISCOUNT_ID, -1, getData().getItemBonus().getAttribute(ItemBonus.CASTING_LUCK));

            mDurationEffectManager.onManagedUpdate(pSecondsElapsed);

            // The state is checked again here rather than relying on the caller's DEATH test;
            // skills and attacks run only while isDead() is false.
            if (!getCharacterState().isDead())
            {
                if (mSkillController != null)
                {
                    mSkillController.onManagedUpdate(pSecondsElapsed);
                }
                getAttackController().onManagedUpdate(pSecondsElapsed);
            }
        }

        /// <summary>
        /// The random animation start time between 0 and 1.8 seconds staggers units spawned
        /// together. The character then walks to its standing position.
        /// </summary>
        public GameCharacterController startGame()
        {
            setCharacterReady(true);

            getAnimationController().setAnimationStartTime(MathUtils.random(0f, 1.8f));

            continueMoving();

            return this;
        }

        /// <summary>
        /// Direct HP loss goes through getHit as a non-crit hit that skips evasion, so
        /// invincibility, state and defence still apply.
        /// </summary>
        public void lostHp(GameCharacterController pKiller, BigNumberAlpha pHp)
        {
            AttackInfo lInfo = new AttackInfo(pKiller, pHp, false, false);
            getHit(lInfo, true);
        }

        /// <summary>
        /// Invincible, dead and casting characters take no damage. addEffect also uses this test to
        /// force effect durations to zero.
        /// </summary>
        public bool canReceiveDamage()
        {
            if (mInvincible)
            {
                return false;
            }
            CharacterStateController lCharacterState = getCharacterState();
            return !(lCharacterState.isState(CharacterState.DEATH) || lCharacterState.isState(CharacterState.CAST));
        }

        /// <summary>
        /// Damage passes four stages in order: damage-state check, evasion roll, defence reduction,
        /// and TinkerBell absorption. HP is then subtracted and the result is either death or a hit
        /// reaction. A miss or full block returns early, so no hit event is raised for it.
        /// </summary>
        public virtual void getHit(AttackInfo pInfo, bool pIgnoreEvasion = false)
        {
            if (!canReceiveDamage())
            {
                return;
            }
            var lAttackController = getAttackController();

            // The attacker is made a high-priority target even when the hit is later evaded or
            // blocked.
            lAttackController.setHighPiorityTarget(pInfo.killer);
            BigNumberAlpha lDmg = pInfo.damage;
            if (!pIgnoreEvasion)
            {
                // Evasion is the item and artifact bonus computed on a BONUS_PERCENT base, with
                // that base then subtracted, plus any timed evasion effect. The roll is made
                // against BONUS_PERCENT.
                float lCurrentEvasion = LogicGeneral.calcBonusValue(ConstBuff.BONUS_PERCENT, lAttackController.getData().getArtifactBonus(),
                                                                    lAttackController.getData().getItemBonus(), ItemBonus.EVASION);
                lCurrentEvasion -= ConstBuff.BONUS_PERCENT;
                lCurrentEvasion += getDurationEffectManager().getEffectValue(EffectController.EVASION_BONUS_ID, pInfo.fromSkill);
                if (MathUtils.randomChance(lCurrentEvasion, ConstBuff.BONUS_PERCENT))
                {
                    getGameManager().getGameScene().gameUI.obtainMissText(transform.position + new Vector3(0f, getTouchRect().height, 0f), 1f);
                    return;
                }
            }
            // Defence is computed the same way, with 100 subtracted and the timed defence effect
            // added. Reaching BONUS_PERCENT or more blocks the whole hit.
            float lDef = (long)LogicGeneral.calcBonusValue(ConstBuff.BONUS_PERCENT, lAttackController.getData().getArtifactBonus(),
                                                           lAttackController.getData().getItemBonus(), ItemBonus.DEF) - 100L;
            lDef += mDurationEffectManager.getEffectValue(EffectController.DEF_BONUS_ID, false);

            if (lDef >= ConstBuff.BONUS_PERCENT)
            {
                return;
            }
            else
            {
                // Defence is passed as a negative bonus, so a positive lDef lowers the damage and
                // a negative one raises it.
                lDmg = LogicGeneral.calcBonusValue(lDmg, -lDef, true);
            }

            //tinkerbell hold damage
            if (hasTinkerBell() && !mHoldingForTinkerBell)
            {
                // The TinkerBell can reduce the damage before the number is shown and HP is
                // subtracted.
                lDmg = mTinkerBell.absorbDamage(pInfo.killer, lDmg);
            }

            if (pInfo.crit)
            {
                getGameManager().getGameScene().gameUI.obtainCritText(lDmg, calcDmgTextPosition(), calcDmgTextScale());
            }
            else
            {
                getGameManager().getGameScene().gameUI.obtainDmgText(lDmg, calcDmgTextPosition(), calcDmgTextScale());
            }
            // lHurt comes from the health controller and decides below whether the animation's
            // get-hit reaction is tried.
            var lHurt = mHealthController.subtractHp(lDmg);

            if (mHealthController.isOutOfHp())
            {
                onDeath(pInfo.killer);
            }
            else
            {
                CharacterStateController lCharacterState = getCharacterState();
                // Only idle or walking characters can be stunned by a hit, using the stun time
                // returned by the get-hit animation. The stun adds no stun FX, and every other
                // case just blinks red.
                if (lCharacterState.isState(CharacterState.IDLE) || lCharacterState.isState(CharacterState.WALK))
                {
                    if (lHurt)
                    {
                        float stunTime = getAnimationController().onGetHit();
                        if (stunTime > 0)
                        {
                            blinkRed();
                            onBlocked(stunTime, false);
                        }
                    }
                    else
                    {
                        blinkRed();
                    }
                }
                else
                {
                    blinkRed();
                }
                // The hit sound plays only when the character survives; onDeath plays its own
                // sound.
                SoundManager.getInstance().onCharacterGetHit(this);
            }

            // The delegate and the global event fire after either outcome, so listeners also see
            // the killing hit.
            if (onGetHitEvent != null)
            {
                onGetHitEvent(pInfo);
            }
            RGame.getInstance().getEventDispatcher().raise(new GameCharacterGetHit(this));

            if (mSkillController != null)
            {
                mSkillController.onCharacterGetHit(pInfo.killer);
            }
        }

        /// <summary>
        /// Clears FX, notifies skills, stops attacks and movement, enters DEATH, and sets the free
        /// delay to the death animation length. It then drops gold, calls the subclass hook, and
        /// raises the death event and sound.
        /// </summary>
        public void onDeath(GameCharacterController pKiller)
        {
            clearAllFx();

            if (mSkillController != null)
            {
                mSkillController.onCharacterDeath();
            }

            getAttackController().resetGame();
            getMovementController().stopMoving();
            mCharacterState.setCurrentState(CharacterState.DEATH);
            // A non-positive animation length is raised to 0.001 because updateBaseInfo counts
            // down only while the delay is above zero; at zero the character would never be freed.
            mSecondsDelayToFree = getAnimationController().getAnimationSecondDuration(Constant.ANIM_DEATH);
            if (mSecondsDelayToFree <= 0)
                mSecondsDelayToFree = 0.001f;

            blinkRed();

            BigNumberAlpha lTempBounty = getData().getBounty();
            // Gold is dropped only for a positive bounty. The killer's gold bonus, boss or normal
            // depending on this character, scales it when a killer is known.
            if (lTempBounty.CompareTo(0f) > 0)
            {
                if (pKiller != null)
                    lTempBounty = LogicGeneral.calcBonusValue(lTempBounty,
                            BuffData.ZERO,
                            pKiller.getData().getItemBonus(),
                            getData().isBossOrMiniBoss() ? ItemBonus.BOSS_GOLD_HOLDER : ItemBonus.GOLD_HOLDER);

                // The boost multiplies the number of throws, not the amount per throw.
                int boost = GameProperties.getInstance().getBoostGoldDrop();

                //normal character : throw card
                if (!getData().isBossOrMiniBoss())
                {
                    // A normal character throws its full bounty boost times.
                    for (int i = 0; i < boost; i++)
                    {
                        GiftsManager.instance.throwOutGold(transform.position, lTempBounty, false);
                    }
                }
                else
                {
                    // A boss throws 10 rounds, and a tiny monster boss 5, each repeated boost
                    // times. Only the first 3 throws overall carry a quarter of the bounty; the
                    // rest pass null and true. Example: a boss with boost 2 makes 20 throws, 3
                    // with bounty / 4 and 17 with null.
                    bool tinyMonsterBoss = getData().getUnitType() == CharacterDefine.UNIT_TYPE_TINY_MONSTER_BOSS;
                    int numberOfThrowOut = 10;
                    if (tinyMonsterBoss)
                    {
                        numberOfThrowOut = 5;
                    }
                    BigNumberAlpha lGold = lTempBounty / 4f;
                    int throwCount = 0;
                    for (int i = 0; i < numberOfThrowOut; i++)
                    {
                        for (int j = 0; j < boost; j++)
                        {
                            if (throwCount < 3)
                            {
                                GiftsManager.instance.throwOutGold(transform.position, lGold, false);
                            }
                            else
                            {
                                GiftsManager.instance.throwOutGold(transform.position, null, true);
                            }
                            throwCount++;
                        }
                    }
                }
            }

            // The subclass hook sees the character already in DEATH with its gold dropped.
            onCharacterGetDeath(pKiller);
            RGame.getInstance().getEventDispatcher().raise(new GameCharacterDeath(this));

            SoundManager.getInstance().onCharacterDeath(this);
        }

        /// <summary>
        /// A blink happens only on an active object whose info enables blinking on hit.
        /// </summary>
        protected virtual void blinkRed()
        {
            if (gameObject.activeSelf && getGameCharacterInfo().blinkRedOnGetHit)
                getAnimationController().blink();
        }

        /// <summary>
        /// Returns false without changing anything for invincible, dead or casting characters.
        /// Otherwise the stun time adds to what is left, so a 1 s stun followed by a 2 s stun
        /// totals 3 s. The optional FX lasts only pBlockSeconds.
        /// </summary>
        public bool onBlocked(float pBlockSeconds, bool pShowStunFx = true)
        {
            if (mInvincible)
            {
                return false;
            }
            CharacterStateController lCharacterState = getCharacterState();
            if (lCharacterState.isState(CharacterState.DEATH) || lCharacterState.isState(CharacterState.CAST))
            {
                return false;
            }
            // A leftover cast animation is replaced by idle so the stunned character does not keep
            // casting.
            if (getAnimationController().getCurrentAnimationName() == getAnimationController().getAnimConfig().get(Constant.ANIM_CAST))
            {
                getAnimationController().playAnimation(Constant.ANIM_IDLE);
            }

            mSecondsBlocked += pBlockSeconds;

            getMovementController().stopMoving();
            getCharacterState().setCurrentState(CharacterState.STUN);
            getAttackController().onBlocked();

            if (pShowStunFx)
            {
                showStunFx(pBlockSeconds);
            }
            return true;
        }

        /// <summary>
        /// Enters WALK, takes speed from the data adjusted by the timed move-speed effect, and
        /// returns whatever the movement controller returns.
        /// </summary>
        public float moveToTarget(Vector3 pPosition)
        {
            this.getCharacterState().setCurrentState(CharacterState.WALK);
            float lMoveSpeed = getDurationEffectManager().getEffectValue(EffectController.MOVE_SPEED_BUFF_ID);
            return this.getMovementController().moveToTarget(pPosition, getData().getMoveSpeed(lMoveSpeed));
        }

        /// <summary>
        /// A retreat is the same as moveToTarget with the result ignored.
        /// </summary>
        public void retreat(Vector3 pPosition)
        {
            moveToTarget(pPosition);
        }

        public void continueMoving()
        {
            moveToTarget(this.getStandingPosition());
        }

        /// <summary>
        /// The skill's power is cast to float before being passed on.
        /// </summary>
        public DurationEffect addEffect(object pCastSource, int pId, SkillBehavior pSkill)
        {
            return this.addEffect(pCastSource, pId, pSkill.getSkillDuration(), (float)pSkill.getSkillPower());
        }

        /// <summary>
        /// Effects added while the character cannot take damage get zero duration.
        /// </summary>
        public DurationEffect addEffect(object pCastSource, int pId, float pDuration, float pPower)
        {
            float lDuration = canReceiveDamage() ? pDuration : 0;
            return mDurationEffectManager.startEffect(pCastSource, pId, lDuration, pPower);
        }

        public void removeEffect(object pCastSource, int pId)
        {
            mDurationEffectManager.removeEffect(pCastSource, pId);
        }

        /// <summary>
        /// A manual skill fires only while the game runs, outside STUN, DEATH and IN_POOL, with a
        /// skill controller present, and inside the view. Every other case returns false.
        /// </summary>
        public bool doSkillManual()
        {
            if (getGameManager().isGameRunning())
            {
                CharacterStateController lState = getCharacterState();
                if (lState.isState(CharacterState.STUN) || lState.isState(CharacterState.DEATH) || lState.isState(CharacterState.IN_POOL))
                {
                    return false;
                }

                if (mSkillController != null && isInsideGameView())
                {
                    return mSkillController.doSkillManual(true);
                }
            }
            return false;
        }

        /// <summary>
        /// Without a pool, the character stays where it is.
        /// </summary>
        public void freeCharacter()
        {
            if (mPool != null)
            {
                mPool.free(this);
            }
        }

        /// <summary>
        /// Damage numbers appear above the character at the height of its touch rect; subclasses
        /// may override this.
        /// </summary>
        public virtual Vector3 calcDmgTextPosition()
        {
            return transform.position + new Vector3(0f, getTouchRect().height, 0f);
        }

        public virtual float calcDmgTextScale()
        {
            return 1f;
        }

        #region FX

        /// <summary>
        /// The aura is chosen by character type; Unity's object truth test skips the call when none
        /// is returned.
        /// </summary>
        public void showPassiveBuffFx(string pSkinName)
        {
            SkillAura lAura = getGameCharacterInfo().activeSkillAura(getCharacterType());
            if (lAura)
            {
                lAura.onPassiveBuff(pSkinName);
            }

        }

        /// <summary>
        /// An FX from the pool is parented to this character, centred, given the prefab's scale,
        /// and drawn just above the character. It is tracked in mCurrentFXs so clearAllFx and
        /// sorting updates reach it, and a coroutine disables it after pDuration. Callers may move
        /// it afterwards.
        /// </summary>
        public ParticleSpineFX showFx(Transform pPrefab, float pDuration)
        {
            ParticleSpineFX lFX = mGameManager.getPoolsManager().obtainFX(pPrefab, transform);
            lFX.transform.parent = transform;
            lFX.transform.localPosition = Vector3.zero;
            lFX.transform.localScale = pPrefab.transform.localScale;
            lFX.transform.localRotation = Quaternion.identity;
            lFX.play();
            lFX.setSortingOrder(getCurrentZOrder() + 1);
            StartCoroutine(iEDeactiveFX(lFX, pDuration));
            mCurrentFXs.Add(lFX);
            return lFX;
        }

        /// <summary>
        /// Elapsed time is real frame time multiplied by game speed, so at speed 2 a 1 s FX lasts
        /// about 0.5 s of real time.
        /// </summary>
        private IEnumerator iEDeactiveFX(ParticleSpineFX fx, float pTime)
        {
            float eslapedTime = 0;
            while (eslapedTime < pTime)
            {
                eslapedTime += Time.deltaTime * (GameProperties.getInstance().getGameSpeed());
                yield return null;
            }
            fx.enabled = false;
            // If clearAllFx already emptied the list, this Remove finds nothing.
            mCurrentFXs.Remove(fx);
        }

        /// <summary>
        /// The stun FX is repositioned to the info's stun offset after showFx centres it; the burn
        /// and poison variants below do the same with their own offsets.
        /// </summary>
        public void showStunFx(float pDuration)
        {
            ParticleSpineFX lFx = showFx(getGameManager().getPoolsManager().getStunFx(), pDuration);
            lFx.transform.localPosition = getGameCharacterInfo().stunPosition;
        }

        public void showBurnFx(float pDuration)
        {
            ParticleSpineFX lFx = showFx(getGameManager().getPoolsManager().getBurnFx(), pDuration);
            lFx.transform.localPosition = getGameCharacterInfo().burnPosition;
        }

        public void showPoisonFx(float pDuration)
        {
            ParticleSpineFX lFx = showFx(getGameManager().getPoolsManager().getPoisonFx(), pDuration);
            lFx.transform.localPosition = getGameCharacterInfo().poisonPosition;
        }

        /// <summary>
        /// Disables every tracked FX and empties the list; running iEDeactiveFX coroutines are not
        /// stopped.
        /// </summary>
        public void clearAllFx()
        {
            for (int i = 0; i < mCurrentFXs.Count; ++i)
            {
                ParticleSpineFX lFx = mCurrentFXs[i];
                lFx.enabled = false;
            }
            mCurrentFXs.Clear();
        }

        /// <summary>
        /// Only skins whose names parse as integers count as ranks, and the requested rank is
        /// clamped into their range. At least one such skin must exist, because LINQ Max throws on
        /// an empty sequence.
        /// </summary>
        public void setSkin(int pRank)
        {
            var lList = new List<int>();

            foreach (Skin sk in getAnimationController().getAnimation().Skeleton.Data.Skins)
            {
                int lCastConverted = 0;
                if (int.TryParse(sk.name, out lCastConverted))
                {
                    lList.Add(lCastConverted);
                }
            }

            var lMaxNumber = lList.Max();
            var lMinNumber = lList.Min();

            // Example: skins "1", "2", "3" and "default" give ranks 1..3, so rank 5 uses skin "3"
            // and rank 0 uses skin "1".
            if (pRank >= lMaxNumber)
            {
                pRank = lMaxNumber;
            }
            else if (pRank <= lMinNumber)
            {
                pRank = lMinNumber;
            }
            // The clamped rank is turned back into the skin's name string.
            this.getAnimationController().getAnimation().Skeleton.SetSkin(pRank + "");
        }

        #endregion

        #region Events
        /// <summary>
        /// Reacts to a rank-up only when this object is alive and active and the event carries this
        /// exact data instance; the skin is then reapplied for the new rank.
        /// </summary>
        private void onCharacterRankedUp(CharacterRankedUpEvent e)
        {
            // Unity's overloaded equality makes this true for a destroyed object whose handler is
            // still registered.
            if (this == null)
            {
                return;
            }
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (mCharacterData != e.characterData)
            {
                return;
            }

            setSkin(mCharacterData.getCurrentRank());
        }

        #endregion
    }
}
