/*
 * Runs the battle scene's ally slot bar and connects the scene's parts at startup. Start builds
 * five AlliesSlot buttons that share one skill range viewer. It then initializes the tutorial,
 * GameUI, MenuScene and GameManager, passing this scene to the tutorial and GameManager. After
 * that, callers report equips, spawns and character changes through the public methods, which find
 * slots by index or by character data, and updateInput ticks only the visible slots. The offline
 * gold listener added in Start is removed again in OnDestroy.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using ralderix;
    
    public class GameScene : MonoBehaviour 
    {
        public GameUI gameUI;
        public GameManager gameManager;
        public WaveStateProgress waveStateProgess;
        public Transform battleView;
        public TutorialScene tutorialScene;
        public Image bigBossTimeProgress;
        public Transform alliesTowerHpHub;
        public Transform enemiesTowerHpHub;
        public BigBossHp bigBossHpHub;
        public Transform clockWaiting;
        
        [Header("* Upgrade HUD")]
        public Toggle buttonToggleSpellAllies;
        public Transform upgradeButtonHub;
        public Transform upgradeButtonHubEffect;
        public List<AlliesSlot> mUpgradeAlliesButtons;
        
        [Header("* Prefabs")]
        public ButtonSkill skillButtonPrefab;
        public AlliesSlot alliesSlotPrefab;
        public SkillRangeViewer skillRangeView;

        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        /// <summary>
        /// Scans slots in list order and returns the first one that is both active and upgradable,
        /// or null when none is; "nearest" here means earliest in this list.
        /// </summary>
        public AlliesSlot getNearestHeroCanUpgrade()
        {
            foreach (AlliesSlot button in mUpgradeAlliesButtons)
            {
                if (button.gameObject.activeSelf && button.isCanUpgrade())
                {
                    return button;
                }
            }
            return null;
        }

        private void Start()
        {
            // One viewer is created under the battle view and hidden, then handed to every slot
            // below.
            skillRangeView = UIHelper.instantiate(skillRangeView, battleView);
            skillRangeView.hideRange();
            //Instantiate Upgrade Ally Buttons
            for (int i = 0; i < 5; i++)
            {
                // Runs five times, so slot indexes 0 to 4 exist; onAlliesEquipped and
                // onAlliesSpawn index this list directly and need those entries.
                AlliesSlot button = mUpgradeAlliesButtons.obtain(alliesSlotPrefab.gameObject, upgradeButtonHub);
                button.SetActive(true);
                button.setUp(gameManager);
                button.setSkillRangeView(skillRangeView);
            }
            //Create Buttons Listener
            createButtonsListener();

            //Event Listener
            mRGame.getEventDispatcher().addListener<CollectOfflineGoldEvent>(onCollectOfflineGold);

            tutorialScene.init(this);

            gameUI.initialize();
            
            MenuScene.instance.initialize();

            gameManager.init(this);

            mGameData.getObjectiveGroup().checkClaimableObjective();
            mGameData.getObjectiveGroup().checkClaimableMilestone();
        }

        private void OnDestroy()
        {
            // mRGame reads the RGame singleton on each access; when it returns null during
            // teardown, listener removal is skipped.
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<CollectOfflineGoldEvent>(onCollectOfflineGold);
            }
            GamePayment.onDestroy();
        }

        private void createButtonsListener()
        {
            // The listener is added before isOn is forced to true. If the toggle starts off, that
            // change reaches toggleSpellAlliesView and switches the active slots to the upgrade
            // state; Unity's Toggle raises onValueChanged only when the value actually changes.
            buttonToggleSpellAllies.onValueChanged.AddListener((bool pOn) =>
            {
                toggleSpellAlliesView(pOn);
            });
            //Default Upgrade State
            buttonToggleSpellAllies.isOn = true;
        }

        private void toggleSpellAlliesView(bool pShowUpgrade)
        {
            foreach (AlliesSlot button in mUpgradeAlliesButtons)
            {
                // Hidden slots are skipped and keep whichever state they had.
                if (!button.gameObject.activeSelf) continue;
                if (pShowUpgrade) button.switchToUpgradeState();
                else button.switchToSkillState();
            }
        }

        public void onAlliesEquipped(int pSlotIndex, CharacterData pData)
        {
            // A null pData marks an empty slot: it is still stored, but the slot is hidden. The
            // sibling index keeps the on-screen order equal to the slot index.
            mUpgradeAlliesButtons[pSlotIndex].equipData(pData);
            mUpgradeAlliesButtons[pSlotIndex].transform.SetSiblingIndex(pSlotIndex);
            mUpgradeAlliesButtons[pSlotIndex].setVisible(pData != null);
        }

        public void updateCurrentWaveWave(int pCurrentStage, float pWaveProgress)
        {
            waveStateProgess.onWaveChange(pCurrentStage, pWaveProgress);
        }

        public void onAlliesSpawn(AlliesEquipSlot pSlot, GameCharacterController pAllies)
        {
            mUpgradeAlliesButtons[pSlot.getSlotIndex()].equipSkill(pSlot, pAllies);
        }

        public void updateInput(float pSecondsElapsed)
        {
            for(int i=0; i < mUpgradeAlliesButtons.Count; i++)
            {
                if (!mUpgradeAlliesButtons[i].gameObject.activeSelf) continue;

                mUpgradeAlliesButtons[i].onManagedUpdate(pSecondsElapsed);
            }
        }

        public void refreshCharacterInfo(CharacterData pData)
        {
            foreach (AlliesSlot button in mUpgradeAlliesButtons)
            {
                if (!button.gameObject.activeSelf) continue;

                // Matches by reference and stops at the first active slot holding that data.
                if (button.getCharacterData() == pData)
                {
                    button.updateInfo();
                    break;
                }
            }
        }

        private void onCollectOfflineGold(CollectOfflineGoldEvent e)
        {
            GiftsManager.instance.giftGold(e.offlineGold, null, e.bonusWithAds);
            // When the event's afterSleep flag is set, the gameplay group is also told that gold
            // arrived in battle.
            if (e.afterSleep)
            {
                mGameData.getGamePlayGroup().onGoldReceivedInBattle();
            }
        }
    }
}
