/*
 * Holds one attack's stats for a character and turns base values into level- and bonus-adjusted
 * damage, crit damage and attack interval. A factory (createMelee or createRange) fills the base
 * values through init. setCharacter must then attach the owning CharacterData. setLevel reads that
 * character's artifact and item bonuses to fill mDamage, mCritDamage, mDmgLevelOne and
 * mAttackSpeed. The range getters add mRangeAddition to the base ranges each time they are read,
 * so changing the addition needs no recompute.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class AttackData
    {
        private bool mMelee;

        private BigNumberAlpha mBaseDamage;

        private BigNumberAlpha mDamagePerLevel;

        /// <summary>
        /// Treated as an interval, where a smaller value is faster: getAttackSpeedDescription calls
        /// 1 or less FAST and 2 or more SLOW.
        /// </summary>
        private float mBaseAttackSpeed;

        private float mLookingSight;

        private float mMinAttackRange;
        private float mMaxAttackRange;

        /// <summary>
        /// Written only by setDamage, which always recomputes mCritDamage with it, so the two stay
        /// paired.
        /// </summary>
        private BigNumberAlpha mDamage;

        private BigNumberAlpha mCritDamage;

        private BigNumberAlpha mDmgLevelOne;

        private float mAttackSpeed;

        private CharacterData mCharacter;

        /// <summary>
        /// Added to both the minimum and maximum range when they are read. It may be negative, and
        /// each sum is floored at zero.
        /// </summary>
        private float mRangeAddition;

        public AttackData()
        {
        }

        /// <summary>
        /// Must run before setLevel or setDamage, because both read the character's bonuses through
        /// this reference. Returns this so it can be chained after a factory call.
        /// </summary>
        public AttackData setCharacter(CharacterData pChar)
        {
            this.mCharacter = pChar;
            return this;
        }

        /// <summary>
        /// Applies a percentage buff to the level-adjusted interval. The magnitude goes in as the
        /// bonus, and the flag is set only for negative percentages. Results below zero are clamped
        /// to 0.
        /// </summary>
        public float getAttackSpeed(float pBuffPerentage)
        {
            float num = LogicGeneral.calcBonusValue(this.mAttackSpeed, MathUtils.abs(pBuffPerentage), !(pBuffPerentage >= 0f));
            if (num < 0f)
            {
                num = 0f;
            }
            return num;
        }

        public float getBaseAttackSpeed()
        {
            return this.mBaseAttackSpeed;
        }

        public BigNumberAlpha getDamage(bool pCrit = false)
        {
            return (!pCrit) ? this.mDamage : this.mCritDamage;
        }

        public bool isMelee()
        {
            return this.mMelee;
        }

        public bool isRange()
        {
            return !this.isMelee();
        }

        /// <summary>
        /// Example: a base minimum of 2 with an addition of -5 sums to -3 and returns 0.
        /// </summary>
        public float getMinAttackRange()
        {
            float num = this.mMinAttackRange + this.mRangeAddition;
            if (num < 0f)
            {
                num = 0f;
            }
            return num;
        }

        public float getMaxAttackRange()
        {
            float num = this.mMaxAttackRange + this.mRangeAddition;
            if (num < 0f)
            {
                num = 0f;
            }
            return num;
        }

        public float getBaseMaxAttackRange()
        {
            return this.mMaxAttackRange;
        }

        public float getLookingSight()
        {
            return this.mLookingSight;
        }

        /// <summary>
        /// Recomputes level-one damage, current-level damage and the interval from the character's
        /// bonuses. Damage uses bonus ids 0 plus 15 for melee or 17 for ranged, and the interval
        /// uses 5 plus 16 or 18. Damage goes through setDamage so that crit damage is refreshed
        /// too.
        /// </summary>
        public void setLevel(int pLevel, int pWave)
        {
            bool flag = this.mCharacter.isHero();
            this.mDmgLevelOne = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this.mCharacter, 1, this.mBaseDamage), this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[]
            {
                0,
                (!this.isMelee()) ? 17 : 15
            });
            this.setDamage(LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this.mCharacter, pLevel, this.mBaseDamage), this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[]
            {
                0,
                (!this.isMelee()) ? 17 : 15
            }));
            this.mAttackSpeed = LogicGeneral.calcBonusValue(this.getBaseAttackSpeed(), this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[]
            {
                5,
                (!this.isMelee()) ? 18 : 16
            });
            // Caps the speed-up. base*100/speed is the old interval as a percent of the new one.
            // With MAXIMUM_ATTACK_SPEED_BUFF at 50 and a base of 2, a computed 1.0 gives 200 > 150
            // and is replaced by 2/1.5 ≈ 1.33. A zero or negative result also takes that capped
            // value.
            if (this.mAttackSpeed <= 0f || this.mBaseAttackSpeed * 100f / this.mAttackSpeed > 100f + GameConstants.MAXIMUM_ATTACK_SPEED_BUFF)
            {
                this.mAttackSpeed = this.mBaseAttackSpeed / (1f + GameConstants.MAXIMUM_ATTACK_SPEED_BUFF / 100f);
            }
        }

        /// <summary>
        /// Level-one damage divided by the base interval, with no artifact or item bonuses applied.
        /// </summary>
        public BigNumberAlpha getBaseDps(bool isHero)
        {
            BigNumberAlpha bigNumberAlpha = LogicGeneral.calcProgressValue(this.mCharacter, 1, this.mBaseDamage);
            return bigNumberAlpha / this.getBaseAttackSpeed();
        }

        public BigNumberAlpha getBaseDamage()
        {
            return this.mBaseDamage;
        }

        public BigNumberAlpha getDamagePerLevel()
        {
            return this.mDamagePerLevel;
        }

        public BigNumberAlpha getDmgLevelOne()
        {
            return this.mDmgLevelOne;
        }

        public string getAttackSpeedDescription()
        {
            float num = this.getBaseAttackSpeed();
            if (num <= 1f)
            {
                return "FAST";
            }
            if (num >= 2f)
            {
                return "SLOW";
            }
            return "NORMAL";
        }

        public AttackData setRangeAddition(float pAdd)
        {
            this.mRangeAddition = pAdd;
            return this;
        }

        public void setDamage(BigNumberAlpha pDamage)
        {
            this.mDamage = pDamage;
            // Crit damage is double the damage, then raised by bonus id 3 from the character's
            // artifacts and items.
            this.mCritDamage = LogicGeneral.calcBonusValue(this.mDamage * 2f, this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[]
            {
                3
            });
        }

        /// <summary>
        /// Stores raw template values only. Derived fields stay unset until setCharacter and
        /// setLevel run.
        /// </summary>
        private void init(bool pMelee, int pBaseDamage, int pDamagePerLevel, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange, float pLookingSight)
        {
            this.mMelee = pMelee;
            this.mBaseDamage = BigNumberAlpha.Create(pBaseDamage);
            this.mDamagePerLevel = BigNumberAlpha.Create(pDamagePerLevel);
            this.mBaseAttackSpeed = pAttackSpeed;
            this.mMinAttackRange = pMinAttackRange;
            this.mMaxAttackRange = pMaxAttackRange;
            this.mLookingSight = pLookingSight;
        }

        /// <summary>
        /// The first int becomes base damage and the second becomes damage per level. The minimum
        /// range is fixed at 0.
        /// </summary>
        public static AttackData createMelee(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMaxAttackRange, float pLookingSight)
        {
            AttackData attackData = new AttackData();
            attackData.init(true, pMinDamage, pMaxDamage, pAttackSpeed, 0f, pMaxAttackRange, pLookingSight);
            return attackData;
        }

        /// <summary>
        /// Uses the same int mapping as createMelee. The maximum range also serves as the looking
        /// sight.
        /// </summary>
        public static AttackData createRange(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange)
        {
            AttackData attackData = new AttackData();
            attackData.init(false, pMinDamage, pMaxDamage, pAttackSpeed, pMinAttackRange, pMaxAttackRange, pMaxAttackRange);
            return attackData;
        }

        public void drawDebug(GameCharacterController pTarget)
        {
            Vector2 center = pTarget.getCollisionRect().center;
            if (this.isMelee())
            {
                Vector2 ellipseRange = LogicGeneral.getEllipseRange(this.getMaxAttackRange());
            }
            else
            {
                Vector2 ellipseRange2 = LogicGeneral.getEllipseRange(this.getMaxAttackRange());
                ellipseRange2 = LogicGeneral.getEllipseRange(this.getMinAttackRange());
            }
        }
    }
}
