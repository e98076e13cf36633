/*
 * Runs one character's targeting and attacks. Each onManagedUpdate ticks the cooldown and, once
 * the current animation has finished, attacks the current target, picks another or resumes
 * movement. Target choice builds an AttackTactics per candidate (weapon, stand position, move
 * distance, whether already in range) and favours a pending high-priority target, enemies nobody
 * fights and short distances, falling back to the opponent tower. Each controller keeps a counter
 * list of characters that target it, which attackers update on each other as they take and drop
 * targets. setInfo must precede setCharacterData, and subclasses deliver damage through
 * releaseDamage.
 */
using UnityEngine;
using System;
using ralderix;
using System.Text;
using System.Collections.Generic;

namespace IdleDefense
{
	public abstract class AttackController : MonoBehaviour
	{
		/// <summary>
		/// onManagedUpdate counts this down. doAttack acts only at 0 or below and then resets it to
		/// the weapon's attack-speed interval.
		/// </summary>
		private float mSecondsAttackCoolDown;
		private AttackTactics mCurrentAttackTactics = null;
		private CharacterData mCharacterData;
		private AnimationController mAnimationController;
		private CritAttackController mCritAttackController;
		private GameCharacterController mCharacter;
		/// <summary>
		/// Characters whose tactics target this one. doAttackTactics on the attacker adds them and
		/// its releaseTarget removes them; findTarget reads the count to spread attackers.
		/// </summary>
		private List<GameCharacterController> mEnemiesCounterList = new List<GameCharacterController>();
		/// <summary>
		/// Set by setHighPiorityTarget and cleared by the next findTarget pass, whatever that pass
		/// picks.
		/// </summary>
		private GameCharacterController mHighPiorityTarget = null;
		/// <summary>
		/// Set after an attack when isSwapTargetEachAttack is true. The next update then drops the
		/// current target and prefers an enemy other than mLastAttackEnemy.
		/// </summary>
		private bool mForceSwitchTarget;
		private GameCharacterController mLastAttackEnemy = null;

		/// <summary>
		/// Returns the first ability of the requested kind in list order, or null when none
		/// matches.
		/// </summary>
		public AttackData getAttackData(bool pRange) {
			List<AttackData> attackAbilities = getData().getAttackAbility ();
			for (var i = 0; i < attackAbilities.Count; i++) {
				if ((attackAbilities [i].isRange () && pRange) || (attackAbilities [i].isMelee () && !pRange)) {
					return attackAbilities [i];
				}
			}
			return null;
		}

		public AttackController setCharacterData (CharacterData pData)
		{
			mCharacterData = pData;
			mCritAttackController.setCharacterData (pData);
			return this;
		}

		public CharacterData getData() {
			return mCharacterData;
		}

		private int getEnemyCounterTotal() {
			return mEnemiesCounterList.Count;
		}

