/*
 * Two-stage fireball skill. On the skill animation's cast event it shows a smoke effect and
 * launches one pooled carrier bullet straight up. When that bullet arrives, onFireBallReachSky
 * drops one pooled fireball onto each targetable opponent and frees the carrier. Each fireball's
 * arrival deals skill-power-scaled damage to its intended target through onFireballHitGround and
 * returns the fireball to the pool. setUp must supply the pool and smoke prefab before the first
 * cast; A9SkillController does this after equipping.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A9FireBallSkillBehavior : BaseSkillBehavior
    {
        private Pool<ProjectileBulletController> mBulletPool;
        private ParticleSystem mSkillSmokeFx;

        public A9FireBallSkillBehavior() {
        }

        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        public A9FireBallSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool, ParticleSystem pSkillSmokeFx) {
            mBulletPool = pBulletPool;
            mSkillSmokeFx = pSkillSmokeFx;
            return this;
        }

        #region BASE

        /// <summary>
        ///  To help this character identified the appropriate target
        /// </summary>
        protected override bool hasTarget() {
            // The skill casts whenever any opponent exists, whatever the range.
            return getCharacter().getOpponentArmy().Count > 0;
        }

        /// <summary>
        /// Skill's logic implementation.
        /// </summary>
        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController self = getCharacter();
            AnimCfg animCfg = self.getAnimationController().getAnimConfig();
            if (animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
            {
                Vector3 startPos = self.transform.position;
                OneTimeFxController skillFx = self.getGameManager().getPoolsManager().obtainHitFx(mSkillSmokeFx.transform);
                if (skillFx != null) {
                    // The smoke sits 4 units above the character and one z-order step above it.
                    skillFx.show(startPos+new Vector3(0, 4, 0), self.getCurrentZOrder()+1);
                }
                // The carrier starts near the character and flies to a point 12 units straight
                // above it, with zero velocity and onFireBallReachSky as its hit listener.
                Vector3 yPos = startPos + new Vector3(0, 12, 0);
                ProjectileBulletAttackController.fireBullet(mBulletPool.obtain().setIgnoreLiveTarget(true).setOnHitListener(this.onFireBallReachSky),
                    self, startPos + new Vector3(-0.5f, 4),
                    yPos, Vector2.zero, yPos.y, null, false, null, true, false, -1, 50f);
            }
        }

        public override Rect getEffectRange()
        {
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 1000, 1000);
        }


        /// <summary>
        /// Damage is recomputed as each fireball lands, so it reflects the character's stats at
        /// that moment.
        /// </summary>
        private void onFireballHitGround(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
        {
            AttackController attackController = getCharacter().getAttackController();
            BigNumberAlpha pureDmg = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData()).damage;
            BigNumberAlpha dmg = LogicGeneral.calcPercentage(pureDmg, getSkillPower());
            
            AttackInfo info = new AttackInfo(getCharacter(), dmg,false, true);

            GameCharacterController why = pBullet.getIntendTarget();
            // The target may have died or become untargetable during the flight; the fireball is
            // then freed without dealing damage.
            if (why != null && why.canBeTarget())
            {
                why.getHit(info);
            }
            mBulletPool.free(pBullet);
        }

        private void onFireBallReachSky(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
        {
            GameCharacterController self = getCharacter();
            Vector3 startPos = pBullet.transform.position;
            int fireBallCount = 0;
            // Only targetable opponents advance the counter, so the vertical gap between launches
            // stays even. Example: the third fireball (count 2) starts 7 units above the carrier's
            // height, directly over its target.
            for (int i = 0, size = self.getOpponentArmy().Count; i < size; i++) {
                GameCharacterController c = self.getOpponentArmy()[i];
                if (c.canBeTarget())
                {
                    // Each fireball aims 0.8 units above the opponent's origin and is given that
                    // opponent as its intended target, along with its current velocity.
                    Vector3 targetPos = c.transform.position + new Vector3(0, .8f);
                    ProjectileBulletAttackController.fireBullet(mBulletPool.obtain().setIgnoreLiveTarget(true).setOnHitListener(this.onFireballHitGround),
                        self, new Vector3(targetPos.x, startPos.y+fireBallCount* 3.5f), targetPos,
                        c.getMovementController().getVelocity(), targetPos.y, c, false, null, true, false, -1, 50f);
                    fireBallCount++;
                }
            }

            // The carrier goes back to the pool once its position has been used for every launch.
            mBulletPool.free(pBullet);
        }
        #endregion
    }
}
