/*
 * Attack controller that hits melee targets directly and fires pooled projectiles for ranged
 * weapons. init builds one pool per prefab, and obtainBullet indexes them with index 0 as the
 * default. The fireBullet overloads narrow down step by step: the target-based one picks a
 * jittered point in the target's touch rect and its velocity, the instance one supplies this
 * controller's character, the next derives the launch point from the owner, and the full static
 * one resolves speed and gravity, predicts the aim point and flight time, sets sorting order and
 * releases the bullet.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class ProjectileBulletAttackController : AttackController
    {
        public ProjectileBulletController[] bulletPrefabs;

        private Pool<ProjectileBulletController>[] mBulletPools;

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            // With no game manager neither the base controller nor the pools are set up.
            if (pGameManager == null)
            {
                return;
            }

            base.init(pGameManager, pAnimationController);

            // Pool i serves bulletPrefabs[i]; bullets are parented under the battle view.
            mBulletPools = new Pool<ProjectileBulletController>[bulletPrefabs.Length];
            for (int i = 0; i < mBulletPools.Length; i++)
            {
                mBulletPools[i] = pGameManager.getPoolsManager().createProjectileBulletPool(bulletPrefabs[i], pGameManager.getPoolsManager().battleView);
            }
        }

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            AttackData weapon = pAttackTactics.weapon;
            GameCharacterController target = pAttackTactics.target;

            if (weapon.isMelee())
            {
                // Melee weapons deliver the hit immediately, with no projectile.
                target.getHit(pInfo, false);
            }
            else
            {
                fireBullet(obtainDefaultBullet(), target, false, pInfo.damage, false, pInfo.crit);
            }
        }

        public void fireBullet(ProjectileBulletController pBullet, GameCharacterController pTarget, bool pHealing, BigNumberAlpha pDamage, bool pUseSkill, bool pCrit = false, float pScale = -1f)
        {
            // A random offset of up to 0.1 on each axis keeps shots from all landing on one point.
            float offsetX = MathUtils.random(-0.1f, 0.1f);
            float offsetY = MathUtils.random(-0.1f, 0.1f);

            Vector3 position = pTarget.getTouchRect().center + new Vector2(offsetX, offsetY);

            Vector2 targetVelocity = pTarget.getMovementController().getVelocity();

            // The target's transform y is passed separately from the aim point as pTargetY.
            fireBullet(pBullet, (Vector3)position, targetVelocity, pTarget.transform.position.y, pTarget, pHealing, pDamage, pUseSkill, pCrit, pScale);
        }

        public ProjectileBulletController obtainDefaultBullet()
        {
            return obtainBullet(0);
        }

        public ProjectileBulletController obtainBullet(int pBulletIndex)
        {
            return mBulletPools[pBulletIndex].obtain();
        }

        public void fireBullet(ProjectileBulletController pBullet, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY, GameCharacterController pIntendTarget, bool pHealing, BigNumberAlpha pDamage, bool pUseSkill, bool pCrit = false, float pScale = -1f)
        {
            fireBullet(pBullet, getCharacter(), pTargetPosition, pTargetVelocity, pTargetY, pIntendTarget, pHealing, pDamage, pUseSkill, pCrit, pScale);
        }

        public static void fireBullet(ProjectileBulletController pBullet, GameCharacterController pOwer, Vector3 pTriggerPosition, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY, GameCharacterController pIntendTarget, bool pHealing, BigNumberAlpha pDamage, bool pUseSkill, bool pCrit, float pScale = -1f, float pBulletSpeed = -1f, float pGravity = -1)
        {
            Vector3 aimingPoint = Vector3.zero;
            CharacterData ownerData = pOwer.getAttackController().getData();
            float bulletSpeed = pBulletSpeed;
            float bulletGravity = pGravity;
            // A negative argument means take the value from the owner's data, using the skill
            // values when pUseSkill is set.
            if (bulletSpeed < 0)
            {
                bulletSpeed = pUseSkill ? ownerData.getSkillBulletSpeed() : ownerData.getBulletSpeed();
            }
            if (bulletGravity < 0)
            {
                bulletGravity = pUseSkill ? ownerData.getSkillBulletGravity() : ownerData.getBulletGravity();
            }
            // Fallbacks: a speed of zero or less becomes 21, a negative gravity becomes 30, but a
            // gravity of zero is kept.
            if (bulletSpeed <= 0)
            {
                bulletSpeed = 21;
            }
            if (bulletGravity < 0)
            {
                bulletGravity = 30;
            }

            // As an out argument this is always overwritten by predictiveAim.
            float ariviedTime = 2;
            LogicGeneral.predictiveAim(pTriggerPosition, bulletSpeed, pTargetPosition, pTargetVelocity, bulletGravity, out aimingPoint, out ariviedTime, pScale);
            
            // Draws one order above the intended target, or above the owner when there is none.
            pBullet.setSortingOrder(pIntendTarget != null ? pIntendTarget.getCurrentZOrder() + 1 : pOwer.getCurrentZOrder() + 1);

            pBullet.release(pOwer, pTriggerPosition, aimingPoint, bulletGravity, ariviedTime, pTargetY, pIntendTarget, pHealing, pCrit, pUseSkill, pDamage);
        }

        public static void fireBullet(ProjectileBulletController pBullet, GameCharacterController pOwer, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY, GameCharacterController pIntendTarget, bool pHealing, BigNumberAlpha pDamage, bool pUseSkill, bool pCrit, float pScale = -1f)
        {
            GameCharacterController owner = pOwer;
            Vector3 animTriggerPoint = owner.getAttackTriggerPoint();
            // Launches from the owner's attack trigger point, with z set 0.0001 below the owner's
            // z.
            animTriggerPoint.Set(animTriggerPoint.x, animTriggerPoint.y, owner.transform.position.z - 0.0001f);
                
            // The -1 speed and gravity make the full overload read both from the owner's data.
            fireBullet(pBullet, pOwer, animTriggerPoint, pTargetPosition, pTargetVelocity, pTargetY, pIntendTarget, pHealing, pDamage, pUseSkill, pCrit, pScale, -1, -1);
        }
    }
}
