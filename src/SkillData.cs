/*
 * Holds one skill's fixed values together with the character it belongs to, and derives a cooldown
 * and a power that depend on that character's artifact and item bonuses. Instances come from
 * create, which fills every base field through init. The character must be bound with
 * setCharacter, and updateAttributes must then be called. Until that happens, getCooldown and
 * getPower return 0, because they read the cached mRealCooldown and mRealPower rather than the
 * base values.
 */
using UnityEngine;

namespace IdleDefense
{
    public class SkillData
    {
        private int mId;

        private int mNameKey;

        private int mDesKey;

        private long mPower;

        private float mDuration;

        private float mCooldown;

        private float mAoe;

        private long mEffectDamage;

        private int mArc;

        private float mEffectChance;

        private bool mActiveType;

        private int mSkillGroup;

        private int mRankToUnlock;

        private bool mBuffPower;

        private string mSkillIconName;

        private CharacterData mCharacter;

        /// <summary>
        /// Results cached by updateAttributes; recalculation never changes the base mCooldown or
        /// mPower.
        /// </summary>
        private float mRealCooldown;

        private long mRealPower;

        public SkillData()
        {
        }

        public string getName()
        {
            return Lang.get(mNameKey);
        }

        public int getId()
        {
            return mId;
        }

        public float getBaseCooldown()
        {
            return mCooldown;
        }

        public float getCooldown()
        {
            return mRealCooldown;
        }

        public float getDuration()
        {
            return mDuration;
        }

        public float getAoe()
        {
            return mAoe;
        }

        public bool isActiveType()
        {
            return mActiveType;
        }

        public long getPower()
        {
            return mRealPower;
        }

        public string getDescription()
        {
            // The localized text is a format string filled, in order, with the real power, the
            // effect chance and the duration.
            return ralderix.Utils.formatString(Lang.get(mDesKey), getPower(), getEffectChance(), getDuration());
        }

        public void setCharacter(CharacterData pCharacter)
        {
            mCharacter = pCharacter;
        }

        public long getEffectDamage()
        {
            return mEffectDamage;
        }

        public int getArc()
        {
            return mArc;
        }

        public float getEffectChance()
        {
            return mEffectChance;
        }

        public int getSkillGroup()
        {
            return mSkillGroup;
        }

        public bool isUnlocked()
        {
            // Needs a bound character. The skill counts as unlocked once the character's current
            // rank reaches mRankToUnlock, e.g. rank 3 against a requirement of 3 gives true.
            return mCharacter.getCurrentRank() >= mRankToUnlock;
        }

        public bool isBuffPower()
        {
            return mBuffPower;
        }

        public string getSkillIconName()
        {
            return mSkillIconName;
        }

        public int getRankToUnlock()
        {
            return mRankToUnlock;
        }

        public CharacterData getCharacter()
        {
            return mCharacter;
        }

        /// <summary>
        /// The int power and effect damage are widened into long fields.
        /// </summary>
        private void init(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName)
        {
            mId = pId;
            mNameKey = pNameKey;
            mDesKey = pDesKey;
            mActiveType = pActiveType;
            mCooldown = pCooldown;
            mDuration = pDuration;
            mAoe = pAoe;
            mPower = pPower;
            mEffectDamage = pEffectDamage;
            mEffectChance = pEffectChance;
            mArc = pArc;
            mSkillGroup = pSkillGroup;
            mRankToUnlock = pRankToUnlock;
            mBuffPower = pBuffPower;
            mSkillIconName = pSkillIconName;
        }

        public static SkillData create(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName)
        {
            SkillData @SkillData = new SkillData();
            @SkillData.init(pId, pNameKey, pDesKey, pCooldown, pDuration, pAoe, pPower, pEffectDamage, pArc, pEffectChance, pSkillGroup, pRankToUnlock, pActiveType, pBuffPower, pSkillIconName);
            return @SkillData;
        }

        public void updateAttributes()
        {
            // The cooldown always goes through LogicGeneral.calcBonusValue, which combines the
            // character's artifact and item bonuses; 9 is passed as the last argument.
            mRealCooldown = LogicGeneral.calcBonusValue(mCooldown, mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), 9);
            // Power is passed through calcBonusValue (last argument 10) only when mBuffPower is
            // set; otherwise the base power is kept. The cast truncates the float result, e.g.
            // 152.7 becomes 152.
            mRealPower = (isBuffPower() ? ((long)LogicGeneral.calcBonusValue((float)mPower, mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), 10)) : mPower);
        }
    }
}
