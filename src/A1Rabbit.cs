/*
 * Drives a summoned decoy rabbit that draws the nearest enemy's attacks. When it is "killed" it
 * does not die: it turns invincible and untargetable, runs left, and returns itself to the pool
 * once fully past the camera's left edge. Freeing it also removes it from its side's army list.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A1Rabbit : GameCharacterController
    {
        /// <summary>
        /// Animation names placed into the AnimCfg slot array in setCharacterType; their position
        /// in that array decides which state uses each one.
        /// </summary>
        private const string
            ANIM_RABBIT_SKILL = "appear",
            ANIM_RABBIT_PICK_UP = "Gpoint",
            ANIM_RABBIT_RUN = "idle",
            ANIM_RABBIT_HIT = "getHit",
            ANIM_RABBIT_DIE = "die";

        /// <summary>
        /// True from "death" until the rabbit leaves the screen, while it is fleeing and must be
        /// ignored as a target.
        /// </summary>
        private bool mRunAway;

        public A1Rabbit()
        {
        }

        public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            GameCharacterController
                result = base.setCharacterType(pCharacterType);

            getAnimationController().setAnimCfg(new AnimCfg(new string[]{
                    ANIM_RABBIT_RUN, ANIM_RABBIT_RUN, ANIM_RABBIT_RUN, ANIM_RABBIT_HIT, ANIM_RABBIT_RUN
                    , ANIM_RABBIT_DIE, ANIM_RABBIT_RUN, ANIM_RABBIT_PICK_UP, ANIM_RABBIT_SKILL}));
            setInitDirection(1);
            return result;
        }

        /// <summary>
        /// Clears the flee flag on reset so that a pooled rabbit comes back targetable.
        /// </summary>
        protected override GameCharacterController resetCharacter()
        {
            mRunAway = false;
            return base.resetCharacter();
        }

        /// <summary>
        /// Replaces normal death: the rabbit becomes invincible, moves its standing position 100
        /// units left, faces left and keeps moving.
        /// </summary>
        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            mRunAway = true;
            setInvincible(true);
            setStandingPosition(getStandingPosition() - new Vector3(100, 0, 0));
            setInitDirection(-1);
            continueMoving();
        }

        public override bool canBeTarget()
        {
            // Fleeing rabbits are never targetable, whatever the base check says.
            return !mRunAway && base.canBeTarget();
        }

        protected override void onManagedUpdate(float pSecondsElapsed)
        {
            if (mRunAway)
            {
                Camera camera = getGameManager().cameraFollower.viewCamera;
                float leftSideCamX = camera.transform.position.x - UIHelper.getCameraSize(camera).x * 0.5f;
                // Frees the rabbit once the right edge of its visible rect passes the camera's
                // left edge. For example, with the camera at x 0 and a view 20 wide, the cutoff is
                // -10. The early return skips the base update for a freed rabbit.
                if (getVisibleRect().xMax <= leftSideCamX)
                {
                    mRunAway = false;
                    freeCharacter();
                    return;
                }
            }

            base.onManagedUpdate(pSecondsElapsed);
        }

        public override void onItemFree()
        {
            base.onItemFree();
            setInvincible(false);
            // Removes the rabbit from its own army list so that enemies no longer count it.
            getMySideArmy().Remove(this);
        }

        /// <summary>
        /// Picks the opponent at the smallest distance, with strict &lt; so the first of equally
        /// near enemies wins, and makes this rabbit that enemy's high-priority target. For example,
        /// with enemies at distances 3 and 5, the one at 3 is distracted. An empty opposing army
        /// changes nothing.
        /// </summary>
        public void distractTarget()
        {
            GameCharacterController
                closetEnemy = null;

            float
                minDistance = float.MaxValue;

            List<GameCharacterController>
                list = getOpponentArmy();

            for (int j = list.Count, i = 0; i < j; i++)
            {
                GameCharacterController enemy = list[i];
                GameCharacterController attackingTarget = enemy.getAttackController().getCurrentEnemy();
                float distance = getDistanceToTarget(enemy);
                if (distance < minDistance)
                {
                    if (attackingTarget == null || !(enemy is A1Rabbit))
                    {
                        minDistance = distance;
                        closetEnemy = enemy;
                    }
                }
            }

            if (closetEnemy != null)
            {
                closetEnemy.getAttackController().setHighPiorityTarget(this);
            }
        }
    }
}
