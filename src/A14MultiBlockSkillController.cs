/*
 * Provides a passive skill that, when its chance succeeds, repeats an outgoing hit onto one more
 * enemy. That enemy must stand on the same side of the attacker as the original target and within
 * weapon range. The effect rect is an ellipse sized from the weapon's max attack range.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    class A14MultiBlockSkillController : BaseSkillBehavior
    {
        public A14MultiBlockSkillController()
        {

        }

        private AttackData getWeapon()
        {
            return getCharacter().getAttackController().getAttackData(false);
        }

        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
            return new Rect(pos.x, pos.y, ellipseSize.x, ellipseSize.y);
        }

        protected override bool hasTarget()
        {
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {

        }

        /// <summary>
        /// Runs the base handling first, then on a successful roll scans the target's own army for
        /// one extra victim. The product a*(d-m) is non-negative only when the candidate lies on
        /// the target's side of the attacker. For example, with the attacker at 0 and the target at
        /// 5, a candidate at 3 gives 15 and qualifies, while one at -2 gives -10 and is skipped.
        /// </summary>
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            base.onReleaseDamage(pAttackTactics, pCrit, ref pDamage);

            if (checkChance())
            {
                GameCharacterController currentEnemy = pAttackTactics.target;
                System.Collections.Generic.List<GameCharacterController> list = currentEnemy.getMySideArmy();
                AttackController atkCtr = getCharacter().getAttackController();
                float
                    m = getCharacter().getCollisionRect().center.x,
                    a = currentEnemy.getCollisionRect().center.x - m;

                for (int i = list.Count, j = 0; j < i; j++)
                {
                    GameCharacterController enemy = list[j];
                    if (enemy != currentEnemy && enemy.canBeTarget())
                    {
                        float d = enemy.getCollisionRect().center.x;
                        if (a * (d - m) >= 0 && atkCtr.isTargetInAttackRange(pAttackTactics.weapon, enemy, false))
                        {
                            // Clones the tactics so that retargeting does not alter the original
                            // hit. It reuses the same damage and crit flag, and the break limits
                            // this to one extra hit.
                            AttackTactics clone = pAttackTactics.clone();
                            clone.target = enemy;
                            atkCtr.releaseDamage(new AttackInfo(getCharacter(), pDamage, pCrit, true), clone);
                            break;
                        }
                    }
                }
            }
        }
    }
}
