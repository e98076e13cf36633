/*
 * Summons up to three fairy helpers at the POINT_ATK_2 cast event and keeps them in a list that it
 * shares with each fairy. A cast below the cap creates a fresh fairy with health taken from the
 * caster's damage. A cast at the cap instead fully heals the first damaged fairy. Fairies remove
 * themselves from the shared list when they die, which frees a slot for the next cast.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A13SpawnTinkerBellSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Cap on fairies alive at once; the count is read from the shared list.
        /// </summary>
        private const int MAX_TINKER = 3; 
        private List<A13TinkerBell> mTinkerBellList;
        private Pool<GameCharacterController> mTinkerBellPool;

        public A13SpawnTinkerBellSkillBehavior()
        {
        }

        /// <summary>
        /// Starts a fresh empty list, so fairies from an earlier setUp are no longer counted toward
        /// the cap.
        /// </summary>
        public A13SpawnTinkerBellSkillBehavior setUp(Pool<GameCharacterController> pTinkerBellPool)
        {
            mTinkerBellList = new List<A13TinkerBell>();
            mTinkerBellPool = pTinkerBellPool;
            return this;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController atkCtr = getCharacter();
            AnimCfg cfg = atkCtr.getAnimationController().getAnimConfig();
            if (cfg.isConfig(AnimCfg.POINT_ATK_2, pAnimationName, pEventName))
            {
                if (mTinkerBellList.Count < MAX_TINKER)
                {
                    CharacterData data = CharacterData.create(0, 0, 1, 1, 5, 0, 1, 0, 0,0,0,-1,null,null, 0, 0, 0, 0, 0, 1, true, 0, 0);
                    data.setArtifactBonus(BuffData.ZERO);
                    data.setLevel(1);
                    AttackController atk = atkCtr.getAttackController();
                    BigNumberAlpha dmg = atk.calcReleaseDamage(atk.getData().getBiggestAttackData(), false, false).damage;
                    BigNumberAlpha finalDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());
                    // A fairy's health equals the skill-power percentage of the caster's biggest
                    // attack damage, so stronger casters summon sturdier fairies.
                    data.setHp(finalDmg);
                    A13TinkerBell bell = mTinkerBellPool.obtain() as A13TinkerBell;
                    // The order matters: setUp binds the owner, list and lifetime, then the type
                    // installs the fairy's animation config, then data and startGame prepare it
                    // before it goes idle.
                    bell.setUp(atkCtr, mTinkerBellList, getSkillData().getDuration()).setCharacterType(atkCtr.getCharacterType()).setData(data, true, true).startGame().setToIdle();
                    mTinkerBellList.Add(bell);
                }
                else
                {
                    // At the cap, a cast heals at most one fairy, the first in list order that has
                    // lost health, and does nothing when none is hurt.
                    for (int i = 0; i < mTinkerBellList.Count; i++)
                    {
                        A13TinkerBell bell = mTinkerBellList[i];
                        if (bell.getHealthController().isLostHp())
                        {
                            bell.getHealthController().addHpPercentage(BigNumberAlpha.OneHundred);
                            break;
                        }
                    }
                }
            }
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            return new Rect(pos.x, pos.y, 0, 0);
        }
    }
}
