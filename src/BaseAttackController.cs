/*
 * Applies damage straight to the tactics' target, then shows a pooled hit effect picked by weapon
 * kind. The effect is drawn one z-order above the target, at the position getHitPosition returns.
 */
using UnityEngine;

namespace IdleDefense
{
	public class BaseAttackController : AttackController
	{
		public Transform meleeHitFx, rangeHitFx;

		public override void releaseDamage (AttackInfo pInfo, AttackTactics pAttackTactics)
		{
			if (pAttackTactics != null) {
				var data = pAttackTactics.weapon;
				GameCharacterController targetPosition = pAttackTactics.target;
				targetPosition.getHit (pInfo, false);
				showHitFx (data.isMelee(), targetPosition);
			}
		}

		private void showHitFx (bool pMelee, GameCharacterController pTarget)
		{
			var emitter = pMelee ? meleeHitFx : rangeHitFx;
			if (emitter) {
				// Nothing shows when the emitter is unassigned or the pool yields no effect; the
				// effect copies the emitter's local scale.
				OneTimeFxController fx = getCharacter ().getGameManager ().getPoolsManager ().obtainHitFx (emitter.transform);
				if (fx != null) {
					fx.transform.localScale = emitter.transform.localScale;
					fx.show (getHitPosition(fx, pTarget), pTarget.getCurrentZOrder() + 1);
				}
			}
		}

		protected virtual Vector3 getHitPosition(OneTimeFxController pHitFx, GameCharacterController pTarget) {
			return pTarget.transform.position;
		}
	}
}