		/// <summary>
		/// Index 0 seeds the minimum, so the backward loop stops at 1, and a tie never replaces the
		/// held entry. For distances [5, 3, 3], index 2 becomes nearest and index 1 does not
		/// replace it.
		/// </summary>
		private GameCharacterController getNearestCounter() {
			List<GameCharacterController> list = this.mEnemiesCounterList;
			var total = list.Count;
			if (total <= 0) {
				return null;
			} else if (total == 1) {
				return list [0];
			}
			GameCharacterController nearest = list [0];
			float distance = mCharacter.getDistanceToTarget (nearest);
			for (var i = total - 1; i > 0; i--) {
				var counter = list [i];
				var tempDistance = mCharacter.getDistanceToTarget (counter);
				if (tempDistance < distance) {
					distance = tempDistance;
					nearest = counter;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Computes where the owner should stand to hit the target: on the ellipse of the chosen
		/// range, centred on the owner and aimed at the side of the target facing the owner.
		/// Against a tower, the owner's standing y replaces its centre y as the vertical reference.
		/// </summary>
		private Vector3 getPositionToAttack(GameCharacterController pTarget, AttackData pAttackData) {
			GameCharacterController owner = getCharacter ();
			Vector2 ownerCenter = owner.getCollisionRect ().center;
			Rect targetRect = pTarget.getCollisionRect ();
			Vector2 targetCenter = targetRect.center;
			bool attackLeft = targetCenter.x <= ownerCenter.x;
			float charRCY = pTarget is TowerController ? owner.getStandingPosition().y : ownerCenter.y; 
			float range = pAttackData.getMinAttackRange ();
			bool inside = false;
			// inside is true only when a minimum range exists and the whole target rect lies
			// within its ellipse. The owner is then too close and must step out to that ring.
			if (range > 0) {
				Vector2 iRange = LogicGeneral.getEllipseRange (range);
				inside = MathUtils.rectInsideEllipse (ownerCenter, iRange.x, iRange.y, targetRect);
			}
			float height = targetRect.height * 0.5f;
			// Example: a target rect 2 high gives height 1. A target centre 4 above the reference
			// gives 4*1*0.5 = 2, clamped to 1, so the aim point sits on the rect's bottom edge.
			float deltaY = (targetCenter.y - charRCY) * height * 0.5f;
			if (deltaY > height) {
				deltaY = height;
			} else if (deltaY < -height) {
				deltaY = -height;
			}
			Vector2 destinationPoint = new Vector3 (attackLeft ? targetRect.xMax : targetRect.xMin, targetCenter.y - deltaY);
			float angleDeg = MathUtils.atanRad (destinationPoint.y - charRCY, destinationPoint.x - ownerCenter.x);
			Vector2 ellipse = LogicGeneral.getEllipseRange (inside ? range : pAttackData.getMaxAttackRange());
			// Nudges the ring by 0.1: outward when leaving the minimum range, inward when closing
			// to the maximum, so the stand point lands just inside the valid band.
			int sign = inside ? 1 : -1;
			float A = ellipse.x + 0.1f * sign; 
			float B = ellipse.y + 0.1f * sign;
			float sin = MathUtils.sinRad (angleDeg);
			float cos = MathUtils.cosRad (angleDeg);
			// Polar radius of the ellipse along the aim angle. With A=3, B=2 and angle 0, a =
			// sqrt(1/(1/9)) = 3, so the point is 3 units before the aim point along x.
			float a = MathUtils.sqrt(1 / (cos * cos / (A * A) + sin * sin / (B * B)));
			float deltaX = a * cos;
			float deltaY2 = a * sin;
			Vector2 deviation = owner.getGameCharacterInfo ().getCollisionDeviation();
			Vector2 point = new Vector2 (destinationPoint.x - deltaX, destinationPoint.y - deltaY2);
			Vector2 newPoint = point;
			// The collision deviation is subtracted when the point is right of the owner's centre,
			// and added with y negated otherwise.
			if (point.x >= ownerCenter.x) {
				newPoint = point - new Vector2 (deviation.x, deviation.y);
			} else {
				newPoint = point + new Vector2 (deviation.x, -deviation.y);
			}
			return newPoint;
		}

		public AttackTactics getCurrentAttackTactics ()
		{
			return mCurrentAttackTactics;
		}

		public GameCharacterController getCurrentEnemy ()
		{
			return mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
		}

		/// <summary>
		/// Takes the last ability; an empty list makes the indexer throw.
		/// </summary>
		public AttackData getWidestRangeWeapon() {
			List<AttackData> abilities = getData().getAttackAbility ();
			return abilities [abilities.Count - 1]; // index ascending already
		}

		/// <summary>
		/// A target is in range when its rect meets the max-range ellipse around the owner's
		/// centre. Unless pIgnoreInsideMinRange is set, a rect lying wholly inside the min-range
		/// ellipse fails, giving a dead zone close to the owner.
		/// </summary>
		public bool isTargetInAttackRange(AttackData pAttackData ,GameCharacterController pTarget, bool pIgnoreInsideMinRange = false) {
			Vector2 ownerCenter = getCharacter ().getCollisionRect().center;
			Rect targetRect = pTarget.getCollisionRect ();
			Vector2 w = LogicGeneral.getEllipseRange (pAttackData.getMaxAttackRange ()); 
			bool result = MathUtils.intersectOrOverlapEllipseRectangle (ownerCenter, w.x, w.y, targetRect,0,360,true,false);
			if (result && !pIgnoreInsideMinRange) {
				float minRange = pAttackData.getMinAttackRange ();
				if (minRange > 0) {
					var ellipseRange = LogicGeneral.getEllipseRange (minRange);
					result = !MathUtils.rectInsideEllipse (ownerCenter, ellipseRange.x, ellipseRange.y, targetRect);
				}
			}
			return result;
		}

		public GameCharacterController getCharacter() {
			return mCharacter;
		}

		/// <summary>
		/// The request is accepted only when there is no current target, or the current target is
		/// another character that has left the current weapon's range. The owner itself is never
		/// accepted, and a rejected call leaves any earlier request in place.
		/// </summary>
		public AttackController setHighPiorityTarget(GameCharacterController pTarget) {
			if (mCurrentAttackTactics == null || mCurrentAttackTactics.target == null || (mCurrentAttackTactics.target != pTarget && !isTargetInAttackRange(mCurrentAttackTactics.weapon,mCurrentAttackTactics.target))) {
				if (pTarget != getCharacter()) {
					mHighPiorityTarget = pTarget;
				}
			}
			return this;
		}

		public virtual void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController)
		{
			mCharacter = pCharacter;
			mCritAttackController = pCritAttackController;
		}

		/// <summary>
		/// Replaces the counter list with a new empty one.
		/// </summary>
		public virtual void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			mEnemiesCounterList = new List<GameCharacterController>();
			mAnimationController = pAnimationController;
		}
			
		/// <summary>
		/// Damage lands only when the event matches config entry 6 during a clip configured as
		/// entry 0 or 1. Any exception from dealDamage is caught and discarded here, so it does not
		/// reach the Spine event dispatch that called this.
		/// </summary>
		private void onAnimationAttackEvent(string pAnimationName, string pEventName) {
			AnimCfg config = mCharacter.getAnimationController ().getAnimConfig ();
			if (config.isConfig (6, pEventName)) {
				if (config.isConfig (0, pAnimationName) || config.isConfig(1, pAnimationName)) {
					try {
						dealDamage ();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// A crit is rolled only when pCalcCrit is set, and pForceCrit overrides the roll. A crit
		/// adds duration effect 9 as a bonus on the weapon's crit damage. Effect 4, plus the global
		/// bonus for heroes, is then applied, but only when the sum is non-zero.
		/// </summary>
		public DamageInfo calcReleaseDamage(AttackData pWeapon, bool pCalcCrit = false, bool pForceCrit = false) {
			bool crit = pCalcCrit ? mCritAttackController.onAttack (getCharacter ()) : false;
			crit = pForceCrit ? true : crit;
			BigNumberAlpha finalDmg = pWeapon.getDamage (crit);
			if (crit) {
				finalDmg = LogicGeneral.calcBonusValue (finalDmg, getCharacter ().getDurationEffectManager ().getEffectValue (9), true);
			}
			float bonusDmg = getCharacter ().getDurationEffectManager ().getEffectValue (4) + (getCharacter().getCharacterType() == IdleConstants.CHARACTER_TYPE_HERO ? GameProperties.getInstance ().getBonusDamage() : 0);
			if (bonusDmg != 0) {
				finalDmg = LogicGeneral.calcBonusValue (finalDmg, bonusDmg, true);
			}
			return new DamageInfo (finalDmg, crit);
		}

		/// <summary>
		/// The skill controller may rewrite the damage by ref before release, and the result is
		/// always marked as not from a skill. Does nothing without current tactics.
		/// </summary>
		private void dealDamage() {
			if (mCurrentAttackTactics != null) {
				var weapon = mCurrentAttackTactics.weapon;
				DamageInfo damageInfo = calcReleaseDamage (weapon, true, false);
				var calcDamage = damageInfo.damage;
				var crit = damageInfo.crit;
				SkillController skillController = getCharacter ().getSkillController ();
				if (skillController) {
					skillController.onReleaseDamage (mCurrentAttackTactics, crit, ref calcDamage);
				}
				releaseDamage (new AttackInfo (getCharacter(), calcDamage, damageInfo.crit, false), mCurrentAttackTactics);
				SoundManager.getInstance ().onCharacterAttack (getCharacter (), mCurrentAttackTactics.weapon);
			}
		}

		public abstract void releaseDamage (AttackInfo pInfo, AttackTactics pAttackTactics);

		/// <summary>
		/// The cooldown ticks even while an animation plays, but targeting decisions wait until it
		/// has finished.
		/// </summary>
		public void onManagedUpdate (float pSecondsElapsed)
		{
			if (getData () == null || getData().getAttackAbility ().Count <= 0) {
				return; // who cares?
			}
			if (mSecondsAttackCoolDown > 0) {
				mSecondsAttackCoolDown -= pSecondsElapsed;
			}
			bool playAnimationFinish = getCharacter().isAnimationFinished();
			if (!playAnimationFinish) {
				return;
			}
			switch (mCharacter.getCharacterState().getCurrentState())
			{
			case 2:
				GameCharacterController currentEnemy = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
				// The tower never passes this check, and no target does while the opponent army is
				// empty. Either way the code below releases the target and searches again, so a
				// tower target is re-chosen on every finished update.
				bool attackToTarget = currentEnemy != null && currentEnemy != mCharacter.getOpponentTower() && mCharacter.getOpponentArmy().Count > 0 && currentEnemy.canBeTarget() && isTargetInAttackRange (mCurrentAttackTactics.weapon, currentEnemy);
				if (attackToTarget) {
					if ((mHighPiorityTarget == null || !mHighPiorityTarget.canBeTarget()) && !mForceSwitchTarget) {
						doAttack ();
					} else {
						attackToTarget = false;
					}
				}
				if (!attackToTarget) {
					releaseTarget();
					findTarget();
					if (mCurrentAttackTactics == null) {
						mCharacter.continueMoving ();
					}
				}
				break;
			// States 0 and 1: a still-valid target in range switches to fighting. Otherwise the
			// character searches, and it moves on when nothing is found.
			case 0:
			case 1:
				bool fight = false;
				GameCharacterController enemy = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
				if (enemy != null) {
					fight = enemy.canBeTarget () && isTargetInAttackRange(mCurrentAttackTactics.weapon,enemy);
				}
				if (fight) {
					setReadyToFight();
				} else {
					findTarget();
					if (mCurrentAttackTactics == null) {
						mCharacter.continueMoving ();
					}
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Drop targets through this rather than by nulling the tactics, so the target's counter
		/// list stays consistent.
		/// </summary>
		private void releaseTarget() {
			var target = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
			if (target != null) {
				target.getAttackController ().removeCounter (mCharacter);
			}
			mCurrentAttackTactics = null;
		}

		private void removeCounter(GameCharacterController pEnemy) {
			if (pEnemy != null) {
				mEnemiesCounterList.Remove (pEnemy);
			}
		}

		private void addCounter(GameCharacterController pEnemy) {
			if (!mEnemiesCounterList.Contains (pEnemy)) {
				mEnemiesCounterList.Add (pEnemy);
			}
		}

		/// <summary>
		/// Produces counter names separated by spaces, then "x " and the target's name or "nil",
		/// for example "A B x C".
		/// </summary>
		public string toCounterList() {
			StringBuilder builder = new StringBuilder ();
			var total = mEnemiesCounterList.Count;
			for (var i = 0; i < total; i++) {
				builder.Append (mEnemiesCounterList[i].name);
				builder.Append (" ");
			}
			builder.Append ("x ");
			builder.Append (mCurrentAttackTactics != null ? mCurrentAttackTactics.target.name : "nil");
			return builder.ToString ();
		}

		private void clearCounterList() {
			mEnemiesCounterList.Clear ();
		}

		private void findTarget() {
			if (getData ().getAttackAbility ().Count > 0) {
				findTarget (mCharacter.getOpponentArmy());
			}
		}

		/// <summary>
		/// An untargetable current target, or the tower, is dropped first. A rescan happens when
		/// there is no target, when the target has more than one attacker and several enemies
		/// exist, or when a priority target or forced switch is pending.
		/// </summary>
		private void findTarget(List<GameCharacterController> pAlliveEnemies) {
			TowerController towerTarget = mCharacter.getOpponentTower ();
			GameCharacterController currentEnemyTarget = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
			if (currentEnemyTarget != null) {
				if (!currentEnemyTarget.canBeTarget () || currentEnemyTarget == towerTarget) {
					releaseTarget ();
					currentEnemyTarget = null;
					mCurrentAttackTactics = null;
				}
			}
			List<GameCharacterController> list = pAlliveEnemies;
			AttackTactics pickOneTactics = null;
			int total = list.Count;
			// find target
			if (currentEnemyTarget == null || (currentEnemyTarget.getAttackController ().getEnemyCounterTotal () > 1 && total > 1) || mHighPiorityTarget != null || mForceSwitchTarget) {
				if (total > 0) {
					float distanceScan = float.MaxValue;
					for (var i = total - 1; i >= 0; i--) {
						GameCharacterController enemy = list [i];

						if (!enemy.canBeTarget ()) {
							continue;
						}

						// With a current target, a candidate qualifies only if it is another
						// enemy, nobody attacks it, and this character is not the current target's
						// nearest attacker, so the closest attacker stays put. A priority target
						// always qualifies. A forced switch replaces the rule and accepts any
						// enemy other than the last one attacked, or any enemy once that one is
						// gone.
						bool noEnemy = currentEnemyTarget == null || (enemy != currentEnemyTarget && enemy.getAttackController ().getEnemyCounterTotal () <= 0 && currentEnemyTarget.getAttackController().getNearestCounter() != mCharacter);
						noEnemy = noEnemy || enemy == mHighPiorityTarget;
						if (mForceSwitchTarget) {
							noEnemy = enemy != mLastAttackEnemy || mLastAttackEnemy == null || !mLastAttackEnemy.canBeTarget ();
						}
						if (noEnemy) {
							AttackTactics tactics = findAttackTactics (enemy);
							if (tactics != null) {
								bool rabbitTarget = mHighPiorityTarget != null && mHighPiorityTarget is A1Rabbit; //A1Rabbit always in ready to target.
								// When the priority target is an A1Rabbit, the first candidate
								// with tactics is a jackpot and ends the scan. Otherwise a jackpot
								// must be the in-range priority target and closer than the current
								// tactics' distance.
								bool jackpot = rabbitTarget || (tactics.inAttackRange && tactics.target == mHighPiorityTarget);
								if (jackpot && !rabbitTarget) {
									var currentDistance = mCurrentAttackTactics != null ? mCurrentAttackTactics.distance : float.MaxValue;
									jackpot = tactics.distance < currentDistance;
								}
								if ( jackpot || (tactics.distance) < distanceScan) {
									distanceScan = tactics.distance;
									pickOneTactics = tactics;
									if (jackpot) {
										break;
									}
								}
							}
						}
					}
					if (pickOneTactics != null) {
						releaseTarget ();
						doAttackTactics (pickOneTactics);
					}
				}
				// The tower is tried only when the scan left no tactics at all.
				if (mCurrentAttackTactics == null && towerTarget != null && towerTarget.canBeTarget ()) {
					pickOneTactics = findAttackTactics (towerTarget);
					if (pickOneTactics != null) {
						doAttackTactics (pickOneTactics);
					}
				}
			}

			// Both requests are consumed on every pass, whether or not they changed the target.
			mHighPiorityTarget = null;
			mForceSwitchTarget = false;
			// continue fight with old target
			if (pickOneTactics == null && currentEnemyTarget != null) {
				AttackTactics tactics = findAttackTactics (currentEnemyTarget);
				if (tactics != null) {
					doAttackTactics (tactics);
				}
			}
		}

		/// <summary>
		/// Registers this character as the target's attacker, then fights at once when in range,
		/// otherwise walks to moveToPosition.
		/// </summary>
		private void doAttackTactics(AttackTactics pAttackTactics) {
			mCurrentAttackTactics = pAttackTactics;
			mCurrentAttackTactics.target.getAttackController ().addCounter (mCharacter);
			if (mCurrentAttackTactics.inAttackRange) {
				setReadyToFight ();
			} else {
				mCharacter.moveToTarget (mCurrentAttackTactics.moveToPosition);
			}
		}

		/// <summary>
		/// Tries the abilities from last to first. An in-range ability costs 0 distance and beats
		/// any that needs movement, and on a tie the ability tried first wins. inMovingRange
		/// accepts every position, so tactics are returned whenever some ability gives a distance
		/// below float.MaxValue.
		/// </summary>
		private AttackTactics findAttackTactics(GameCharacterController pEnemy) {
			AttackData pickWeapon = null;
			GameCharacterController target = null;
			Vector3 attackPosition = Vector3.zero;
			bool inAttackRange = false;

			List<AttackData> datas = getData ().getAttackAbility ();
			bool canExecute = false;
			AttackData data = null;
			Vector3 temPos = Vector3.zero;
			bool inRange = false;
			float distance = float.MaxValue; // huge
			var total = datas.Count;
			for (var i = total - 1; i >= 0; i--) { // find a valid ability-target, may be vary from 2 abilities. descending way : long range is favourite
				data = datas [i];
				inRange = isTargetInAttackRange (data, pEnemy);
				if (inRange) {
					temPos = transform.position;
					canExecute = true;
				} else {
					temPos = getPositionToAttack (pEnemy, data);
					canExecute = inMovingRange (temPos);
				}
				if (canExecute) {
					float temDistance = ralderix.MathUtils.distance (transform.position, temPos);
					if (temDistance < distance) {
						distance = temDistance;
						pickWeapon = data;
						target = pEnemy;
						attackPosition = temPos;
						inAttackRange = inRange;
					}
				}
			}
			if (target != null && pickWeapon != null) {
				return new AttackTactics () {
					target = target,
					weapon = pickWeapon,
					moveToPosition = attackPosition,
					distance = distance,
					inAttackRange = inAttackRange
				};
			}
			return null;
		}

		private bool inMovingRange(Vector3 pNextPosition) {
			return true;
		}

		/// <summary>
		/// Drops its own target and empties the list of characters targeting it.
		/// </summary>
		public void onBlocked ()
		{
			releaseTarget();
			clearCounterList ();
		}

		public virtual void resetGame() {
			releaseTarget();
			clearCounterList ();
			mSecondsAttackCoolDown = 0;
			mHighPiorityTarget = null;
			mForceSwitchTarget = false;
			mLastAttackEnemy = null;
			mCurrentAttackTactics = null;
		}

		/// <summary>
		/// The cooldown resets to the attack-speed interval, scaled by duration effect 1, either
		/// way. When the skill controller reports that it handled the attack, the normal animation
		/// is skipped and the forced-switch and last-enemy state stay unchanged.
		/// </summary>
		private void doAttack() {
			if (mSecondsAttackCoolDown <= 0) {
				AttackData data = mCurrentAttackTactics.weapon;
				float attackSpeedPercent = mCharacter.getDurationEffectManager ().getEffectValue (1);
				float attackSpeed = data.getAttackSpeed (attackSpeedPercent);
				SkillController skillController = getCharacter().getSkillController();
				if (skillController != null && skillController.onAttack (mCurrentAttackTactics)) {
					mSecondsAttackCoolDown = attackSpeed;
				} else {
					mSecondsAttackCoolDown = attackSpeed;
					mForceSwitchTarget = isSwapTargetEachAttack ();
					mLastAttackEnemy = mCurrentAttackTactics.target;
					startAttackAnimation (mCharacter, mCurrentAttackTactics, dealDamage, onAnimationAttackEvent);
				}			
			}
		}

		protected virtual void startAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, Action pDealDamage, Action<string,string> pAnimEvent) {
			doAttackAnimation (pCharacter, pCurrentAttackTactics, pDealDamage, pAnimEvent);
		}

		/// <summary>
		/// Id 0 is used for melee weapons and 1 otherwise. A clip longer than the attack interval
		/// is sped up to fit, so a 1.2 second clip with a 0.8 second interval plays at 1.5 and
		/// holds the state 0.8 seconds. A shorter clip plays at 1 for its own length. Without a
		/// clip, damage is dealt at once and the hold is 0.
		/// </summary>
		public static void doAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, Action pDealDamage, Action<string,string> pAnimEvent) {
			AnimationController anim = pCharacter.getAnimationController ();
			GameCharacterController target = pCurrentAttackTactics.target;
			AttackData data = pCurrentAttackTactics.weapon;
			float attackSpeedPercent = pCharacter.getDurationEffectManager ().getEffectValue (1);
			float attackSpeed = data.getAttackSpeed (attackSpeedPercent);
			pCharacter.turnFaceToTarget (target);
			int animId = data.isMelee () ? 0 : 1;
			float animSeconds = anim.getAnimationSecondDuration (animId);
			float stateSeconds = animSeconds;
			if (animSeconds > 0) {
				float timeScale = 1;
				if (animSeconds >= attackSpeed) {
					stateSeconds = attackSpeed; // normal attack speed
					timeScale = animSeconds / attackSpeed; // compensate time scale which will be speed up othervise
				}
				anim.playAnimation (animId, false, timeScale, 4, 0, pAnimEvent);
			} else {
				pDealDamage ();
			}
			pCharacter.setSecondsDelayToFinishAnimation (stateSeconds);
		}

		/// <summary>
		/// Stops movement, sets state 2, which the update loop handles as fighting, and attacks at
		/// once if the cooldown allows.
		/// </summary>
		private void setReadyToFight() {
			mCharacter.getMovementController().stopMoving();
			mCharacter.getCharacterState().setCurrentState(2);
			doAttack();
		}
		/// <summary>
		/// Subclasses return true to change target after every attack.
		/// </summary>
		protected virtual bool isSwapTargetEachAttack() {
			return false;
		}
	}

	/// <summary>
	/// Plan for one target: chosen weapon, stand position, move distance and whether attacking can
	/// start without moving. clone copies the fields shallowly.
	/// </summary>
	public class AttackTactics {
		public GameCharacterController target;
		public AttackData weapon;
		public Vector3 moveToPosition;
		public float distance;
		public bool inAttackRange;

		public AttackTactics clone() {
			return new AttackTactics () {
				target = target,
				weapon = weapon,
				moveToPosition = moveToPosition,
				distance = distance,
				inAttackRange = inAttackRange
			};
		}
	}

	/// <summary>
	/// Damage event handed to releaseDamage and on to the target's getHit.
	/// </summary>
	public struct AttackInfo{

		public GameCharacterController killer;
		public ralderix.BigNumberAlpha damage;
		public bool crit;
		public bool fromSkill;

		public AttackInfo(GameCharacterController pKiller, ralderix.BigNumberAlpha pDamage, bool pCrit, bool pFromSkill) {
			this.killer = pKiller;
			this.damage = pDamage;
			this.crit = pCrit;
			this.fromSkill = pFromSkill;
		}
	}

	/// <summary>
	/// Damage value paired with whether it was a crit, as returned by calcReleaseDamage.
	/// </summary>
	public struct DamageInfo {
		public BigNumberAlpha damage;
		public bool crit;
		public DamageInfo(BigNumberAlpha pDamage, bool pCrit) {
			this.damage = pDamage;
			this.crit = pCrit;
		}
	}
}
