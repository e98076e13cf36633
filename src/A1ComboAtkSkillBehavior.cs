/*
 * Provides a passive combo strike. Each normal attack rolls the skill chance, and a success
 * triggers the skill manually. At the POINT_ATK_2 event of the "skillPassive1" animation it then
 * hits one in-range target for the skill-power percentage of the biggest attack damage. Targets
 * are tried in order: the current enemy, the first targetable member of the opposing army, then
 * the opposing tower.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;

    public class A1ComboAtkSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Cleared on every activation; the strike goes ahead when this is null or equals the
        /// chosen target.
        /// </summary>
        private GameCharacterController mLastTarget;

        public A1ComboAtkSkillBehavior()
        {
        }

        private AttackData getWeapon()
        {
            return getCharacter().getAttackController().getAttackData(false);
        }

        /// <summary>
        /// Clears the remembered target before running the base activation.
        /// </summary>
        protected override float onSkillActived()
        {
            mLastTarget = null;
            return base.onSkillActived();
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {

            GameCharacterController atk = getCharacter();
            AnimCfg cfg = atk.getAnimationController().getAnimConfig();
            // Both the animation name and the event must match, so POINT_ATK_2 events from other
            // animations deal no combo damage.
            if (pAnimationName == getSkillAnimation() && cfg.isConfig(AnimCfg.POINT_ATK_2, pEventName))
            {
                AttackData weapon = getWeapon();
                if (weapon != null)
                {
                    GameCharacterController target = findTarget(weapon);
                    if (target != null)
                    {
                        if (mLastTarget == null || mLastTarget == target)
                        {
                            AttackController atkCtr = atk.getAttackController();
                            BigNumberAlpha dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false, false).damage;
                            BigNumberAlpha finalDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());
                            // The strike is applied straight to the target through getHit, with
                            // the crit flag false.
                            target.getHit(new AttackInfo(getCharacter(), finalDmg, false, true), false);
                        }
                    }
                }
            }

            // The voice line plays for every cast event the handler receives, whether or not
            // damage was dealt.
            SoundManager.PlayBattleSFX(SoundsCollection.KEY.skill_cast_voice_1);
        }

        protected override bool hasTarget()
        {
            // The skill counts as having a target only when findTarget finds someone in range with
            // the current weapon.
            return findTarget(getWeapon()) != null;
        }

        /// <summary>
        /// Returns null when the weapon is null or nothing qualifies. The opponent scan stops at
        /// the first match in list order, so the result is not necessarily the nearest enemy.
        /// </summary>
        private GameCharacterController findTarget(AttackData pWeapon)
        {
            GameCharacterController result = null;
            GameCharacterController atk = getCharacter();
            AttackController atkCtr = atk.getAttackController();
            AttackData weapon = pWeapon;


            if (weapon != null)
            {
                if (checkTarget(atkCtr, atkCtr.getCurrentEnemy(), weapon))
                {
                    result = atkCtr.getCurrentEnemy();
                }
                else
                {
                    List<GameCharacterController> opponentList = atk.getOpponentArmy();
                    for (int n = opponentList.Count, i = 0; i < n; i++)
                    {
                        GameCharacterController enemy = opponentList[i];
                        if (checkTarget(atkCtr, enemy, weapon))
                        {
                            result = enemy;
                            break;
                        }
                    }

                    if (result == null)
                    {
                        TowerController tower = atk.getOpponentTower();
                        if (checkTarget(atkCtr, tower,weapon))
                        {
                            result = tower;
                        }
                    }
                }

            }
            return result;
        }

        private bool checkTarget(AttackController pAtkCtr, GameCharacterController pTarget, AttackData pWeapon)
        {
            // A candidate qualifies only when it is non-null, targetable and inside the weapon's
            // attack range.
            return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
        }

        /// <summary>
        /// Returns true only when the chance roll succeeded and the skill was triggered, and false
        /// otherwise.
        /// </summary>
        public override bool onAttack(AttackTactics pAttackTactics)
        {
            SkillData skillData = getSkillData();
            bool chance = checkChance();
            if (chance)
            {
                doSkillManual();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same name gates damage in the cast handler, so changing it changes which animation's
        /// events deal damage.
        /// </summary>
        protected override string getSkillAnimation()
        {
            return "skillPassive1";
        }

        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            Vector2 ellipseSize = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
            return new Rect(pos.x, pos.y, ellipseSize.x, ellipseSize.y);
        }
    }
}
