/*
 * Provides a poison-cloud skill that has no cast step of its own and does its work when some other
 * code calls dealPoison with a landing point and an enemy list. The skill aims at the attack
 * controller's current enemy, or at the character itself when there is none. That same point, with
 * an ellipse sized from the skill's aoe, gives the area the skill reports.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A12PoisonCloudSkillBehavior : BaseSkillBehavior
    {
        public A12PoisonCloudSkillBehavior()
        {
        }

        private A12AttackController mAttackController
        {
            get
            {
                return (A12AttackController)getCharacter().getAttackController();
            }
        }

        /// <summary>
        /// Returns 0 instead of deferring to the base activation, so activating this skill yields a
        /// zero value.
        /// </summary>
        protected override float onSkillActived()
        {
            return 0;
        }

        /// <summary>
        /// Centres an ellipse-sized rect on the current enemy, or on the caster when no enemy is
        /// held, with width and height from the skill aoe.
        /// </summary>
        public override Rect getEffectRange()
        {
            Vector2 point = getTargetPosition();
            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getSkillData().getAoe());
            Rect r = new Rect(point.x, point.y, ellipseSize.x, ellipseSize.y);
            return r;
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        private Vector2 getTargetPosition()
        {
            GameCharacterController target = mAttackController.getCurrentEnemy();
            return target == null ? getCharacter().transform.position : target.transform.position;
        }

        /// <summary>
        /// Poisons every targetable enemy in the list whose collision rect touches the aoe ellipse
        /// centred on the bullet position, for pDuration seconds. The per-tick damage is the
        /// skill-power percentage of the caster's biggest attack damage. That damage is computed
        /// once before the loop, so every poisoned enemy gets the same value.
        /// </summary>
        public void dealPoison(Vector3 pBulletPosition, List<GameCharacterController> pEnemiesList, float pDuration)
        {
            AttackController atkCtr = getCharacter().getAttackController();
            BigNumberAlpha dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
            BigNumberAlpha finalDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());

            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getSkillData().getAoe());
            for (int i = 0, n = pEnemiesList.Count; i < n; i++)
            {
                GameCharacterController enemy = pEnemiesList[i];
                if (enemy.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(pBulletPosition, ellipseSize.x, ellipseSize.y, enemy.getCollisionRect(), 0, 340, true, true))
                {
                    // The effect is cast to EffectHp so that the damage can be stored on it along
                    // with the caster.
                    DurationEffect eff = enemy.addEffect(getCharacter(), (int)DurationEffect.ABNORMAL_TYPE.POISON, pDuration, getSkillPower());
                    (eff as EffectHp).setInfo(getCharacter(), finalDmg, false);
                    enemy.showPoisonFx(pDuration);
                }
            }
        }
    }
}
