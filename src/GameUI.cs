/*
 * Runs the battle HUD: menu buttons, tower HP bars, currency and power-up displays, floating
 * combat texts, pooled upgrade particles, the free-spin casino button and the starter pack offer.
 * initialize is called from GameScene.Start and guarded to run once. It wires the buttons to
 * MenuScene, decides which buttons start disabled or hidden, and subscribes to game events that
 * OnDestroy removes. Event handlers then toggle notification badges and buttons. Floating texts
 * come from per-index pools built on first use, and upgrade particles from seven instances made in
 * Start. The casino button re-checks itself on an Invoke timer, and lost-tree events raise the
 * chance of offering the starter pack.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    using ralderix;

    public class GameUI : MonoBehaviour
    {
        /// <summary>
        /// Holds the seven instances filled in Start; playUpgradeFX rotates through them.
        /// </summary>
        private List<CustomParticleFX> mUpgradeFX = new List<CustomParticleFX>();
        /// <summary>
        /// Keyed by effect-text index (0 damage, 1 crit, 2 gold, 3 heal, 4 miss, as the obtain
        /// methods use them); obtainTextEffect creates each list on its first request.
        /// </summary>
        private Dictionary<int, List<Text>> mTextEffectsPool = new Dictionary<int, List<Text>>();

        [Header("* Buttons")]
        public Button btnArtifactsPanel;
        public Button btnSettingPanel;
        public Button btnObjectivePanel;
        public Button btnChallengePanel;
        public Button btnStorePanel;
        public Button btnCharactersPanel;
        public Button btnCasino;
        public Button btnSpecialPack;

        [Header("* Notifications")]
        [SerializeField]
        private GameObject mCharacterNotification;
        [SerializeField]
        private GameObject mObjectiveNotification;

        [Header("* HP Bars")]
        [SerializeField]
        private Image mAlliesTowerHpProgress;
        [SerializeField]
        private Image mEnemyTowerHpProgress;

        [Header("* Other")]
        [SerializeField]
        private CurrencyView mCurrencyHub;
        [SerializeField]
        private PowerUpTimersHUD mPowerUpTimersShow;
        [SerializeField]
        private Transform mFXLayer;

        /// <summary>
        /// Name of iKCheckFreeSpinCasino as passed to Invoke and CancelInvoke; Unity finds the
        /// method by this string, so it must match the method name exactly.
        /// </summary>
        private const string METHOD_CHECKING_FREE_SPIN = "iKCheckFreeSpinCasino";
        private bool mDidShowStarterPack;
        /// <summary>
        /// Records whether the artifacts button is already enabled, so onStageChanged enables it at
        /// most once.
        /// </summary>
        private bool mEnableArtifactBtn;
        /// <summary>
        /// Counts the LostTreeEvents received by this component; it feeds the starter pack chance
        /// in onLostTree.
        /// </summary>
        private int lostCount;

        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private GameManager mGameManager
        {
            get
            {
                return GameManager.instance;
            }
        }

        private MenuScene mMenuScene
        {
            get
            {
                return MenuScene.instance;
            }
        }

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        private void Start()
        {
            // Builds seven inactive copies of the upgrade effect under the FX layer; that is the
            // most playUpgradeFX can show at once before it reuses a playing one.
            ParticleSystem upgradeOnFX = PrefabCollection.instance.upgradeAlliesEffect;
            for (int i = 0; i < 7; i++)
            {
                ParticleSystem particle = Instantiate(upgradeOnFX, mFXLayer);
                mUpgradeFX.Add(new CustomParticleFX(particle.gameObject));
                particle.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Mirrors initialize: the button listeners, dispatcher listeners and objective panel
            // hide handler added there are removed here.
            btnCharactersPanel.onClick.RemoveAllListeners();
            btnArtifactsPanel.onClick.RemoveAllListeners();
            btnStorePanel.onClick.RemoveAllListeners();
            btnObjectivePanel.onClick.RemoveAllListeners();
            btnSettingPanel.onClick.RemoveAllListeners();
            btnCasino.onClick.RemoveAllListeners();
            btnChallengePanel.onClick.RemoveAllListeners();
            btnSpecialPack.onClick.RemoveAllListeners();
            mRGame.getEventDispatcher().removeListener<ItemNotificationEvent>(onShowItemNoti);
            mRGame.getEventDispatcher().removeListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            mRGame.getEventDispatcher().removeListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            mRGame.getEventDispatcher().removeListener<StartTutorialEvent>(onStartTutorial);
            mRGame.getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
            mRGame.getEventDispatcher().removeListener<StageChangeEvent>(onStageChanged);
            mRGame.getEventDispatcher().removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            mRGame.getEventDispatcher().removeListener<LostTreeEvent>(onLostTree);
            mMenuScene.objectivePanel.onDidHideEvent -= onObjectivePanelHide;
        }

        private bool mInitialized;
        internal void initialize() {
            // Guarded so that repeated calls do not add listeners twice.
            if (mInitialized) return;
            mInitialized = true;

            //Adding Listener
            btnCharactersPanel.onClick.AddListener(mMenuScene.showEquipCharacterScene);
            btnArtifactsPanel.onClick.AddListener(mMenuScene.showArtifactScene);
            btnStorePanel.onClick.AddListener(mMenuScene.showStorePanel);
            btnObjectivePanel.onClick.AddListener(mMenuScene.showObjectivePanel);
            btnSettingPanel.onClick.AddListener(mMenuScene.showSettingPanel);
            btnCasino.onClick.AddListener(mMenuScene.showCasinoPanel);
            // The casino button starts hidden and iKCheckFreeSpinCasino below decides whether to
            // show it; the special pack button stays hidden until checkToShowStarterPackButton
            // turns it on.
            btnCasino.SetActive(false);
            btnChallengePanel.onClick.AddListener(btnChallengePanel_Pressed);
            btnSpecialPack.onClick.AddListener(btnSpecialPack_Pressed);
            btnSpecialPack.SetActive(false);

            iKCheckFreeSpinCasino();

            // The characters button stays dimmed and non-interactive unless the equip-hero or
            // receive-item tutorial is ready or complete; onStartTutorial can enable it later.
            if (!mGameData.getTutGroup().isReadyOrComplete(new int[2] { TutGroup.TUT_EQUIP_HERO, TutGroup.TUT_RECIEVE_ITEM }))
            {
                enableButton(btnCharactersPanel, false);
            }
            // Artifacts unlock if either go-home tutorial is ready or complete, the player has
            // reset at least once, or the stage for MIN_RESETABLE_WAVE has been reached; otherwise
            // onStageChanged unlocks them later.
            if (mGameData.getTutGroup().isReadyOrComplete(new int[2] { TutGroup.TUT_GO_HOME, TutGroup.TUT_AFTER_GO_HOME }) || mGameData.getGamePlayGroup().getResetTimes() > 0 || LogicGeneral.checkReachStage(LogicGeneral.calcStage(GameConstants.MIN_RESETABLE_WAVE)))
            {
                mEnableArtifactBtn = true;
            }
            else
            {
                mEnableArtifactBtn = false;
                enableButton(btnArtifactsPanel, false);
            }
            mRGame.getEventDispatcher().addListener<ItemNotificationEvent>(onShowItemNoti);
            mRGame.getEventDispatcher().addListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            mRGame.getEventDispatcher().addListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            mRGame.getEventDispatcher().addListener<StartTutorialEvent>(onStartTutorial);
            mRGame.getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
            mRGame.getEventDispatcher().addListener<StageChangeEvent>(onStageChanged);
            mRGame.getEventDispatcher().addListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            mRGame.getEventDispatcher().addListener<LostTreeEvent>(onLostTree);

            // The currency hub is filled with the current gold and gem display values right after
            // its own initialize.
            mCurrencyHub.initialize();
            CurrencyGroup currencyGroup = mGameData.getCurrencyGroup();
            mCurrencyHub.setAmount(currencyGroup.getGoldDistplay(), currencyGroup.getGemDisplay());
            mPowerUpTimersShow.setUp();
            mMenuScene.objectivePanel.onDidHideEvent += onObjectivePanelHide;
        }

        private bool isBlockedUIView
        {
            get
            {
                // True while any menu panel is open; floating texts are not spawned then.
                return mMenuScene.isThereAnyPanelActive();
            }
        }

        internal void setTowerHP(float pPercentage, bool isAlly)
        {
            // The ally bar is the default and isAlly false picks the enemy bar. pPercentage is
            // written straight to fillAmount, which Unity clamps to 0..1, so it acts as a
            // fraction, e.g. 0.4 fills 40%.
            Image h = getTowerProgress(GameCharacterType.ALLIES);
            if (!isAlly) h = getTowerProgress(GameCharacterType.ENEMY);
            h.fillAmount = pPercentage;
        }

        /// <summary>
        /// pIndex picks the pool and prefab. The text appears at the world position shifted by a
        /// random -0.5..0.5 on x and converted into the UI camera, at half size times pScale. It
        /// then rises and is deactivated when the tween ends.
        /// </summary>
        internal void spawnTextEffect(int pIndex, string pStr, Vector3 pPosition, float pAdd = 0.5f, float pScale = 1f)
        {
            if (isBlockedUIView) return;

            Vector3 hpPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(pPosition + new Vector3(MathUtils.random(-0.5f, 0.5f), 0));
            Text text = obtainTextEffect(pIndex, pStr);
            text.transform.position = hpPos;
            text.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f) * pScale;
            var c = text.color;
            // Keeps the prefab's RGB but forces full opacity.
            text.color = new Color(c.r, c.g, c.b, 1);
            // The text rises (pAdd ± 0.2) × pScale over 0.3 to 0.7 s. With the default pAdd 0.5
            // and scale 1 it climbs 0.3 to 0.7 units, while gold texts with 1.2 climb 1.0 to 1.4.
            LeanTween.moveY(text.gameObject, hpPos.y + (pAdd + MathUtils.random(-0.2f, 0.2f)) * pScale, MathUtils.random(0.3f, 0.7f)).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                text.SetActive(false);
            });
        }
        
        internal void obtainDmgText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            // Damage texts use pool 0; the shown string comes from BigNumberAlpha.GetKKKString.
            spawnTextEffect(0, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainCritText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            // Crit texts use pool 1; the string overload below shares that pool for custom
            // content.
            spawnTextEffect(1, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainCritText(string pContent, Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            spawnTextEffect(1, pContent, pPosition, 0.5f, pScale);
        }

        internal void obtainGoldText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            // Gold texts use pool 2 and rise further, 1.2 instead of 0.5.
            spawnTextEffect(2, pValue.GetKKKString(), pPosition, 1.2f, pScale);
        }

        internal void obtainHealText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            // Heal texts use pool 3.
            spawnTextEffect(3, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainMissText(Vector3 pPosition, float pScale = 1f)
        {
            if (isBlockedUIView) return;
            // Miss texts use pool 4 with a fixed label.
            spawnTextEffect(4, "miss", pPosition, 0.5f, pScale);
        }

        internal void playUpgradeFX(Vector3 pPosition)
        {
            CustomParticleFX fx = null;
            // Takes the first idle instance and moves it to the end of the list, so idle instances
            // are drawn from the front in rotation.
            for (int i = 0; i < mUpgradeFX.Count; i++)
            {
                if (!mUpgradeFX[i].enabled)
                {
                    fx = mUpgradeFX[i];
                    //Switch loop
                    mUpgradeFX.Remove(fx);
                    mUpgradeFX.Add(fx);
                    break;
                }
            }
            // When all seven are busy, index 0 is restarted; because every pick moves to the end,
            // index 0 is the one picked least recently. This needs Start to have filled the list
            // first.
            if (fx == null)
            {
                fx = mUpgradeFX[0];
            }
            // Reparents the effect and resets its local transform before setting the world
            // position, so parenting or scale left from earlier use does not carry over.
            fx.transform.parent = mFXLayer;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = Vector3.one;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.position = pPosition;
            fx.play();
            fx.autoDeactive();
        }

        internal void freeTextEffects()
        {
            // Hides every pooled text of every index, including those mid-tween; their completion
            // callbacks deactivate them again.
            foreach(KeyValuePair<int, List<Text>> pair in mTextEffectsPool)
            {
                foreach(Text text in pair.Value)
                {
                    text.SetActive(false);
                }
            }
        }

        private void enableButton(Button pButton, bool pValue)
        {
            // Adds a CanvasGroup on first use. Disabled buttons are dimmed to 0.65 alpha and block
            // interaction; enabled ones get full alpha back.
            CanvasGroup group = pButton.GetComponent<CanvasGroup>();
            if (group == null) group = pButton.gameObject.AddComponent<CanvasGroup>();
            if (!pValue)
            {
                group.alpha = 0.65f;
                group.interactable = false;
            }
            else
            {
                group.alpha = 1;
                group.interactable = true;
            }
        }

        private void iKCheckFreeSpinCasino()
        {
            // Cancels any pending call first, so every path below leaves at most one scheduled
            // re-check.
            CancelInvoke(METHOD_CHECKING_FREE_SPIN);
            float cd = GameData.getInstance().getFreeSpinCooldown();

            // With no cooldown left, the button shows only once the free-chest or power-up
            // tutorial is ready or complete, and the state is polled again every 5 seconds either
            // way.
            if (cd <= 0)
            {
                if (!mGameData.getTutGroup().isReadyOrComplete(new int[2] { TutGroup.TUT_FREE_CHEST, TutGroup.TUT_POWER_UP }))
                {
                    btnCasino.SetActive(false);
                    Invoke(METHOD_CHECKING_FREE_SPIN, 5);
                    return;
                }
                btnCasino.SetActive(true);
                Invoke(METHOD_CHECKING_FREE_SPIN, 5);
            }
            else
            {
                // Removing before adding keeps exactly one subscription however often this runs.
                mGameData.getRewardGroup().onFreeSpinQuantityChanged -= onFreeSpinQuantityChanged;
                mGameData.getRewardGroup().onFreeSpinQuantityChanged += onFreeSpinQuantityChanged;

                int spinQuantity = mGameData.getRewardGroup().getSpinQuantity();
                // During the cooldown the button still shows while spins are held. With none it
                // hides, and the next check is scheduled for when the cooldown ends, e.g. cd 120
                // re-checks after 120 seconds.
                if(spinQuantity > 0)
                {
                    btnCasino.SetActive(true);
                }
                else
                {
                    btnCasino.SetActive(false);
                    Invoke(METHOD_CHECKING_FREE_SPIN, cd);
                }
            }
        }

        private void onFreeSpinQuantityChanged(int pQuantity)
        {
            // Unity's overloaded == reports a destroyed component as null, so a quantity change
            // that arrives after this object is destroyed does nothing.
            if (this == null) return;
            iKCheckFreeSpinCasino();
        }

        private void btnChallengePanel_Pressed()
        {
            // Mode 0 opens the boss panel; any other mode offers to quit the current session.
            int _gameMode = mGameManager.getCurrentGameMode();
            if (_gameMode == 0)
            {
                mMenuScene.showBossPanel();
            }
            else mMenuScene.showQuitSessionPanel();
        }

        public void showHeroNotification(bool show)
        {
            mCharacterNotification.SetActive(show);
        }

        private void showObjectiveNotification(bool show)
        {
            mMenuScene.objectivePanel.doNothing();
            mObjectiveNotification.SetActive(show);
            // Hiding the badge also clears the objective panel's notification tab.
            if (!show)
            {
                mMenuScene.objectivePanel.disableNotificationTab();
            }
        }

        private Image getTowerProgress(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ALLIES ? mAlliesTowerHpProgress : mEnemyTowerHpProgress;
        }

        private Text obtainTextEffect(int pIndex, string pStr)
        {
            Text text = null;
            // The first request for an index builds its pool from the matching prefab in
            // PrefabCollection's effect texts, so pIndex must be a valid index there.
            if (!mTextEffectsPool.ContainsKey(pIndex))
            {
                Text prefab = PrefabCollection.instance.getEffectTexts()[pIndex];
                List<Text> list = new List<Text>();
                list.prepare(prefab, transform, 1);
                mTextEffectsPool.Add(pIndex, list);
            }
            // Pooled texts are obtained under the FX layer, then given the string and activated;
            // the caller sets the position.
            text = mTextEffectsPool[pIndex].obtain(mFXLayer);
            text.text = pStr;
            text.SetActive(true);
            return text;
        }

        private void btnSpecialPack_Pressed()
        {
            // Without server time the press does nothing. Otherwise the popup opens if a starter
            // pack is offered, and the button is hidden either way.
            System.DateTime? serverTime = RServer.getCurrentTime();
            if (serverTime != null)
            {
                LimitedPackData pack = GameData.getInstance().getShopItemsGroup().getStarterPack(serverTime.Value);
                if (pack != null)
                {
                    mMenuScene.showSpecialPackPopup(pack);
                }
                btnSpecialPack.SetActive(false);
            }
        }

        private void onSpecialPackPopupHide()
        {
            // Unsubscribes itself, so it runs once per popup shown by
            // checkToShowStarterPackButton. The button stays only while server time is known and a
            // starter pack is still offered.
            mMenuScene.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
            System.DateTime? serverTime = RServer.getCurrentTime();

            if (serverTime != null)
            {
                LimitedPackData pack = GameData.getInstance().getShopItemsGroup().getStarterPack(serverTime.Value);
                if (pack == null)
                {
                    btnSpecialPack.SetActive(false);
                }
            }
            else
            {
                btnSpecialPack.SetActive(false);
            }
        }

        public void checkToShowStarterPackButton(float pShowStaterPackPercent)
        {
            // The roll is 0 to 99 inclusive and passes when it is not above the percent, so 20
            // passes on rolls 0 through 20 and 100 always passes.
            int randNumb = Random.Range(0, 100);
            if (randNumb <= pShowStaterPackPercent)
            {
                System.DateTime? serverTime = RServer.getCurrentTime();
                if (serverTime != null)
                {
                    LimitedPackData pack = mGameData.getShopItemsGroup().getStarterPack(serverTime.Value);
                    if (pack != null)
                    {
                        System.DateTime lastTime = System.DateTime.MinValue;
                        // A stored time that parses limits the offer to once per 24 hours (86,400
                        // s) of server time; a value that does not parse shows the offer at once
                        // and stores the current time.
                        if (System.DateTime.TryParse(mGameData.getPlayTrackingGroup().lastTimeShowStaterPack, out lastTime))
                        {
                            var timeBetween = (serverTime.Value - lastTime).TotalSeconds;
                            if (timeBetween > 24 * 60 * 60)
                            {
                                mGameData.getPlayTrackingGroup().lastTimeShowStaterPack = serverTime.Value.ToString();
                                mDidShowStarterPack = true;
                                btnSpecialPack.SetActive(true);
                                btnCasino.SetActive(false);
                                // Remove-then-add keeps a single hide handler when the offer is
                                // shown repeatedly.
                                mMenuScene.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                                mMenuScene.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;
                                mMenuScene.showSpecialPackPopup(pack);
                            }
                        }
                        else
                        {
                            mGameData.getPlayTrackingGroup().lastTimeShowStaterPack = serverTime.Value.ToString();
                            mDidShowStarterPack = true;
                            btnSpecialPack.SetActive(true);
                            btnCasino.SetActive(false);
                            mMenuScene.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                            mMenuScene.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;
                            mMenuScene.showSpecialPackPopup(pack);
                        }
                    }
                }
            }
        }

        private void onLostTree(LostTreeEvent e)
        {
            lostCount++;
            // The chance grows 20 points per loss and caps at 100: first loss 20, third 60, fifth
            // and later 100.
            float showStaterPack = lostCount * 20;
            if (showStaterPack > 100)
            {
                showStaterPack = 100;
            }
            // Only offered from stage 10 onward, computed from the current wave; earlier losses
            // still raise the count.
            if (LogicGeneral.calcStage(mGameData.getGamePlayGroup().getCurrentWave()) >= 10)
            {
                checkToShowStarterPackButton(showStaterPack);
            }
        }

        private void onObjectivePanelHide()
        {
            // The badge clears when the panel closes, then claimable objectives are checked again.
            showObjectiveNotification(false);
            mGameData.getObjectiveGroup().checkClaimableObjective();
        }

        private void onStartTutorial(StartTutorialEvent e)
        {
            switch (e.tutorialId)
            {
                // Tutorials 2 and 3 enable the characters button, 5 and 6 the artifacts button;
                // other ids change nothing.
                case 2:
                case 3:
                    enableButton(btnCharactersPanel, e.tutorialId == 2 || e.tutorialId == 3);
                    break;
                case 5:
                case 6:
                    enableButton(btnArtifactsPanel, e.tutorialId == 5 || e.tutorialId == 6);
                    break;
            }
        }

        private void onStageChanged(StageChangeEvent e)
        {
            // Reaching the stage for MIN_RESETABLE_WAVE enables the artifacts button once; the
            // flag stops repeat calls.
            if(e.currentStage >= LogicGeneral.calcStage(GameConstants.MIN_RESETABLE_WAVE))
            {
                if (!mEnableArtifactBtn)
                {
                    enableButton(btnArtifactsPanel, true);
                    mEnableArtifactBtn = true;
                }
            }
        }

        private void onResetToBegin(ResetToBeginEvent e)
        {
            // A reset hides the hero badge; unlocks, rank-ups and item notifications show it.
            showHeroNotification(false);
        }

        private void onUnlockedNewCharacter(UnlockNewCharactersEvent e)
        {
            showHeroNotification(true);
            // Unlocking also runs the UNLOCK_NEW_HERO achievement check.
            mGameData.getObjectiveGroup().checkAchievements(Enums.AchievementType.UNLOCK_NEW_HERO);
        }

        private void onFinishedObjecitve(FinishedObjectiveEvent e)
        {
            showObjectiveNotification(true);
        }

        private void onCharacterRankedUp(CharacterRankedUpEvent e)
        {
            showHeroNotification(true);
        }

        private void onShowItemNoti(ItemNotificationEvent e)
        {
            showHeroNotification(true);
        }
    }
}
