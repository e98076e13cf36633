/*
 * Rewards hitting the same target repeatedly. The first hit on a new target resets the chain to 0
 * and leaves damage unchanged; each further consecutive hit raises the chain by one and scales
 * damage to 100 + chain × power percent.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    class A10ChainAttackSkillBehavior : BaseSkillBehavior
    {
        private GameCharacterController mLastTarget;
        private int mChain;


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
            GameCharacterController lTarget = pAttackTactics.target;
            if(mLastTarget == null || mLastTarget != lTarget)
            {
                mLastTarget = lTarget;
                mChain = 0;

            }
            else
            {
                mChain++;
            }


            // Example with power 10: the third straight hit has chain 2, so damage becomes 120
            // percent.
            if(mChain != 0)
            {
                pDamage = LogicGeneral.calcPercentage(pDamage, 100 + mChain * getSkillPower());
            }
        }


        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            GameCharacterController lCharacter = pEvent.character;
            // Forgetting a dead target makes the next hit start a fresh chain.
            if(lCharacter == mLastTarget)
            {
                mLastTarget = null;
            }
        }
    }
}
