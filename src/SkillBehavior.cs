/*
 * Base class for a character's skill: tracks cooldown, casting time and the cooldown fill ratio,
 * and decides when the skill may fire. setUp and setSkillData must run before the rest. Each
 * onManagedUpdate counts down cooldown and casting, returns the character to idle when casting
 * ends, and in auto mode calls onAutoActiveUpdate, which fires doSkill once canCastSkill allows.
 * doSkill starts the cooldown, asks the subclass for the casting time, notifies the skill
 * controller, records hero usage and plays sound. Subclasses supply targeting, effect range and
 * animation event handling, and events reach them only while casting.
 */
using ralderix;
using UnityEngine;
using static ralderix.Utils;
using Firebase.Analytics;

namespace IdleDefense
{
    public abstract class SkillBehavior
    {
        private GameCharacterController mCharacter;

        private AnimationController mAnimController;

        private SkillData mSkillData;

        private float mSkillCooldownSeconds;

        private float mSkillCastingSecondsRemain;

        private float mFillPercentage;

        public virtual SkillBehavior setUp(GameCharacterController pCharacter, AnimationController pAnimationController)
        {
            mCharacter = pCharacter;
            mAnimController = pAnimationController;

            return this;
        }

        public SkillBehavior setSkillData(SkillData pSkillData)
        {
            mSkillData = pSkillData;
            // A new skill starts with no cooldown, so it is usable at once.
            mSkillCooldownSeconds = 0;

            return this; 
        }

        public SkillData getSkillData()
        {
            return mSkillData;
        }

        /// <summary>
        /// Needs an unlocked skill, a ready character, a finished cooldown and a character that is
        /// not dead, charmed or fake; an ongoing cast is not checked here.
        /// </summary>
        public bool canDoSkill()
        {
            if(!isEnable() || !mCharacter.isCharacterReady())
            {
                return false;
            }

            CharacterStateController mCharacterState = mCharacter.getCharacterState();

            return mSkillData != null &&
                   mSkillCooldownSeconds <= 0 &&
                   mCharacterState.notState(CharacterStateEnum.DEATH) &&
                   mCharacterState.notState(CharacterStateEnum.CHARMED) &&
                   mCharacterState.notState(CharacterStateEnum.FAKE);
        }

        private bool isSkillCasting()
        {
            return mSkillCastingSecondsRemain > 0;
        }

        protected GameCharacterController getCharacter()
        {
            return mCharacter;
        }

        protected AnimationController getAnimationController()
        {
            return mAnimController;
        }

        public float getFillPercentage()
        {
            return mFillPercentage;
        }

        protected abstract float onSkillActived();

        protected abstract void onSkillCastEventHandle(string pAnimationName, string pEventName);

        public virtual long getEffectValue(int pId, bool pUseSkill)
        {
            return 0;
        }

        public bool isEnable()
        {
            return mSkillData != null && mSkillData.isUnlocked();
        }

        public long getSkillPower()
        {
            if(mSkillData == null)
            {
                return 0;
            }
            
            // Buff-power and active skills get a bonus from the character's duration effects; the
            // result is truncated to a whole number.
            if(mSkillData.isBuffPower() || mSkillData.isActiveType())
            {
                return (long)LogicGeneral.calcBonusValue(mSkillData.getPower(), getCharacter().getDurationEffectManager().getEffectValue(7, false), true);
            }
            return mSkillData.getPower();
        }

        public float getSkillDuration()
        {
            // Requires skill data to be set.
            return getSkillData().getDuration();
        }

        public SkillBehavior setSkillCooldown(float pSeconds)
        {
            mSkillCooldownSeconds = pSeconds;
            return this;
        }

