/*
 * Tower version of a game character. It picks its animation, facing and looping effect by side,
 * swaps effects and plays idle2 or idle1 when it dies, and reports health after each hit. onCreate
 * replaces the three effect prefab fields with instances under fxLayer. It must therefore run
 * before setCharacterType, which shows and plays those effects.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class TowerController : GameCharacterController
	{
		public ParticleSystem alliesTowerFx;
		public ParticleSystem enemyTowerFx;
		public ParticleSystem explosionFx;
		public Transform fxLayer;

		public Transform waterSplash;

		/// <summary>
		/// Called after each hit with the health fraction, or 0 once dead, plus true.
		/// </summary>
		private Action<float, bool> mOnHpChanged = null;

		public TowerController setHpUpdateListener(Action<float, bool> pOnHpChanged){
			mOnHpChanged = pOnHpChanged;
			return this;
		}

		public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
		{
			GameCharacterController controller = base.setCharacterType (pCharacterType);
			bool isAllies = getCharacterType () == GameCharacterType.ALLIES;
			getAnimationController().setAnimCfg( isAllies ? AnimCfg.ALLIES_TOWER : AnimCfg.ENEMY_TOWER);
			setInitDirection(isAllies ? 1 : -1);
			UIHelper.setVisible(alliesTowerFx, isAllies);
			UIHelper.setVisible(enemyTowerFx, !isAllies);
			if (isAllies) {
				alliesTowerFx.Play ();
			} else {
				enemyTowerFx.Play ();
			}
			return controller;
		}

		protected override void onCharacterGetDeath(GameCharacterController pKiller)
		{
			bool isAllies = this.getCharacterType () == GameCharacterType.ALLIES;
			// Allied towers switch to a looping idle2 and enemy towers to idle1; the effect
			// visibility is the reverse of setCharacterType.
			getAnimationController().addAnimation(isAllies ? "idle2" : "idle1", true);
			UIHelper.setVisible(alliesTowerFx, !isAllies);
			UIHelper.setVisible(enemyTowerFx, isAllies);
			if (!isAllies) {
				OneTimeFxController surpriseFx = getGameManager().getPoolsManager().obtainHitFx(waterSplash);
				if (surpriseFx != null) {
					// Subtracting a negative y places the splash 3 units above the tower, drawn
					// one order above it.
					surpriseFx.show(transform.position - new Vector3(0, -3,0), getCurrentZOrder() + 1);
				}
			}
		}

		public override void getHit(AttackInfo pInfo, bool pIgnoreEvasion = false) {
			// Towers always ignore evasion, whatever pIgnoreEvasion says.
			base.getHit (pInfo, true);
			if (mOnHpChanged != null) {
				mOnHpChanged (getCharacterState ().getCurrentState () == CharacterState.DIE ? 0 : getHealthController ().getHpPercentage (), true);
			}
		}

		/// <summary>
		/// Empty override, so the base red blink is not run for towers.
		/// </summary>
		protected override void blinkRed ()
		{
			//DO NOTHING
		}

		public override Vector3 calcDmgTextPosition(){
			// Places damage text half the touch rectangle's height above the tower's position.
			return transform.position + new Vector3(0, getTouchRect().height * 0.5f, 0);
		}

		public override GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo){
			GameCharacterController controller = base.onCreate (pGameManager, pCharacterInfo);

			alliesTowerFx = UIHelper.instantiate(alliesTowerFx, fxLayer);
			alliesTowerFx.transform.localPosition = new Vector3(0,3.76f);
			enemyTowerFx = UIHelper.instantiate(enemyTowerFx, fxLayer);
			enemyTowerFx.transform.localPosition = new Vector3 (-0.92f, 1.48f);
			explosionFx = UIHelper.instantiate(explosionFx, fxLayer);
			explosionFx.transform.localPosition = new Vector3 (0f, 0f);
			// The explosion is drawn one sorting order above the tower.
			explosionFx.GetComponent<Renderer> ().sortingOrder = ZOrderController.calcZOrder (transform) + 1;

			getAnimationController ().addAnimationEvent ((string pAnimationName, string pEventName) => {
				AnimCfg animationCfg = getAnimationController().getAnimConfig();
				// On the dust event of the collapse animation, the explosion is shown and
				// restarted from time 0.
				if(animationCfg.isConfig(AnimCfg.COLLAPSE, pAnimationName) && pEventName == "dust"){
					UIHelper.setVisible(explosionFx, true);
					explosionFx.time = 0;
					explosionFx.Play();
				}
			});
			return controller;
		}
	}
}
