/*
 * Auto-cast skill that throws an E20Bullet at the nearest targetable opponent within a fixed
 * looking range. setInfo must run first, because it builds the bullet pool from the prefab through
 * the character's pools manager. When the character's animation raises the configured cast event,
 * a bullet is taken from the pool, initialised and given the pool. It is then released from the
 * attack trigger point toward the chosen target, or toward a point ahead of the character when no
 * target is found.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class E20MinionThrowSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Serves both as the radius passed to getEllipseRange in findTarget and as the horizontal
        /// throw distance when nothing is in range.
        /// </summary>
        const float LOOKING_RANGE = 10;
        E20Bullet mBulletPrefab;
        Pool<Transform> mPool;

        public E20MinionThrowSkillBehavior()
        {
        }

        public E20MinionThrowSkillBehavior setInfo(E20Bullet pBulletPrefab)
        {
            mBulletPrefab = pBulletPrefab;
            var poolData = getCharacter().getGameManager().getPoolsManager();
            mPool = poolData.createTransformPool(mBulletPrefab, poolData.battleView);
            return this;
        }

        /// <summary>
        /// Reports a target only when an opponent is inside the looking ellipse, not merely when
        /// the opponent army is non-empty.
        /// </summary>
        override protected bool hasTarget()
        {
            bool hasTargets = getCharacter().getOpponentArmy().Count > 0;

            if (hasTargets)
            {
                GameCharacterController target = findTarget();
                return target != null;
            }

            return false;
        }

        override protected void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            var character = getCharacter();
            var animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(8, pAnimationName, pEventName))
            {
                var target = findTarget();
                var bullet = mPool.obtain().GetComponent<E20Bullet>();
                bullet.init();
                bullet.setPool(mPool);

                float characterCenterX = character.getCollisionRect().x;

                bool isFacingLeft = character.isFaceToLeft();
                // With no target, the aim point is LOOKING_RANGE from the collision rect x on the
                // facing side, at y 0: x 3 facing left gives (-7, 0).
                Vector2 targetPosition = target == null ? new Vector2(isFacingLeft ? characterCenterX - LOOKING_RANGE : characterCenterX + LOOKING_RANGE, 0) : target.getCollisionRect().center;
                Vector2 targetVelocity = target != null ? target.getMovementController().getVelocity() : Vector2.zero;

                bullet.release(character, character.getAnimationController().getAttackTriggerPoint(character), targetPosition, targetVelocity, this);
            }
        }

        override public Rect getEffectRange()
        {
            var position = getCharacter().transform.position;
            // A 1000 by 1000 rect anchored at the character's position.
            return new Rect(position.x, position.y, 1000, 1000);
        }

        override protected bool isSkillAutoActive()
        {
            return true;
        }

        /// <summary>
        /// Keeps the opponent with the smallest getDistanceToTarget among those that can be
        /// targeted and whose collision rect touches the ellipse around the character's collision
        /// centre. On a tie the earlier opponent stays, because the comparison is strict. Returns
        /// null when no opponent qualifies.
        /// </summary>
        GameCharacterController findTarget()
        {
            GameCharacterController result = null;

            GameCharacterController character = getCharacter();
            var opponents = character.getOpponentArmy();
            int opponentCount = opponents.Count;
            if (opponentCount > 0)
            {
                var ellipseRange = LogicGeneral.getEllipseRange(LOOKING_RANGE);

                float shortestDistance = float.MaxValue;
                var center = character.getCollisionRect().center;

                for (int i = 0; i < opponentCount; ++i)
                {
                    var target = opponents[i];
                    if (target.canBeTarget())
                    {
                        var distance = character.getDistanceToTarget(target);

                        if (distance < shortestDistance && MathUtils.intersectOrOverlapEllipseRectangle(center, ellipseRange.x, ellipseRange.y, target.getCollisionRect(), 0, 360, true))
                        {
                            shortestDistance = distance;
                            result = target;
                        }
                    }
                }
            }

            return result;
        }
    }
}
