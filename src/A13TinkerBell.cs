/*
 * Drives a summoned fairy that hovers over its owner and counts down a fixed lifetime. It listens
 * for hits on same-side characters so it can fly to one and guard it. The character state doubles
 * as its mode: IDLE hovers at the owner, MOVE flies to an anchor, and ATTACK hovers over a
 * protected target. It subscribes to hit events when taken from the pool and unsubscribes when
 * freed or destroyed. When it dies it may deal revenge damage to its killer and then leaves the
 * owner's shared fairy list.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A13TinkerBell : GameCharacterController
    {
        /// <summary>
        /// Summoning character; the fairy dies with it and falls back to it when it has nothing to
        /// guard.
        /// </summary>
        private GameCharacterController mOwer;
        /// <summary>
        /// Same-side character being guarded or flown to; null when guarding nothing.
        /// </summary>
        private GameCharacterController mProtectedTarget;
        /// <summary>
        /// Owner-side list shared with the spawning skill; removal from it on death frees a summon
        /// slot.
        /// </summary>
        private List<A13TinkerBell> mTinkerList;
        /// <summary>
        /// Lifetime countdown; the update logic runs only while this is above zero.
        /// </summary>
        private float mExistsSecondsRemain;
        /// <summary>
        /// Random 0–0.2 offset added to every anchor point so that several fairies over one target
        /// do not overlap exactly.
        /// </summary>
        private Vector3 mCenterDeviation;
        private Vector2 mEllipseSize;
        private float mSpeed;
        private float mAngle;

        public A13TinkerBell()
        {
        }

        /// <summary>
        /// Randomises the fairy's offsets and starting angle, then snaps it straight to the owner's
        /// anchor so that it never appears at its pooled position.
        /// </summary>
        public A13TinkerBell setUp(GameCharacterController pOwer, List<A13TinkerBell> pList, float pExistSeconds)
        {
            mOwer = pOwer;
            mTinkerList = pList;
            mExistsSecondsRemain = pExistSeconds;

            setCharacterReady(true).setInsideGameView(true);
            mEllipseSize = new Vector2(1 + MathUtils.random(0f, 0.2f), 0.5f + MathUtils.random(0, 0.2f));
            mCenterDeviation = new Vector2(MathUtils.random(0f, 0.2f), MathUtils.random(0, 0.2f));
            mAngle = MathUtils.random(0, 360);
            flyingAround(mOwer, 0);
            getZOrderController().setDeviation(new Vector3(0, -5, 0));
            return this;
        }

        /// <summary>
        /// Anchor sits above the target by the height of its touch rect, plus this fairy's random
        /// offset.
        /// </summary>
        private Vector3 getTargetAnchorPoint(GameCharacterController pTarget)
        {
            return pTarget.transform.position + new Vector3(0, pTarget.getTouchRect().height, 0) + mCenterDeviation;
        }

        /// <summary>
        /// Removes the hit listener when the object is destroyed; the guard skips this when the
        /// game instance is already gone.
        /// </summary>
        private void OnDestroy()
        {
            if (RGame.getInstance() != null)
            {
                RGame.getInstance().getEventDispatcher().removeListener<GameCharacterGetHit>(onAnCharacterGetHit);
            }
        }

        public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            GameCharacterController bell = base.setCharacterType(pCharacterType);
            // Only slot 5 of the animation config is given a name ("skillRun"); every other slot
            // is null.
            getAnimationController().setAnimCfg(new AnimCfg(new string[] {null, null, null, null, null, "skillRun", null, null, null}));
            return bell;
        }

        /// <summary>
        /// A null killer, as on expiry, skips revenge. Otherwise the owner's revenge skill, if
        /// enabled and its chance succeeds, hits the killer. In every case the guarded target is
        /// released and the fairy leaves the shared list.
        /// </summary>
        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            if(pKiller != null)
            {
                SkillController skillCtrl = mOwer.getSkillController();
                if(skillCtrl)
                {
                    A13FairyRevengeSkillBehavior skillFairy = skillCtrl.getSkill<A13FairyRevengeSkillBehavior>();
                    if (skillFairy != null && skillFairy.isEnable())
                    {
                        BigNumberAlpha dmg = skillFairy.calcDmgForKiller();
                        if (dmg != null)
                        {
                            pKiller.getHit(new AttackInfo(this, dmg, false, true), false);
                        }
                    }
                }
            }

            releaseProtectTarget();
            mTinkerList.Remove(this);
        }

        /// <summary>
        /// Clears any leftover target before subscribing, so a reused fairy never guards its
        /// previous target.
        /// </summary>
        public override void onItemObtain()
        {
            base.onItemObtain();
            mProtectedTarget = null;
            RGame.getInstance().getEventDispatcher().addListener<GameCharacterGetHit>(onAnCharacterGetHit);
        }

        /// <summary>
        /// Releasing the target here keeps a freed fairy from staying attached to a character.
        /// </summary>
        public override void onItemFree()
        {
            base.onItemFree();
            releaseProtectTarget();
            RGame.getInstance().getEventDispatcher().removeListener<GameCharacterGetHit>(onAnCharacterGetHit);
        }

        protected override void updateBattleLogic(float pSecondsElapsed)
        {
            base.updateBattleLogic(pSecondsElapsed);

            if (mExistsSecondsRemain > 0)
            {
                mExistsSecondsRemain -= pSecondsElapsed;
                // Dies with a null killer when the lifetime runs out or the owner is dead, so no
                // revenge damage fires in that case.
                if(mExistsSecondsRemain <= 0 || mOwer.getCharacterState().isDead())
                {
                    onDeath(null);
                    return;
                }

                switch(getCharacterState().getCurrentState())
                {
                    case CharacterState.STATE.IDLE:
                        flyingAround(mOwer, pSecondsElapsed);
                        break;
                    case CharacterState.STATE.MOVE:
                        // Flies to the guarded target while it is targetable, and otherwise
                        // returns to the owner.
                        GameCharacterController targetPoint = mProtectedTarget != null && mProtectedTarget.canBeTarget() ? mProtectedTarget : mOwer;
                        Vector3 correctAnchor = getTargetAnchorPoint(targetPoint);
                        float dis =  moveToTarget(correctAnchor);
                        // Arrival within 0.15 units starts guarding when a target is held, and
                        // otherwise returns to idle hovering.
                        if(dis <= 0.15f)
                        {
                            if(mProtectedTarget != null)
                            {
                                setToProtect();
                            }
                            else
                            {
                                setToIdle();
                                playIdleAnimation();
                            }
                        }
                        break;
                    case CharacterState.STATE.ATTACK:
                        // A target that can no longer be targeted is released and the fairy heads
                        // back toward the owner.
                        if(mProtectedTarget != null && mProtectedTarget.canBeTarget())
                        {
                            flyingAround(mProtectedTarget, pSecondsElapsed);
                        }
                        else
                        {
                            releaseProtectTarget();
                            moveToTarget(getTargetAnchorPoint(mOwer));
                        }
                        break;
                }
            }
        }

        private void onAnCharacterGetHit(GameCharacterGetHit pEvent)
        {
            GameCharacterController target = pEvent.character;
            // Ignores hits while the fairy is dead, on the other side, on fairies or rabbits, or
            // on characters that already have a fairy.
            if (!getCharacterState().isDead() && target.getCharacterType() == getCharacterType()
                && !(target is A13TinkerBell) && !(target is A1Rabbit) && !target.hasTinkerBell()) // bell does not protect item
            {               
                // Switches only when the fairy has no usable target, so an active guard is never
                // stolen by a later hit.
                if (mProtectedTarget == null || !mProtectedTarget.canBeTarget())
                {
                    mProtectedTarget = target;
                    // When the owner is hit while the fairy idles over it, the fairy is already in
                    // place and starts guarding immediately.
                    if(mProtectedTarget == mOwer && getCharacterState().getCurrentState() == CharacterState.STATE.IDLE) // dont need to move
                    {
                        setToProtect();
                    }
                    else
                    {
                        // The target is marked with this fairy before the fairy moves, so other
                        // fairies skip it through hasTinkerBell.
                        mProtectedTarget.setTinkerBell(this, true);
                        moveToTarget(getTargetAnchorPoint(mProtectedTarget));
                    }                  
                }
            }
        }

        /// <summary>
        /// Splits the incoming damage: the half stored in damageToOwner is applied to this fairy,
        /// and the remainder is returned to the caller. For example, 100 damage means 50 hits the
        /// fairy and 50 is returned.
        /// </summary>
        public BigNumberAlpha absorbDamage(GameCharacterController pKiller, BigNumberAlpha pDamage)
        {
            BigNumberAlpha damageToOwner = pDamage / 2;
            getHit(new AttackInfo(pKiller, damageToOwner, false, false), false);
            return pDamage - damageToOwner;
        }

        /// <summary>
        /// Hovers by snapping directly to the anchor each frame, so the fairy tracks the
        /// character's movement with no lag.
        /// </summary>
        private void flyingAround(GameCharacterController pCharacter, float pSecondsElapsed)
        {
            transform.position = getTargetAnchorPoint(pCharacter);
            playIdleAnimation();
        }

        /// <summary>
        /// Tells the target to drop its fairy link before clearing the reference, so the target is
        /// not left pointing at a departed fairy.
        /// </summary>
        private void releaseProtectTarget()
        {
            if (mProtectedTarget != null)
            {
                mProtectedTarget.releaseTinker();
            }
            mProtectedTarget = null;
        }

        /// <summary>
        /// Links the fairy to its target with the second flag false, unlike the true used while it
        /// is approaching, and puts it in ATTACK, which the update treats as guarding.
        /// </summary>
        private void setToProtect()
        {
            mProtectedTarget.setTinkerBell(this, false);
            getCharacterState().setCurrentState(CharacterState.STATE.ATTACK);
            playIdleAnimation();
        }

        /// <summary>
        /// Restarts "skillIdle" only when another animation is playing, so a loop already running
        /// is not reset each frame.
        /// </summary>
        private void playIdleAnimation()
        {
            AnimationController anim = getAnimationController();
            if (anim.getCurrentAnimationName() != "skillIdle")
                anim.playAnimation("skillIdle");
        }
    }
}
