/*
 * Tracks a character's timed effects as pairs of cast source and effect, so the same effect id
 * from different sources runs side by side while a repeat from one source restarts its existing
 * entry. createEffect picks a subclass by id: 2 calls the character's transformAgain when it ends,
 * 3 changes HP once per second, and 5 scales side animation speed. Each update ticks every entry
 * and drops inactive ones, and getEffectValue sums active powers for an id plus the skill
 * controller's share.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class DurationEffectManager
    {
        private GameCharacterController mCharacter; 
        private List<KeyValuePair<object, DurationEffect>> mEffectList;

        public DurationEffectManager(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
            mEffectList = new List<KeyValuePair<object, DurationEffect>>();
        }

        /// <summary>
        /// Sources are compared with object ==, which is reference equality, so the same instance
        /// must be passed to find an entry; a miss appends a new effect that is still inactive.
        /// </summary>
        private DurationEffect getEffect(object pCastSource, int pId)
        {
            DurationEffect vEffect = null; 
            for(int i = mEffectList.Count - 1; i >= 0; i--)
            {
                KeyValuePair<object, DurationEffect> vPair = mEffectList[i];
                vEffect = mEffectList[i].Value;
                if (vPair.Key == pCastSource && vEffect.getId() == pId)
                {
                    return vEffect;
                }
            }
            vEffect = createEffect(pId);
            mEffectList.Add(new KeyValuePair<object, DurationEffect>(pCastSource, vEffect));
            return vEffect;
        }

        /// <summary>
        /// Inactive entries still waiting for removal are skipped; with two sources each at power
        /// 0.2 for one id, the list part adds up to 0.4, and skill bonuses are added only when a
        /// skill controller exists.
        /// </summary>
        public float getEffectValue(int pId, bool pUseSkill = false)
        {
            float vValue = 0;
            for (int i = 0, count = mEffectList.Count; i < count; i++)
            {
                KeyValuePair<object, DurationEffect> vPair = mEffectList[i];
                DurationEffect vEffect = vPair.Value;
                if (vEffect.isActive() && vEffect.getId() == pId )
                {
                    vValue += vEffect.getEffectValue();
                }
            }
            SkillController vController = mCharacter.getSkillController();
            if (vController)
            {
                vValue += vController.getEffectValue(pId, pUseSkill);
            }
            
            return vValue;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            // Walking backwards lets RemoveAt run inside the loop without skipping the next entry,
            // and an effect that expires during this tick is dropped in the same tick.
            for(int i = mEffectList.Count - 1; i >= 0; i--)
            {
                KeyValuePair<object, DurationEffect> vPair = mEffectList[i];
                DurationEffect vEffect = mEffectList[i].Value;
                vEffect.onManagedUpdate(pSecondsElapsed);
                if (vEffect.isActive()==false)
                {
                    mEffectList.RemoveAt(i);
                }
                if (mEffectList.Count <= 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Clears entries without running onSkillFinished, so subclass end hooks do not fire.
        /// </summary>
        public void reset()
        {
            mEffectList.Clear();
        }

        public DurationEffect startEffect(object pCastSource, int pId, float pDuration, float pPower)
        {
            // A new effect started with duration 0 stays inactive and is removed on the next
            // update.
            return getEffect(pCastSource, pId).startEffect(pDuration, pPower);
        }

        /// <summary>
        /// Like reset, removal skips onSkillFinished; every matching pair is removed.
        /// </summary>
        public void removeEffect(object pCastSource, int pId)
        {
            DurationEffect vEffect = null;
            for (int i = mEffectList.Count - 1; i >= 0; i--)
            {
                KeyValuePair<object, DurationEffect> vPair = mEffectList[i];
                vEffect = mEffectList[i].Value;
                if (vPair.Key == pCastSource && vEffect.getId() == pId)
                {
                    mEffectList.Remove(vPair);
                }
            }
        }

        private DurationEffect createEffect(int pId)
        {
            switch (pId)
            {
                // Any other id gets a plain DurationEffect with no start or finish behaviour.
                case 2:
                    return new EffectTransform(pId, mCharacter);
                case 3:
                    return new EffectHp(pId, 1.0f, mCharacter);
                case 5:
                    return new EffectMove(pId, mCharacter);
            }
            return new DurationEffect(pId);
        }
    }
    public class EffectHp : IntervalEffect
    {
        private GameCharacterController mCharacter;
        private GameCharacterController mKiller;
        private ralderix.BigNumberAlpha mHpChange;
        private bool mHealing;

        public EffectHp(int pId, float pInterval, GameCharacterController pCharacter) : base(pId, pInterval)
        {
            mCharacter = pCharacter;
            mHealing = true;
        }

        /// <summary>
        /// Damage mode needs setInfo first, because the constructor leaves the killer and HP change
        /// unset and turns healing on.
        /// </summary>
        public EffectHp setInfo(GameCharacterController pKiller, ralderix.BigNumberAlpha pHpChange, bool pHealing)
        {
            mKiller = pKiller;
            mHpChange = pHpChange;
            mHealing = pHealing;
            return this;
        }

        protected override void onIntervalEffect()
        {
            if (mHealing)
            {
                // In healing mode the effect's power is applied as an HP percentage each interval,
                // and only when it is positive.
                float vHpValue = getEffectValue();
                if (vHpValue > 0)
                {
                    mCharacter.getHealthController().addHpPercentage(ralderix.BigNumberAlpha.Create(vHpValue));
                }
            }
            else
            {
                mCharacter.lostHp(mKiller, mHpChange);
            }
        }
    }
    public class EffectMove : DurationEffect
    {
        private GameCharacterController mCharacter;

        public EffectMove(int pId, GameCharacterController pCharacter) : base(pId)
        {
            mCharacter = pCharacter;
        }

        protected override void onSkillStart()
        {
            base.onSkillStart();
            // onSkillStart runs on every start, including restarts, so the time scale follows the
            // newest power; its magnitude and its sign go to calcBonusValue separately.
            float vSpeed = getEffectValue();
            float animSpeed = LogicGeneral.calcBonusValue(1f, 
                ralderix.MathUtils.abs(vSpeed), 
                (vSpeed >= 0 ? true:false));
            mCharacter.getAnimationController().setSideTimeScale(animSpeed);
        }

        protected override void onSkillFinished()
        {
            base.onSkillFinished();
            // Side animation speed returns to 1 when the timer runs out.
            mCharacter.getAnimationController().setSideTimeScale(1f);
        }
    }
    public class EffectTransform : DurationEffect
    {
        private GameCharacterController mCharacter;

        public EffectTransform(int pId, GameCharacterController pCharacter) : base(pId)
        {
            mCharacter = pCharacter;
        }

        protected override void onSkillFinished()
        {
            base.onSkillFinished();
            mCharacter.transformAgain();
        }
    }
    public abstract class IntervalEffect : DurationEffect
    {
        private float mInterval;
        /// <summary>
        /// Accumulated time persists across restarts because neither reset nor startEffect clears
        /// it.
        /// </summary>
        private float mSecondsElapsed;

        public IntervalEffect(int pId, float pInterval) : base(pId)
        {
            mInterval = pInterval;
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
            // The base countdown runs first, so on the tick in which an effect expires no final
            // interval fires.
            base.onManagedUpdate(pSecondsElapsed);

            if (isActive())
            {
                mSecondsElapsed += pSecondsElapsed;
                // At most one interval fires per update and the excess carries over: with interval
                // 1 and 0.6-second updates, ticks land at 1.2 and 2.4 seconds.
                if (mSecondsElapsed >= mInterval)
                {
                    mSecondsElapsed -= mInterval;
                    onIntervalEffect();
                }
            }
        }

        protected abstract void onIntervalEffect();
    }
}
