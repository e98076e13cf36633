/*
 * Tracks current and maximum HP as BigNumberAlpha values, keeps a scaled HP bar in step, and
 * blinks the bar when HP is at or below a tenth of the maximum. setHp is the central step that
 * clamps the value, recomputes the percentage, resizes and shifts the bar, and sets the blink and
 * out-of-HP flags; adding, resetting and refreshing all pass through it, while a lethal subtractHp
 * sets the zero state directly. resetData must set the maximum before setHp divides by it, and
 * init must supply the character before healing with bonuses or heal text is used. onManagedUpdate
 * drives the blink by toggling the bar's visibility.
 */
using ralderix;
using System;
using UnityEngine;
using static ralderix.UIHelper;

namespace IdleDefense
{
    public class HealthController : MonoBehaviour
    {
        const float BLINK_INTERVAL_SECONDS = 0.2f;
        const float BLINK_THRESHOLD = 0.1f;

        public SpriteRenderer hpFrame;
        public SpriteRenderer hpProgress;

        private BigNumberAlpha mHp;

        private BigNumberAlpha mMaxHp;

        private bool mOutOfHp;

        private bool mBlink;

        private bool mLostHp;

        private float mHpPercentage;

        private float mBlinkSecondsElapsed;

        private GameCharacterController mCharacter;

        public BigNumberAlpha getHp()
        {
            return mHp;
        }

        public BigNumberAlpha getMaxHp()
        {
            return mMaxHp;
        }

        public void setHp(BigNumberAlpha pHp)
        {
            // Values at or above the maximum are clamped to it, and a full bar clears the lost-HP
            // flag.
            if (pHp.CompareTo(getMaxHp()) >= 0)
            {
                mHp = getMaxHp();
                mHpPercentage = 1;
                mLostHp = false;
            }
            else
            {
                // A negative value is replaced with a default-constructed value before storing.
                if (pHp.CompareTo(0f) < 0)
                {
                    pHp = new BigNumberAlpha();
                }
                mHp = pHp;
                // E.g. 250 of 1000 gives 0.25.
                mHpPercentage = (float)(mHp / mMaxHp).readableValue;

                mLostHp = true;
            }

            if (hpProgress)
            {
                // The bar is scaled on x only; its x position is set absolutely, not added to the
                // old x, so repeated calls do not drift. E.g. sprite width 2 at 0.25 gives x =
                // 0.75.
                hpProgress.transform.localScale = new Vector3(mHpPercentage, 1, 1);

                Vector3 pos = hpProgress.transform.localPosition;
                hpProgress.transform.localPosition = new Vector3((1f - mHpPercentage) * getSpriteSize(hpProgress.sprite).x * 0.5f, pos.y, pos.z);
            }

            // E.g. with max 1000, HP 100 blinks and 101 does not; the blink timer resets only when
            // this state flips.
            bool mLastBlink = getHp().CompareTo(getMaxHp() / 10f) <= 0;
            if (mBlink != mLastBlink)
            {
                mBlink = mLastBlink;
                mBlinkSecondsElapsed = 0;
            }

            // At zero HP the blink is cancelled and the bar hidden; while blinking, visibility is
            // left to onManagedUpdate.
            mOutOfHp = getHp().CompareTo(0f) <= 0;
            if (mOutOfHp)
            {
                mBlink = false;
                setProgressVisible(false);
            }
            else if (!mBlink)
            {
                setProgressVisible(true);
            }
        }

        private void setProgressVisible(bool pVisible)
        {
            if (hpProgress)
            {
                hpProgress.gameObject.SetActive(pVisible);
            }
            if (hpFrame)
            {
                hpFrame.gameObject.SetActive(pVisible);
            }
        }

        public bool isOutOfHp()
        {
            return mOutOfHp;
        }

        public float getHpPercentage()
        {
            return mHpPercentage;
        }

        public bool isLostHp()
        {
            return mLostHp;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mBlink)
            {
                mBlinkSecondsElapsed += pSecondsElapsed;
                // Subtracting the interval instead of zeroing keeps leftover time, so the 0.2 s
                // rhythm holds across uneven frames; with no hpProgress the bar is always set
                // hidden.
                if (mBlinkSecondsElapsed >= BLINK_INTERVAL_SECONDS)
                {
                    mBlinkSecondsElapsed -= BLINK_INTERVAL_SECONDS;

                    bool visible = hpProgress ? (!hpProgress.gameObject.activeSelf) : false;
                    setProgressVisible(visible);
                }
            }
        }

        /*
         * Return true if taken critial damage
         */
        public bool subtractHp(BigNumberAlpha pDamage)
        {
            // Damage equal to or above current HP zeroes everything directly and returns false,
            // however large the hit.
            if (getHp().CompareTo(pDamage) <= 0)
            {
                mHp = new BigNumberAlpha();
                mOutOfHp = true;
                mBlink = false;
                mHpPercentage = 0;
                setProgressVisible(false);
            }
            else
            {
                setHp(getHp() - pDamage);
                // True when damage is at least 5% of max HP, e.g. 50 against max 1000.
                if ((pDamage * 100f).CompareTo(getMaxHp() * 5f) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a percentage of max HP into an amount, which then gets the same bonuses as a
        /// flat heal.
        /// </summary>
        public void addHpPercentage(BigNumberAlpha pPercentage)
        {
            BigNumberAlpha addingHp = LogicGeneral.calcPercentage(getMaxHp(), pPercentage);
            addHpQuantity(addingHp);
        }

        public void addHpQuantity(BigNumberAlpha pQuantity)
        {
            // Needs init to have set the character, since its artifact and item bonuses are read
            // here.
            addHp(LogicGeneral.calcBonusValue(pQuantity, mCharacter.getData().getArtifactBonus(), mCharacter.getData().getItemBonus(), 20), true);
        }

        private void addHp(BigNumberAlpha pHp, bool pShowEffect = true)
        {
            setHp(getHp() + pHp);
            if (pShowEffect)
            {
                // The text shows the requested amount, not what was actually gained after clamping
                // at max, 3 units above the character.
                mCharacter.getGameManager().getGameScene().gameUI.obtainHealText(pHp, transform.position + new Vector3(0, 3, 0), 1);
            }
        }

        /// <summary>
        /// With pAddingHp the current HP is raised, capped at the new max and without heal text;
        /// with null HP is filled to the new max.
        /// </summary>
        public void resetData(BigNumberAlpha pMaxHp, BigNumberAlpha pAddingHp)
        {
            mMaxHp = pMaxHp;
            if (pAddingHp != null)
            {
                addHp(pAddingHp, false);
            }
            else
            {
                setHp(pMaxHp);
            }
        }

        public void refresh()
        {
            // Re-applies current HP, e.g. clamping it and redrawing the bar after the maximum has
            // changed.
            setHp(mHp);
        }

        public HealthController init(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
            return this;
        }

        public void updateHpProgressColor(GameCharacterType pCharType)
        {
            if (hpProgress)
            {
                // Heroes get a green bar, every other type red.
                hpProgress.color = pCharType == GameCharacterType.Hero ? Utils.hexToColor("00ff00") : Utils.hexToColor("ed4032");
            }
        }
    }
}
