/*
 * Drives one ally's panel. It shows level, upgrade cost, damage, hp and milestone progress, buys
 * levels with gold, and relays the character's skill cooldown and manual skill trigger. setUp
 * subscribes to gold changes and OnDestroy unsubscribes; equipData then equipSkill bind the data
 * and the live character. The owner must call onManagedUpdate every frame, where flags set by the
 * pointer handlers turn into timed upgrades, range previews and fades. Affordability is held in
 * mEnableUpgrade, which updateButtonState recomputes after each upgrade and gold change, and which
 * the press, repeat and notification logic all read.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// It also click on character "skill"
    /// </summary>
    public class AlliesSlot : MonoBehaviour
    {

        /// <summary>
        /// Alpha bytes out of 255 for the Color32 tint of skillProgress: 150 with a black tint
        /// while the fill is positive, 200 with a white tint once the fill reaches zero.
        /// </summary>
        private const byte BLACK_OPACITY = 150;
        private const byte WHITE_OPACITY = 200;

        /// <summary>
        /// Repeat-upgrade timing in seconds: the interval starts at 0.75 and shrinks by 2 s for
        /// every second held, bottoming out at 0.1; after 3 s held, each step buys as many levels
        /// as gold allows. Example: at 0.2 s held the interval is 0.35, and from 0.325 s on it
        /// stays at 0.1.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75f;
        private const float HOLD_INTERVAL_ACCEL = 2f;
        private const float HOLD_INTERVAL_MIN = 0.1f;
        private const float ALL_IN_SECONDS = 3f;

        /// <summary>
        /// Invoked after each successful paid upgrade, once the level is set, saved and the UI
        /// refreshed.
        /// </summary>
        public UnityAction onJustUpgraded;

        [Header("Base Info")]
        public Text levelText;
        public Text dmgPerSeconds;

        public Text hp;
        public Image characterImage;
        public RectTransform milestoneProgressHub;
        public RectTransform milestoneProgress;
        public RectTransform selfBorder;
        public RectTransform border;
        public Transform upgradeButton;
        public Transform skillButton;
        public Transform upgradeHub;

        [Header("Upgrade Info")]
        public Text cost;
        public ToggleTransform buttonUpgradeView;
        #region skill

        [Header("Skill Info")]
        public Image skillProgress;
        public RectTransform progressTransform;
        public GameObject notification;
        #endregion

        /// <summary>
        /// Character whose skill this slot drives; null when equipSkill received no character,
        /// which also hides the slot.
        /// </summary>
        private GameCharacterController mCharacter;
        /// <summary>
        /// Last fill passed to updateSkillProgress; it starts at 0, so an initial call with 0
        /// changes nothing.
        /// </summary>
        private float mLastFillPercentage;
        /// <summary>
        /// Equip slot whose spawn cooldown overrides the skill fill while it reports a pending
        /// spawn.
        /// </summary>
        private AlliesEquipSlot mAlliesSlot;
        /// <summary>
        /// Set while the spawn cooldown drives the fill, so that on the frame after it ends the
        /// fill is reset to 1 exactly once.
        /// </summary>
        private bool mUpdateSpawnCoolDown;
        private GameManager mGameManager;

        private CharacterData mData;

        //upgrade that allow hold
        private bool mTouchDown;
        /// <summary>
        /// Seconds accumulated toward the next repeat upgrade; the interval is subtracted rather
        /// than zeroed, so leftover time carries over.
        /// </summary>
        private float mTouchSecondsElapsed;
        /// <summary>
        /// Seconds since the last upgrade press, used to shrink the interval and to switch to
        /// all-in. Only a new press resets it, so under auto-upgrade it keeps growing.
        /// </summary>
        private float mTotalHoldSeconds;
        /// <summary>
        /// True only while gold covers the next level's cost, as set by updateButtonState; it gates
        /// presses, repeats and the notification badge.
        /// </summary>
        private bool mEnableUpgrade;

        /// <summary>
        /// Seconds the skill button has been held; the range preview appears at 0.5.
        /// </summary>
        private float mSkillHoldingSeconds;
        /// <summary>
        /// Set on a skill press when the character can be targeted, and cleared on release or exit;
        /// release fires the skill only while this is still set.
        /// </summary>
        private bool mSkillHolding;

        private SkillRangeViewer mSkillRangeViewer;

        public AlliesSlot setSkillRangeView(SkillRangeViewer pSkillRangeView)
        {
            mSkillRangeViewer = pSkillRangeView;
            return this;
        }

        public CharacterData getCharacterData()
        {
            return mData;
        }

        public bool isCanUpgrade()
        {
            return mEnableUpgrade;
        }

        #region progress image

        [SerializeField]
        private Image mImgUpgrade;

        [SerializeField]
        private Sprite mSpriteMilestoneUpgradeBtn;

        [SerializeField]
        private Sprite mSpriteUpgradeBtn;

        /// <summary>
        /// Fade of the progress image from mFromAlpha to 0 over 0.5 s; it is started when the skill
        /// fill hits 0 and advanced in onManagedUpdate.
        /// </summary>
        private bool mFading;
        private float mFadingSecondsElapsed;
        private float mFromAlpha;
        private Image mProgressImage;

        /// <summary>
        /// Looks up the Image on progressTransform once and caches it for later fades.
        /// </summary>
        private Image getProgressImage()
        {
            if (mProgressImage == null)
            {
                mProgressImage = progressTransform.GetComponent<Image>();
            }
            return mProgressImage;
        }

        #endregion

        // Use this for initialization
        private void Start()
        {

        }

        /// <summary>
        /// Undoes the gold-change subscription made in setUp, so the dispatcher stops calling into
        /// a destroyed slot.
        /// </summary>
        void OnDestroy()
        {
            RGame.getInstance().getEventDispatcher().removeListener<GoldChangeEvent>(onGoldChanged);
        }
        /// <summary>
        /// Must run before gold events or upgrades: it stores the manager used for upgrade FX,
        /// starts with upgrading disabled and subscribes to gold changes.
        /// </summary>
        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            mEnableUpgrade = false;
            notification.SetActive(false);
            RGame.getInstance().getEventDispatcher().addListener<GoldChangeEvent>(onGoldChanged);
        }

        /// <summary>
        /// Null data is allowed: the icon is left as is, and updateInfo hides the stat texts and
        /// disables upgrading.
        /// </summary>
        public void equipData(CharacterData pData)
        {
            mData = pData;
            if (mData != null)
            {
                characterImage.sprite = mData.getIcon();
            }

            updateInfo();
        }

        /// <summary>
        /// Needs equipData first and returns unchanged when no data is set. A null character hides
        /// the whole slot; otherwise the character's skill controller reports progress to
        /// updateSkillProgress, and the fill starts full.
        /// </summary>
        public void equipSkill(AlliesEquipSlot pAlliesSlot, GameCharacterController pCharacter)
        {
            if (mData == null)
            {
                return;
            }
            mAlliesSlot = pAlliesSlot;
            bool show = pCharacter != null;
            UIHelper.setVisible(this, show);
            if (show)
            {
                mCharacter = pCharacter;
                characterImage.sprite = mData.getIcon();

                SkillController sc = mCharacter.getSkillController();
                if (sc != null)
                {
                    sc.setSkillProgressUpdate(updateSkillProgress);
                }
                updateSkillProgress(1);
            }
            else
            {
                mCharacter = null;
            }
        }

        /// <summary>
        /// Any positive fill counts as active and gets a black tint at 150/255. A fill of exactly 0
        /// switches to white at 200/255, restores the fill to full and starts fading the progress
        /// image from its current alpha.
        /// </summary>
        private void updateSkillProgress(float pFillPercentage)
        {
            if (mLastFillPercentage != pFillPercentage)
            {
                mLastFillPercentage = pFillPercentage;
                skillProgress.fillAmount = mLastFillPercentage;
                bool lActive = mLastFillPercentage > 0;
                byte targetOpacity = lActive ? BLACK_OPACITY : WHITE_OPACITY;
                if (skillProgress.color.a != targetOpacity)
                {
                    byte rgbValue = (byte)(lActive ? 0 : 255);
                    skillProgress.color = (Color)new Color32(rgbValue, rgbValue, rgbValue, targetOpacity);
                    if (!lActive)
                    {
                        skillProgress.fillAmount = 1;
                        mFading = true;
                        mFromAlpha = getProgressImage().color.a;
                        mFadingSecondsElapsed = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame driver called by the owner with the elapsed seconds. It runs, in order, held
        /// or auto upgrades, the spawn cooldown overlay, the held-skill range preview and the
        /// progress image fade.
        /// </summary>
        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mEnableUpgrade)
            {
                if (mTouchDown || GameProperties.getInstance().isAutoUpgrade())
                {
                    mTotalHoldSeconds += pSecondsElapsed;
                    float holdInterval = HOLD_INTERVAL_START - HOLD_INTERVAL_ACCEL * mTotalHoldSeconds;
                    if (holdInterval < HOLD_INTERVAL_MIN)
                    {
                        holdInterval = HOLD_INTERVAL_MIN;
                    }
                    mTouchSecondsElapsed += pSecondsElapsed;
                    // After 3 s held, an upgrade fires every frame and buys as many levels as gold
                    // covers.
                    bool lAllIn = mTotalHoldSeconds >= ALL_IN_SECONDS;
                    if (mTouchSecondsElapsed > holdInterval || lAllIn)
                    {
                        mTouchSecondsElapsed -= holdInterval;
                        upgrade(lAllIn);
                    }
                }
            }

            // While a spawn is pending, the fill shows the remaining cooldown as 1 minus progress
            // over a black-and-white icon; progress 0.25 gives a fill of 0.75.
            if (mAlliesSlot != null && mAlliesSlot.needSpawn())
            {
                updateSkillProgress(1 - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
                characterImage.sprite = mData.GetBWIcon();
            }
            else if (mUpdateSpawnCoolDown)
            {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1);
            }

            if (mSkillHolding)
            {
                mSkillHoldingSeconds += pSecondsElapsed;
                // Past 0.5 s the range is shown again every frame for as long as the hold lasts.
                if (mSkillHoldingSeconds >= 0.5f)
                {
                    if (mSkillRangeViewer)
                    {
                        SkillController controller = mCharacter.getSkillController();
                        if (controller)
                        {
                            mSkillRangeViewer.showRange(controller.getActiveSkill());
                        }
                    }
                }
            }

            if (mFading)
            {
                mFadingSecondsElapsed += pSecondsElapsed;
                // Linear fade over 0.5 s: at 0.25 s the alpha is half of mFromAlpha; at 0.5 s or
                // later it is 0 and fading stops.
                float fadingProgress = mFadingSecondsElapsed / 0.5f;
                if (fadingProgress >= 1)
                {
                    fadingProgress = 1;
                    mFading = false;
                }
                Image progressImage = getProgressImage();
                Color lPColor = progressImage.color;
                progressImage.color = new Color(lPColor.r, lPColor.g, lPColor.b, mFromAlpha + (fadingProgress * (0 - mFromAlpha)));
            }
        }

        /// <summary>
        /// Pays for one level, or with pAllIn for the most levels gold covers, and changes state
        /// only when payGold succeeds.
        /// </summary>
        private void upgrade(bool pAllIn)
        {
            if (mData != null)
            {
                int targetLevel = mData.getLevel() + 1;

                BigNumberAlpha lcost = mData.getUpgradeCost();
                CurrencyGroup c = GameData.getInstance().getCurrencyGroup();

                if (pAllIn)
                {
                    // The cost is summed level by level. Example: at level 5 with getUpgradeCost
                    // 10, calcUpgradeCost(6) 12, calcUpgradeCost(7) 15 and 30 gold, 22 is payable,
                    // so the target becomes 7 and lcost 22. The next total, 37, is not payable, so
                    // 22 is paid for two levels.
                    BigNumberAlpha inflatedCost = lcost + mData.calcUpgradeCost(targetLevel);

                    while (c.canPayGold(inflatedCost))
                    {
                        targetLevel++;
                        lcost = inflatedCost;
                        inflatedCost += mData.calcUpgradeCost(targetLevel);
                    }
                }

                // A failed payment leaves the level, the save and the UI untouched.
                if (c.payGold(lcost))
                {
                    GameData.getInstance().getObjectiveGroup().addDailyQuestCount(HOFTHero_GameCore.DailyObjective.KEY.UPGRADE_ANY_TIMES, 1);

                    SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade);
                    mData.setLevel(targetLevel);

                    mData.save();
                    // updateInfo also re-checks affordability, so repeats stop once gold runs
                    // short.
                    updateInfo();
                    mGameManager.getGameScene().gameUI.playUpgradeFX(this.transform.position);

                    if (onJustUpgraded != null)
                    {
                        onJustUpgraded();
                    }
                }
            }
        }

        /// <summary>
        /// With no data it hides level, cost, damage, milestone bar and icon. Otherwise it fills
        /// the texts and sizes the milestone bar. In both cases it then recomputes upgrade
        /// availability.
        /// </summary>
        public void updateInfo()
        {
            bool lCheckData = mData != null;
            levelText.gameObject.SetActive(lCheckData);
            cost.gameObject.SetActive(lCheckData);
            dmgPerSeconds.gameObject.SetActive(lCheckData);

            milestoneProgress.gameObject.SetActive(lCheckData);
            characterImage.gameObject.SetActive(lCheckData);
            // Provisional value; updateButtonState below replaces it with the gold check.
            mEnableUpgrade = lCheckData;
            if (lCheckData)
            {
                int lEvolveStep = mData.getLevel();
                UIHelper.setText(levelText, Utils.formatString("{0}", lEvolveStep));
                UIHelper.setText(cost, mData.getUpgradeCost().GetKKKString());
                UIHelper.setText(dmgPerSeconds, mData.getBiggestAttackData().getDamage(false).GetKKKString());
                UIHelper.setText(hp, mData.getHp().GetKKKString());

                // Fraction of the way to the next multiple of 10: level 27 gives 7 / 10 = 0.7 of
                // the hub width, and level 30 gives 0.
                float nextMilestonePercent = ((int)(lEvolveStep % 10)) * 1f / 10;

                Vector2 lSize = milestoneProgress.sizeDelta;
                milestoneProgress.sizeDelta = new Vector2(nextMilestonePercent * milestoneProgressHub.sizeDelta.x, lSize.y);
            }
            updateButtonState();

            if (mData != null)
            {
                // A level just before a multiple of 10, such as 9 or 19, swaps in the milestone
                // button sprite and a different bar color.
                if ((mData.getLevel() + 1) % 10 == 0)
                {
                    mImgUpgrade.sprite = mSpriteMilestoneUpgradeBtn;
                    milestoneProgress.GetComponent<Image>().color = Utils.hexToColor("FC6320FF");

                }
                else
                {
                    mImgUpgrade.sprite = mSpriteUpgradeBtn;
                    milestoneProgress.GetComponent<Image>().color = Utils.hexToColor("7BD13AFF");

                }
            }
        }

        /// <summary>
        /// Disables first so that null data leaves upgrading off, then enables it only if gold
        /// covers getUpgradeCost. The notification badge shows only when an upgrade is affordable
        /// and the upgrade hub is hidden.
        /// </summary>
        private void updateButtonState()
        {
            mEnableUpgrade = false;

            buttonUpgradeView.onValueChanged(false);
            if (mData != null)
            {
                bool lEnable = GameData.getInstance().getCurrencyGroup().canPayGold(mData.getUpgradeCost());
                mEnableUpgrade = lEnable;

                buttonUpgradeView.onValueChanged(lEnable);
            }

            notification.SetActive(mEnableUpgrade && !upgradeHub.gameObject.activeSelf);
        }

        //skill toggle event

        public void onSkillPointerDown()
        {
            // A hold starts only for a character that can currently be targeted; any shown range
            // is hidden either way.
            if (mCharacter != null && mCharacter.canBeTarget())
            {
                mSkillHolding = true;
                mSkillHoldingSeconds = 0;
            }
            mSkillRangeViewer.hideRange();
        }
        public void onSkillPointerUp()
        {
            // Release fires the skill only if the hold was started and not cancelled by
            // onSkillPointerExit, so dragging off the button cancels it.
            if (mSkillHolding)
            {
                mSkillHolding = false;
                mSkillRangeViewer.hideRange();
                doSkill();
            }

        }
        public void onSkillPointerExit()
        {
            // Leaving the button cancels the hold without firing the skill.
            mSkillHolding = false;
            mSkillRangeViewer.hideRange();
        }

        public void onUpgradePointerDown()
        {
            // Upgrades once on press, then zeroes both timers so the first repeat waits the full
            // 0.75 s start interval.
            if (mEnableUpgrade)
            {
                mTouchDown = true;
                upgrade(false);
                mTouchSecondsElapsed = 0;
                mTotalHoldSeconds = 0;
            }
        }

        public void onUpgradePointerUp()
        {
            // Ends press-driven repeats; auto-upgrade still continues in onManagedUpdate.
            mTouchDown = false;
        }

        private void doSkill()
        {
            if (mCharacter != null)
            {
                bool result = mCharacter.doSkillManual();
            }
        }

        /// <summary>
        /// Skill layout: only the skill button and a border 208 high. Here the badge shows whenever
        /// an upgrade is affordable.
        /// </summary>
        public void switchToSkillState()
        {
            UIHelper.setVisible(skillButton, true);
            UIHelper.setVisible(upgradeButton, false);

            var lPrevSize = border.sizeDelta;
            border.sizeDelta = new Vector2(lPrevSize.x, 208);
            selfBorder.sizeDelta = new Vector2(lPrevSize.x, 208);

            UIHelper.setVisible(upgradeHub, false);

            notification.SetActive(mEnableUpgrade);
        }
        /// <summary>
        /// Upgrade layout: both buttons, the upgrade hub and a border 340 high; the badge is hidden
        /// in this layout.
        /// </summary>
        public void switchToUpgradeState()
        {
            UIHelper.setVisible(skillButton, true);
            UIHelper.setVisible(upgradeButton, true);
            var lPrevSize = border.sizeDelta;
            border.sizeDelta = new Vector2(lPrevSize.x, 340);
            selfBorder.sizeDelta = new Vector2(lPrevSize.x, 340);

            UIHelper.setVisible(upgradeHub, true);

            notification.SetActive(false);
        }

        public void onGoldChanged(GoldChangeEvent pEvent)
        {
            // activeSelf checks only this object, so a slot switched off on itself keeps its old
            // button state until updateInfo or a later gold event.
            if (!gameObject.activeSelf)
            {
                return;
            }
            updateButtonState();
        }
    }
}
