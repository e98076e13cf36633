/*
 * Rolls whether an attack crits, using the character's crit chance plus the attacker's duration
 * effect 8 value; setCharacterData must be called first.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class CritAttackController : MonoBehaviour
	{
		private CharacterData mCharacterData;

		public CritAttackController setCharacterData (CharacterData pCharacterData)
		{
			this.mCharacterData = pCharacterData;
			return this;
		}

		public bool onAttack (GameCharacterController pCharacter)
		{
			// The total is compared against a roll from 0 to 99, so 15 gives roughly a 15% crit, 0
			// or less never crits, and 100 or more always does.
			float num = this.mCharacterData.getCritChance () + pCharacter.getDurationEffectManager ().getEffectValue (8, false);
			if (num > 0f && (float)MathUtils.random (0, 99) < num) {
				return true;
			}
			return false;
		}
	}
}
