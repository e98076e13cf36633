/*
 * Builds an ally-side pool of A13TinkerBell characters from the assigned character info during
 * init. After equip it passes that pool to the tinker-bell spawning skill, so init must come
 * first.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    public class A13SkillController : BaseSkillController
    {
        public GameCharacterInfo a13TinkerBell;
        private Pool<GameCharacterController> mTinkerBellPool;

        public A13SkillController()
        {
        }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);
            PoolsManager poolsManager = pGameManager.getPoolsManager();
            // The pool creates A13TinkerBell instances, which lets the spawn skill cast obtained
            // items back to that type.
            mTinkerBellPool = poolsManager.createCharacterPool<A13TinkerBell>(a13TinkerBell, GameCharacterType.ALLIES, null, null, null);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A13SpawnTinkerBellSkillBehavior>().setUp(mTinkerBellPool);
        }
    }
}
