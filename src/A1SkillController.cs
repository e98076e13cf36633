/*
 * Creates an ally-side A1Rabbit pool from the assigned character info during init. After equip it
 * hands that pool, with the rabbit skill particle transform, to the summon-rabbit skill.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    public class A1SkillController : BaseSkillController
    {
        public GameCharacterInfo a1Rabbit;
        public ParticleSystem a1RabbitSkillFx;
        private Pool<GameCharacterController> mRabbitPool;
        private Pool<Transform> mSkillFxPool;

        public A1SkillController()
        {
        }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            // With a null game manager, init returns before base init runs and before the pool is
            // created.
            if (pGameManager == null)
            {
                return;
            }

            base.init(pGameManager, pAnimationController);
            PoolsManager poolsManager = pGameManager.getPoolsManager();
            mRabbitPool = poolsManager.createCharacterPool<A1Rabbit>(a1Rabbit, GameCharacterType.ALLIES, null, null, null);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            // Requires init to have created the pool and a1RabbitSkillFx to be assigned, because
            // its transform is read here.
            getSkill<A1SummonRabbitSkillBehavior>().setUp(mRabbitPool, a1RabbitSkillFx.transform);
        }
    }
}