        public virtual void onManagedUpdate(float pSecondsElapsed)
        {
            if(isEnable())
            {
                SkillData skillData = getSkillData();
                if (skillData != null)
                {
                    // Fill is remaining over full cooldown, clamped to 0..1, e.g. 4 of 10 seconds
                    // gives 0.4; the tick that crosses zero clamps it to 0, where it then stays.
                    if (mSkillCooldownSeconds > 0)
                    {
                        mSkillCooldownSeconds -= pSecondsElapsed;
                        mFillPercentage = mSkillCooldownSeconds / skillData.getCooldown();
                        mFillPercentage = mFillPercentage <= 1 ? mFillPercentage : 1;
                        mFillPercentage = mFillPercentage < 0 ? 0 : mFillPercentage;
                    }
                    if (mSkillCastingSecondsRemain > 0)
                    {
                        mSkillCastingSecondsRemain -= pSecondsElapsed;
                        // The tick that ends casting sends the character back to idle once.
                        if (mSkillCastingSecondsRemain <= 0)
                        {
                            mCharacter.setToIdle();
                        }
                    }

                    bool isAutoActive = isSkillAutoActive();

                    if(isAutoActive)
                    {
                        onAutoActiveUpdate(pSecondsElapsed);
                    }
                }
            }
        }

        protected void doSkill()
        {
            SkillData skillData = getSkillData();
            if (skillData != null)
            {
                // The cooldown starts when the cast starts, not when it ends.
                mSkillCooldownSeconds = skillData.getCooldown();

                // The subclass returns how long the cast lasts; zero or less means no later idle
                // reset.
                mSkillCastingSecondsRemain = onSkillActived();

                getCharacter().getSkillController().onDoSkill(skillData, mSkillCastingSecondsRemain);

                // Only active skills of heroes count toward the achievement and analytics event.
                if (mCharacter.getData().isHero() && getSkillData().isActiveType())
                {
                    GameData.getInstance().getObjectiveGroup().addAchievementCount((int)ObjectiveAchivementName.HERO_USE_SKILL_COUNT, 1);
                    // The analytics event is skipped when analytics is not set up.
                    if(RFirebaseManager.analytics != null)
                    {
                        RFirebaseManager.analytics.LogEvent("hero_use_skill", new Parameter("hero_name", mCharacter.getData().getName()));
                    }
                }

                SoundManager.getInstance().onCharacterSkillCast(mCharacter, getSkillData());
            }
        }

        public void resetSkill()
        {
            // The fill ratio keeps its last value.
            mSkillCooldownSeconds = 0;
            mSkillCastingSecondsRemain = 0;
        }

        protected void onSkillEvent(string pAnimationName, string pEventName)
        {
            // Events arriving outside a cast are dropped.
            if (isSkillCasting())
            {
                onSkillCastEventHandle(pAnimationName, pEventName);
            }
        }

        protected virtual void onAutoActiveUpdate(float pSecondsElapsed)
        {
            if (canCastSkill())
            {
                doSkill();
            }
        }

        public void doSkillManual()
        {
            // Manual use checks only that the skill is enabled, not cooldown, character state or
            // targets.
            if (isEnable())
            {
                doSkill();
            }
        }

        protected virtual bool isSkillAutoActive()
        {
            // Subclasses may override when a skill fires on its own.
            return GameProperties.getInstance().isAutoSkill() && getSkillData().isActiveType();
        }

        public void unRegisterAnimationEvent()
        {
            // Removes onSkillEvent from the animation controller's event handlers.
            mAnimController.removeAnimationEvent(onSkillEvent);
        }

        public virtual void onAnCharacterDeath(GameCharacterDeath pEvent)
        {

        }

        public virtual void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {

        }

        public virtual void onCharacterGetHit(GameCharacterController pKiller)
        {

        }

        public virtual bool onAttack(AttackTactics pAttackTactics)
        {
            return false;
        }

        public virtual void onSkillCastFinished()
        {

        }

        public virtual void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {

        }

        public bool checkChance()
        {
            // Disabled skills never trigger; otherwise the skill's effect chance is rolled on a
            // scale of 100.
            if (!isEnable())
            {
                return false;
            }

            var chance = getSkillData().getEffectChance();
            return MathUtils.randomChance(chance, 100f);
        }

        protected abstract bool hasTarget();

        public bool canCastSkill()
        {
            // Adds the subclass's target check to canDoSkill.
            return canDoSkill() && hasTarget();
        }

        public abstract Rect getEffectRange();
    }
}
