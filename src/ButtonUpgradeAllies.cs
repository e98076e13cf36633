/*
 * Upgrade button for one ally character, with press-and-hold repeats. equipData shows the
 * character and its stats, upgrade pays the gold cost and refreshes, and updateButtonState enables
 * the button only when the cost is affordable. Pressing upgrades once right away. While the button
 * is held, onManagedUpdate, which must be called each frame, upgrades again at an interval that
 * shrinks the longer the press lasts.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using ralderix;

namespace IdleDefense
{
    public class ButtonUpgradeAllies : MonoBehaviour
    {
        /// <summary>
        /// Hold-repeat timing in seconds: the interval starts at 0.75, drops by 2 for each second
        /// held, and stops at 0.1.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75f;
        private const float HOLD_INTERVAL_ACCEL = 2;
        private const float HOLD_INTERVAL_MIN = 0.1f;

        public Text cost;
        public Text levelText;
        public Text dmgPerSeconds;
        public Text hp;
        public Image characterImage;

        public RectTransform milestoneProgressHub, milestoneProgress;
        public ToggleTransform buttonUpgradeView;
        private GameManager mGameManager;
        private CharacterData mData;
        private bool mTouchDown;
        private float mTouchSecondsElapsed;
        private float mTotalHoldSeconds;

        private bool mEnableButton;


        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            mEnableButton = false;
        }

        public void equipData(CharacterData pData)
        {
            mData = pData;

            // A null character returns without clearing the previous display.
            if (mData == null)
            {
                return;
            }
            Sprite sprite = mData.getIcon();
            characterImage.sprite = sprite;
            characterImage.gameObject.SetActive(sprite != null);
            updateInfo();
        }

        private void upgrade()
        {
            if (mData != null)
            {
                CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
                BigNumberAlpha gold = mData.getUpgradeCost();
                if (currencyGroup.payGold(gold))
                {
                    // Refreshing after payment also rechecks affordability, so a hold stops once
                    // gold runs out.
                    updateInfo();
                }
            }
        }

        private void updateInfo()
        {
            bool hasData = mData != null;
            levelText.gameObject.SetActive(hasData);
            cost.gameObject.SetActive(hasData);
            dmgPerSeconds.gameObject.SetActive(hasData);
            milestoneProgress.gameObject.SetActive(hasData);
            this.characterImage.gameObject.SetActive(hasData);
            mEnableButton = hasData;
            if (hasData)
            {
                int level = mData.getLevel();
                levelText.setText(ralderix.Utils.formatString("{0}", level));
                cost.setText(mData.getUpgradeCost().GetKKKString());
                dmgPerSeconds.setText(mData.getBiggestDamage().GetKKKString());
                hp.setText(mData.getHp().GetKKKString());

                // The milestone bar shows progress through the current block of ten levels: level
                // 23 fills 30% of the hub width.
                float percent = (level % 10) * 1.0f / 10;
                Vector2 size = milestoneProgress.sizeDelta;

                milestoneProgress.sizeDelta = new Vector2(percent * milestoneProgressHub.sizeDelta.x, size.y);
            }
            updateButtonState();
        }

        public void updateButtonState()
        {
            mEnableButton = false;
            // The button is switched off first, so it stays off when there is no character.
            buttonUpgradeView.onValueChanged(false);

            if(mData != null)
            {
                CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
                bool canAfford = cg.canPayGold(mData.getUpgradeCost());
                mEnableButton = canAfford;
                buttonUpgradeView.onValueChanged(canAfford);
            }
        }

        public void onPointerDown()
		{
            if (mEnableButton)
            {
    			mTouchDown = true;
    			this.upgrade();
    			mTouchSecondsElapsed = 0;
    			mTotalHoldSeconds = 0;
            }
		}

        public void onPointerUp()
		{
			this.mTouchDown = false;
		}

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mEnableButton && mTouchDown)
            {
                mTotalHoldSeconds += pSecondsElapsed;
                // After 0.2 seconds held, the interval is 0.75 - 0.4 = 0.35; from about 0.325
                // seconds on, it stays at the 0.1 minimum.
                float speed = HOLD_INTERVAL_START - HOLD_INTERVAL_ACCEL * mTotalHoldSeconds;
                if (speed < HOLD_INTERVAL_MIN)
                    speed = HOLD_INTERVAL_MIN;
                
                mTouchSecondsElapsed += pSecondsElapsed;
                if(mTouchSecondsElapsed > speed)
                {
                    // Subtracting the interval keeps leftover time, so repeats stay on schedule
                    // across uneven frames.
                    mTouchSecondsElapsed -= speed;
                    upgrade();
                }
            }
        }
    }
}
