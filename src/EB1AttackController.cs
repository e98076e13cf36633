/*
 * Attack controller that makes a skeleton bone reach toward the current target during the attack
 * animation and knocks the struck target back. A Spine UpdateLocal callback eases the target bone
 * each update. It moves toward either the enemy's position, converted into the skeleton's local
 * space, or the bone's own current position. startAttackAnimation records the target and re-arms
 * the tracking; releaseDamage ends it and starts the knockback tweens.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;

namespace IdleDefense
{
    public class EB1AttackController : BaseAttackController
    {
        GameCharacterController mCurrentTarget;

        Spine.Bone mRootBone;
        Spine.Bone mTargetBone;
        Vector2 mHandCurrentPosition = Vector2.zero;
        bool mPositionMarked = false;
        /// <summary>
        /// False from startAttackAnimation until releaseDamage; while it is false during the attack
        /// animation, the hand follows the target.
        /// </summary>
        bool mAttackReachedEvent;

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);

            var anim = pAnimationController.getAnimation();
            anim.UpdateLocal += (ISkeletonAnimation animated) =>
            {
                if (!mPositionMarked)
                {
                    mPositionMarked = true;
                    // The first update seeds the eased position from the bone so the hand does not
                    // jump from zero; resetGame clears the mark so it is seeded again.
                    mHandCurrentPosition = new Vector3(mTargetBone.X, mTargetBone.Y);
                }

                var animationController = getCharacter().getAnimationController();

                // Tracking needs the animation named by config index 0 to be playing and damage
                // not yet released.
                bool attackAnimation = !mAttackReachedEvent && animationController.getAnimation().AnimationName == animationController.getAnimConfig().get(0);
                Vector3 handPosition = new Vector3(mTargetBone.X, mTargetBone.Y);
                if (attackAnimation && mCurrentTarget != null)
                {
                    var diff = getCharacter().transform.localPosition - mCurrentTarget.transform.localPosition;
                    Vector3 targetPosition = new Vector3(-diff.x, -diff.y, diff.z);
                    Vector3 localPostion = targetPosition - new Vector3(-mRootBone.WorldX + 0.5f, mRootBone.WorldY);
                    // The aim point is the target's offset from the character, shifted by the root
                    // bone's world position and then raised to 60% of the target's touch rect
                    // height.
                    handPosition = localPostion + new Vector3(0, mCurrentTarget.getTouchRect().height * 0.6f, 0);
                }
                float speed = (handPosition.x - mHandCurrentPosition.x);
                float speedY = (handPosition.y - mHandCurrentPosition.y);
                float dt = GameProperties.getInstance().getGameTimeDelta() * 10;
                float rootSpeed = speed * dt;
                float rootSpeedY = speedY * dt;
                // Each update closes the gap by game delta × 10 of its size, capped at the whole
                // gap so the hand never overshoots. A gap of 4 with delta 0.02 moves 0.8; with
                // delta 0.2 the step of 8 is cut to 4.
                if (MathUtils.abs(rootSpeed) > MathUtils.abs(speed))
                {
                    rootSpeed = speed;
                }
                if (MathUtils.abs(rootSpeedY) > MathUtils.abs(speedY))
                {
                    rootSpeedY = speedY;
                }
                mHandCurrentPosition += new Vector2(rootSpeed, rootSpeedY);
                mTargetBone.X = mHandCurrentPosition.x;
                mTargetBone.Y = mHandCurrentPosition.y;
            };

            mRootBone = anim.Skeleton.FindBone("SubRoot");
            mTargetBone = anim.Skeleton.FindBone("target");
        }

        public override void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController)
        {
            base.setInfo(pCharacter, pCritAttackController);
            pCharacter.getZOrderController().setDeviation(new Vector3(0, -5, 0));
        }

        override protected void startAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, System.Action pDealDamage, System.Action<string, string> pAnimEvent)
        {
            base.startAttackAnimation(pCharacter, pCurrentAttackTactics, pDealDamage, pAnimEvent);
            mCurrentTarget = pCurrentAttackTactics.target;
            mAttackReachedEvent = false;
        }

        public override void resetGame()
        {
            base.resetGame();

            mPositionMarked = false;
        }

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            base.releaseDamage(pInfo, pAttackTactics);
            mAttackReachedEvent = true;
            var target = pAttackTactics.target;
            // Tweens already running on the target are cancelled first so the new knockback does
            // not fight an earlier one.
            LeanTween.cancel(target.gameObject);
            if (target.getCharacterState().isDead())
            {
                // A killed target is flung over 0.65 s to 15 units left of and 2.5 above this
                // controller's position while turning 45 degrees. A living target slides 2.5 units
                // left in 0.15 s.
                LeanTween.move(target.gameObject, this.transform.position - new Vector3(15, -2.5f, 0), 0.65f);
                LeanTween.rotateAroundLocal(target.gameObject, new Vector3(0, 0, 1), 45, 0.15f);
            }
            else
            {
                LeanTween.moveX(target.gameObject, target.transform.position.x - 2.5f, 0.15f);
            }
        }

        override protected bool isSwapTargetEachAttack()
        {
            return true;
        }

        override protected Vector3 getHitPosition(OneTimeFxController pHitFx, GameCharacterController pTarget)
        {
            Vector3 result = base.getHitPosition(pHitFx, pTarget);

            // Raises the hit effect to three quarters of the target's touch rect height.
            return result + new Vector3(0, pTarget.getTouchRect().height * 0.75f, 0);
        }
    }
}
