/*
 * When a damage release uses the character's attack data from getAttackData(true) and the chance
 * roll succeeds, the incoming damage is replaced by a fresh non-crit calculation on the
 * character's biggest attack data. A still-living target is also stunned for one second through
 * onBlocked, and a HeadShot text pops at the target's damage-text spot.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A0HeadShotSkillBehavior : BaseSkillBehavior
    {
        private AttackData getWeapon()
        {
            return getCharacter().getAttackController().getAttackData(true);
        }




        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {

        }




        protected override bool hasTarget()
        {
            return true;
        }




        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;
            return new Rect(lPos.x, lPos.y, 0f, 0f);
        }


        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            // Hits made with other attack data pass through untouched.
            if (pAttackTactics.weapon == getWeapon() && checkChance())
            {
                GameCharacterController lTarget = pAttackTactics.target;
                AttackController lAttackCtr = getCharacter().getAttackController();
                BigNumberAlpha lNormalDamgae = lAttackCtr.calcReleaseDamage(lAttackCtr.getData().getBiggestAttackData(), false, true).damage;
                pDamage = lNormalDamgae;
                // Dead targets still get the replaced damage and the text, but no stun.
                if (!lTarget.getCharacterState().isDead())
                {
                    float lStunTime = 1f;
                    lTarget.onBlocked(lStunTime, true);
                }
                lTarget.getGameManager().getGameScene().gameUI.obtainCritText("HeadShot", lTarget.calcDmgTextPosition(), lTarget.calcDmgTextScale());
            }
        }
    }
}
