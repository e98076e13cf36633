/*
 * Runs a staged boss fight on one boss object. A hit that would empty the hp bar, when the boss
 * fight's onHpBarEmpty returns true, starts a semi-death instead of landing. The boss becomes
 * invincible for the semiDie plus idle2 animation time, and its hp is either zeroed (rewarded
 * stage) or its boss data is reloaded at once. updateBattleLogic counts that window down, runs a
 * revive step with a shake, a growl and the heart animation, and then releases the boss. updateHp
 * mirrors each hp change into the boss fight record and the hp hub.
 */
using ralderix;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class BigBossController : GameCharacterController
	{
		private float mInvincibleTime;

		/// <summary>
		/// Delay until the revive step. It is set to the semiDie length plus 0.7 s, so it fires
		/// after that animation has ended.
		/// </summary>
		private float mReviceSeconds;

		private Transform mPiggyEffect;

		private float mIldeSoundSecondsElapsed;

		private float mRandomIdleSoundInterval;

		private bool mResetSkillCoolDown;

		/// <summary>
		/// Expects child 0 to carry BigBossInfo. The piggy effect is created under its
		/// gPointObject, hidden here, and later shown only while the piggy animation plays.
		/// </summary>
		public override GameCharacterController onCreate (GameManager pGameManager, GameCharacterInfo pCharacterInfo)
		{
			GameCharacterController result = base.onCreate (pGameManager, pCharacterInfo);
			BigBossInfo componentInChildren = base.transform.GetChild (0).GetComponent<BigBossInfo> ();
			this.mPiggyEffect = UIHelper.instantiate<Transform> (componentInChildren.piggyEffect, componentInChildren.gPointObject);
			UIHelper.setVisible<Transform> (this.mPiggyEffect, false);
			return result;
		}

		public override void turnFaceTo (bool pLeft)
		{
			base.turnFaceTo (true);
		}

		protected override void updateBattleLogic (float pSecondsElapsed)
		{
			base.updateBattleLogic (pSecondsElapsed);
			if (this.mInvincibleTime > 0f) {
				this.mInvincibleTime -= pSecondsElapsed;
				if (this.mReviceSeconds > 0f) {
					this.mReviceSeconds -= pSecondsElapsed;
					// Example: semiDie of 1.0 s and idle2 of 2.0 s give mInvincibleTime 3.0 and
					// mReviceSeconds 1.7. This step then runs 1.7 s after the hit, and the boss is
					// released 1.3 s later.
					if (this.mReviceSeconds <= 0f) {
						base.getGameManager ().shakeScreen (1.25f, 1.5f);
						BossFightInfo currentBossFight = GameData.getInstance ().getBossFightManager ().getCurrentBossFight ();
						// Mirrors getHit: boss data is reloaded here only after a rewarded stage,
						// because otherwise getHit already reloaded it.
						if (currentBossFight.hasReward (currentBossFight.getStageIndex () - 1)) {
							currentBossFight.refreshBossData ();
							base.setData (base.getData (), true, false);
							base.getHealthController ().refresh ();
							this.updateHp (false, false);
						}
						SoundManager.PlayBattleSFX (SoundsCollection.KEY.world_boss_growl);
						Spine.AnimationState animationState = base.getGameManager ().getGameScene ().bigBossHpHub.bossHeartAnimation.AnimationState;
						animationState.SetAnimation (0, "born", false);
						animationState.AddAnimation (0, "idle", true, 0f);
						UIHelper.setVisible<Text> (base.getGameManager ().getGameScene ().bigBossHpHub.bigBossStage, currentBossFight.getRemainStageDisplay () > 0);
					}
				}
				// Release order: invincibility off, attack state reset, cooldowns reset only after
				// a rewarded stage, flag cleared, then back to idle.
				if (this.mInvincibleTime <= 0f) {
					base.setInvincible (false);
					base.getAttackController ().resetGame ();
					if (this.mResetSkillCoolDown) {
						base.getSkillController ().resetAllSkills ();
					}
					this.mResetSkillCoolDown = false;
					base.setToIdle ();
				}
			}
			string currentAnimationName = base.getAnimationController ().getCurrentAnimationName ();
			UIHelper.setVisible<Transform> (this.mPiggyEffect, currentAnimationName == "piggy");
			// The timer only runs during idle. Because the interval starts at 0, the first sound
			// plays on the first idle frame; later gaps are drawn from 4.5 to 7.5 s.
			if (currentAnimationName == "idle") {
				this.mIldeSoundSecondsElapsed += pSecondsElapsed;
				if (this.mIldeSoundSecondsElapsed > this.mRandomIdleSoundInterval) {
					this.mRandomIdleSoundInterval = MathUtils.random (4.5f, 7.5f);
					this.mIldeSoundSecondsElapsed = 0f;
					SoundManager.PlayBattleSFX (SoundsCollection.KEY.world_boss_idle_2);
				}
			}
		}

		protected override GameCharacterController resetCharacter ()
		{
			this.mInvincibleTime = 0f;
			base.setInvincible (false);
			this.mIldeSoundSecondsElapsed = 0f;
			this.mRandomIdleSoundInterval = 0f;
			this.mResetSkillCoolDown = false;
			return base.resetCharacter ();
		}

		protected override void onCharacterGetDeath (GameCharacterController pKiller)
		{
		}

		public override void getHit (AttackInfo pInfo, bool pIgnoreEvasion = false)
		{
			if (!base.canReceiveDamage ()) {
				return;
			}
			BigNumberAlpha big = pInfo.damage;
			BigNumberAlpha hp = base.getHealthController ().getHp ();
			// A lethal hit (damage >= hp) with no boss fight falls through to base getHit. If
			// onHpBarEmpty returns false, the heart plays die and base getHit applies the hit.
			// Smaller hits go straight to base getHit.
			if (big.CompareTo (hp) >= 0) {
				BossFightInfo currentBossFight = GameData.getInstance ().getBossFightManager ().getCurrentBossFight ();
				if (currentBossFight != null) {
					if (currentBossFight.onHpBarEmpty ()) {
						bool flag = currentBossFight.hasReward (currentBossFight.getStageIndex () - 1);
						BigBossHp bigBossHpHub = base.getGameManager ().getGameScene ().bigBossHpHub;
						if (flag) {
							bigBossHpHub.bossHeartAnimation.AnimationState.SetAnimation (0, "die", false);
						}
						UIHelper.setVisible<Text> (bigBossHpHub.bigBossStage, currentBossFight.getRemainStageDisplay () > 0 && !flag);
						base.clearAllFx ();
						base.getDurationEffectManager ().reset ();
						if (flag) {
							base.getHealthController ().setHp (new BigNumberAlpha ());
							base.getHealthController ().refresh ();
							this.mResetSkillCoolDown = true;
						} else {
							currentBossFight.refreshBossData ();
							base.setData (base.getData (), true, false);
							base.getHealthController ().refresh ();
						}
						base.getAnimationController ().playAnimation ("semiDie", false, 1f, "idle2", 0f, null);
						this.mReviceSeconds = base.getAnimationController ().getAnimationSecondDuration ("semiDie");
						this.mInvincibleTime = this.mReviceSeconds + base.getAnimationController ().getAnimationSecondDuration ("idle2");
						this.mReviceSeconds += 0.7f;
						base.onBlocked (this.mInvincibleTime, false);
						this.updateHp (!flag, flag);
						base.setInvincible (true);
						return;
					}
					base.getGameManager ().getGameScene ().bigBossHpHub.bossHeartAnimation.AnimationState.SetAnimation (0, "die", false);
				}
			}
			base.getHit (pInfo, false);
			this.updateHp (false, false);
		}

		public override Vector3 calcDmgTextPosition ()
		{
			return base.transform.position + new Vector3 (MathUtils.random (2.5f, 5.5f), MathUtils.random (-0.5f, 2f), 0f);
		}

		public override float calcDmgTextScale ()
		{
			return base.calcDmgTextScale () * MathUtils.random (1.8f, 2f);
		}

		/// <summary>
		/// Writes the current hp as a string into the boss fight record and refreshes the hub. Any
		/// exception, such as from a null boss fight, is swallowed.
		/// </summary>
		private void updateHp (bool pNow, bool pHideBg)
		{
			try {
				BigNumberAlpha hp = base.getHealthController ().getHp ();
				BossFightInfo currentBossFight = GameData.getInstance ().getBossFightManager ().getCurrentBossFight ();
				currentBossFight.setRemainBossHp (hp.ToString ());
				base.getGameManager ().updateBigBossHp (pNow, pHideBg);
			} catch (Exception) {
			}
		}
	}
}
