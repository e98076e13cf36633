using System;
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class LogicGeneral
    {
        /// <summary>
        /// Buffer reused by formatUnit. Each call clears it first and returns a fresh string from
        /// ToString, so no text carries over from one call to the next.
        /// </summary>
        static System.Text.StringBuilder mNumberBuilder = new System.Text.StringBuilder();
        public LogicGeneral()
        {
        }

        /// <summary>
        /// Returns the radii of an ellipse twice as wide as it is tall: x is pRange and y is half
        /// of it, so 8 gives (8, 4).
        /// </summary>
        public static Vector2 getEllipseRange(float pRange)
        {
            return new Vector2(pRange, pRange / 2);
        }

        /// <summary>
        /// Flight time used whenever predictiveAim finds no real intercept. The int overload of
        /// Random.Range excludes its upper bound, so the result is a whole number from 1 to 4.
        /// </summary>
        private static float PredictiveAimWildGuessAtImpactTime ()
		{
			return UnityEngine.Random.Range (1, 5);
		}

		/// <summary>
		/// Computes a launch velocity that leads a moving target and returns whether an exact
		/// intercept was found. The distance, both speeds and the cosine between the target's
		/// heading and the target-to-muzzle direction feed a quadratic for the flight time. The
		/// velocity then follows from that time and is lifted to offset gravity, and pTime receives
		/// the time used. When pPersonalScale is positive, it replaces the 0.95 factor that
		/// shortens both quadratic roots.
		/// </summary>
		public static bool predictiveAim (Vector3 muzzlePosition, float projectileSpeed, Vector3 targetPosition, Vector3 targetVelocity, float gravity, out Vector3 projectileVelocity, out float pTime, float pPersonalScale = -1)
		{
			// Unity's == on Vector3 is approximate, so a muzzle almost on the target counts as
			// coincident. With no direction to aim, a random direction at full projectile speed is
			// returned with zero flight time.
			if (muzzlePosition == targetPosition) {
				projectileVelocity = projectileSpeed * (UnityEngine.Random.rotation * Vector3.forward);
                pTime = 0;

				return true;
			}

			var projectileSpeedSq = projectileSpeed * projectileSpeed;

			var targetSpeedSq = targetVelocity.sqrMagnitude;
			var targetSpeedNorm = Mathf.Sqrt (targetSpeedSq);

			// Points from the target to the muzzle, not the other way round; the velocity formula
			// further down negates it to aim at the target.
			var toTargetFromOffsetTank = muzzlePosition - targetPosition;
			var distSqrFromTargetToOffsetTank = toTargetFromOffsetTank.sqrMagnitude;
			var distFromTargetToOffsetTank = Mathf.Sqrt (distSqrFromTargetToOffsetTank);

			var vTo = toTargetFromOffsetTank;
			vTo.Normalize ();

			// Normalize turns a near-zero velocity into the zero vector, so a stationary target
			// gives a cosine of 0 below.
			var tv = targetVelocity;
			tv.Normalize ();

			// get dot product of target velocity and direction to shooting position, to find angle
			// between them (cosine) knowing that A dot B = |a||b|cos(theta)
			float targetAngleCos = Vector3.Dot (vTo, tv);

			// Set to false by every fallback path. When false, the velocity is later rescaled to
			// projectileSpeed and the return value tells the caller the shot is only a guess.
			bool found = true;

			float impactTime;
			// With equal speeds the leading term a is zero, and the general roots further down
			// divide by a.
			if (Mathf.Approximately (projectileSpeedSq, targetSpeedSq)) {
				// handle this as a special case since otherwise a divide by zero error
				// occurs when calcing time to impact

				// if target is perpendicular to the shooter there is no firing solution, since both
				// the shooter and target must be moving at the same speed in the same direction

				if (targetAngleCos > 0) {
					// Used only when the target moves toward the muzzle (positive cosine). For
					// example, distance 10 and a target speed of 5 heading straight in give 0.5 ·
					// 10 / 5 = 1. The 0.95 scale is not applied on this path.
					impactTime = 0.5f * distFromTargetToOffsetTank / (targetSpeedNorm * targetAngleCos);
				} else {
					found = false;
					impactTime = PredictiveAimWildGuessAtImpactTime ();
				}
			} else {
				// time to impact calculation done by solving a quadratic which will produce 0 to 2
				// valid answers

				float a = projectileSpeed * projectileSpeed - targetSpeedSq;

				// Together with a, b1 and c1 form the quadratic a·t² + b1·t + c1 = 0 in flight
				// time t. Because c1 = −d² is negative, when a > 0 the roots have opposite signs
				// and exactly one of them is positive.
				float b1 = 2 * distFromTargetToOffsetTank * targetSpeedNorm * targetAngleCos;
				float c1 = -distSqrFromTargetToOffsetTank;

				// This equals b1² + 4·a·d², so it can be negative only when a < 0, that is, when
				// the target is faster than the projectile.
				float discriminant = b1 * b1 - 4 * a * c1;

				if (discriminant < 0) {
					// no firing solution available, so estimate a hit as the worst we can do
					found = false;
					impactTime = PredictiveAimWildGuessAtImpactTime ();
				} else {

					// calculate the two times that would allow the projectile to intersect the target, since
					// the projectile could hit either when the target is heading away from the shooting position
					// or heading towards it.

                    var f = (pPersonalScale > 0 ? pPersonalScale : 0.95f);
					// Both roots are divided by a rather than 2a and then scaled by f. For
					// example, a stationary target 10 units away with projectile speed 10 gives a
					// = 100, b1 = 0 and discriminant 40000, so the roots are ±0.95 · 200 / 100 =
					// ±1.9.
					var discriminantSqrt = Mathf.Sqrt (discriminant);
					var time1 = f * (-b1 + discriminantSqrt) / a;
					var time2 = f * (-b1 - discriminantSqrt) / a;
					// Prefers the earliest intercept. A smaller root at or below Epsilon means
					// that solution lies in the past, so the larger root is tried; if both are
					// non-positive, the shot falls back to the guessed time.
					impactTime = Mathf.Min (time1, time2);

					if (impactTime < Mathf.Epsilon) {
						impactTime = Mathf.Max (time1, time2);
					}

					if (impactTime < Mathf.Epsilon) {
						found = false;
						impactTime = PredictiveAimWildGuessAtImpactTime ();
					}
				}
			}

			// since we have the time to impact, the projectile velocity required to intercept is easily found

			projectileVelocity = targetVelocity + -toTargetFromOffsetTank / impactTime;

			// The velocity just computed covers the target-to-muzzle gap in impactTime while
			// matching the target's motion, and impactTime is positive on every path. On a
			// fallback path its direction is kept but its length is forced to projectileSpeed.
			if (!found) {
				projectileVelocity = projectileSpeed * projectileVelocity.normalized;
			}

			// account for gravity

			if (!Mathf.Approximately (gravity, 0f)) {
				// g points down, so subtracting half of g·t adds an upward component of 0.5 ·
				// gravity · t. For example, gravity 9.8 and a 2-second flight add 9.8 to the y
				// velocity.
				Vector3 g = gravity * Vector3.down;
				Vector3 gravityCompensation = 0.5f * g * impactTime;
				// Caps the upward correction at 1000.5 times projectileSpeed. The correction is
				// added after the fallback rescale, so with non-zero gravity the final speed can
				// exceed projectileSpeed.
				float maxProj = 1000.5f * projectileSpeed ;
				if (gravityCompensation.magnitude > maxProj ) {
				    gravityCompensation = maxProj  * gravityCompensation.normalized ;
				};
			
				
				projectileVelocity -= gravityCompensation;
			}
            pTime = impactTime;
			return found;
		}

		/// <summary>
		/// One rolled chest reward: the chest it came from, the reward type constant, the amount,
		/// and the concrete id of a hero, power-up or item, or the configured id.
		/// </summary>
		public class RewardOfChest
		{
			public int chestType;
			public int rewardType;
			public float rewardAmount;
			public int rewardId;
		}

        /// <summary>
        /// Rolls the reward list for one chest type from the RewardGroup configuration. Each
        /// ChestRewardData entry is rolled chance times. Each roll picks one slot from the entry's
        /// parallel arrays (types, ratios, min and max amounts, ids) and draws an amount in [min,
        /// max]. An id of −1 is resolved to a random hero, power-up or item. Slots of unhandled
        /// reward types, and hero rolls that find no character at any rarity, add nothing.
        /// </summary>
        public static List<RewardOfChest> createRewardSet(int pChestType)
        {
            var results = new List<RewardOfChest>();
            RewardGroup m_RewardGroup = GameData.getInstance().getRewardGroup();
            var rewards = m_RewardGroup.getRewardOfChest(pChestType);

			foreach (ChestRewardData cRd in rewards)
			{
				//repeat the realworld 'chance' times
				int chances = cRd.chance;
				int[] rewardTypes = cRd.rewardTypes;
				int[] ratios = cRd.ratios;
				int[] amountMins = cRd.rewardAmountMin;
				int[] amountMaxs = cRd.rewardAmountMax;
				int[] rewardIds = cRd.rewardId;
				for (int i = 0; i < chances; i++)
				{
                               
					// These slot-0 reads are all overwritten after the ratio roll below; they only
					// require every array to be non-empty.
					int rewardType = rewardTypes[0];
					int amountMin = amountMins[0];
					int amountMax = amountMaxs[0];
                    int rewardId = rewardIds[0];

                    List<int> rateCheck = new List<int>();

                    //fill rate lists
                    int randomVal = UnityEngine.Random.Range(0, 100);
                    // Keeps every slot whose ratio exceeds the 0–99 roll, so a ratio of 100 always
                    // passes and 0 never does. For example, ratios {100, 30, 5} with a roll of 20
                    // keep slots 0 and 1.
                    for (int r = 0; r < ratios.Length; r++)
                    {
                        //a list of indexes of reward types whoe pass the random test
                        if (randomVal < ratios[r])
                        {
                            rateCheck.Add(r);
                        }
                    }

                    //random the fill number
                    float d = UnityEngine.Random.Range(0, rateCheck.Count);
                    // One passing slot is chosen uniformly. When none pass, Random.Range(0, 0)
                    // returns 0 and slot 0 is used, so slot 0 is the fallback reward.
                    int fillNumber = rateCheck.Count > 0 ? rateCheck[(int)d] : (int)d;
                 
                    rewardType = rewardTypes[fillNumber];
                    amountMin = amountMins[fillNumber];
					amountMax = amountMaxs[fillNumber];
                    rewardId = rewardIds[fillNumber];
                    // The int overload of Random.Range excludes its maximum, hence the +1 to make
                    // amountMax reachable.
                    int amount = UnityEngine.Random.Range(amountMin, amountMax +1);
                      

                    switch (rewardType)
					{
                         case RewardUtils.C_BONUS_HERO_NOMAL:
                         case RewardUtils.C_BONUS_HERO_RARE:
                         case RewardUtils.C_BONUS_HERO_EPIC:
                            // An id of −1 means any hero of the reward's rarity. A concrete id is
                            // passed through without checking that the hero exists.
                            if (rewardId == -1)
                            {
                                int rarityUnset = -1;
                                if (rewardType == RewardUtils.C_BONUS_HERO_NOMAL) { rarityUnset = Const.NORMAL_HERO; }
                                if (rewardType == RewardUtils.C_BONUS_HERO_RARE) { rarityUnset = Const.RARE_HERO; }
                                if (rewardType == RewardUtils.C_BONUS_HERO_EPIC) { rarityUnset = Const.EPIC_HERO; }

                                var character = getRandomCharacter(true, true, rarityUnset, Const.STATUS_COLLECTABLE);
                                // Lowers the rarity value by one per retry until a collectable
                                // hero is found or the value reaches 0.
                                while (character == null && rarityUnset > 0)
                                {
                                    Debug.LogError("Reroll with lower rarity!" + rarityUnset);
                                    rarityUnset = rarityUnset - 1;
                                    character = getRandomCharacter(true, true, rarityUnset, Const.STATUS_COLLECTABLE);
                                }

                                if (character != null)
                                {
                                    results.Add(new RewardOfChest()
                                    {
                                        chestType = pChestType,
                                        rewardAmount = amount,
                                        rewardId = character.getId(),
                                        rewardType = rewardType
                                    });
                                }
                                
                            }
                            else
                            {
                                results.Add(new RewardOfChest()
                                {
                                    chestType = pChestType,
                                    rewardType = rewardType,
                                    rewardAmount = amount,
                                    rewardId = rewardId
                                });
                            }
                            break;
                            
						case RewardUtils.C_BONUS_SPEED_UP:
                            // −1 asks the PowerUpGroup for a random power-up, and its id is stored
                            // so the reward names a concrete power-up.
                            if (rewardId == -1)
                            {
                                PowerUpGroup powerUpGroup1 = GameData.getInstance().getPowerUpGroup();
                                PowerUpData level = powerUpGroup1.getRandomPowerUp();

                                results.Add(new RewardOfChest()
                                {
                                    chestType = pChestType,
                                    rewardType = rewardType,
                                    rewardAmount = amount,
                                    rewardId = level.getId()
                                });
                            }
                            else
                            {
                                results.Add(new RewardOfChest()
                                {
                                    chestType = pChestType,
                                    rewardType = rewardType,
                                    rewardAmount = amount,
                                    rewardId = rewardId
                                });
                            }
                            break;
                        case RewardUtils.C_BONUS_GEM:
                        case RewardUtils.C_BONUS_GOLD_OFF:
                        case RewardUtils.C_BONUS_CRYSTAL:
                            // Currency rewards need only type and amount; the configured id is
                            // copied unchanged.
                            results.Add(new RewardOfChest()
                            {
                                chestType = pChestType,
                                rewardType = rewardType,
                                rewardAmount = amount,
                                rewardId = rewardId
                            });
                            break;
                        case RewardUtils.C_BONUS_ITEM:
                            if (rewardId == -1)
                            {
                                // A random item from a random unlocked hero, using getRandomItem's
                                // defaults.
                                ItemAtt itemReward = getRandomItem();
                                results.Add(new RewardOfChest()
                                {
                                    chestType = pChestType,
                                    rewardType = rewardType,
                                    rewardAmount = amount,
                                    rewardId = itemReward.id
                                });
                            }
                            else
                            {
                                results.Add(new RewardOfChest()
                                {
                                    chestType = pChestType,
                                    rewardType = rewardType,
                                    rewardAmount = amount,
                                    rewardId = rewardId
                                });
                            }
                            break;

                    }

                   

				}
			}

            return results;
        }

        /// <summary>
        /// Cost of upgrading from pLevel, where pCostCoeffience is a percent growth factor. The
        /// base cost is multiplied by pCostCoeffience^(pLevel−1) and divided by 100^(pLevel−1). It
        /// is also multiplied by pMilestoneCostModifier when pLevel+1 is a multiple of
        /// pLevelPerMilestone. For example, base 100, coefficient 110 and level 3 with no milestone
        /// give 100 · 12100 / 10000 = 121. pLevelPerMilestone must be non-zero because it is a
        /// modulo divisor.
        /// </summary>
        public static BigNumberAlpha calcCostToUpgrade(int pLevel, BigNumberAlpha pBaseCost, int pCostCoeffience, int pLevelPerMilestone, int pMilestoneCostModifier)
        {
            BigNumberAlpha modifier = BigNumberAlpha.Create((pLevel + 1) % pLevelPerMilestone == 0 ? pMilestoneCostModifier : 1);
            BigNumberAlpha coeff = BigNumberAlpha.Create(pCostCoeffience).Pow(pLevel - 1);
            
            var result = (((pBaseCost * modifier) * coeff) / BigNumberAlpha.OneHundred.Pow(pLevel - 1));

            return result;
        }

        /// <summary>
        /// Value of a stat at pLevel. It grows 50% per level for heroes and 30% for others: 150 or
        /// 130 to the power pLevel−1, over 100 to the same power. On top of that it is multiplied
        /// by the milestone bonus raised to the number of milestones passed, and by a rank factor.
        /// </summary>
        public static BigNumberAlpha calcProgressValue(CharacterData pCharacterData, int pLevel, BigNumberAlpha pBaseValue)
        {
            float rarityBonus = 1;
            int rank = pCharacterData.getCurrentRank();
            // Rank 2 gives a factor of 1.5 and rank 3 gives 2.25; rank 1 or lower keeps 1.
            if (rank > 1)
            {
                rarityBonus = MathUtils.pow(1.5f, rank - 1);
            }
            
            float mCoeff = pCharacterData.getMileStoneBonus();
            int mStep = pCharacterData.getStepPerMilestone();
            // Heroes count milestones as pLevel / getStepPerMilestone, using integer division, so
            // the step must be non-zero. Other characters map the level to wave (level−1)·10 and
            // pass it to calcWorldStep, so levels 1–21 give 0 and level 22 (wave 210, stage 21)
            // gives 1. A bonus of exactly 1 skips the power.
            BigNumberAlpha mPower = mCoeff == 1 ? BigNumberAlpha.One : BigNumberAlpha.Create(mCoeff).Pow(pCharacterData.isHero() ? pLevel / mStep : calcWorldStep((pLevel - 1) * 10));
            BigNumberAlpha baseCoeff = BigNumberAlpha.One;
            BigNumberAlpha coeffa = BigNumberAlpha.Create(pCharacterData.isHero() ? 150 : 130);
            baseCoeff = ((pBaseValue * coeffa.Pow(pLevel - 1)) * mPower) / BigNumberAlpha.OneHundred.Pow(pLevel - 1);

            if (rarityBonus != 1)
            {
                baseCoeff *= rarityBonus;
            }

            return baseCoeff;
        }

        /// <summary>
        /// True once the collectable characters include at least one normal, one rare and one epic
        /// hero. The loop returns as soon as all three have been seen, and an empty list gives
        /// false.
        /// </summary>
        public static bool hasEnoughHeroes()
        {
            bool hasEpic = false;
            bool hasRare = false;
            bool hasNormal = false;

            AlliesGroup alliesGroup = GameData.getInstance().getAlliesGroup();
            List<CharacterData> collectableCharacters = alliesGroup.getCollectableCharacters();
            foreach (var character in collectableCharacters)
            {
                if (!hasEpic && character.getRarity() == Const.EPIC_HERO)
                {
                    hasEpic = true;
                }
                if (!hasRare && character.getRarity() == Const.RARE_HERO)
                {
                    hasRare = true;
                }
                if (!hasNormal && character.getRarity() == Const.NORMAL_HERO)
                {
                    hasNormal = true;
                }
                if (hasEpic && hasRare && hasNormal)
                {
                    return true;
                }
            }

            return hasEpic && hasRare && hasNormal;
        }

        /// <summary>
        /// Converts the current wave to its stage (ten waves per stage) before comparing it with
        /// pMinStage.
        /// </summary>
        public static bool checkReachStage(int pMinStage)
        {
			int waveNumber = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            int stage = LogicGeneral.calcStage(waveNumber);

            return stage >= pMinStage;
        }

        /// <summary>
        /// Compares the raw wave number, with no stage conversion.
        /// </summary>
        public static bool checkReachWave(int pMinWave)
        {
            int waveNumber = GameData.getInstance().getGamePlayGroup().getCurrentWave();
           return waveNumber >= pMinWave;
        }

        /// <summary>
        /// True if any collectable character has the given rarity; an empty list gives false.
        /// </summary>
        public static bool hasHero(int pRarity)
        {
            AlliesGroup alliesGroup = GameData.getInstance().getAlliesGroup();
            List<CharacterData> collectableCharacters = alliesGroup.getCollectableCharacters();
            foreach (CharacterData character in collectableCharacters)
            {
                if (character.getRarity() == pRarity)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The daily gift is available once the player reaches the check-in stage, or after at
        /// least one reset at any stage.
        /// </summary>
        public static bool checkDailyGiftCondition()
        {
            
            if (checkReachStage(GameConstants.MIN_STAGE_TO_SHOW_CHECKIN) || GameData.getInstance().getGamePlayGroup().getResetTimes() > 0)
            {
                return true;
            }

            return false;
        }

        public static int calcStage(int pWave)
        {
            // Wave start from 1
            // ex: 1 -> 10 belong to Stage 1, ex: Wave = 10 => stage (10 - 1) / 10 + 1  = 1
            // ex: 11 -> 20 belong to Stage 2, ex: Wave = 20 => stage (20 - 1) / 10 + 1  = 2
            int result = (pWave - 1) / 10;
            // C# integer division truncates toward zero, so waves from −8 up to 10 already give 0.
            // Lower waves go negative and are clamped to 0, so every wave up to 10, including zero
            // and negatives, is stage 1.
            if (result < 0)
            {
                result = 0;
            }

            return result + 1;
        }

        /// <summary>
        /// Rune points earned by a reset at pResetWave. Up to stage 30 the result is 5 per stage
        /// (stage 30 gives 150), and pBonusPercentage is not applied. Beyond stage 30, epicStage =
        /// (stage − 30)/30 and the points are 400·epicStage^1.25 + 150, raised by the bonus
        /// percent. For example, stage 60 gives epicStage 1 and 550 points, or 605 with a 10%
        /// bonus. Both branches give 150 at stage 30.
        /// </summary>
        public static float calcRunePoint(int pResetWave, float pBonusPercentage = 0)
        {
            int stage = LogicGeneral.calcStage(pResetWave);
            float epicStage = (stage - 30) *1f/ 30;
            if(epicStage > 0)
            {
                float bonus = 400 * MathUtils.pow(epicStage, 1.25f) + 150;
                return LogicGeneral.calcBonusValue(bonus, pBonusPercentage, true);
            }
            return stage * 5;
        }

        /// <summary>
        /// Draws the rune power for a rerolled artifact. With no power yet, it is random between
        /// half of pCostBuyOrUpgrade and all of it. Otherwise MathUtils.random is called with 1.5·p
        /// and p + √p, in that order; for example, p = 100 gives the bounds 150 and 110.
        /// </summary>
        public static float calcArtifactRunePower(float pCurrentPower, float pCostBuyOrUpgrade)
        {
            if (pCurrentPower <= 0)
            {
                return MathUtils.random(pCostBuyOrUpgrade / 2, pCostBuyOrUpgrade); // the first time user reroll from OR it self
            }

            return MathUtils.random(1.5f * pCurrentPower, pCurrentPower + MathUtils.pow(pCurrentPower , 0.5f));
        }

        /// <summary>
        /// Ceiling for unlock costs and the last-resort upgrade cost. calcArtifactUpgradeCost also
        /// passes it to calcArtifactRunePower as the purchase cost.
        /// </summary>
        public static float getMaxArtifactUnlockCost()
        {
            return 16000f; 
        }

        public static float calcArtifactUnlockCost(float pTotalArtifact)
        {
            // Grows 1.5× per owned artifact: 0 gives 200, 1 gives 250 and 12 gives about 13075. At
            // 13 the formula gives about 19560, the first count capped at 16000. A count that
            // overflows to infinity also fails the > test and gets the cap.
            float cost =  100 + 100* MathUtils.pow(1.5f, pTotalArtifact);
            if (cost <= 0 || cost > getMaxArtifactUnlockCost())
            {
                cost = getMaxArtifactUnlockCost();
            }
            return cost;
        }

        /// <summary>
        /// Upgrade cost from the artifact's base power, growing by 1.5 past 5000. A non-positive
        /// result, from zero or negative base power, is retried with a freshly rolled power between
        /// 8000 and 16000, so this fallback differs from call to call. If that is still not
        /// positive, the unlock cap is used.
        /// </summary>
        public static float calcArtifactUpgradeCost(ArtifactData pArtifact)
        {
            float cost = calcArtifactUpgradeCost(pArtifact.getBasePower(), 1.5f, 5000);
            if (cost <= 0)
            {
                cost = calcArtifactUpgradeCost(LogicGeneral.calcArtifactRunePower(0, LogicGeneral.getMaxArtifactUnlockCost()), 1.5f, 5000);
            }
            if (cost <= 0)
            {
                cost = LogicGeneral.getMaxArtifactUnlockCost();
            }
            return cost;
        }

        /// <summary>
        /// Half the rune power up to pEm. Beyond pEm, that half is multiplied by pCoeff^((p −
        /// pEm)/pEm). With 1.5 and 5000, power 4000 costs 2000, 5000 costs 2500, and 10000 costs
        /// 10000 · 1.5 · 0.5 = 7500. Both branches give the same cost at pEm.
        /// </summary>
        private static float calcArtifactUpgradeCost(float pRunePower, float pCoeff, int pEm)
        {
           
            if (pRunePower > pEm) {
                return pRunePower * MathUtils.pow(pCoeff, (pRunePower - pEm) / pEm) * 0.5f;
            }
            return pRunePower * 0.5f;
        }

        /// <summary>
        /// Builds a new artifact with id 0, rolls its base power from the source artifact's power
        /// and upgrade cost, then allocates its bonuses. The source artifact is only read.
        /// </summary>
        public static ArtifactData calcRerollArtifact(ArtifactData pFromArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReRoll)
        {
            var artifactData = new ArtifactData(0, pArtifactGroup);
            artifactData.setBasePower(calcArtifactRunePower(pFromArtifact.getBasePower(), pFromArtifact.getUpgradeCost()));
            calcArtifactBonus(artifactData, pArtifactGroup, pFirstTimeReRoll);
            return artifactData;
		}

        /// <summary>
        /// Chooses which shared bonus entries an artifact feeds and splits its base power between
        /// them. The group's entries accumulate allocations from all artifacts, so the method
        /// snapshots each chosen entry's allocation, lets fillPowerPoint absorb power, and stores
        /// on the artifact only the increase this call caused. At least two entries must be chosen,
        /// because indexes 0 and 1 of powerFill are written unconditionally.
        /// </summary>
        public static void calcArtifactBonus(ArtifactData pArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReroll = false)
        {
            //reset artifact info
            pArtifact.resetAllAtt();

            //update artifact base
            pArtifactGroup.updateBonusInfo();

            List<ArtifactBonus> items = new List<ArtifactBonus>();
            var allArtifactBonus = pArtifactGroup.getBonusInfoList();
            // A first reroll limits the choice to the hero ATK and HP bonuses, in the group's list
            // order, without the limit and visibility checks applied in the other branch.
            if (pFirstTimeReroll)
            {
                foreach (var artifactBonus in allArtifactBonus)
                {
                    if (artifactBonus.getId() == ArtifactBonusHelper.ArtifactBonusID.ATK_HERO || artifactBonus.getId() == ArtifactBonusHelper.ArtifactBonusID.HP_HERO)
                    {
                        items.Add(artifactBonus);
                    }
                }
            }
            else
            {
                List<ArtifactBonus> allMayFindArtifact = new List<ArtifactBonus>();
                List<ArtifactBonus> allMayFindPrimary = new List<ArtifactBonus>();

                //clone info
                foreach (var artifactBonus in allArtifactBonus)
                {
                    // Only entries still below their limit and visible can be drawn. Primaries are
                    // tracked separately so that the first pick is always a primary.
                    if (!artifactBonus.isLimitReached() && artifactBonus.isVisible())
                    {
                        allMayFindArtifact.Add(artifactBonus);
                        if (artifactBonus.isPrimary())
                        {
                            allMayFindPrimary.Add(artifactBonus);
                        }
                    }
                }

                int totalBonusNeed = 2;

                //first one is always a primary bonus
                ArtifactBonus chosenBonus = allMayFindPrimary.random();
                items.Add(chosenBonus);
                allMayFindPrimary.Remove(chosenBonus);
                allMayFindArtifact.Remove(chosenBonus);

                // Draws until two entries are held. Each pick is removed from the pool, so the
                // same bonus is never chosen twice.
                while (items.Count < totalBonusNeed) {
                    chosenBonus = allMayFindArtifact.random();
                    items.Add(chosenBonus);
                    allMayFindArtifact.Remove(chosenBonus);
                }
                // After the shuffle, either chosen entry can sit at index 0 and so receive the 60%
                // share below.
                items.shuffle();
            }

		    // Each chosen entry's allocation before this artifact fills it, used at the end to
		    // isolate this artifact's contribution.
		    float[] oldAllocs = new float[items.Count];
            for (int i = 0; i < oldAllocs.Length; i++)
            {
                oldAllocs[i] = items[i].getCurrentAlloc();
            }

            float power = pArtifact.getBasePower();

            // For example, base power 1000 starts as 600 for entry 0 and 400 for entry 1.
            float articleAboutHero = power * 60 / 100; //60% of power article about hero ATK or HP
            float articleForOtherPower = power - articleAboutHero; //the rest for the other bonus
            float[] powerFill = new float[items.Count];
            powerFill[0] = articleAboutHero;
            powerFill[1] = articleForOtherPower;
            int unfillArtifact = items.Count;
            // Each pass offers every entry its current target. fillPowerPoint returns what it
            // could not take, and the target drops by that remainder. The remainder is split
            // evenly among the other entries not yet at their limit, and the last of them also
            // receives any rounding residue. unfillArtifact falls by one whenever an entry reports
            // no remainder or has nowhere to pass it. The loop therefore ends after items.Count
            // such events in total, not necessarily one per entry.
            while (unfillArtifact > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    float remain = items[i].fillPowerPoint(powerFill[i]);
                     powerFill[i] = powerFill[i] - remain;
                    if (remain.CompareTo(0f) > 0 ) {
                        int other = 0;
                        for (int j = 0; j < items.Count; j++)
                        {
                            if (j != i && !items[j].isLimitReached())
                            {
                                other++;
                            }
                        }
                        if (other <= 0)
                        {
                            unfillArtifact--;
                        }
                        else
                        {
                            // For example, a remainder of 90 with three other open entries adds 30
                            // to each. b tracks the last of them, so any float leftover from the
                            // repeated subtraction is added there.
                            float powerLack = remain / other;
                            int b = -1;
                            for (int j = 0; j < items.Count; j++)
                            {
                                if (j != i && !items[j].isLimitReached())
                                {
                                    b = j;
                                    powerFill[j] = powerFill[j] + powerLack;
                                    remain = remain - powerLack;
                                }
                            }
                            if(b >= 0 ) {
                                powerFill[b] = powerFill[b] + remain;
                            }
                        }
                    }
                    else
                    {
                        unfillArtifact--;
                    }
                }
            }

            // Clears the artifact again before writing the final attributes, dropping anything set
            // earlier.
            pArtifact.resetAllAtt();

            for (int i = 0; i < items.Count; i++)
            {
                int infoId = items[i].getId();
                // Only the positive change in each shared entry's allocation is recorded, so power
                // that other artifacts already put in the entry is not counted twice.
                float allocV = items[i].getCurrentAlloc() - oldAllocs[i];
                if (allocV > 0)
                {
                    pArtifact.setAttribute(infoId, allocV);
                }
            }

            // The artifact is labelled with the bonus at index 0, the one given the 60% share, and
            // then persisted; finally the group recomputes its totals with the new allocation.
            pArtifact.setInfoId(items[0].getId());
            pArtifact.save();
            pArtifactGroup.updateBonusInfo();

        }
        /// <summary>
        /// Shortens an integer string. The fraction after the first '.' is dropped, at most maxNum
        /// leading digits are kept with a point after the first group, and a suffix marks the
        /// magnitude. For example, 1234567 has length 7 and firstIndex (7−1)%3+1 = 1, giving 1 + .
        /// + 23 + M = 1.23M. 123456 gives 123K because its first group already fills maxNum.
        /// Strings of three or fewer digits come back unchanged.
        /// </summary>
        public static string formatUnit(string pValue, int maxNum = 3)
        {
            string[] split = pValue.Split('.');
            pValue = split[0];

            int length = pValue.Length;

            if (length <= 3)
            {
                return pValue;
            }

            int firstIndex = (length - 1) % 3 + 1;
            string first = pValue.Substring(0, firstIndex);

            // maxNum must not exceed the string length, or Substring would read past the end. With
            // the default of 3 and at least four digits, it stays in range.
            if (firstIndex < maxNum)
            {
                string second = pValue.Substring(firstIndex, maxNum - firstIndex);
                mNumberBuilder.Clear().Append(first).Append(".").Append(second);
            }
            else
            {
                mNumberBuilder.Clear().Append(first);
            }

            
            // Beyond 15 digits the suffix is a repeated letter. Each 3 extra digits advance the
            // letter from A to Z, and every 78 digits (26 letters × 3) add another repetition.
            // Length 16 gives AA, 19 gives BB, 91 gives ZZ and 94 gives AAA, matching
            // CreateUnit_AA (10^15) and createBig_bb (10^18).
            if (length > 15)
            {
                int multi = (length - 16) / (25 * 3 + 3) + 2;
                int index = ((length - 16) / 3) % 26; //0 - A,... 25 - Z
                char c = (char)(65 + index); //65 : A current position
                for (int i = 0; i < multi; i++)
                {
                    mNumberBuilder.Append(c);
                }
            }
            else if (length > 12)
            {
                mNumberBuilder.Append("T");
            }
            else if (length > 9)
            {
                mNumberBuilder.Append("B");
            }
            else if (length > 6)
            {
                mNumberBuilder.Append("M");
            }
            else if (length > 3)
            {
                mNumberBuilder.Append("K");
            }
            return mNumberBuilder.ToString();
        }

        /// <summary>
        /// Inverse of formatUnit. Digits are collected, skipping the first '.', up to the first
        /// other character, and the rest is the suffix. K, M, B and T in either case add 3, 6, 9 or
        /// 12 zeros. Longer suffixes use the first letter's alphabet position i and add
        /// (length−2)·78 + 15 + 3i zeros. For example, 1.23AA gives 123 followed by 13 zeros
        /// (1.23·10^15), and 1.5K gives 1500.
        /// </summary>
        public static BigNumberAlpha toNumber(string pFormatValue)
        {
            var dotIndex = pFormatValue.IndexOf(".");
            System.Text.StringBuilder tmp = new System.Text.StringBuilder();
            string append = string.Empty;
            int length = pFormatValue.Length;
            for (int i = 0; i < length; i++)
            {
                string c = pFormatValue[i].ToString();
                int check = 0;
                if (int.TryParse(c, out check))
                {
                    tmp.Append(c);
                }
                else if(i!=dotIndex)
                {
                    append = pFormatValue.Substring(i);
                    break;
                }
            }

            int appendLength = append.Length;
            if (appendLength > 0)
            {
                int multi = 0;
                if (appendLength == 1)
                {
                    if (append == "k" || append == "K")
                    {
                        multi = 3;
                    }
                    else if (append == "m" || append == "M")
                    {
                        multi = 6;
                    }
                    else if (append == "b" || append == "B")
                    {
                        multi = 9;
                    }
                    else if (append == "t" || append == "T")
                    {
                        multi = 12;
                    }
                }
                else
                {
                    // Only the first letter is read, so the suffix length alone sets the
                    // repetition count, mirroring formatUnit's (length−16)/78 + 2.
                    int index = append[0].ToString().ToUpper()[0] - 65;
                    multi = (appendLength - 2) * 78 + 15 + index * 3;
                }
                // Subtracts the digits after the dot, one zero each. This works because every
                // character before the dot is a digit, so dotIndex is also the dot's position in
                // tmp. An unknown single-letter suffix leaves multi at 0, the subtraction makes it
                // non-positive and no zeros are added, so 1.5X parses as 15.
                multi = dotIndex > 0 ? multi - tmp.ToString().Substring(dotIndex).Length : multi;

                for (int i = 0; i < multi; i++)
                {
                    tmp.Append(0);
                }
            }
            return new BigNumberAlpha(tmp.ToString());
        }


        /// <summary>
        /// Outline colour for a rarity; any rarity other than normal, rare or epic gets white.
        /// </summary>
        public static Color getRarityColorOutline(int pRarity){
			if (pRarity == Const.NORMAL_HERO)
			{
				return Utils.hexToColor("035b9a");
			}
			if (pRarity == Const.RARE_HERO)
			{
				return Utils.hexToColor("810096");
			}
			if (pRarity == Const.EPIC_HERO)
			{
				return Utils.hexToColor("974000");
			}
			return Color.white;
		}

		/// <summary>
		/// Fill colour for a rarity, paired with getRarityColorOutline; unknown rarities get white.
		/// </summary>
		public static Color getRarityColor(int pRarity)
		{
			if (pRarity == Const.NORMAL_HERO)
			{
				return Utils.hexToColor("57d2ff");
			}
			if (pRarity == Const.RARE_HERO)
			{
				return Utils.hexToColor("ec6cff");
			}
			if (pRarity == Const.EPIC_HERO)
			{
				return Utils.hexToColor("f6c547");
			}
			return Color.white;
		}

        /// <summary>
        /// Display label for a rarity, with NONE for any other value.
        /// </summary>
        public static string getRarityName(int pRarity)
        {
            if (pRarity == Const.NORMAL_HERO)
            {
                return "NORMAL";
            }            
            if (pRarity == Const.RARE_HERO)
            {
                return "RARE";
            }            
            if (pRarity == Const.EPIC_HERO)
            {
                return "EPIC";
            }

            return "NONE";
        }

        /// <summary>
        /// pPercentage is in percent: 250 at 20 gives 50.
        /// </summary>
        public static float calcPercentage(float pCurrentValue, float pPercentage)
        {
            return (pCurrentValue * pPercentage) / 100;
        }

        /// <summary>
        /// The same percent calculation in BigNumberAlpha, dividing by 100 last.
        /// </summary>
        public static BigNumberAlpha calcPercentage(BigNumberAlpha pCurrentValue, BigNumberAlpha pPercentage)
        {
            return (pCurrentValue * pPercentage) / 100f;
        }

        /// <summary>
        /// 0% returns a newly constructed BigNumberAlpha and 100% returns pCurrentValue itself; any
        /// other percentage goes through the BigNumberAlpha overload.
        /// </summary>
        public static BigNumberAlpha calcPercentage(BigNumberAlpha pCurrentValue, float pPercentage)
        {
            if(pPercentage == 0)
            {
                return new BigNumberAlpha();
            }
            BigNumberAlpha returnVal = pCurrentValue;
            if (pPercentage != 100)
            {
                returnVal = calcPercentage(pCurrentValue, BigNumberAlpha.Create(pPercentage));
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the start waves of the previous, current and next stage as floats in a Vector3.
        /// The division is integer before floorToInt sees it. For example, wave 25 gives stage
        /// index 2 and (11, 21, 31), and wave 5 gives (1, 1, 11) because the previous start is
        /// clamped to 1.
        /// </summary>
        public static Vector3 calcStartWaveStage(int currentWave)
        {   
            int step = 10; // 10 wave 
            int stage = MathUtils.floorToInt((currentWave - 1) / step);
            if (stage < 0)
            {
                stage = 0;
            }
            
            int start = stage * step + 1;
            int previous = start - step;
            int next = start + step;

            if(previous < 1)
            {
                previous = 1;
            }
            return new Vector3(previous, start, next);
        }

        /// <summary>
        /// Fraction of the stage reached, counting the current wave as done: wave 25 with starts 21
        /// and 31 gives 5/10 = 0.5, and the last wave, 30, gives 1. Equal start values divide by
        /// zero in float and give infinity or NaN.
        /// </summary>
        public static float calcStageProgress(int pCurrentWave, int pStartWaveOfCurrentStage, int pStartWaveOfNextStage)
        {
            float curValue = pCurrentWave - pStartWaveOfCurrentStage + 1;
            float maxValue = pStartWaveOfNextStage - pStartWaveOfCurrentStage;

            return curValue/maxValue;
        }

        /// <summary>
        /// The boss wave is the last wave of a stage, one before the next stage starts, for example
        /// 30 when the next stage begins at 31.
        /// </summary>
        public static bool isBossWave(int pCurrentWave, int pStartWaveOfNextStage)
        {
            return pCurrentWave == pStartWaveOfNextStage - 1;
        }

        /// <summary>
        /// Estimates the gold earned while offline by simulating waves against the equipped team. A
        /// positive pSpecSeconds is used as is; otherwise the stored offline time is used, capped
        /// at the maximum. Returns null when no time is available. pSpecWave overrides the starting
        /// wave, and random is passed on to the wave generator.
        /// </summary>
        public static BigNumberAlpha calcOfflineGold(long pSpecSeconds = -1, int pSpecWave = -1, bool random = true)
        {
           GameData gameData = GameData.getInstance();
            GamePlayGroup mGamePlayGroup = gameData.getGamePlayGroup();

            long offSec = 0;
            if (pSpecSeconds > 0)
            {
                offSec = pSpecSeconds;
            }
            else
            {
                offSec = mGamePlayGroup.getOfflineSeconds();
                long maxOff = mGamePlayGroup.getMaxOfflineSeconds();
                if (offSec > maxOff)
                {
                    offSec = maxOff;
                }
            }
            
            int currentWave =  pSpecWave < 0 ? mGamePlayGroup.getCurrentWave() : pSpecWave;
            if (offSec <= 0)
            {
                return null;
            }
            BigNumberAlpha alliesPower = new BigNumberAlpha();
            BigNumberAlpha alliesDps = new BigNumberAlpha();
            List<CharacterData> equippedAllies = new List<CharacterData>();
            AlliesGroup alliesGroup = gameData.getAlliesGroup();
            // Equipped ids that no longer resolve to a unit are skipped.
            IntArrayString allies = gameData.getGamePlayGroup().getEquippedAllies();
            for (int i = 0; i < allies.getTotalValues(); i++)
            {
                var hero = alliesGroup.getUnitById(allies.getValueAt(i));
                if (hero != null)
                {
                    equippedAllies.Add(hero);
                }
            }
            // alliesPower is the team's summed dps plus summed hp; alliesDps is the summed dps
            // alone.
            calcAlliesPower(equippedAllies, out alliesDps, out alliesPower);

            BigNumberAlpha enemiesPowerSec = new BigNumberAlpha();
			BigNumberAlpha enemiesAtkSec = new BigNumberAlpha();
			BigNumberAlpha enemiesHp = new BigNumberAlpha();
			BigNumberAlpha enemiesGoldSec = new BigNumberAlpha();
            BigNumberAlpha result = new BigNumberAlpha();

            BigNumberAlpha offlineSeconds = new BigNumberAlpha(offSec);
            
            // Each iteration is one wave. The out arguments bind by position, so enemiesPowerSec
            // receives the wave's summed hp and enemiesHp receives its summed dps + hp. A wave the
            // team outpowers is credited its full bounty, costs enemiesPowerSec / alliesDps + 25
            // seconds, and the loop moves on. The first wave the team cannot outpower pays gold at
            // its rate for all remaining time and ends the loop.
            do
            {
                calcEnemiesPower(gameData, currentWave, out enemiesAtkSec, out enemiesPowerSec, out enemiesHp, out enemiesGoldSec, random);
               
                if (alliesPower.CompareTo(enemiesHp) > 0)
                {
                    result.Add(enemiesGoldSec);
                    // For example, with 100 seconds and each wave costing 30, four waves are
                    // credited (100 → 70 → 40 → 10 → −20). The last wave is credited in full even
                    // though less time remained than it costs.
                    offlineSeconds = offlineSeconds - enemiesPowerSec / alliesDps - 25f;
                    currentWave++;
                }
                else
                {
                    
                    BigNumberAlpha timeDie1 = enemiesPowerSec / alliesDps;
                    BigNumberAlpha timeDie2 = enemiesHp / alliesPower;
                    // The wave's bounty is paid once per (slower of the two kill-time estimates +
                    // 25 s) over the seconds left. For example, 60 s left, bounty 100 and kill
                    // time 5 s give 60 · 100 / 30 = 200.
                    BigNumberAlpha offGold = (offlineSeconds * enemiesGoldSec) / (BigNumberAlpha.Max(timeDie1, timeDie2) + 25f);
                    result.Add(offGold);
                    offlineSeconds = new BigNumberAlpha();
                }

                
            } while (offlineSeconds.CompareTo(0) > 0);
        
            //artifact bonus
        	BigNumberAlpha aBonus = LogicGeneral.calcBonusValue(result, gameData.getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO, ArtifactBonusHelper.ArtifactBonusID.BONUS_OFF );
			// Operator precedence makes this (0.75 · silo level > 0) ? 2 : 1, so any positive silo
			// level doubles the artifact-boosted total.
			int bMul = 0.75f * gameData.getGamePlayGroup().getSiloLevel() > 0 ? 2 : 1;
			return aBonus * bMul;
        }

		/// <summary>
		/// Sums each enemy's strongest attack damage, hp, bounty and power over the wave, where
		/// power is damage divided by getAttackSpeed(0), plus hp. The first enemy assigns instead
		/// of adding, so the initial value survives only for a wave with no enemies, and then all
		/// four outs hold it.
		/// </summary>
		private static void calcEnemiesPower(GameData pGameData, int pCurrentWave, out BigNumberAlpha pWaveAtk, out BigNumberAlpha pWaveHp, out BigNumberAlpha pWavePower, out BigNumberAlpha pWaveGold, bool random = true)
		{
			int stage = calcStage(pCurrentWave); // get stage
			BigNumberAlpha stageNumber = BigNumberAlpha.Create(stage);
			WaveData waveData = pGameData.getEnemyWave(pCurrentWave, random);
			List<CharacterData> enemiesInWave = new List<CharacterData>();
			waveData.fillEnemies(enemiesInWave, pGameData.getEnemyGroup());
			pWaveAtk = pWaveHp = pWavePower = pWaveGold = new BigNumberAlpha();
			bool hasData = false;
			for (int i = 0; i < enemiesInWave.Count; i++)
			{
				CharacterData enemy = enemiesInWave[i];
				AttackData atk = enemy.getBiggestAttackData();
				BigNumberAlpha damage = atk.getDamage();
                BigNumberAlpha hp = enemy.getHp();
                BigNumberAlpha bounty = enemy.getBounty();
				BigNumberAlpha dps = damage / atk.getAttackSpeed(0);
				BigNumberAlpha power = dps + hp;
                pWaveAtk = hasData ? (pWaveAtk + damage) : damage;
                pWaveHp = hasData ? (pWaveHp + hp) : hp;
                pWaveGold = hasData ? (pWaveGold + bounty) : bounty;
                pWavePower = hasData ? (pWavePower + power) : power;

				hasData = true;
			}
		}

        /// <summary>
        /// Total bounty of every enemy in the wave, using the wave generator's default randomness.
        /// An empty wave returns a newly constructed BigNumberAlpha.
        /// </summary>
        public static BigNumberAlpha calcGoldOfWave(int wave)
        {
            BigNumberAlpha result = new BigNumberAlpha();
            int stage = calcStage(wave); // get stage
            BigNumberAlpha stageNumber = BigNumberAlpha.Create(stage);
            GameData d = GameData.getInstance();
            WaveData waveData = d.getEnemyWave(wave);
            List<CharacterData> enemiesInWave = new List<CharacterData>();
            waveData.fillEnemies(enemiesInWave, d.getEnemyGroup());
            string info = "";
            bool hasData = false;
            foreach (var enemy in enemiesInWave)
            {
                BigNumberAlpha bounty = enemy.getBounty();

                result = hasData ? (result + bounty) : bounty;
                hasData = true;
                info = info + enemy.getName() + ":" + enemy.getBounty().GetKKKString() + " ";
            }
            return result;
        }

        /// <summary>
        /// With no allies, both sums stay newly constructed and pAlliesPower is their sum.
        /// </summary>
        private static void calcAlliesPower(List<CharacterData> pEquippedAllies, out BigNumberAlpha pAlliesDps, out BigNumberAlpha pAlliesPower)
		{
			pAlliesDps = new BigNumberAlpha();
            bool hasData = false;
            BigNumberAlpha hp = new BigNumberAlpha();
            foreach (var t in pEquippedAllies)
			{
                BigNumberAlpha aHp = t.getHp();
                BigNumberAlpha dps = calcAlliesDps(t);
                if (hasData)
                {
                    hp = hp + aHp;
                    pAlliesDps = pAlliesDps + dps;
                }
                else
                {
                    hp = aHp;
                    pAlliesDps = dps;
                }
                hasData = true;
			}

			pAlliesPower = pAlliesDps + hp;
		}

		/// <summary>
		/// Effective damage per second of one character. The damage of its strongest attack is
		/// raised by hero-attack and melee-or-range attack bonuses from artifacts and items, scaled
		/// for crits, and divided by getAttackSpeed(0), which therefore acts as the time per
		/// attack.
		/// </summary>
		private static BigNumberAlpha calcAlliesDps(CharacterData pCharacter)
		{
			BuffData itemBonus = pCharacter.getItemBonus();
			BuffData artifactBonus = pCharacter.getArtifactBonus();
			AttackData ad = pCharacter.getBiggestAttackData();
			float attackSpeed = ad.getAttackSpeed(0);
			BigNumberAlpha damage = ad.getDamage();
			BigNumberAlpha newDmg = LogicGeneral.calcBonusValue(damage, artifactBonus, itemBonus, ArtifactBonusHelper.ArtifactBonusID.ATK_HERO , ad.isMelee() ? ArtifactBonusHelper.ArtifactBonusID.ATK_MELEE : ArtifactBonusHelper.ArtifactBonusID.ATK_RANGE);
			float critChance = pCharacter.getCritChance();
			// critDmg is a crit's damage in percent: twice the damage, raised by the crit damage
			// bonus, as AttackData.setDamage makes it. averageDmg then applies critChance% of the
			// extra (critDmg − 100)%.
			float critDmg = LogicGeneral.calcBonusValue(200, artifactBonus, itemBonus, ArtifactBonusHelper.ArtifactBonusID.CRITICAL_HITUP);
			// For example, critChance 20 and critDmg 250 give 1 + 20 · 150 / 10000 = 1.3 times the
			// damage.
			BigNumberAlpha averageDmg = newDmg * (1 + (critChance * (critDmg - 100) / 10000));
			BigNumberAlpha dps = averageDmg / attackSpeed;
			return dps;
		}

		/// <summary>
		/// Linear growth: base plus per-level value times stage, for example 10 + 2 · 5 = 20.
		/// </summary>
		private static BigNumberAlpha calcNextValue(BigNumberAlpha pBaseValue, BigNumberAlpha pValuePerLevel, BigNumberAlpha pStage)
		{
			return pBaseValue + pValuePerLevel * pStage;
		}

		/// <summary>
		/// Every unit type, boss and elite included, maps to a rate of 0.
		/// </summary>
		private static float calcItemDropRate(int pUnitType)
		{
			if (pUnitType == Const.BOSS_ENEMY_TYPE)
			{
				return 0;
			}
			if (pUnitType == Const.ELITE_ENEMY_TYPE)
			{
				return 0;
			}
            return 0;
		}

        /// <summary>
        /// Rolls a possible item drop from a defeated enemy. On success, a random unlocked
        /// character gets one craft piece of type MathUtils.random(0, 2). The result maps that
        /// character's id to (type, quantity) vectors, the same shape addItemsToCharacter returns.
        /// </summary>
        public static Dictionary<int, List<Vector2>> dropItem(GameCharacterController pFromCharacter)
        {
            var result = new Dictionary<int, List<Vector2>>();
            GameData gameData = GameData.getInstance();
            float dropRate = LogicGeneral.calcItemDropRate(pFromCharacter.getData().getUnitType());
            // dropRate is measured against a scale of 1000, as in dropCrystal.
            if (MathUtils.randomChance(dropRate, 1000f))
            {
                var charGet = getRandomCharacter(true, true);
                int type = MathUtils.random(0,2);
				int quantity = 1;
                charGet.collectItemCraft(type, quantity);

                if (result.ContainsKey(charGet.getId()))
                {
                    result[charGet.getId()].Add(new Vector2(type, quantity));
                }
                else
                {
                    result.Add(charGet.getId(), new List<Vector2>(){new Vector2(type, quantity)});
                }
            }
            return result;
        }

		/// <summary>
		/// x is the drop rate checked against 1000 and y is the crystal count: bosses (5, 10),
		/// elites (1, 5), others (0, 1).
		/// </summary>
		private static Vector2 calcCrystalDropRateAndQuantity(int pUnitType)
		{
			if (pUnitType == Const.BOSS_ENEMY_TYPE)
			{
				return new Vector2(5f, 10);
			}
			if (pUnitType == Const.ELITE_ENEMY_TYPE)
			{
				return new Vector2(1, 5);
			}
			return new Vector2(0, 1);
		}

		/// <summary>
		/// The artifact CRYSTAL_CHANCE bonus raises the base rate before the roll. A quantity of 0
		/// from the table means nothing is gifted, even on success.
		/// </summary>
		public static void dropCrystal(GameCharacterController pFromCharacter)
		{
			Vector2 result = calcCrystalDropRateAndQuantity(pFromCharacter.getData().getUnitType());
			float dropRate = calcBonusValue(result.x, GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO, ArtifactBonusHelper.ArtifactBonusID.CRYSTAL_CHANCE);
			if  (MathUtils.randomChance(dropRate, 1000f) )
			{
				int quantity = (int)result.y;
				if (quantity > 0)
				{
					GiftsManager.instance.giftCrystal(quantity, pFromCharacter.transform);
				}
			}
		}

		/// <summary>
		/// Writes an item's stats from its star and level, or from the overrides when they are
		/// non-negative. The main stat is star·level·100. The first sub stat gains getGainPerStar
		/// for each star above 1, and the second for each star above 5. Each sub stat is clamped to
		/// its getMaximum, and a negative value is replaced by that maximum. For example, star 7
		/// and level 3 give main 2100, sub1 6 gains and sub2 2 gains. All attributes and the base
		/// power are cleared first.
		/// </summary>
		public static void createItemAtt(ItemCraftInfo pInfo, ItemData pItem, int pSpecLevel = -1, int pSpecStar = -1)
		{

			GameData mGameData = GameData.getInstance();
			ItemAtt itemAtt = mGameData.getItemInfo(pInfo.getOwer(), pInfo.getItemType());
			ItemBonus mainBonus = mGameData.getItemBonus(itemAtt.mainAtt);
			ItemBonus sub1Bonus = mGameData.getItemBonus(itemAtt.subAtt1);
			ItemBonus sub2Bonus = mGameData.getItemBonus(itemAtt.subAtt2);

			int level = pSpecLevel < 0 ? pInfo.getLevel() : pSpecLevel;
			int star = pSpecStar < 0 ? pInfo.getStar() : pSpecStar;
			float mainValue = star * level * 100;
			float sub1Value = 0;
			if (star > 1)
			{
				sub1Value = (star - 1) * sub1Bonus.getGainPerStar();
			}
			if (sub1Value > sub1Bonus.getMaximum() || sub1Value < 0)
			{
				sub1Value = sub1Bonus.getMaximum();
			}
			float sub2Value = 0;
			if (star > 5)
			{
				sub2Value = (star - 5) * sub2Bonus.getGainPerStar();
			}
			if (sub2Value > sub2Bonus.getMaximum() || sub2Value < 0)
			{
				sub2Value = sub2Bonus.getMaximum();
			}
			pItem.resetAllAtt();
            pItem.setBasePower(0);
	        pItem.setAttribute(itemAtt.mainAtt, mainValue);
			pItem.setAttribute(itemAtt.subAtt1, sub1Value);
			pItem.setAttribute(itemAtt.subAtt2, sub2Value);
		}

		private static CharacterData calcCharacterReceivedItem(List<CharacterData> pCharList)
		{
			return pCharList.random();
		}

        /// <summary>
        /// Random character from the list selected by pStatus, filtered by rarity (−1 for any) and
        /// attack kind. With both flags set, every character passes. Range alone accepts characters
        /// with a ranged attack; melee alone accepts melee characters without a ranged attack. Both
        /// flags false, an unmatched status, or no match returns null.
        /// </summary>
        public static CharacterData getRandomCharacter(bool pIsMelee, bool pIsRange, int pRarity = -1, int pStatus = Const.STATUS_UNLOCKED)
        {
            List<CharacterData> chars = new List<CharacterData>();
			if (pStatus == Const.STATUS_ALL)
			{
                chars = GameData.getInstance().getAlliesGroup().getAllCharacters();
			}			
			else if (pStatus == Const.STATUS_COLLECTABLE)
			{
                chars = GameData.getInstance().getAlliesGroup().getCollectableCharacters();
            }
			else if (pStatus == Const.STATUS_UNLOCKED)
			{
                chars = GameData.getInstance().getAlliesGroup().getUnlockedCharacters();
			}
			else if (pStatus == Const.STATUS_TEAM)
			{
                chars = GameData.getInstance().getAlliesGroup().getTeamMambers();
			}
            List<int> mPossibleIndex = new List<int>();
			bool isMixed = pIsRange && pIsMelee;

			// Stores indexes rather than characters and then draws one uniformly; the backward
			// scan does not change the odds.
			for (int i = chars.Count - 1; i >= 0; i--)
			{
				CharacterData charData = chars[i];
				if (pRarity != -1 && charData.getRarity() != pRarity)
				{
					continue;
				}
				if (isMixed)
				{
                    mPossibleIndex.Add(i);
				}
				else if (pIsRange && charData.hasRangeAttack())
				{
					mPossibleIndex.Add(i);
				}
				else if (pIsMelee && charData.hasMeleeAttack() && !charData.hasRangeAttack())
				{
					mPossibleIndex.Add(i);
				}
			}

			if (mPossibleIndex.Count > 0)
			{
                // Random.Range excludes its upper bound, so every stored index is reachable.
                return chars[mPossibleIndex[UnityEngine.Random.Range(0, mPossibleIndex.Count)]];
			}
			return null;
        }

		/// <summary>
		/// Owner hero of an item: looks up the ItemAtt and returns the character whose id equals
		/// its heroID, or null if there is none. The item id must resolve, because itemAtt is read
		/// without a check.
		/// </summary>
		public static CharacterData getCharacter(int itemId)
		{
			GameData gameData = GameData.getInstance();
			AlliesGroup mAlliesGroup = gameData.getAlliesGroup();
			List<CharacterData> chars = GameData.getInstance().getAlliesGroup().getAllCharacters();
            ItemAtt itemAtt = gameData.getItemAtt(itemId);
			for (int i = 0; i < chars.Count; i++)
			{
                if (itemAtt.heroID == chars[i].getId())
                {
                    return chars[i];
                }
			}
            return null;
		}

		/// <summary>
		/// Applies the artifact and item bonuses for the given ids to a float. The first id alone
		/// decides the direction (BuffData.isIncrease) and whether the item bonus is added to the
		/// artifact bonus or applied after it. getAttribute receives the whole id list. Ids without
		/// an ItemBonus entry default to adding.
		/// </summary>
		public static float calcBonusValue(float pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds )
		{
            var id = pBonusIds[0];
			bool increase = BuffData.isIncrease(id);
			bool isAdd = true;
			ItemBonus itemBonus = GameData.getInstance().getItemBonus(id);
			if (itemBonus != null)
			{
				isAdd = itemBonus.isAddToBase();
			}
			return calcBonusValue(pOrignValue, pArtifact.getAttribute(pBonusIds), pItem.getAttribute(pBonusIds), isAdd, increase);
		}

        /// <summary>
        /// Adding versus compounding: base 100 with a 20% artifact bonus and a 10% item bonus gives
        /// 130 when added and 100 · 1.2 · 1.1 = 132 when compounded. As decreases, the same bonuses
        /// give 100/1.3 ≈ 76.9 and 100/1.2/1.1 ≈ 75.8.
        /// </summary>
        private static float calcBonusValue(float pOrignValue, float pArtifactBonus, float pItemBonus, bool pItemAddToBase, bool pIncrease)
        {
            if (pItemAddToBase)
            {
               return calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease);
            }
            else
            {
                return calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
            }
        }

        /// <summary>
        /// An increase multiplies by (1 + p/100); a decrease divides by it, so a reduction never
        /// reaches zero: 100 with a 100% decrease gives 50. A percentage of exactly 0 returns the
        /// value unchanged.
        /// </summary>
        public static float calcBonusValue(float pOrignValue, float pBonusPercentage, bool pIncrease)
        {
            if (pBonusPercentage != 0)
            {
                if (pIncrease)
                {
                    return pOrignValue * (1 + (pBonusPercentage / 100));
                }
                else
                {
                    return pOrignValue / (1 + (pBonusPercentage / 100));
                }
            }
            return pOrignValue;
        }

        /// <summary>
        /// BigNumberAlpha version of the float overload, with the same first-id rules.
        /// </summary>
        public static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds)
        {
            var id = pBonusIds[0];
            bool increase = BuffData.isIncrease(id);
            bool isAdd = true;
            ItemBonus itemBonus = GameData.getInstance().getItemBonus(id);
            if (itemBonus != null)
            {
                isAdd = itemBonus.isAddToBase();
            }
            return calcBonusValue(pOrignValue, pArtifact.getAttribute(pBonusIds), pItem.getAttribute(pBonusIds), isAdd, increase);
        }

        private static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, float pArtifactBonus, float pItemBonus, bool pItemAddToBase, bool pIncrease)
        {
            if (pItemAddToBase)
            {
                return calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease);
            }
            else
            {
                return calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
            }
        }

        /// <summary>
        /// Gives the same results as the float overload: v + v·p/100 for increases and v·100/(100 +
        /// p) for decreases.
        /// </summary>
        public static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, float pBonusPercentage, bool pIncrease)
        {
            if (pBonusPercentage != 0)
            {
                if (pIncrease)
                {
                    return pOrignValue + pOrignValue * pBonusPercentage / 100;
                }
                else
                {
                    return pOrignValue * 100.0f / (100 + pBonusPercentage);
                }
            }
            return pOrignValue;
        }

        /// <summary>
        /// Weighted draw over the roulette table. The summed rates are truncated to int, and a
        /// whole number in [0, total) is drawn. The first entry whose running total exceeds it
        /// wins; for example, rates 50, 30, 20 and a draw of 65 pick the second entry. A hero
        /// reward of a rarity the player has no collectable hero of triggers a fresh draw by
        /// recursion. An empty table gives total 0, Range(0, 0) returns 0, and the result is null.
        /// </summary>
        public static RouletteStaticData calRouletteReward()
        {
			GameData gdata = GameData.getInstance();
            RouletteStaticData reward = null;

            List<RouletteStaticData> rouletteArrays = gdata.getRoulettesData();
            float randomVal = 0;

            for(int i=0;i<rouletteArrays.Count;i++)
            {
                randomVal += rouletteArrays[i].rate;
            }

			// The int overload excludes the top, so with whole-number rates each entry wins with
			// probability rate/total.
			int rewardIndex = UnityEngine.Random.Range(0, (int)randomVal);
            float indexFilter = 0;
			for (int i = 0; i < rouletteArrays.Count; i++)
			{
				indexFilter += rouletteArrays[i].rate;
                if (indexFilter > rewardIndex)
                {
                    reward = rouletteArrays[i];
                    break;
                }
			}

            if(reward != null)
            {
                if (reward.rewardType == RouletteStaticData.C_BONUS_HERO_RARE)
                {
                    var hasHeroRare = LogicGeneral.hasHero(Const.RARE_HERO);

                    // Each retry is an independent draw over the whole table, and recursion ends
                    // only when a drawn reward is not blocked.
                    if(!hasHeroRare)
                    {
                        return calRouletteReward();
					}
                }

                if (reward.rewardType == RouletteStaticData.C_BONUS_HERO_EPIC)
                {
                    var hasHeroEpic = LogicGeneral.hasHero(Const.EPIC_HERO);
					if (!hasHeroEpic)
					{
                        return calRouletteReward();
                    }
                }

                if (reward.rewardType == RouletteStaticData.C_BONUS_HERO_NOMAL)
                {
                    var hasHeroNomal = LogicGeneral.hasHero(Const.NORMAL_HERO);
					if (!hasHeroNomal)
					{
                        return calRouletteReward();
					}
				}
            }
            
            return reward;
			
        }

        /// <summary>
        /// Builds the daily shop heroes. With 60% odds, one collectable hero within 5 cards of its
        /// next target is offered first, and its rarity is marked as covered. Then one random
        /// character is added for each of normal, rare and epic not yet covered, skipping any
        /// rarity with no candidate.
        /// </summary>
        public static List<CharacterData> calcDailyOffers()
		{
			List<CharacterData> bucket = new List<CharacterData>();
			List<CharacterData> mDailyCharacters = new List<CharacterData>();
			GameData gdata = GameData.getInstance();
            AlliesGroup alliesGroup = gdata.getAlliesGroup();
			bool hasNormal = false;
			bool hasRare = false;
			bool hasEpic = false;
			int randomEvolvingCharacter = UnityEngine.Random.Range(0, 100);
			if (randomEvolvingCharacter < 60)
			{
                var collectChars = alliesGroup.getCollectableCharacters();
                for (int i = 0; i < collectChars.Count; i++)
				{
                    var cardCollected = collectChars[i].getCardCollected();
                    var maxCard = collectChars[i].getNextTarget();
					// Accepts heroes at most four cards short of their next target; for example, 8
					// collected of 10 qualifies.
					if (maxCard - cardCollected < 5) //< 5 cards to evolve
					{                       
						bucket.Add(collectChars[i]);
					}

				}

				if (bucket.Count > 0)
				{
					CharacterData evolve = bucket[UnityEngine.Random.Range(0, bucket.Count)];
					if (evolve.getRarity() == Const.NORMAL_HERO)
					{
						hasNormal = true;
					}
					else if (evolve.getRarity() == Const.RARE_HERO)
					{
						hasRare = true;
					}
					else if (evolve.getRarity() == Const.EPIC_HERO)
					{
						hasEpic = true;
					}
					mDailyCharacters.Add(evolve);
				}
			}

			if (!hasNormal || !hasRare || !hasEpic)
			{
				if (!hasNormal)
				{
                    CharacterData normal = alliesGroup.getRandomCharacter(Const.NORMAL_HERO);
					if (normal != null)
					{
					    mDailyCharacters.Add(normal);
					}
				}
				if (!hasRare)
				{
					CharacterData rare = alliesGroup.getRandomCharacter(Const.RARE_HERO);

					if (rare != null)
					{
					    mDailyCharacters.Add(rare);
					}
				}
				if (!hasEpic)
				{
					CharacterData epic = alliesGroup.getRandomCharacter(Const.EPIC_HERO);
					if (epic != null)
					{
					    mDailyCharacters.Add(epic);
					}
				}
			}

		    return mDailyCharacters;
		}

        /// <summary>
        /// Sums per-level costs over levels from (inclusive) to to (exclusive). Level i costs base
        /// + step·i, with (25, 5), (100, 10) and (200, 25) for rarities 0, 1 and 2. For example,
        /// rarity 1 from 2 to 4 gives (100 + 20) + (100 + 30) = 250. Any other rarity, or from ≥
        /// to, gives 0.
        /// </summary>
        public static int calcDailyOfferCosts(int rarity, int from, int to)
        {
            int baseReturn = 0;
            int sumCostsPerLevel = 0;
            switch(rarity)
            {
                case 0:
                    {
                        baseReturn = 25;
                        sumCostsPerLevel = 5;
                    }
                    break;
                case 1:
                    {
                        baseReturn = 100;
                        sumCostsPerLevel = 10;
                    }
                    break;
                case 2:
                    {
                        baseReturn = 200;
                        sumCostsPerLevel = 25;
                    }
                    break;

            }
            int sum = 0;
            for(int i=from;i<to;i++)
            {
                sum = sum + baseReturn + sumCostsPerLevel * i;
            }

            return sum;
        }

        //A world is 20 stages
        //step calculation
        //stage 1 -> 20    STEP 0;
        //stage 21 -> 40   STEP 1;


        public static int calcWorldStep(int pCurrentWave)
        {
            // For example, wave 200 is stage 20 and step (20 − 1)/20 = 0, while wave 201 is stage
            // 21 and step 1.
            int stage = calcStage(pCurrentWave);
            int WAVE_PER_WORLD = 20;
            int step = (int)((stage - 1)  / WAVE_PER_WORLD);

            return step;
        }

        /// <summary>
        /// First stage of a world: world 0 starts at stage 1 and world 2 at stage 41. pCurrentStage
        /// is not read.
        /// </summary>
        public static int calcStartStageOfWorld(int pCurrentStage, int pCurrentWorld)
        {
            int WAVE_PER_WORLD = 20;
            return pCurrentWorld * WAVE_PER_WORLD + 1;
        }

        /*
         *
         *
         * RETURN dictionary of items
         * KEY => hero Id
         * VALUE : VECTOR2, X : ITEM TYPE, Y : QUANTIYT 
         * **/
        public static Dictionary<int, List<Vector2>> addItemsToCharacter(List<Vector2> pItemsData, int pStatus = Const.STATUS_UNLOCKED)
        {
            // Each input vector carries an item id in x and a quantity in y; as floats they stay
            // exact only up to 16,777,216. The owning hero, found by getCharacter, receives the
            // pieces under the item's type. The result groups (type, quantity) by hero id,
            // appending when a hero appears more than once. Every item must have an owner, since
            // charGet is used without a check.
            var result = new Dictionary<int, List<Vector2>>();
            foreach (Vector2 vect2 in pItemsData)
            {
                int itemId = (int)vect2.x;
                ItemAtt itemAtt = GameData.getInstance().getItemAtt(itemId);
                int quantity = (int)vect2.y;

                int weaponType = itemAtt.itemType;
                CharacterData charGet = getCharacter(itemId);

                charGet.collectItemCraft(weaponType, quantity);

                if (result.ContainsKey(charGet.getId()))
                {
                    result[charGet.getId()].Add(new Vector2(weaponType, quantity));
                }
                else
                {
                    result.Add(charGet.getId(), new List<Vector2>() { new Vector2(weaponType, quantity) });
                }
            }

            return result;
        }
        public static void addItemDirectly(CharacterData character, int pItemType, int pQuantity)
        {
				character.collectItemCraft(pItemType, pQuantity); 
        }

        /// <summary>
        /// Picks from the items of one random hero returned by getRandomHeroItems. −1 picks
        /// uniformly. Any other itemType is used as a position in that hero's item list, not
        /// matched against ItemAtt.itemType, so it must be below the list's count.
        /// </summary>
        public static ItemAtt getRandomItem(int itemType = -1, int pHeroStatus = Const.STATUS_UNLOCKED)
        {
			var itemList = getRandomHeroItems(pHeroStatus);

			if (itemType == -1)
			{
				return itemList[UnityEngine.Random.Range(0, itemList.Count)];
			}
			return itemList[itemType];
        }


        public static List<ItemAtt> getRandomHeroItems(int pHeroStatus)
        {
            var allItems = new Dictionary<int, List<ItemAtt>>();
			AlliesGroup mAlliesGroup = GameData.getInstance().getAlliesGroup();
			Dictionary<int, List<ItemAtt>> items = GameData.getInstance().getItemAtts();
            List<CharacterData> charas = new List<CharacterData>();
			// Starts at pHeroStatus and lowers the status value by one until a list is non-empty
			// or the value drops below STATUS_ALL. At least one of those lists must be non-empty
			// for the indexing below.
			while (charas.Count == 0 && pHeroStatus >= Const.STATUS_ALL)
			{
				charas = new List<CharacterData>();
					if (pHeroStatus == Const.STATUS_ALL)
					{
						charas = mAlliesGroup.getAllCharacters();
					}
					else if (pHeroStatus == Const.STATUS_COLLECTABLE)
					{
						charas = mAlliesGroup.getCollectableCharacters();
					}
					else if (pHeroStatus == Const.STATUS_UNLOCKED)
					{
						charas = mAlliesGroup.getUnlockedCharacters();
					}
					else if (pHeroStatus == Const.STATUS_TEAM)
					{
						charas = mAlliesGroup.getTeamMambers();
					}
				pHeroStatus--;
			}
            List<ItemAtt> tmp = new List<ItemAtt>();
            // Random.Range excludes its upper bound, so every character in the list is equally
            // likely.
            int charIndex = UnityEngine.Random.Range(0, charas.Count);
            CharacterData ownerChar = charas[charIndex];
                // Scans every item group for entries owned by the chosen hero; a hero with no
                // items yields an empty list.
                foreach (var itemAtt in items)
				{
                    foreach (var item in itemAtt.Value)
					{
						if (item.heroID == ownerChar.getId())
					    {
                            tmp.Add(item);
					    }
				    }
			}
            return tmp;
        }

		/// <summary>
		/// Applies one reward and returns what to display. pNoFX chooses between direct state
		/// changes and GiftsManager or popup animations, and fromMilestone sends runes to saveRune.
		/// With useLater, the state is left alone and only the returned RewardWillShow is filled.
		/// Random (−1) ids are resolved to concrete ones, so the second collectRewards overload can
		/// apply the same reward later. Unhandled types return the bare info.
		/// </summary>
		public static RewardWillShow collectRewards(int rewardType, float rewardAmount, int rewardId, bool pNoFX, Transform eggTransform = null, bool fromMilestone = false, bool useLater = false)
		{

			GameData gameData = GameData.getInstance();
			PowerUpGroup mPowerUpGroup = gameData.getPowerUpGroup();
			AlliesGroup mAlliesGroup = gameData.getAlliesGroup();
			CurrencyGroup mCurrencyGroup = gameData.getCurrencyGroup();
			GamePlayGroup mGamePlayGroup = gameData.getGamePlayGroup();
            RewardGroup mRewardGroup = gameData.getRewardGroup();
			RewardWillShow info = new RewardWillShow(rewardType, rewardAmount, rewardId);

            switch (rewardType)
			{
				case RewardUtils.C_BONUS_GOLD_OFF:
					info.preAmountStr = mCurrencyGroup.getCurrentGold();
                    // rewardAmount counts minutes of offline gold. The seconds go to
                    // calcOfflineGold as an explicit time, which skips the offline cap and starts
                    // at the current wave. The amount must come to at least one second, because
                    // calcOfflineGold returns null otherwise and goldOff is read below.
                    float totalSeconds = (rewardAmount * 60);
                    BigNumberAlpha goldOff = calcOfflineGold((int)totalSeconds);
                    if (!useLater)
                    {
                        if (!pNoFX)
                        {
                            GiftsManager.instance.giftGold(goldOff, eggTransform, false);
                        }
                        else
                        {
                            mCurrencyGroup.addGold(goldOff);
                        }
                    }
					// Stored as text because the deferred overload rebuilds the amount with new
					// BigNumberAlpha(rewardAmountStr).
					info.rewardAmountStr = goldOff.ToString();
					break;
				case RewardUtils.C_BONUS_GEM:
					info.preAmountStr = mCurrencyGroup.getCurrentGem();
                    if (!useLater)
                    {
                        if (!pNoFX)
                        {
                            // Fractional gem amounts are truncated to whole gems.
                            GiftsManager.instance.giftGem(BigNumberAlpha.Create((int)rewardAmount), eggTransform, false);
                        }
                        else
                        {
                            mCurrencyGroup.addGem(BigNumberAlpha.Create((int)rewardAmount));
                        }
                    }
					info.rewardAmountStr = rewardAmount.ToString();
                    break;
                case RewardUtils.C_BONUS_RUNE:
					info.preAmountStr = mCurrencyGroup.getCurrentRune().ToString("#");
                    if (!useLater)
                    {
                        // Milestone runes are banked with saveRune instead of being added to the
                        // currency.
                        if (!fromMilestone)
                        {
                            if (!pNoFX)
                            {
                                GiftsManager.instance.giftRune((int)rewardAmount, eggTransform);
                            }
                            else
                            {
                                mCurrencyGroup.addRune((int)rewardAmount);
                            }
                        }
                        else
                        {
                            mRewardGroup.saveRune((int)rewardAmount);
                        }
                    }
					info.rewardAmountStr = rewardAmount.ToString();
					break;
				case RewardUtils.C_BONUS_ITEM:
					// A random item is drawn from a random unlocked hero. The returned info is
					// replaced by one carrying the concrete item id, plus the per-hero changes
					// when the reward is applied now.
					if (rewardId == -1)
					{
                        var randomItem = getRandomItem();
                        if (!useLater)
                        {
                            var itemChanged = addItemsToCharacter(new List<Vector2>() { new Vector2(randomItem.id, rewardAmount) }, Const.STATUS_UNLOCKED);
                            if (!pNoFX)
                            {
                                MenuScene.instance.showNewItemsNotification(itemChanged, eggTransform);
                            }
                            info = new RewardWillShow(rewardType, rewardAmount, randomItem.id);
                            info.itemDic = itemChanged;
                        }
                        else
                        {
                            info = new RewardWillShow(rewardType, rewardAmount, randomItem.id);
                        }
					}
                    else
                    {
						
                        var itemAtt = gameData.getItemAtt(rewardId);
                        if (!useLater)
                        {
                            var itemChanged = addItemsToCharacter(new List<Vector2>() { new Vector2(itemAtt.id, rewardAmount) }, Const.STATUS_UNLOCKED);
                            if (!pNoFX)
                            {
                                MenuScene.instance.showNewItemsNotification(itemChanged, eggTransform);
                            }
                            info = new RewardWillShow(rewardType, rewardAmount, itemAtt.id);
                            info.itemDic = itemChanged;
                        }
                        else
                        {
                            info = new RewardWillShow(rewardType, rewardAmount, itemAtt.id);
                        }
					}
					break;
				// −1 draws from all collectable characters regardless of rarity. The rank and card
				// count before the reward are recorded for display.
				case RewardUtils.C_BONUS_HERO_NOMAL_RE:
					CharacterData character = null;
					if (rewardId == -1)
					{
						character = getRandomCharacter(true, true, -1, Const.STATUS_COLLECTABLE);
					}
					else
					{
						character = mAlliesGroup.getCharacterById(rewardId);
					}
					if (character != null)
					{
						info.preLevel = character.getCurrentRank();
						info.rewardId = character.getId();
						info.preAmountStr = character.getCardCollected().ToString();
						if (!useLater)
						{
							if (!pNoFX)
							{
								MenuScene.instance.showPurchaseCharacterPanel(character);
								// With effects, the cards go through the purchase popup; without
								// them, collectCard adds them directly.
								MenuScene.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
							}
							else
							{
								character.collectCard((long)rewardAmount);
							}
						}
					}
					break;
				case RewardUtils.C_BONUS_HERO_NOMAL:
				case RewardUtils.C_BONUS_HERO_RARE:
				case RewardUtils.C_BONUS_HERO_EPIC:
					CharacterData statrCharacter = null;
					int rarity = 0;
					if (rewardType == RewardUtils.C_BONUS_HERO_NOMAL) { rarity = Const.NORMAL_HERO; }
					if (rewardType == RewardUtils.C_BONUS_HERO_RARE) { rarity = Const.RARE_HERO; }
					if (rewardType == RewardUtils.C_BONUS_HERO_EPIC) { rarity = Const.EPIC_HERO; }
					if (rewardId == -1)
					{
						// −1 asks the AlliesGroup for a random character of the rarity mapped from
						// the reward type.
						statrCharacter = mAlliesGroup.getRandomCharacter(rarity);
					}
					else
					{
						statrCharacter = mAlliesGroup.getCharacterById(rewardId);
					}

					if (statrCharacter != null)
					{
						info.preLevel = statrCharacter.getCurrentRank();
						info.rewardId = statrCharacter.getId();
						info.preAmountStr = statrCharacter.getCardCollected().ToString();
						if (!useLater)
						{
							if (!pNoFX)
							{
								MenuScene.instance.showPurchaseCharacterPanel(statrCharacter);
								MenuScene.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
							}
							else
							{
								statrCharacter.collectCard((long)rewardAmount);
							}
						}

					}
					break;
				case RewardUtils.C_BONUS_SPEED_UP:
                    {
                        PowerUpData speedUp = null;
                        // With an effect anchor, each of the rewardAmount power-ups is used on the
                        // spot, re-rolling a random one per iteration when the id is −1; info
                        // keeps the last one. Without an anchor, a single power-up gets
                        // rewardAmount added to its stock.
                        if (eggTransform != null)
                        {
                            for (int i = 0; i < rewardAmount; i++)
                            {
                                if (rewardId == -1)
                                {
                                    speedUp = mPowerUpGroup.getRandomPowerUp();
                                }
                                else
                                {
                                    speedUp = mPowerUpGroup.getPowerUpById(rewardId);
                                }
                                if (speedUp != null)
                                {
                                    info.rewardId = speedUp.getId();
							        info.preAmountStr = speedUp.getQuantityInStock().ToString();
                                    if (!useLater)
                                    {
                                        speedUp.use(0, eggTransform);
                                    }
                                }
                            }
                            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
                        }
                        else
                        {
                            if (rewardId == -1)
                            {
                                speedUp = mPowerUpGroup.getRandomPowerUp();
                            }
                            else
                            {
                                speedUp = mPowerUpGroup.getPowerUpById(rewardId);
                            }
                            if (speedUp != null)
                            {
                                 info.rewardId = speedUp.getId();
							    info.preAmountStr = speedUp.getQuantityInStock().ToString();
                                if (!useLater)
                                {
                                    speedUp.addToStock((int)rewardAmount);
                                }
                            }
                        }
                    }
					break;
				case RewardUtils.C_BONUS_CHEST_WORLD:
					// −1 falls back to the default world chest id.
					rewardId = rewardId == -1 ? RewardUtils.C_CHEST_WORLD : rewardId;
					info.rewardId = rewardId;
					info.preAmountStr = mRewardGroup.getChestQuantity(rewardId).ToString();
                    if (!useLater)
                    {
                        mRewardGroup.addChestToStock(rewardId, (int)rewardAmount);
                    }
					break;
			    case RewardUtils.C_BONUS_HERO_NOMAL_UN:
					CharacterData lockUn = null;
					if (rewardId != -1)
					{
						lockUn = mAlliesGroup.getCharacterById(rewardId);
					}
					else
					{
						// −1 picks a random locked character to unlock. The result is used without
						// a check, so such a character must exist.
						lockUn = mAlliesGroup.getRandomLockCharacter(-1);
					}
					info.rewardId = lockUn.getId();
					info.rewardAmountStr = "1";
					info.preAmountStr = lockUn.getCardCollected().ToString();
                    if (!useLater)
                    {
                        lockUn.unlock();
                    }
					break;
                case RewardUtils.C_BONUS_HERO_ACT:
                    CharacterData actHero = null;
					if (rewardId != -1)
					{
						actHero = mAlliesGroup.getCharacterById(rewardId);
					}
					else
					{
						actHero = mAlliesGroup.getRandomInactiveCharacter(-1);
					}
					info.rewardId = actHero.getId();
					info.rewardAmountStr = "1";
					info.preAmountStr = actHero.getCardCollected().ToString();
                    if (!useLater)
                    {
                        actHero.setCollectable(true);
                    }
					break;
                case RewardUtils.C_BONUS_POWER_UP_DODGE:
                    rewardId = rewardId == -1 ? RewardUtils.C_POWER_UP_DODGE : rewardId;
                    info.rewardId = rewardId;
                    // rewardAmount is in minutes; the power-up runs for that many times 60
                    // seconds.
                    info.rewardAmountStr = ((int)rewardAmount * 60).ToString();
                    if (!useLater)
                    {
                        mPowerUpGroup.onPowerUpUse(rewardId, (int)rewardAmount*60 , eggTransform);
                    }
                    break;

                case RewardUtils.C_BONUS_LUCKY_SPIN:
                    if (!useLater)
                    {
                        mRewardGroup.addSpinToStock((int)rewardAmount);
                    }
        			break;
				case RewardUtils.C_BONUS_GOLD:
                    {
                        info.preAmountStr = mCurrencyGroup.getCurrentGold();
                        int currentWave = mGamePlayGroup.getCurrentWave();
                        // Gold is rewardAmount multiples of the current wave's total bounty, so
                        // 2.5 gives two and a half waves' worth. This type always uses the gift
                        // effect and ignores pNoFX.
                        BigNumberAlpha goldOfWave = calcGoldOfWave(currentWave);   
                        BigNumberAlpha reward = goldOfWave * rewardAmount; 
                                 
                        info.rewardAmountStr = reward.ToString();
                        if (!useLater)
                        {
                            GiftsManager.instance.giftGold(reward, eggTransform, false);
                        }
                    }
					break;
				case RewardUtils.C_BONUS_SILO:
						// One silo level per reward, whatever rewardAmount is.
						info.preAmountStr = mGamePlayGroup.getSiloLevel().ToString();
                        if (!useLater)
                        {
                            mGamePlayGroup.upgradeSilo();
                        }
					break;
				case RewardUtils.C_BONUS_UNLOCK_BOSS:
					// Only a concrete boss id unlocks anything.
					if (rewardId != -1 && !useLater)
					{
                        gameData.getBossFightManager().unlockBoss(rewardId);
					}
					break;
				case RewardUtils.C_BONUS_ADD_MORE_ARTIFACT:
                    if (!useLater)
                    {
                        for (int i = 0; i < rewardAmount; i++)
                        {
                            gameData.getArtifactGroup().addNewSlot(true);
                        }
                    }
					break;
				case RewardUtils.C_BONUS_ADD_MORE_TICKET:
					TicketGroup mTicketGroup = gameData.getTicketGroup();
					info.preAmountStr = mTicketGroup.getTotalTickets().ToString();
                    if (!useLater)
                    {
                        mTicketGroup.addTicket((int)rewardAmount);
                    }
					break;
				case RewardUtils.C_BONUS_CRYSTAL:
					info.preAmountStr = mCurrencyGroup.getCurrentCrystal();
                    if (!useLater)
                    {
                        if (!pNoFX)
                        {
                            GiftsManager.instance.giftCrystal((int)rewardAmount, eggTransform);
                        }
                        else
                        {
                            mCurrencyGroup.addCrystal(BigNumberAlpha.Create((int)rewardAmount));
                        }
                    }
					info.rewardAmountStr = rewardAmount.ToString();
					break;
			}
	
			return info;
		}

		/// <summary>
		/// Applies a RewardWillShow produced earlier by the first overload with useLater. Gold,
		/// offline gold and gem amounts come from rewardAmountStr; other amounts come from
		/// rewardAmount. Ids are used as stored, so random choices made at preview time are reused.
		/// Missing characters, items or power-ups are skipped.
		/// </summary>
		public static void collectRewards(RewardWillShow rewardInfo, bool pNoFX, Transform eggTransform = null, bool fromMilestone = false)
		{
			GameData gameData = GameData.getInstance();
			PowerUpGroup mPowerUpGroup = gameData.getPowerUpGroup();
			AlliesGroup mAlliesGroup = gameData.getAlliesGroup();
			CurrencyGroup mCurrencyGroup = gameData.getCurrencyGroup();
			GamePlayGroup mGamePlayGroup = gameData.getGamePlayGroup();
			RewardGroup mRewardGroup = gameData.getRewardGroup();

			switch (rewardInfo.rewardType)
			{
				case RewardUtils.C_BONUS_GOLD_OFF:                  
                    BigNumberAlpha goldOff = new BigNumberAlpha(rewardInfo.rewardAmountStr);
                    if (!pNoFX)
                    {
                        GiftsManager.instance.giftGold(goldOff, eggTransform, false);
                    }
                    else
                    {
                        mCurrencyGroup.addGold(goldOff);
                    }
					break;
				case RewardUtils.C_BONUS_GEM:                  
                    BigNumberAlpha rewardGem = new BigNumberAlpha(rewardInfo.rewardAmountStr);
                    if (!pNoFX)
                    {
                        GiftsManager.instance.giftGem(rewardGem, eggTransform, false);
                    }
                    else
                    {
                        mCurrencyGroup.addGem(rewardGem);
                    }
					break;
				case RewardUtils.C_BONUS_RUNE:
                    if (!fromMilestone)
                    {
                        if (!pNoFX)
                        {
                            GiftsManager.instance.giftRune((int)rewardInfo.rewardAmount, eggTransform);
                        }
                        else
                        {
                            mCurrencyGroup.addRune((int)rewardInfo.rewardAmount);
                        }
                    }
                    else
                    {
                        mRewardGroup.saveRune((int)rewardInfo.rewardAmount);
                    }
                    
					break;
				case RewardUtils.C_BONUS_ITEM:		
					ItemAtt item = gameData.getItemAtt(rewardInfo.rewardId);
					if (item != null)
                    {
                        var itemChanged = addItemsToCharacter(new List<Vector2>() { new Vector2(item.id, rewardInfo.rewardAmount) }, Const.STATUS_UNLOCKED);
                        if (!pNoFX)
                        {
                            MenuScene.instance.showNewItemsNotification(itemChanged, eggTransform);
                        }
					}
					break;
				case RewardUtils.C_BONUS_HERO_NOMAL_RE:
				case RewardUtils.C_BONUS_HERO_NOMAL:
				case RewardUtils.C_BONUS_HERO_RARE:
				case RewardUtils.C_BONUS_HERO_EPIC:
					CharacterData character = mAlliesGroup.getCharacterById(rewardInfo.rewardId);
					if (character != null)
                    {
                        if (!pNoFX)
                        {
                            MenuScene.instance.showPurchaseCharacterPanel(character);
                            MenuScene.instance.purchaseCharacterPopup.rewardCharacter((int)rewardInfo.rewardAmount);
                        }
                        else
                        {
                            character.collectCard((long)rewardInfo.rewardAmount);
                        }
					}
				
					break;
				case RewardUtils.C_BONUS_SPEED_UP:

                    if (eggTransform != null)
                    {
                        // Every use here takes the same stored id, whereas the first overload
                        // could re-roll on each use.
                        for (int i = 0; i < rewardInfo.rewardAmount; i++)
                        {
                            PowerUpData speedUp = mPowerUpGroup.getPowerUpById(rewardInfo.rewardId);
                            if (speedUp != null)
                            {
                                speedUp.use(0, eggTransform);
                            }
                        }
                        SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
                    }
                    else
                    {
                        PowerUpData speedUp = mPowerUpGroup.getPowerUpById(rewardInfo.rewardId);
                        if (speedUp != null)
                        {
                            speedUp.addToStock((int)rewardInfo.rewardAmount);
                        }
                    }

					break;
				case RewardUtils.C_BONUS_CHEST_WORLD:
					mRewardGroup.addChestToStock(rewardInfo.rewardId, (int)rewardInfo.rewardAmount);
					break;
				case RewardUtils.C_BONUS_HERO_NOMAL_UN:
					CharacterData lockUn = mAlliesGroup.getCharacterById(rewardInfo.rewardId);
                    if (lockUn != null)
                    {
                        lockUn.unlock();
                    }
					break;
                case RewardUtils.C_BONUS_HERO_ACT:
                    CharacterData actHero = mAlliesGroup.getCharacterById(rewardInfo.rewardId);
                    if (actHero != null)
                    {
                        actHero.setCollectable(true);        
                    }
                    break;
                case RewardUtils.C_BONUS_POWER_UP_DODGE:
                    mPowerUpGroup.onPowerUpUse(rewardInfo.rewardId, (int)rewardInfo.rewardAmount*60 , eggTransform);
				
        			break;
                case RewardUtils.C_BONUS_LUCKY_SPIN:
                    mRewardGroup.addSpinToStock((int)rewardInfo.rewardAmount);
                    break;
                // Always goes through the gift effect; pNoFX is not consulted.
                case RewardUtils.C_BONUS_GOLD:
                    BigNumberAlpha reward = new BigNumberAlpha(rewardInfo.rewardAmountStr);     

                    GiftsManager.instance.giftGold(reward, eggTransform, false);
					break;
				case RewardUtils.C_BONUS_SILO:
						mGamePlayGroup.upgradeSilo();
					break;
				case RewardUtils.C_BONUS_UNLOCK_BOSS:
                    gameData.getBossFightManager().unlockBoss(rewardInfo.rewardId);
					break;
				case RewardUtils.C_BONUS_ADD_MORE_ARTIFACT:

                    for (int i = 0; i < rewardInfo.rewardAmount; i++)
                    {
                        gameData.getArtifactGroup().addNewSlot(true);
                    }
					break;
				case RewardUtils.C_BONUS_ADD_MORE_TICKET:
					TicketGroup mTicketGroup = gameData.getTicketGroup();
                    mTicketGroup.addTicket((int)rewardInfo.rewardAmount);
					break;
                case RewardUtils.C_BONUS_CRYSTAL:
                    if (!pNoFX)
                    {
                        GiftsManager.instance.giftCrystal((int)rewardInfo.rewardAmount, eggTransform);
                    }
                    else
                    {
                        mCurrencyGroup.addCrystal(BigNumberAlpha.Create((int)rewardInfo.rewardAmount));
                    }
                    break;
			}
		}

		/// <summary>
		/// Applies a reward immediately with a fixed effect choice: item and hero card rewards show
		/// their popups, and every other type is applied directly with no effect. No effect anchor
		/// is passed.
		/// </summary>
		public static RewardWillShow collectRewardsFixedFX(int rewardType, float rewardAmount, int rewardId, bool pFromMilestone = false)
		{
			switch (rewardType)
			{
				case RewardUtils.C_BONUS_ITEM:
				case RewardUtils.C_BONUS_HERO_NOMAL:
				case RewardUtils.C_BONUS_HERO_RARE:
				case RewardUtils.C_BONUS_HERO_EPIC:
				case RewardUtils.C_BONUS_HERO_NOMAL_RE:
					return LogicGeneral.collectRewards(rewardType, rewardAmount, rewardId, false, null, pFromMilestone);
				default:
					return LogicGeneral.collectRewards(rewardType, rewardAmount, rewardId, true, null, pFromMilestone);
			}
		}


        //---------------
        // special
        // 999 999 999 9999 999 999
        //
        public static BigNumberAlpha CreateUnit_AA(int numberOf_aa)
        {
            // 10^15 per unit, the smallest value formatUnit writes with the AA suffix (16 digits).
            return BigNumberAlpha.Ten.Pow(15) * numberOf_aa;
        }
        public static BigNumberAlpha createBig_bb(int numberOf_bb)
        {
            // 10^18 per unit, the smallest value formatUnit writes with the BB suffix (19 digits).
            return BigNumberAlpha.Ten.Pow(18) * numberOf_bb;
        }

        /// <summary>
        /// Gives pQuantity of one random item to its owning unlocked hero and shows the new-item
        /// notification without an anchor.
        /// </summary>
        public static void dropItems(int pQuantity)
        {
            ItemAtt randomItem = getRandomItem();
            var itemChanged = LogicGeneral.addItemsToCharacter(new List<Vector2>() { new Vector2(randomItem.id, pQuantity) }, Const.STATUS_UNLOCKED);

            MenuScene.instance.showNewItemsNotification(itemChanged, null);
        }

        /// <summary>
        /// Adds the current wave's total bounty to gold directly, with no effect, and returns the
        /// amount added.
        /// </summary>
        public static BigNumberAlpha addGoldOfCurrentWave()
        {
			GameData gameData = GameData.getInstance();
            BigNumberAlpha goldOfWave = calcGoldOfWave(gameData.getGamePlayGroup().getCurrentWave());
			gameData.getCurrencyGroup().addGold(goldOfWave);
            return goldOfWave;
        }

        /// <summary>
        /// Icon for a reward type and optional id. Types or ids without a dedicated sprite, lookups
        /// that return null, and any exception thrown while resolving all end in the square32 icon.
        /// </summary>
        public static Sprite getRewardIcon(int rewardyType, int rewardId = -1)
        {
            try
            {
                GameData gameData = GameData.getInstance();
                AlliesGroup mAlliesGroup = gameData.getAlliesGroup();
                Sprite icon = null;
                switch (rewardyType)
                {
                    case RewardUtils.C_BONUS_GEM:
                        icon = SpritesCollection.instance.GetOtherIcon("iconGemBig");
                        break;
                    case RewardUtils.C_BONUS_GOLD_OFF:
                    case RewardUtils.C_BONUS_GOLD:
                    case RewardUtils.C_BONUS_GOLD_WAVE:
                        icon = SpritesCollection.instance.GetOtherIcon("iconGoldBig");
                        break;
                    case RewardUtils.C_BONUS_RUNE:
                        icon = SpritesCollection.instance.GetOtherIcon("iconFood");
                        break;

                    case RewardUtils.C_BONUS_CHEST_WORLD:
                        // Unknown chest ids use the wooden chest icon, the same as the default
                        // world chest.
                        if (rewardId == RewardUtils.C_CHEST_WORLD)
                        {
                            icon = SpritesCollection.instance.GetOtherIcon("iconChestWooden");
                        }
                        else if (rewardId == RewardUtils.C_CHEST_EPIC)
                        {
                            icon = SpritesCollection.instance.GetOtherIcon("iconChestSilver");
                        }
                        else if (rewardId == RewardUtils.C_CHEST_DAILY)
                        {
                            icon = SpritesCollection.instance.GetOtherIcon("iconChestGolden");
                        }
                        else
                        {
                            icon = SpritesCollection.instance.GetOtherIcon("iconChestWooden");
                        }
                    
                        break;

                    case RewardUtils.C_BONUS_ITEM:
                        if (rewardId == -1)
                        {
                            icon = SpritesCollection.instance.GetOtherIcon("reward_item");
                        }
                        else
                        {
                            var item = gameData.getItemAtt(rewardId);
                            if (item != null)
                            {
                                icon = item.getIcon();
                            }
                        }
                        break;

                    case RewardUtils.C_BONUS_HERO_NOMAL:
                    case RewardUtils.C_BONUS_HERO_RARE:
                    case RewardUtils.C_BONUS_HERO_EPIC:
                    case RewardUtils.C_BONUS_HERO_NOMAL_RE:
                    case RewardUtils.C_BONUS_HERO_NOMAL_UN:
                        // Hero rewards without an id show a generic card per rarity; NOMAL_RE and
                        // NOMAL_UN with −1 only log and fall back.
                        if (rewardId == -1)
                        {
                            if (rewardyType == RewardUtils.C_BONUS_HERO_NOMAL) { icon = SpritesCollection.instance.GetOtherIcon("reward_normal_card"); }
                            else if (rewardyType == RewardUtils.C_BONUS_HERO_RARE) { icon = SpritesCollection.instance.GetOtherIcon("reward_rare_card"); }
                            else if (rewardyType == RewardUtils.C_BONUS_HERO_EPIC) { icon = SpritesCollection.instance.GetOtherIcon("reward_epic_card"); }
                            else
                            {
                                Debug.Log("this type does not have icon yet!");
                            }
                        }

                        else
                        {
                            CharacterData hero = mAlliesGroup.getCharacterById(rewardId);

                            if (hero != null)
                            {
                                icon = hero.getUnlockedIcon();
                            }
                        }

                        break;
                    // Activation rewards show the hero's black-and-white icon.
                    case RewardUtils.C_BONUS_HERO_ACT:

                        if (rewardId == -1)
                        {
                            Debug.Log("this type does not have icon yet!");
                        }
                        else
                        {
                            CharacterData hero = mAlliesGroup.getCharacterById(rewardId);

                            if (hero != null)
                            {
                                icon = hero.GetBWIcon();
                            }
                        }

                        break;
                    case RewardUtils.C_BONUS_SPEED_UP:
                        if (rewardId == -1)
                        {
                            Debug.Log("this type does not have icon yet!");
                        }
                        else
                        {
                            PowerUpGroup powerUpGroup = gameData.getPowerUpGroup();

                            PowerUpData speedUp = powerUpGroup.getPowerUpById(rewardId);
                            if (speedUp != null)
                            {
                                icon = speedUp.getIcon();
                            }
                        }
                        break;

                    case RewardUtils.C_BONUS_LUCKY_SPIN:
                        icon = SpritesCollection.instance.GetOtherIcon("iconLuckySpin");
                        break;

                    case RewardUtils.C_BONUS_POWER_UP_DODGE:
                        // These are separate ifs, not else-ifs; an id that matches none leaves the
                        // icon null, so the square32 icon is used.
                        if (rewardId == RewardUtils.C_POWER_UP_AUTO)
                        {
                            icon = SpritesCollection.instance.GetPowerUpIcon("auto_skill");
                        }
                        if (rewardId == RewardUtils.C_POWER_UP_DAMAGE)
                        {
                            icon = SpritesCollection.instance.GetPowerUpIcon("strength");
                        }
                        if (rewardId == RewardUtils.C_POWER_UP_GOLD)
                        {
                            icon = SpritesCollection.instance.GetPowerUpIcon("offline_gold");
                        }
                        if (rewardId == RewardUtils.C_POWER_UP_DODGE)
                        {
                            icon = SpritesCollection.instance.GetPowerUpIcon("speed_up");
                        }  
                        break;
                    case RewardUtils.C_BONUS_SILO:
                        icon = SpritesCollection.instance.GetOtherIcon("iconPiggyBank");
                        break;
                    case RewardUtils.C_BONUS_UNLOCK_BOSS:
                        icon = SpritesCollection.instance.GetOtherIcon("iconUnlockBossMode");
                        break;
                    case RewardUtils.C_BONUS_ADD_MORE_ARTIFACT:
                        icon = SpritesCollection.instance.GetOtherIcon("iconPlusSlot");
                        break;
                    case RewardUtils.C_BONUS_ADD_MORE_TICKET:
                        icon = SpritesCollection.instance.GetOtherIcon("iconTicket");
                        break;
                    case RewardUtils.C_BONUS_CRYSTAL:
                        icon = SpritesCollection.instance.GetOtherIcon("iconEmerald");
                        break;
                }
                if (icon == null)
                {
                    icon = SpritesCollection.instance.GetOtherIcon("square32");
                }

                return icon;
            }
            catch
            {
                return SpritesCollection.instance.GetOtherIcon("square32");
            }
        }
    }
}
