/*
 * Pulls gold when the attack3 cast event fires. If the character also has the lucky-hook skill and
 * its chance roll succeeds, one item drop replaces the gold for that cast. Otherwise a target is
 * found and a share of its bounty set by skill power is thrown out as gold in three equal pieces
 * at the target's position. hasTarget runs the same search, and the effect range is an ellipse
 * derived from the weapon's maximum attack range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ralderix;



namespace IdleDefense
{
    public class A11PullGoldSkillBehavior : BaseSkillBehavior
    {
        #region --- SKILL ----
        private AttackData getWeapon()
        {
            return getCharacter().getAttackController().getAttackData(true);
        }




        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController lCharacter = getCharacter();
            AnimCfg lAnimCfg = lCharacter.getAnimationController().getAnimConfig();

            if (lAnimCfg.isConfig(_AnimState._8_attack3, pAnimationName, pEventName))
            {
                A11LuckyHookSkillBehavior lLuckySkill = lCharacter.getSkillController().getSkill<A11LuckyHookSkillBehavior>();
                if (lLuckySkill != null && lLuckySkill.checkChance())
                {
                    // Returning here skips the gold pull for this cast.
                    LogicGeneral.dropItems(1);

                    return;
                }

                pickGold(getSkillData());
            }
        }




        protected override bool hasTarget()
        {
            return findTarget() != null;
        }


        #endregion




        #region --- CUSTOM METHODS ---
        private void pickGold(SkillData pData)
        {
            // The target is searched again at cast time, so it may differ from the one hasTarget
            // found.
            GameCharacterController lTarget = findTarget();
            if(lTarget != null)
            {
                var pTarget = lTarget;

                BigNumberAlpha lBounty = LogicGeneral.calcPercentage(pTarget.getData().getBounty(), getSkillPower());
                // Nothing is thrown for a null or non-positive bounty.
                if (lBounty != null && lBounty.CompareTo(0) > 0)
                {
                    var num = 3;
                    // Example: a 300 bounty at power 50 gives 150, thrown as three pieces of 50.
                    var oneExp = lBounty / num;
                    var i = 0;
                    for(int j = 0; j < num; j++)
                    {
                        if(i < 3)
                        {
                            GiftsManager.instance.throwOutGold(pTarget.transform.position, oneExp, false);
                        }
                        else
                        {
                            GiftsManager.instance.throwOutGold(pTarget.transform.position, null, true);
                        }
                        i++;
                    }
                }
            }
        }




        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;

            Vector2 lSize = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
            return new Rect(lPos.x, lPos.y, lSize.x, lSize.y);
        }




        private GameCharacterController findTarget()
        {
            GameCharacterController lCharacter = getCharacter();
            AttackController lAtkCtr = lCharacter.getAttackController();
            AttackData lWeapon = getWeapon();

            // The current enemy is preferred; otherwise the first opponent in army order that is
            // targetable and in range wins.
            GameCharacterController lTarget = lAtkCtr.getCurrentEnemy();

            if (checkTarget(lTarget, lWeapon, lAtkCtr))
            {
                return lTarget;
            }

            List<GameCharacterController> lEnemies = lCharacter.getOpponentArmy();
            int lSize = lEnemies.Count;


            GameCharacterController lEnemy;
            for (int i = 0; i < lSize; i++)
            {
                lEnemy = lEnemies[i];
                // The current enemy was already rejected, so it is skipped here.
                if (lEnemy != lTarget && checkTarget(lEnemy, lWeapon, lAtkCtr))
                {
                    return lEnemy;
                }
            }


            return null;
        }




        private bool checkTarget(GameCharacterController pTarget, AttackData pWeapon, AttackController pAtkCtr)
        {
            // The null test comes first so the other checks never see a null target.
            return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
        }
        #endregion
    }
}
