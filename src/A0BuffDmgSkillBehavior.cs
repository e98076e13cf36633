/*
 * Hands out an attack effect sized by skill power through spawn and death events instead of
 * casting. When the caster spawns, every member of its side army is buffed; when another character
 * of the caster's type spawns later, only that one is buffed. When the caster dies, the attack
 * effect it sourced is removed from each soldier in its side army. A1Rabbit is skipped when
 * buffing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class A0BuffDmgSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return true;
        }




        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }




        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            base.onAnCharacterSpawn(pEvent);
            GameCharacterController lCharacter = pEvent.character;
            if(lCharacter == getCharacter())
            {
                List<GameCharacterController> lSoldiers = getCharacter().getMySideArmy();
                int lSize = lSoldiers.Count;
                for(int i = 0; i < lSize; i++)
                {
                    buffDmgForTarget(lSoldiers[i]);
                }
            }
            else if(lCharacter.getCharacterType() == getCharacter().getCharacterType())
            {
                buffDmgForTarget(lCharacter);
            }
        }




        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            base.onAnCharacterDeath(pEvent);
            // Removal is keyed by the caster as source, so ATK effects from other sources stay.
            if (pEvent.character == getCharacter())
            {
                List<GameCharacterController> lSoldiers = getCharacter().getMySideArmy();
                int lSize = lSoldiers.Count;
                for (int i = 0; i < lSize; i++)
                {
                    lSoldiers[i].removeEffect(getCharacter(), EffectType.ATK);
                }
            }
        }




        public override Rect getEffectRange()
        {
            Vector3 lPos = getCharacter().transform.position;
            return new Rect(lPos.x, lPos.y, 1000f, 1000f);
        }


        #region CUSTOM FUNCTIONS
        private void buffDmgForTarget(GameCharacterController pTarget)
        {
            if (!(pTarget is A1Rabbit))
            {
                // Duration -1 is passed here; the shown code takes this effect away only in the
                // caster's death handler.
                pTarget.addEffect(getCharacter(), EffectType.ATK, -1f, getSkillPower());
                pTarget.showPassiveBuffFx("atk");
            }
        }
        #endregion
    }
}
