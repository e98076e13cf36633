/*
 * Passive skill that raises max HP in response to spawn events. When its own character spawns, it
 * buffs every member of its side's army. After that, it buffs each newly spawned character of the
 * same character type. The raise is computed from the target's data HP and skill power, and
 * applied through the health controller's resetData.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    class A8BuffMaxHpSkillBehavior : BaseSkillBehavior
    {
        public A8BuffMaxHpSkillBehavior()
        {
        }

        #region BASE

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName){ }

        protected override bool hasTarget(){
            return true;
        }

        public override Rect getEffectRange(){
            Vector3 myPos = getCharacter().transform.position;
            return new Rect(myPos.x, myPos.y, 0, 0);
        }

        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            base.onAnCharacterSpawn(pEvent);
            GameCharacterController character = pEvent.character;
            //on own spawn, raise max hp of the whole army; afterwards of each newcomer of the same type
            if (character == getCharacter())
            {
                var myArmy = getCharacter().getMySideArmy();
                // The loop covers the whole army list, including the character itself.
                for (int i=0, size= myArmy.Count; i < size;i++) {
                    this.buffMaxHpForTarget(myArmy[i]);
                }
            }
            else if (character.getCharacterType() == getCharacter().getCharacterType())
            {
                this.buffMaxHpForTarget(character);
            }
        }

        private void buffMaxHpForTarget(GameCharacterController pTarget) {
            // The increase is based on the HP value in the target's data, scaled by skill power
            // through calcPercentage.
            BigNumberAlpha hpIncrease = LogicGeneral.calcPercentage(pTarget.getData().getHp(), getSkillPower());
            // resetData receives a new BigNumberAlpha as its second argument when the target is
            // inside the game view, and null otherwise.
            pTarget.getHealthController().resetData(hpIncrease, pTarget.isInsideGameView() ? new ralderix.BigNumberAlpha() : null);
        }
        #endregion
    }
}
