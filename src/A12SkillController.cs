/*
 * Creates the A12 bullet pool in init and hands it, with the poison particle template, to the
 * poison skill after equip. init has to run before onSkillPostEquip, or setUp would receive a null
 * pool.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    public class A12SkillController : BaseSkillController
    {
        public ProjectileBulletController a12BulletPrefab;
        public ParticleSystem poisonFx;
        private Pool<ProjectileBulletController> mBulletPool;

        public A12SkillController()
        {
        }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);
            PoolsManager poolsManager = pGameManager.getPoolsManager();
            // The pool is parented under the pools manager's battle view and uses the prefab
            // assigned on this component.
            mBulletPool = poolsManager.createProjectileBulletPool(a12BulletPrefab, poolsManager.battleView);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A12PoisonSkillBehavior>().setUp(mBulletPool, poisonFx);
        }
    }
}
