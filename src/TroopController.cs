/*
 * Troop character that keeps its health in step with HP upgrades while it is out of the pool. The
 * listener is added on obtain and removed on free or destroy.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;
using DG.Tweening;

namespace IdleDefense
{
	public class TroopController : GameCharacterController
	{
		public TroopController ()
		{
		}

		public override void onItemObtain(){
			base.onItemObtain ();
			RGame.getInstance().getEventDispatcher().addListener<HpUpgradeEvent>(onHpNotifyUpgrade);
		}

		public override void onItemFree(){
			base.onItemFree ();
			RGame.getInstance().getEventDispatcher().removeListener<HpUpgradeEvent>(onHpNotifyUpgrade);
		}

		/// <summary>
		/// Empty override, so troops add nothing of their own on death.
		/// </summary>
		protected override void onCharacterGetDeath (GameCharacterController pKiller)
		{

		}

		private void OnDestroy(){
			if (RGame.getInstance () != null) {
				RGame.getInstance().getEventDispatcher().removeListener<HpUpgradeEvent>(onHpNotifyUpgrade);
			}
		}

		protected void onHpNotifyUpgrade(HpUpgradeEvent pEvent){
			// Dead troops and upgrades for other character data are ignored; otherwise health is
			// reset from the base hp plus the added amount.
			if (!getCharacterState().isDead () && pEvent.character == getData ()) {
				getHealthController().resetData(getData().getHp(), pEvent.additionHp);
			}
		}
	}
}
