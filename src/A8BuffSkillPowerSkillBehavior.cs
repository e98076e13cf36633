/*
 * Passive aura that gives allies a BUFF_SKILL_CHANCE effect at skill power, sourced from this
 * character. When its own character spawns, it buffs every current ally except itself. Later it
 * buffs each newly spawned character of its own character type. When its own character dies, it
 * removes the effect it sourced from every army member. A1Rabbit instances are never buffed.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    class A8BuffSkillPowerSkillBehavior : BaseSkillBehavior
    {
        public A8BuffSkillPowerSkillBehavior()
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
            if (character == getCharacter())
            {
                var myArmy = getCharacter().getMySideArmy();
                for (int i = 0, size = myArmy.Count; i < size; i++)
                {
                    GameCharacterController c = myArmy[i];
                    // The owner is skipped, so it never buffs itself.
                    if (c != getCharacter())
                    {
                        this.buffSkillPowerForTarget(c);
                    }
                }
            }
            else if (character.getCharacterType() == getCharacter().getCharacterType())
            {
                this.buffSkillPowerForTarget(character);
            }
        }

        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            base.onAnCharacterDeath(pEvent);
            // Only the owner's death clears the effect, and the removal names this character as
            // the source.
            if (pEvent.character == getCharacter())
            {
                var myArmy = getCharacter().getMySideArmy();
                for (int i = 0, size = myArmy.Count; i < size; i++)
                {
                    myArmy[i].removeEffect(getCharacter(), GameEnums.BUFF_SKILL_CHANCE);
                }
            }
        }

        private void buffSkillPowerForTarget(GameCharacterController pTarget) {
            if (!(pTarget is A1Rabbit))
            {
                pTarget.addEffect(getCharacter(), GameEnums.BUFF_SKILL_CHANCE,-1, getSkillPower());
            }
        }
        #endregion
    }
}
