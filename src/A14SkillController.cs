/*
 * Builds a bullet pool from the assigned fire-ball prefab during init and passes it to the healing
 * skill after equip. init has to run first so the pool exists when setUp receives it.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    class A14SkillController : BaseSkillController
    {
        public ProjectileBulletController fireBallPrefab;
        private Pool<ProjectileBulletController> mBulletPool;

        public A14SkillController()
        {
        }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);
            PoolsManager poolsManager = pGameManager.getPoolsManager();
            mBulletPool = poolsManager.createProjectileBulletPool(fireBallPrefab, poolsManager.battleView);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A14HealingSkillBehavior>().setUp(mBulletPool);
        }
    }
}
