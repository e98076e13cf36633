/*
 * Provides a lobbed poison skill built in three stages. At the POINT_ATK_2 animation event it
 * takes a bullet from the pool and fires it at a landing point. When that bullet hits the ground
 * it poisons every opponent inside the aoe ellipse and goes back to the pool. setUp must run
 * before the first cast, because the pool and the particle effect come from the owning skill
 * controller.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A12PoisonSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Template particle system whose transform is passed to showFx for each poisoned enemy.
        /// </summary>
        private ParticleSystem mPoisionFx;
        /// <summary>
        /// Bullet pool shared with the skill controller; every fired bullet is freed back here when
        /// it lands.
        /// </summary>
        private Pool<ProjectileBulletController> mBulletPool;

        public A12PoisonSkillBehavior()
        {
        }

        /// <summary>
        /// Returns this so that it can be chained after getSkill in the controller's equip step.
        /// </summary>
        public A12PoisonSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool, ParticleSystem pPoisionFx)
        {
            mBulletPool = pBulletPool;
            mPoisionFx = pPoisionFx;
            return this;
        }

        /// <summary>
        /// By default the shot lands the weapon's max range ahead in the facing direction, with a
        /// random vertical jitter of ±0.2. For example, a caster at x 10 facing left with range 3
        /// aims at x 7. A current enemy inside attack range replaces this with its own position.
        /// </summary>
        private Vector2 getTargetPosition()
        {
            GameCharacterController atk = getCharacter();
            Vector3 pos = atk.transform.position;
            float posX = pos.x;
            float posY = pos.y + MathUtils.random(-0.2f, 0.2f);
            int moveDirection = atk.isFaceToLeft() ? -1 : 1;

            AttackController atkCtr = atk.getAttackController();
            AttackData atkData = atkCtr.getAttackData(true);
            Vector3 finalPos = new Vector3(posX + moveDirection * atkData.getMaxAttackRange(), posY, pos.z);

            GameCharacterController target = atkCtr.getCurrentEnemy();
            if (target != null && atkCtr.isTargetInAttackRange(atkData, target, true))
            {
                finalPos = target.transform.position;
            }

            return finalPos;
        }

        /// <summary>
        /// The skill can only be cast while the opposing army has at least one member.
        /// </summary>
        protected override bool hasTarget()
        {
            return getCharacter().getOpponentArmy().Count > 0;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController atk = getCharacter();
            AnimCfg cfg = atk.getAnimationController().getAnimConfig();
            // Fires only on the configured POINT_ATK_2 event, so other animation events pass
            // through without spawning a bullet.
            if (cfg.isConfig(AnimCfg.POINT_ATK_2, pAnimationName, pEventName))
            {
                Vector2 finalPos = getTargetPosition();
                // The bullet ignores live targets and reports through onBulletHitGround, which
                // means poison is applied only where it lands, not at a unit it passes.
                ProjectileBulletController projectile = mBulletPool.obtain().setIgnoreLiveTarget(true).setOnHitListener(onBulletHitGround);
                ProjectileBulletAttackController.fireBullet(projectile, atk, finalPos, Vector2.zero, finalPos.y, null, false, null, true, false);
            }
        }

        public override Rect getEffectRange()
        {
            Vector2 point = getTargetPosition();
            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getSkillData().getAoe());
            return new Rect(point.x, point.y, ellipseSize.x, ellipseSize.y);
        }

        /// <summary>
        /// Poisons around the landing point first and then frees the bullet. Freeing it earlier
        /// could hand the same object to another cast while its position is still needed.
        /// </summary>
        private void onBulletHitGround(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
        {
            dealPoison(pBullet.transform.position, getCharacter().getOpponentArmy());
            mBulletPool.free(pBullet);
        }

        /// <summary>
        /// Damage is the skill-power percentage of the biggest attack damage, computed once per
        /// landing and shared by every enemy hit. Unlike the cloud variant, the duration is taken
        /// from this skill through addEffect instead of being passed in.
        /// </summary>
        private void dealPoison(Vector3 pBulletPosition, List<GameCharacterController> pEnemiesList)
        {
            AttackController atkCtr = getCharacter().getAttackController();
            BigNumberAlpha dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
            BigNumberAlpha finalDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());

            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getSkillData().getAoe());
            for (int i = 0, n = pEnemiesList.Count; i < n; i++)
            {
                GameCharacterController enemy = pEnemiesList[i];
                if (enemy.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(pBulletPosition, ellipseSize.x, ellipseSize.y, enemy.getCollisionRect(), 0, 360, true, false))
                {
                    EffectHp eff = (EffectHp)enemy.addEffect(getCharacter(), (int)DurationEffect.ABNORMAL_TYPE.POISON, this);
                    eff.setInfo(getCharacter(), finalDmg, false);
                    // The poison particle is attached to the enemy for the skill duration and
                    // raised one unit above its origin.
                    ParticleSpineFX fx = enemy.showFx(mPoisionFx.transform, getSkillDuration());
                    fx.transform.localPosition = new Vector3(0, 1, 0);
                }
            }
        }
    }
}
