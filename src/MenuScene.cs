/*
 * Manages the menu Canvas's panels and popups as a singleton, turning each prefab field into a
 * live instance the first time its property is read. Each public show method configures its panel
 * and passes it to showPanel. showPanel either shows it at once or defers it through
 * CoroutineUtil.WaitUntil while the one-shot mustWait flags ask for the tutorial, popups or panels
 * to clear first. Shown panels are tracked in mCurrentPanels so Update can close the newest one on
 * Escape, or offer to quit when none is open. Milestone popups and item-selection popups arrive
 * through two queues, each drained one entry at a time by its own coroutine. initialize must run
 * before Update does anything, and it also schedules the like-request popup.
 */
using ralderix;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// The Canvas is required because the equipCharacterScene getter reads its worldCamera for the
    /// scene's render camera.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class MenuScene : MonoBehaviour
    {
        /// <summary>
        /// Panels shown through justShowPanel, in the order they were first added; the last entry
        /// counts as the top panel for Escape. A panel shown again while still listed keeps its
        /// earlier position because of the Contains check. Inactive entries are pruned on show, on
        /// hide and on Escape.
        /// </summary>
        private List<IPanel> mCurrentPanels = new List<IPanel>();
        /// <summary>
        /// Milestones waiting for the popup. The head stays queued while it is on screen, so
        /// showMilestonePopup's Contains check also stops it from being queued a second time.
        /// </summary>
        private Queue<MilestoneData> mMilestonesData = new Queue<MilestoneData>();

        /// <summary>
        /// Set by Update just before iECloseTopPanel starts, and cleared by that coroutine once the
        /// panel is inactive.
        /// </summary>
        private IPanel mTopPanel;
        /// <summary>
        /// Used as the Invoke delay, so the like request appears three minutes after it is
        /// scheduled, both in initialize and in onResetToBegin.
        /// </summary>
        private const int LIKE_POPUP_COUNTDOWN = 180;//seconds

        /// <summary>
        /// Update returns at once until initialize sets this, so Escape and sound focus do nothing
        /// before setup.
        /// </summary>
        private bool mInitialized;
        /// <summary>
        /// True while iEShowMilestonePopup runs. New milestones are then only queued and no second
        /// coroutine starts.
        /// </summary>
        private bool mProcessingMilestone;
        /// <summary>
        /// The three mustWait flags are one-shot conditions for the next showPanel call. Other
        /// classes can set them first, and showPanel clears all three after every call, whether it
        /// deferred or not.
        /// </summary>
        internal bool mustWaitForTutorial;
        internal bool mustWaitForNoPanel;
        internal bool mustWaitForNoPopup;
        /// <summary>
        /// Guards iEShowSelectItemScene in the same way mProcessingMilestone guards the milestone
        /// coroutine.
        /// </summary>
        private bool mIsShowingItem;

        /// <summary>
        /// Contains on this struct queue compares field values, so a pending entry with the same
        /// character, current item and new item is not queued twice.
        /// </summary>
        private Queue<ItemWillShow> mItemsWillShow = new Queue<ItemWillShow>();

        #region properties
        /// <summary>
        /// These are scene instances, not prefabs. storePanel is initialized in showStorePanel, and
        /// purchaseCharacterPopup in initialize.
        /// </summary>
        [Header("* Build-in")]
        public PurchaseCharacterPopupV2 purchaseCharacterPopup;
        public StorePanel storePanel;

        /// <summary>
        /// Each field below starts as a prefab reference. Its property instantiates the prefab
        /// under this transform while isInitialized is false, initializes the copy and stores the
        /// copy back in the field. Later reads therefore return the same instance once initialize
        /// has made isInitialized true.
        /// </summary>
        [Header("* Prefabs")]
        [SerializeField]
        private EquipCharacterScene mEquipCharacterScene;
        [SerializeField]
        private ArtifactScene mArtifactScene;
        [SerializeField]
        private ChestDetailPopup mChestDetailPopup;
        [SerializeField]
        private ChestRewardPopup mChestRewardPopup;
        [SerializeField]
        private SelectItemPopup mSelectItemPopup;
        [SerializeField]
        private PurchaseArtifactPopup mPurchaseArtifactPopup;
        [SerializeField]
        private RerollArtifactPopup mRerollArtifactPopup;
        [SerializeField]
        private CasinoPanel mCasinoPanel;
        [SerializeField]
        private NewItemNotificationPanel mNewItemNotiPanel;
        [SerializeField]
        private ObjectivePanel mObjectivePanel;
        [SerializeField]
        private OfflineGoldPopup mOfflineGoldPopup;
        [SerializeField]
        private SettingPanel mSettingPanel;
        [SerializeField]
        private MilestonePopup mMilestonePopup;
        [SerializeField]
        private ServerNotificationPopup mServerNotiPopup;
        [SerializeField]
        private RewardPopup mRewardPopup;
        [SerializeField]
        private CourierPopup mCourierPopup;
        [SerializeField]
        private DailyRewardPanel mDailyRewardPanel;
        [SerializeField]
        private LikeRequestPopup mLikeRequestPopup;
        [SerializeField]
        private BossIntroductionPanel mBossPanel;
        [SerializeField]
        private QuitSessionScene mQuitSessionPanel;
        [SerializeField]
        private TimeOutScene mTimeOutScene;
        [SerializeField]
        private SpecialPackPopup mSpecialPackPopup;
        [SerializeField]
        private BasicPackPopup mBasicPackPopup;
        [SerializeField]
        private ReviewRequestPopup mReviewPopup;

        /// <summary>
        /// Assigned in Awake by the first MenuScene to wake. It stays null until then.
        /// </summary>
        private static MenuScene mInstance;
        public static MenuScene instance
        {
            get
            {
                return mInstance;
            }
        }

        private GameManager mGameManager
        {
            get
            {
                return GameManager.instance;
            }
        }

        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        /// <summary>
        /// Order matters here. renderCamera is set from the Canvas camera before initialize runs,
        /// and the game manager is passed in only after initialize.
        /// </summary>
        public EquipCharacterScene equipCharacterScene
        {
            get
            {
                if (!mEquipCharacterScene.isInitialized())
                {
                    mEquipCharacterScene = UIHelper.instantiate<EquipCharacterScene>(mEquipCharacterScene, transform, false);
                    mEquipCharacterScene.renderCamera = GetComponent<Canvas>().worldCamera;
                    mEquipCharacterScene.initialize();
                    mEquipCharacterScene.setGameManager(mGameManager);
                }
                return mEquipCharacterScene;
            }
        }

        public ArtifactScene artifactScene
        {
            get
            {
                if (!mArtifactScene.isInitialized())
                {
                    mArtifactScene = UIHelper.instantiate<ArtifactScene>(mArtifactScene, transform, false);
                    mArtifactScene.initialize();
                }
                return mArtifactScene;
            }
        }

        public ChestDetailPopup chestDetailPopup
        {
            get
            {
                if (!mChestDetailPopup.isInitialized())
                {
                    mChestDetailPopup = UIHelper.instantiate<ChestDetailPopup>(mChestDetailPopup, transform, false);
                    mChestDetailPopup.initialize();
                }
                return mChestDetailPopup;
            }
        }

        public ChestRewardPopup chestRewardPopup
        {
            get
            {
                if (!mChestRewardPopup.isInitialized())
                {
                    mChestRewardPopup = UIHelper.instantiate<ChestRewardPopup>(mChestRewardPopup, transform, false);
                    mChestRewardPopup.initialize();
                }
                return mChestRewardPopup;
            }
        }

        /// <summary>
        /// This popup is shown by iEShowSelectItemScene directly, not through showPanel, so it
        /// never enters mCurrentPanels.
        /// </summary>
        public SelectItemPopup selectItemPopup
        {
            get
            {
                if (!mSelectItemPopup.isInitialized())
                {
                    mSelectItemPopup = UIHelper.instantiate<SelectItemPopup>(mSelectItemPopup, transform, false);
                    mSelectItemPopup.initialize();
                }
                return mSelectItemPopup;
            }
        }

        public PurchaseArtifactPopup purchaseArtifactPopup
        {
            get
            {
                if (!mPurchaseArtifactPopup.isInitialized())
                {
                    mPurchaseArtifactPopup = UIHelper.instantiate<PurchaseArtifactPopup>(mPurchaseArtifactPopup, transform, false);
                    mPurchaseArtifactPopup.initialize();
                }
                return mPurchaseArtifactPopup;
            }
        }

        public RerollArtifactPopup rerollArtifactPopup
        {
            get
            {
                if (!mRerollArtifactPopup.isInitialized())
                {
                    mRerollArtifactPopup = UIHelper.instantiate<RerollArtifactPopup>(mRerollArtifactPopup, transform, false);
                    mRerollArtifactPopup.initialize();
                }
                return mRerollArtifactPopup;
            }
        }

        public CasinoPanel casinoPanel
        {
            get
            {
                if (!mCasinoPanel.isInitialized())
                {
                    mCasinoPanel = UIHelper.instantiate<CasinoPanel>(mCasinoPanel, transform, false);
                    mCasinoPanel.initialize();
                }
                return mCasinoPanel;
            }
        }

        public NewItemNotificationPanel newItemNotiPanel
        {
            get
            {
                if (!mNewItemNotiPanel.isInitialized())
                {
                    mNewItemNotiPanel = UIHelper.instantiate<NewItemNotificationPanel>(mNewItemNotiPanel, transform, false);
                    mNewItemNotiPanel.initialize();
                }
                return mNewItemNotiPanel;
            }
        }

        public ObjectivePanel objectivePanel
        {
            get
            {
                if (!mObjectivePanel.isInitialized())
                {
                    mObjectivePanel = UIHelper.instantiate<ObjectivePanel>(mObjectivePanel, transform, false);
                    mObjectivePanel.initialize();
                }
                return mObjectivePanel;
            }
        }

        public OfflineGoldPopup offlineGoldPopup
        {
            get
            {
                if (!mOfflineGoldPopup.isInitialized())
                {
                    mOfflineGoldPopup = UIHelper.instantiate<OfflineGoldPopup>(mOfflineGoldPopup, transform, false);
                    mOfflineGoldPopup.initialize();
                }
                return mOfflineGoldPopup;
            }
        }

        public SettingPanel settingPanel
        {
            get
            {
                if (!mSettingPanel.isInitialized())
                {
                    mSettingPanel = UIHelper.instantiate<SettingPanel>(mSettingPanel, transform, false);
                    mSettingPanel.initialize();
                }
                return mSettingPanel;
            }
        }

        public MilestonePopup milestonePopup
        {
            get
            {
                if (!mMilestonePopup.isInitialized())
                {
                    mMilestonePopup = UIHelper.instantiate<MilestonePopup>(mMilestonePopup, transform, false);
                    mMilestonePopup.initialize();
                }
                return mMilestonePopup;
            }
        }

        public ServerNotificationPopup serverNotiPopup
        {
            get
            {
                if (!mServerNotiPopup.isInitialized())
                {
                    mServerNotiPopup = UIHelper.instantiate<ServerNotificationPopup>(mServerNotiPopup, transform, false);
                    mServerNotiPopup.initialize();
                }
                return mServerNotiPopup;
            }
        }

        public RewardPopup rewardPopup
        {
            get
            {
                if (!mRewardPopup.isInitialized())
                {
                    mRewardPopup = UIHelper.instantiate<RewardPopup>(mRewardPopup, transform, false);
                    mRewardPopup.initialize();
                }
                return mRewardPopup;
            }
        }

        public CourierPopup courierPopup
        {
            get
            {
                if (!mCourierPopup.isInitialized())
                {
                    mCourierPopup = UIHelper.instantiate<CourierPopup>(mCourierPopup, transform, false);
                    mCourierPopup.initialize();
                }
                return mCourierPopup;
            }
        }

        public DailyRewardPanel dailyRewardPanel
        {
            get
            {
                if (!mDailyRewardPanel.isInitialized())
                {
                    mDailyRewardPanel = UIHelper.instantiate<DailyRewardPanel>(mDailyRewardPanel, transform, false);
                    mDailyRewardPanel.initialize();
                }
                return mDailyRewardPanel;
            }
        }

        public LikeRequestPopup likeRequestPopup
        {
            get
            {
                if (!mLikeRequestPopup.isInitialized())
                {
                    mLikeRequestPopup = UIHelper.instantiate<LikeRequestPopup>(mLikeRequestPopup, transform, false);
                    mLikeRequestPopup.initialize();
                }
                return mLikeRequestPopup;
            }
        }

        public BossIntroductionPanel bossPanel
        {
            get
            {
                if (!mBossPanel.isInitialized())
                {
                    mBossPanel = UIHelper.instantiate<BossIntroductionPanel>(mBossPanel, transform, false);
                    mBossPanel.initialize();
                }
                return mBossPanel;
            }
        }

        public QuitSessionScene quitSessionPanel
        {
            get
            {
                if (!mQuitSessionPanel.isInitialized())
                {
                    mQuitSessionPanel = UIHelper.instantiate<QuitSessionScene>(mQuitSessionPanel, transform, false);
                    mQuitSessionPanel.initialize();
                }
                return mQuitSessionPanel;
            }
        }

        public TimeOutScene timeOutScene
        {
            get
            {
                if (!mTimeOutScene.isInitialized())
                {
                    mTimeOutScene = UIHelper.instantiate<TimeOutScene>(mTimeOutScene, transform, false);
                    mTimeOutScene.initialize();
                }
                return mTimeOutScene;
            }
        }

        public SpecialPackPopup specialPackPopup
        {
            get
            {
                if (!mSpecialPackPopup.isInitialized())
                {
                    mSpecialPackPopup = UIHelper.instantiate<SpecialPackPopup>(mSpecialPackPopup, transform, false);
                    mSpecialPackPopup.initialize();
                }
                return mSpecialPackPopup;
            }
        }

        public BasicPackPopup basicPackPopup
        {
            get
            {
                if (!mBasicPackPopup.isInitialized())
                {
                    mBasicPackPopup = UIHelper.instantiate<BasicPackPopup>(mBasicPackPopup, transform, false);
                    mBasicPackPopup.initialize();
                }
                return mBasicPackPopup;
            }
        }

        public ReviewRequestPopup reviewPopup
        {
            get
            {
                if (!mReviewPopup.isInitialized())
                {
                    mReviewPopup = UIHelper.instantiate<ReviewRequestPopup>(mReviewPopup, transform, false);
                    mReviewPopup.initialize();
                }
                return mReviewPopup;
            }
        }
        #endregion

        #region Unity methods
        /// <summary>
        /// A later MenuScene destroys its own game object and leaves instance pointing at the first
        /// one.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
                mInstance = this;
            else if (mInstance != this)
                Destroy(gameObject); // Bắt buộc chỉ có một instance của Manager trong một Scene
        }

        /// <summary>
        /// These listeners are removed again in OnDestroy. Both handlers check this == null in case
        /// an event reaches a destroyed object.
        /// </summary>
        private void Start()
        {
            RGame.getInstance().getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
            RGame.getInstance().getEventDispatcher().addListener<FinishedMilestonesEvent>(onFinishedMilestone);
        }

        /// <summary>
        /// Removes the checkin-reward handler that initialize added. If initialize never ran,
        /// removing a handler that was never added leaves the event unchanged.
        /// </summary>
        private void OnDestroy()
        {
            mGameData.getRewardGroup().onHasNewCheckinReward -= onHasNewReward;
            RGame.getInstance().getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
            RGame.getInstance().getEventDispatcher().removeListener<FinishedMilestonesEvent>(onFinishedMilestone);
        }

        private static System.Action qq;

        private void Update()
        {
            if (!mInitialized)
                return;

            // While input is locked, both the sound focus and the Escape handling below are
            // skipped for the frame.
            if (SuperUI.instance.isLockInput())
                return;

            // Sound focus is chosen again every frame: UI effects while any tracked panel of a
            // type other than None is active, battle effects otherwise.
            if (isThereAnyPanelActive())
            {
                SoundManager.FocusToUISFX();
            }
            else
            {
                SoundManager.FocusToBattleSFX();
            }

            // Escape is ignored while the tutorial is running.
            if (Input.GetKeyDown(KeyCode.Escape) && !TutorialManager.getInstance().isProcessing())
            {
                if (mCurrentPanels.Count > 0)
                {
                    // Walks backwards so that removing an entry does not shift the indices still
                    // to be visited.
                    for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
                    {
                        IPanel iTmp = mCurrentPanels[i];
                        // A destroyed Unity object compares equal to null, so panels destroyed
                        // elsewhere are dropped here before their activeSelf is read.
                        if (iTmp == null || iTmp.gameObject == null)
                        {
                            mCurrentPanels.RemoveAt(i);
                        }
                        else if (!iTmp.gameObject.activeSelf)
                        {
                            mCurrentPanels.Remove(iTmp);
                        }
                    }
                    // After pruning, the list may be empty, for example when every tracked panel
                    // had already been hidden. In that case this press closes nothing and does not
                    // fall through to the quit prompt.
                    if (mCurrentPanels.Count > 0)
                    {
                        // The last list entry is the panel added most recently, which is the one
                        // closed first.
                        mTopPanel = mCurrentPanels[mCurrentPanels.Count - 1];
                        StartCoroutine(iECloseTopPanel());
                    }
                }
                else
                {
                    // With no panel open, Escape in Session mode asks to leave the session. In any
                    // other mode it shows a localized question whose QUIT answer exits the
                    // application.
                    if (mGameManager.getCurrentGameMode() == GameManager.GameMode.Session)
                    {
                        showQuitSessionPanel();
                    }
                    else
                    {
                        SuperUI.instance.showQuestionOneAnswerPopup(Lang.get(333), Lang.get(334), () =>
                        {
                            Application.Quit();
                        }, "QUIT");
                    }
                }
            }
        }
        #endregion

        public void initialize()
        {
            // Subscribes before the claimable check, so the handler is already attached when
            // checkClaimableDailyReward runs.
            mGameData.getRewardGroup().onHasNewCheckinReward += onHasNewReward;
            mGameData.getRewardGroup().checkClaimableDailyReward();

            int tResetTimes = mGameData.getGamePlayGroup().getResetTimes();
            // The like request is only scheduled for a player who has reset at least once and has
            // not yet pressed like.
            if (tResetTimes > 0 && !mGameData.getPlayTrackingGroup().pressedLike)
            {
                Invoke(nameof(iKShowLikeRequestPopup), LIKE_POPUP_COUNTDOWN);
            }

            // init panel
            purchaseCharacterPopup.initialize();
            // Set last so that Update cannot act before the built-in purchase popup is
            // initialized.
            mInitialized = true;
        }

        /// <summary>
        /// Lets the panel hide in its own way, which may take several frames when it goes through
        /// BasePanel.hidePanel, and polls every frame until it is inactive.
        /// </summary>
        private IEnumerator iECloseTopPanel()
        {
            hidePanel(mTopPanel);
            while (mTopPanel != null && mTopPanel.gameObject.activeSelf)
            {
                yield return null;
            }
            mTopPanel = null;
        }

        /// <summary>
        /// Invoked by name from Invoke, which is why the calls use nameof. It waits for the
        /// tutorial to finish and for no popup to be showing.
        /// </summary>
        private void iKShowLikeRequestPopup()
        {
            mustWaitForNoPopup = true;
            mustWaitForTutorial = true;
            showPanel(likeRequestPopup);
        }

        /// <summary>
        /// Refreshes the scene's data and shows the scene before it is registered and activated
        /// through showPanel.
        /// </summary>
        public void showEquipCharacterScene()
        {
            equipCharacterScene.refresh();
            equipCharacterScene.showScene();
            showPanel(equipCharacterScene);
        }

        /// <summary>
        /// Deferred until the tutorial is not running and no popup is active.
        /// </summary>
        public void showReviewRequestPopup()
        {
            mustWaitForTutorial = true;
            mustWaitForNoPopup = true;
            showPanel(reviewPopup);
        }

        public void showArtifactScene()
        {
            artifactScene.showScene();
            artifactScene.refresh();
            showPanel(artifactScene);
        }

        /// <summary>
        /// The built-in store panel is initialized on first use only, then shown.
        /// </summary>
        public void showStorePanel()
        {
            if (!storePanel.isInitialized())
            {
                storePanel.initialize();
            }

            showPanel(storePanel);
        }

        public void showChestDetailPanel(int pChestType, int pChestCost)
        {
            chestDetailPopup.setInfo(pChestType, pChestCost);
            showPanel(chestDetailPopup);
        }

        /// <summary>
        /// Builds a reward set for the chest type and collects each reward into a display list. It
        /// also bumps the opened-chest total and the buy count for that chest type. These counters
        /// change here, before the popup appears.
        /// </summary>
        public void showChestRewardPanel(int pChestType, bool pIsFree, Transform pOriginalChestPos)
        {
            List<LogicGeneral.RewardOfChest> tRewards = LogicGeneral.createRewardSet(pChestType);
            List<RewardWillShow> tRewardWillShow = new List<RewardWillShow>();
            for (int i = 0; i < tRewards.Count; i++)
            {
                LogicGeneral.RewardOfChest tReward = tRewards[i];
                RewardWillShow tRewad = LogicGeneral.collectRewards(tReward.rewardType, tReward.rewardAmount,
                                                                   tReward.rewardId, true, null);
                tRewardWillShow.Add(tRewad);
            }
            mGameData.getPlayTrackingGroup().totalOpenedChest++;
            mGameData.getRewardGroup().addChestBuyCount(pChestType, pIsFree);
            chestRewardPopup.setInfo(tRewardWillShow, pChestType, pIsFree, pOriginalChestPos);
            showPanel(chestRewardPopup);
        }

        /// <summary>
        /// Takes rewards that are already collected. It counts the chest as opened, does not add a
        /// buy count, and always passes false as the free flag.
        /// </summary>
        public void showChestRewardPanel(List<RewardWillShow> pRewardsWillShow, int pChestType, Transform pOriginalChestPos)
        {
            mGameData.getPlayTrackingGroup().totalOpenedChest++;
            chestRewardPopup.setInfo(pRewardsWillShow, pChestType, false, pOriginalChestPos);
            showPanel(chestRewardPopup);
        }

        public void showCasinoPanel()
        {
            showPanel(casinoPanel);
        }

        /// <summary>
        /// Sets all three wait flags, so the popup appears only once the tutorial is idle and no
        /// popup or panel of any non-None type is active.
        /// </summary>
        public void showOfflineGoldPanel(BigNumberAlpha pValue)
        {
            mustWaitForNoPanel = true;
            mustWaitForNoPopup = true;
            mustWaitForTutorial = true;
            offlineGoldPopup.setInfo(pValue);
            showPanel(offlineGoldPopup);
        }

        /// <summary>
        /// pDailyOfferIndex is passed through unchanged and defaults to -1 when the caller gives
        /// none.
        /// </summary>
        public void showPurchaseCharacterPanel(CharacterData pCharacterData, int pDailyOfferIndex = -1)
        {
            purchaseCharacterPopup.setInfo(pCharacterData, pDailyOfferIndex);
            showPanel(purchaseCharacterPopup);
        }

        public void showPurchaseArtifactPanel(ArtifactData pArtifactData, Vector3 pCardPosition)
        {
            purchaseArtifactPopup.setInfo(pArtifactData, pCardPosition);
            showPanel(purchaseArtifactPopup);
        }

        public void showRerollArtifactPanel(ArtifactData pCurrentArtifact, ArtifactData pNewArtifact, ArtifactCard pArtifactCard)
        {
            rerollArtifactPopup.setInfo(pCurrentArtifact, pNewArtifact, pArtifactCard);
            showPanel(rerollArtifactPopup);
        }

        public void showSettingPanel()
        {
            showPanel(settingPanel);
        }

        public void showBossPanel()
        {
            showPanel(bossPanel);
        }

        /// <summary>
        /// The pack data goes in through show before the popup is registered and activated.
        /// </summary>
        public void showSpecialPackPopup(LimitedPackData pPackData)
        {
            specialPackPopup.show(pPackData);
            showPanel(specialPackPopup);
        }

        public void showBasicPackPopup(ShopItemData pPackData)
        {
            basicPackPopup.show(pPackData);
            showPanel(basicPackPopup);
        }

        public void showQuitSessionPanel()
        {
            showPanel(quitSessionPanel);
        }

        /// <summary>
        /// The win or lose sound plays immediately, even if a caller's wait flags make the panel
        /// itself appear later. The current boss fight is read when this is called.
        /// </summary>
        public void showTimeOutScene(bool pVictory, bool pTimeOut, bool pSessionTimeOut)
        {
            SoundManager.PlayUISFX(pVictory ? SoundsCollection.KEY.boss_win : SoundsCollection.KEY.boss_lose);
            timeOutScene.setInfo(pVictory, pTimeOut, pSessionTimeOut, GameData.getInstance().getBossFightManager().getCurrentBossFight());
            showPanel(timeOutScene);
        }

        /// <summary>
        /// Merges new milestones into the pending queue without duplicates. For example, with A
        /// pending and a call for A and B, the queue becomes A then B. The coroutine starts only if
        /// it is not already draining the queue.
        /// </summary>
        public void showMilestonePopup(List<MilestoneData> pMilestonesData)
        {
            foreach (MilestoneData pData in pMilestonesData)
            {
                if (!mMilestonesData.Contains(pData))
                {
                    mMilestonesData.Enqueue(pData);
                }
            }
            if (!mProcessingMilestone)
            {
                StartCoroutine(iEShowMilestonePopup());
            }
        }

        private IEnumerator iEShowMilestonePopup()
        {
            mProcessingMilestone = true;
            while (mMilestonesData.Count > 0)
            {
                // The popup is hidden at the end of each pass, so this normally waits only when
                // something else still has it open.
                while (milestonePopup.gameObject.activeSelf)
                {
                    yield return null;
                }

                SoundManager.PlayUISFX(SoundsCollection.KEY.milestone_reach);
                var milestone = mMilestonesData.Peek();
                milestonePopup.setInfo(milestone);
                // This makes showPanel defer the popup until the tutorial ends. The loop below
                // still waits on the milestone itself, not on the popup being visible.
                mustWaitForTutorial = true;
                showPanel(milestonePopup);
                // The popup is closed here only after the milestone reports it is finished, and
                // only then is the next one taken.
                while (!milestone.isFinished())
                {
                    yield return null;
                }
                mMilestonesData.Dequeue();
                milestonePopup.hidePanel();
            }
            mProcessingMilestone = false;
        }

        public void showObjectivePanel()
        {
            showPanel(objectivePanel);
        }

        public void showServerNotiPopup(string pMessage)
        {
            serverNotiPopup.setMessage(pMessage);
            showPanel(serverNotiPopup);
        }

        public void showRewardPopup(int pRewardType, int pRewardId, int pRewardAmount)
        {
            rewardPopup.setData(pRewardType, pRewardId, pRewardAmount);
            showPanel(rewardPopup);
        }

        /// <summary>
        /// Unlike most show methods, this activates the panel first and passes in the new items
        /// afterwards.
        /// </summary>
        public void showNewItemsNotification(Dictionary<int, List<Vector2>> pNewItems,
                                             Transform pFromEgg)
        {
            showPanel(newItemNotiPanel);
            newItemNotiPanel.show(pNewItems, pFromEgg);
        }

        /// <summary>
        /// Callbacks are reassigned on each call, so only the most recent caller's actions stay
        /// attached to the popup.
        /// </summary>
        public void showCourierPopup(UnityAction pOnConfirmed, UnityAction pOnWatchingAds, UnityAction pOnIgnoredAds,
                                    RewardWillShow rewardInfo, bool pHasAds)
        {
            courierPopup.setShow(rewardInfo, pHasAds);
            courierPopup.onWatchingAds = pOnWatchingAds;
            courierPopup.onIgnoredAds = pOnIgnoredAds;
            courierPopup.onConfirmed = pOnConfirmed;
            showPanel(courierPopup);
        }

        /// <summary>
        /// Does nothing unless the daily gift condition holds. If the panel is already open it is
        /// refreshed in place, and showing it is deferred until the tutorial is idle.
        /// </summary>
        public void showCheckinRewardPanel()
        {
            if (LogicGeneral.checkDailyGiftCondition())
            {
                if (dailyRewardPanel.gameObject.activeSelf)
                {
                    dailyRewardPanel.manuallyRefesh();
                }

                mustWaitForTutorial = true;
                showPanel(dailyRewardPanel);
            }
        }

        /// <summary>
        /// Panels of type None are not counted. Update uses this for sound focus, and showPanel
        /// uses it for the no-panel wait.
        /// </summary>
        public bool isThereAnyPanelActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].gameObject.activeSelf &&
                   mCurrentPanels[i].panelType != PanelType.None)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only panels of type Popup count. showPanel uses this when mustWaitForNoPopup is set.
        /// </summary>
        public bool isThereAnyPopupActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].panelType == PanelType.Popup &&
                    mCurrentPanels[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isThereAnyMainPanelActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].panelType == PanelType.MainPanel && mCurrentPanels[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Routes every show through one place so the wait flags and panel tracking apply
        /// uniformly.
        /// </summary>
        private void showPanel(IPanel pPanel)
        {
            if (mustWaitForTutorial || mustWaitForNoPanel || mustWaitForNoPopup)
            {
                // The flags are copied into locals because all three are cleared below, while the
                // wait condition may be checked on later frames. Each term reduces to either the
                // flag being off or its condition holding. For example, with only the tutorial
                // flag set, the panel waits just for TutorialManager to stop processing.
                bool noTutorial = mustWaitForTutorial;
                bool noPanel = mustWaitForNoPanel;
                bool noPopup = mustWaitForNoPopup;
                // The panel's instance ID is passed as the key for this wait.
                CoroutineUtil.WaitUntil(
                    pPanel.gameObject.GetInstanceID(),
                    () => { justShowPanel(pPanel); },
                    () => { return (!noTutorial || (noTutorial && !TutorialManager.getInstance().isProcessing()))
                                && (!noPopup || (noPopup && !isThereAnyPopupActive()))
                                && (!noPanel || (noPanel && !isThereAnyPanelActive()));
                    });
            }
            else
            {
                justShowPanel(pPanel);
            }

            // Clearing after both branches means a flag set by a caller affects exactly one
            // showPanel call.
            mustWaitForTutorial = false;
            mustWaitForNoPanel = false;
            mustWaitForNoPopup = false;
        }

        private void justShowPanel(IPanel pPanel)
        {
            // The Contains check keeps a panel shown twice from being listed twice, so Remove and
            // RemoveAt elsewhere act on its only entry.
            if (!mCurrentPanels.Contains(pPanel))
            {
                mCurrentPanels.Add(pPanel);
            }
            pPanel.gameObject.SetActive(true);
            // Moves the panel to the end of this transform's children, so it is drawn above its
            // siblings on the Canvas.
            pPanel.gameObject.transform.SetSiblingIndex(transform.childCount);
            // Removing the handler before adding it keeps exactly one subscription, no matter how
            // often the panel is shown.
            pPanel.onDidHideEvent -= onPanelDidHide;
            pPanel.onDidHideEvent += onPanelDidHide;
            // Prunes panels that were hidden without raising onDidHideEvent. The panel just
            // activated stays in the list.
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel iTmp = mCurrentPanels[i];
                if (!iTmp.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(iTmp);
                }
            }
        }

        /// <summary>
        /// The event carries no panel, so every tracked entry is checked and each inactive one is
        /// removed.
        /// </summary>
        private void onPanelDidHide()
        {
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel iTmp = mCurrentPanels[i];
                if (!iTmp.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(iTmp);
                }
            }
        }

        /// <summary>
        /// Uses the panel's BasePanel.hidePanel when it has that component, and otherwise simply
        /// deactivates the game object.
        /// </summary>
        private void hidePanel(IPanel pPanel)
        {
            if (pPanel.gameObject.GetComponent<BasePanel>() != null)
            {
                pPanel.gameObject.GetComponent<BasePanel>().hidePanel();
            }
            else
            {
                pPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// For this loop to end, each forceToHide must lead to the last entry being removed,
        /// through onDidHideEvent and onPanelDidHide.
        /// </summary>
        public void hideAllPanels()
        {
            while (mCurrentPanels.Count > 0)
            {
                mCurrentPanels[mCurrentPanels.Count - 1].forceToHide();
            }
        }

        /// <summary>
        /// A destroyed MonoBehaviour compares equal to null, so an event that reaches this handler
        /// after destruction is ignored.
        /// </summary>
        private void onFinishedMilestone(FinishedMilestonesEvent e)
        {
            if (this == null) return;

            showMilestonePopup(e.milestonesData);
        }

        /// <summary>
        /// One pending choice: the character being equipped, the item it has now and the item
        /// offered in its place.
        /// </summary>
        public struct ItemWillShow
        {
            public CharacterData equipCharacter;
            public ItemData currentItem;
            public ItemData newItem;
        }

        /// <summary>
        /// Queues the choice unless the same triple is already pending, and starts the drain
        /// coroutine if it is not running.
        /// </summary>
        public void addItemsMustBeChosen(CharacterData pEquipCharacter, ItemData pCurrentItem, ItemData pSelectItem)
        {
            ItemWillShow tShowItemData = new ItemWillShow()
            {
                currentItem = pCurrentItem,
                equipCharacter = pEquipCharacter,
                newItem = pSelectItem
            };

            if (!mItemsWillShow.Contains(tShowItemData))
            {
                mItemsWillShow.Enqueue(tShowItemData);
            }

            if (!mIsShowingItem)
            {
                StartCoroutine(iEShowSelectItemScene());
            }
        }

        private IEnumerator iEShowSelectItemScene()
        {
            mIsShowingItem = true;
            while (mItemsWillShow.Count > 0)
            {
                // The selection waits while the store, equip or artifact scene is open. Reading
                // the equip and artifact properties here instantiates those scenes if they do not
                // exist yet.
                if (storePanel.gameObject.activeSelf || equipCharacterScene.gameObject.activeSelf
                    || artifactScene.gameObject.activeSelf)
                {
                    yield return null;
                }
                else
                {
                    ItemWillShow tShowItemData = mItemsWillShow.Peek();
                    // The popup is placed last among its parent's children and shown directly.
                    // Because it bypasses showPanel, the wait flags do not apply and Escape does
                    // not close it.
                    selectItemPopup.transform.SetSiblingIndex(selectItemPopup.transform.parent.childCount);
                    UIHelper.setVisible(selectItemPopup, true);
                    selectItemPopup.setData(tShowItemData.equipCharacter, tShowItemData.currentItem,
                                            tShowItemData.newItem);

                    // The entry stays at the head until the popup is closed, so a duplicate
                    // submitted meanwhile is rejected by addItemsMustBeChosen.
                    while (selectItemPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    mItemsWillShow.Dequeue();
                }
            }
            mIsShowingItem = false;
        }

        /// <summary>
        /// On reset, a player who has not pressed like has the countdown restarted. CancelInvoke
        /// comes first so only one call is pending, and the three minutes are counted from this
        /// reset. Unlike initialize, the reset count is not checked here.
        /// </summary>
        private void onResetToBegin(ResetToBeginEvent e)
        {
            if (this == null) return;

            if (!mGameData.getPlayTrackingGroup().pressedLike)
            {
                CancelInvoke(nameof(iKShowLikeRequestPopup));
                Invoke(nameof(iKShowLikeRequestPopup), LIKE_POPUP_COUNTDOWN);
            }
        }

        /// <summary>
        /// The sound plays even when showCheckinRewardPanel then shows nothing because the daily
        /// gift condition fails.
        /// </summary>
        private void onHasNewReward()
        {
            if (this == null) return;

            SoundManager.PlayUISFX(SoundsCollection.KEY.milestone_reach);
            showCheckinRewardPanel();
        }
    }
}
