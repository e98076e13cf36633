/*
 * Provides a healing volley cast at the POINT_ATK_2 event that fires one pooled bullet at each
 * targetable ally, the caster included. Each bullet carries an amount derived from the caster's
 * biggest attack damage. setUp must supply the bullet pool before the first cast.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A14HealingSkillBehavior : BaseSkillBehavior
    {
        private Pool<ProjectileBulletController> mBulletPool;

        public A14HealingSkillBehavior()
        {
        }

        public A14HealingSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool)
        {
            mBulletPool = pBulletPool;
            return this;
        }

        /// <summary>
        /// The skill can be cast only while there are opponents, even though its bullets go to
        /// allies.
        /// </summary>
        protected override bool hasTarget()
        {
            return getCharacter().getOpponentArmy().Count > 0;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController atk = getCharacter();
            AnimCfg cfg = atk.getAnimationController().getAnimConfig();
            if (cfg.isConfig(AnimCfg.POINT_ATK_2, pAnimationName, pEventName))
            {
                GameCharacterController selfController = getCharacter();
                Vector3 selfPos = selfController.transform.position;
                List<GameCharacterController> allyList = selfController.getMySideArmy();
                AttackController atkCtr = atk.getAttackController();
                BigNumberAlpha dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
                // One amount, the skill-power percentage of the biggest attack damage, is computed
                // per cast and shared by every bullet.
                BigNumberAlpha finalDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());
                for (int i = 0, n = allyList.Count; i < n; i++)
                {
                    GameCharacterController ally = allyList[i];
                    if (ally.canBeTarget())
                    {
                        Vector2 centerPoint = ally.getTouchRect().center;
                        // Each bullet is aimed at the ally's touch-rect centre, receives the
                        // ally's current velocity, and carries finalDmg. The caster's own bullet
                        // passes 5 as the final argument, while every other ally gets -1.
                        ProjectileBulletAttackController.fireBullet(mBulletPool.obtain(), selfController, centerPoint, ally.getMovementController().getVelocity(),
                           ally.transform.position.y, ally, true, finalDmg, true, false, ally == atk ? 5 : -1);
                    }
                }
            }
        }

        /// <summary>
        /// Reports a fixed 1000 by 1000 rect at the caster, wide enough to cover allies across the
        /// field.
        /// </summary>
        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            return new Rect(pos.x, pos.y, 1000, 1000);
        }
    }
}
