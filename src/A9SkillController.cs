/*
 * Skill controller that builds a pool of fireball bullets from the Inspector prefab during init.
 * After skills are equipped, it hands the pool and the smoke prefab to the
 * A9FireBallSkillBehavior. init must run before onSkillPostEquip, or setUp would receive no pool.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A9SkillController : BaseSkillController
    {
        public ProjectileBulletController fireBallPrefab;
        public ParticleSystem skillSmokeFx;
        private Pool<ProjectileBulletController> mBulletPool;

        public A9SkillController(){  }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);
            PoolsManager pm = pGameManager.getPoolsManager();
            // The pool is created under the pools manager's battleView.
            mBulletPool = pm.createProjectileBulletPool(fireBallPrefab, pm.battleView);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            this.getSkill<A9FireBallSkillBehavior>().setUp(mBulletPool, skillSmokeFx);
        }
    }
}
