/*
 * Runs the battle loop of an idle lane-defence game: two towers face each other, allied troops and
 * enemy waves spawn across four lanes, and destroying a tower moves play forward or back one
 * stage. init builds the towers and calls resetGame, which starts a wave. Each frame, Update walks
 * a state machine (PLAYING, VICTORY/DEFEATED, RESTARTING_*) that spawns waves, counts down timers
 * and calls switchStage or resetGame. Tower HP listeners feed setTowerHp, which can end the stage
 * through onTowerDestroy. Much of the flow is timer-driven through mSecondsToChangeStage,
 * mSecondsToStart and mSecondsToRetreat, so the order in which those are set matters. Persistent
 * progress is read from and written to the GameData singleton.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; later copies destroy their own GameObject, so instance
        /// always returns the first manager.
        /// </summary>
        private static GameManager mInstance;

        /// <summary>
        /// Value assigned to mDelayToNextWaveSeconds after a wave starts from
        /// updateEnemySpawnHandler; at 0 the next wave is not held back.
        /// </summary>
        private const float DELAY_NEXT_ENEMY_WAVE = 0f;
        /// <summary>
        /// Seconds between a tower falling (or a prestige) and the stage switch or reset effect
        /// that Update triggers.
        /// </summary>
        private const float SECONDS_TO_SWITCH_STAGE = 3f;

        public const int GAME_MODE_NORMAL = 0;
        public const int GAME_MODE_BOSS = 1;

        /// <summary>
        /// Holds one alias, Session, equal to GAME_MODE_BOSS.
        /// </summary>
        public class GameMode
        {
            public const int Session = GAME_MODE_BOSS;
        }

        private const string STAGE_LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

        public static GameManager instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// When non-null, refreshEquip reads it as (allyId, quantity) pairs and equips those allies
        /// instead of the saved team.
        /// </summary>
        private int[] CHEAT_ALLIES_WAVE = null;
        /// <summary>
        /// When non-null, spawnEnemy(WaveData) spawns this wave in place of the one it is given.
        /// </summary>
        private WaveData CHEAT_ENEMY_WAVE = null;

        public CameraFollower cameraFollower;
        public PoolsManager poolsManager;

        public GameBackgroundManager gameBgManager;

        /// <summary>
        /// Current wave number, read and written through getValue/setValue.
        /// </summary>
        private ProtectedInteger mCurrentWave;
        private int mCurrentGameState;
        /// <summary>
        /// Counted down by updateEnemySpawnHandler. While positive it holds the next wave back, and
        /// a hit on the enemy tower sets mSpawnBossWaveNext instead of jumping to a new wave at
        /// once.
        /// </summary>
        private float mDelayToNextWaveSeconds;

        private AlliesEquipManager mAlliesEquipManager;

        /// <summary>
        /// Live unit count per lane (four lanes), raised on spawn and lowered in
        /// onAlliesRemovedFromList; getLaneToSpawn reads it to balance lanes.
        /// </summary>
        private int[] mAlliesEachLane;
        /// <summary>
        /// Enemy counterpart of mAlliesEachLane, lowered in onEnemyRemovedFromList.
        /// </summary>
        private int[] mEnemiesEachLane;

        private GameScene mGameScene;

        private Boolean mIsBossWave;
        /// <summary>
        /// Wave bounds of the previous, current and next stage, filled by startWave from
        /// LogicGeneral.calcStartWaveStage (x, y, z). mStartWaveOfNextStage - 1 is the last wave of
        /// the current stage.
        /// </summary>
        private int mStartWaveOfNextStage;
        private int mStartWaveOfCurrentStage;
        private int mStartWaveOfPreStage;
        private bool mWaitForNewStage;
        /// <summary>
        /// Horizontal gap between the two towers' start positions. switchStage uses it to place the
        /// relocated tower one gap further along, and updateEnemySpawnHandler uses half of it as
        /// the midpoint between towers.
        /// </summary>
        private float mTowerDistanceX;
        private Vector3 mAlliesTowerStartPosition;
        private Vector3 mEnemyTowerStartPosition;
        private int mCurrentWorld;
        /// <summary>
        /// Stage-switch countdown. Update lowers it only while positive, so the -1 written in the
        /// RESTARTING states stays put and marks the reset effect as already fired.
        /// </summary>
        private float mSecondsToChangeStage;
        /// <summary>
        /// After a won stage, switchStage sets these to 1. Update first waits out
        /// mSecondsToRetreat, then counts mSecondsToStart down while the camera moves, and then
        /// starts the next stage.
        /// </summary>
        private float mSecondsToStart;
        private float mSecondsToRetreat;
        private ShakingEffect mShakingEffect;

        /// <summary>
        /// Set when the enemy tower is hit while a wave delay is still running. The next wave
        /// spawned then jumps to the last wave of the stage instead of advancing by one.
        /// </summary>
        private bool mSpawnBossWaveNext = false;

        /// <summary>
        /// Enemies in this list are left out of the "all enemies gone" counts, and a wave that
        /// startWave treats as a boss wave marks them ready instead of spawning a new wave.
        /// </summary>
        private List<GameCharacterController> mPreSpawnBossWaveEnemies = null;
        /// <summary>
        /// Filled by WaveData.spawn with the enemies of the wave just spawned;
        /// onEnemyRemovedFromList uses it to tell which removals lower the wave's remaining HP.
        /// </summary>
        private List<GameCharacterController> mJustSpawnEnemies = null;

        /// <summary>
        /// Set at the end of init. Focus and pause handlers do nothing that depends on game data
        /// until then.
        /// </summary>
        private bool mInit = false;

        /// <summary>
        /// Summed base HP of the current wave's enemies, set in spawnEnemy(WaveData). The current
        /// value is lowered as those enemies are removed, and the ratio of the two drives the early
        /// next-wave check.
        /// </summary>
        private BigNumberAlpha mMaxEnemyHpCurrentWave;
        private BigNumberAlpha mCurrentEnemyHpCurrentWave;

        /// <summary>
        /// Set when a boss spawns. updateCharacterBaseInfo then looks each frame for a living boss
        /// and reports its disappearance once.
        /// </summary>
        private bool mCheckingBossDisapper;
        private int mCurrentGameMode;
        private BigBossManager mBigBossManager;

        /// <summary>
        /// Each of these properties calls the singleton accessor on every read rather than caching
        /// the group.
        /// </summary>
        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private PlayTrackingGroup mPlayTrackingGroup
        {
            get
            {
                return mGameData.getPlayTrackingGroup();
            }
        }

        private RewardGroup mRewardGroup
        {
            get
            {
                return mGameData.getRewardGroup();
            }
        }

        private ObjectiveGroup mObjectiveGroup
        {
            get
            {
                return mGameData.getObjectiveGroup();
            }
        }

        private GamePlayGroup mGamePlayGroup
        {
            get
            {
                return mGameData.getGamePlayGroup();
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
        /// Raised during init so that OnApplicationFocus does not run its own offline gold check
        /// while init decides whether to check or to show an unclaimed boss reward.
        /// </summary>
        private bool mDisableOfflineGoldCheck = false;

        private int getCurrentWave()
        {
            return mCurrentWave.getValue();
        }

        /// <summary>
        /// Pushes tower HP to the UI and reacts to it. At 0% or below the tower's side loses the
        /// stage. A hit on the enemy tower outside a boss wave makes the game jump to the last wave
        /// of the current stage, either at once or, if a wave delay is running, on the next spawn
        /// via mSpawnBossWaveNext. Calls with pGetHit false, as setUpTower makes, only update the
        /// bar unless the percentage is 0 or below.
        /// </summary>
        private void setTowerHp(float pPercentage, GameCharacterType pCharacterType, bool pGetHit)
        {
            getGameScene().gameUI.setTowerHP(pPercentage, pCharacterType == GameCharacterType.ALLIES);
            if (pPercentage <= 0f)
            {
                onTowerDestroy(pCharacterType);
            }
            else if (pGetHit && pCharacterType == GameCharacterType.ENEMY && !mIsBossWave)
            {
                mSpawnBossWaveNext = mDelayToNextWaveSeconds > 0f;
                if (!mSpawnBossWaveNext)
                {
                    startWave(mStartWaveOfNextStage - 1);
                }
            }
        }

        public List<GameCharacterController> getAliveEnemies()
        {
            return getPoolsManager().getAliveEnemies();
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return getPoolsManager().getAliveTroops();
        }

        private int getTotalEnemiesAlives()
        {
            return getAliveEnemies().Count;
        }

        private int getTotalTroopsAlives()
        {
            return getAliveTroops().Count;
        }

        /// <summary>
        /// Picks the emptier half first (lanes 0–1 against 2–3), then the emptier lane within it,
        /// with a random pick on ties. Example: counts [1,0,2,2] give 1 against 4, so lanes 0–1 win
        /// and lane 1 is returned because 0 &lt; 1. The array needs at least four entries.
        /// </summary>
        private int getLaneToSpawn(int[] pQuantityEachLane)
        {
            int quantity0 = pQuantityEachLane[2] + pQuantityEachLane[3];
            int quantity1 = pQuantityEachLane[0] + pQuantityEachLane[1];
            if (quantity1 < quantity0)
            {
                return getLaneToSpawnHelper(0, 1, pQuantityEachLane);
            }
            if (quantity1 > quantity0)
            {
                return getLaneToSpawnHelper(2, 3, pQuantityEachLane);
            }
            return MathUtils.randomBoolean() ? getLaneToSpawnHelper(0, 1, pQuantityEachLane) : getLaneToSpawnHelper(2, 3, pQuantityEachLane);
        }

        private int getLaneToSpawnHelper(int pLane1Index, int pLane2Index, int[] pQuantityEachLane)
        {
            if (pQuantityEachLane[pLane1Index] < pQuantityEachLane[pLane2Index])
            {
                return pLane1Index;
            }
            if (pQuantityEachLane[pLane1Index] > pQuantityEachLane[pLane2Index])
            {
                return pLane2Index;
            }
            return MathUtils.randomBoolean() ? pLane1Index : pLane2Index;
        }

        /// <summary>
        /// Centre of the lane's band, with the bands stacked around y = 0, then moved down by 0.65.
        /// Example: lane 0 of 4 with height 1 gives lower -2, upper -1, centre -1.5, result -2.15;
        /// lane 3 gives 1.5 - 0.65 = 0.85.
        /// </summary>
        private float getLanePositionY(int pLane, int pTotalLane, float pBaseLaneHeight)
        {
            float lowerY = (pLane - pTotalLane / 2f) * pBaseLaneHeight;
            float upperY = lowerY + pBaseLaneHeight;
            return (upperY + lowerY) * 0.5f - 0.65f;
        }

        /// <summary>
        /// switchStage swaps these two references and moves one tower, so "allies" and "enemy"
        /// always mean the current roles, not fixed GameObjects.
        /// </summary>
        private TowerController alliesTower;
        private TowerController enemyTower;

        public TowerController getOpponentTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ALLIES ? enemyTower : alliesTower;
        }

        public TowerController getMyTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ALLIES ? alliesTower : enemyTower;
        }

        public PoolsManager getPoolsManager()
        {
            return poolsManager;
        }

        /// <summary>
        /// Looks the scene up lazily if init has not yet supplied it.
        /// </summary>
        public GameScene getGameScene()
        {
            if (mGameScene == null)
            {
                mGameScene = FindObjectOfType<GameScene>();
            }
            return mGameScene;
        }

        public List<GameCharacterController> getMySideArmy(GameCharacterType pCharType)
        {
            if (pCharType == GameCharacterType.ALLIES)
            {
                return getAliveTroops();
            }
            return getAliveEnemies();
        }

        public List<GameCharacterController> getOpponentArmy(GameCharacterType pCharType)
        {
            if (pCharType == GameCharacterType.ALLIES)
            {
                return getAliveEnemies();
            }
            return getAliveTroops();
        }

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// On regaining focus: checks offline gold (only after init and outside init's own check),
        /// clears pending local notifications, and marks the player signed out if the sign-in
        /// service reports neither a sign-in nor authentication. On losing focus after init: stores
        /// the time used by later offline gold checks and saves the game. If the daily timer is
        /// running and notifications are enabled, it also schedules a notification for when the
        /// day's remaining seconds run out, converted to milliseconds.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (mInit && !mDisableOfflineGoldCheck)
                {
                    checkOfflineGold();
                }
                LocalNotification.ClearNotifications();
                GPlayManager gPlayManager = GPlayManager.getInstance();
                if (gPlayManager != null && !gPlayManager.isSignIn() && !gPlayManager.isAuthenticated())
                {
                    GameData.getInstance().getGamePlayGroup().onSignedOut();
                }
            }
            else
            {
                if (!mInit)
                {
                    return;
                }
                mPlayTrackingGroup.saveLastTimeCheckingOfflineGold();
                mGameData.saveGame();
                if (mPlayTrackingGroup.getDailyTimerTask().isRunning() && FreeData.enableNotification)
                {
                    LocalNotification.SendNotification(1, mPlayTrackingGroup.getRemainSecondsOfDay() * 1000L, "Semi Heroes", Lang.get(328), Color.red, true, true, true, string.Empty, null, "default");
                }
            }
        }

        /// <summary>
        /// Pausing and loading freeze all game logic, power-up timers included.
        /// </summary>
        void Update()
        {
            if (mCurrentGameState == GameState.PAUSING || mCurrentGameState == GameState.LOADING)
            {
                return;
            }
            mGameData.getPowerUpGroup().updatePowerUp();
            // In boss mode at normal speed or slower, speed is raised to 3 when no troops are
            // alive or every living troop is an A1Rabbit. Any other troop type keeps the current
            // speed.
            if (mBigBossManager.isEnable() && GameProperties.getInstance().getGameSpeed() <= 1f)
            {
                bool autoIncreaseSpeed = true;
                List<GameCharacterController> list = getAliveTroops();
                int i = list.Count;
                autoIncreaseSpeed = i <= 0;
                if (!autoIncreaseSpeed)
                {
                    autoIncreaseSpeed = true;
                    for (int j = 0; j < i; ++j)
                    {
                        if (!(list[j] is A1Rabbit))
                        {
                            autoIncreaseSpeed = false;
                            break;
                        }
                    }
                }
                if (autoIncreaseSpeed)
                {
                    GameProperties.getInstance().setGameSpeed(3f);
                }
            }
            // The waiting clock shows only in boss mode while the game runs faster than normal
            // speed.
            UIHelper.setVisible(mGameScene.clockWaiting, mBigBossManager.isEnable() && GameProperties.getInstance().getGameSpeed() > 1f);
            poolsManager.updateOnScreenFx(GameProperties.getInstance().getGameSpeed() > 1f, cameraFollower.viewCamera.transform.position);
            // One delta from GameProperties drives input, timers, effects and every managed update
            // below, so all of them follow the game speed setting together.
            float secondsElapsed = GameProperties.getInstance().getGameTimeDelta();
            mGameScene.updateInput(secondsElapsed);
            if (mSecondsToChangeStage > 0f)
            {
                mSecondsToChangeStage -= secondsElapsed;
                if (mSecondsToChangeStage <= 0f)
                {
                    mSecondsToChangeStage = 0f;
                }
            }
            mShakingEffect.onManagedUpdate(secondsElapsed);
            switch (mCurrentGameState)
            {
                case GameState.PLAYING:
                    updateCharacterBaseInfo(secondsElapsed);
                    // Normal waves spawn only while both towers stand and boss mode is off; the
                    // boss manager is updated whichever tower state holds.
                    bool bothTowerAlive = !alliesTower.getCharacterState().isDead() && !enemyTower.getCharacterState().isDead();
                    if (bothTowerAlive)
                    {
                        if (!mBigBossManager.isEnable())
                        {
                            updateEnemySpawnHandler(secondsElapsed);
                        }
                        mAlliesEquipManager.update(secondsElapsed);
                    }
                    mBigBossManager.onManagedUpdate(secondsElapsed);
                    break;

                case GameState.DEFEATED:
                case GameState.VICTORY:
                    // A positive mSecondsToStart means switchStage has already handled a won stage
                    // and the transition is playing. Otherwise the code waits for the
                    // post-destruction countdown and then calls switchStage. onBigBossDie and
                    // onBigBossTimeOut set that countdown to float.MaxValue, which subtracting a
                    // frame delta does not visibly change, so this branch does not call
                    // switchStage after a boss fight.
                    if (mSecondsToStart > 0f)
                    {
                        mSecondsToRetreat -= secondsElapsed;
                        if (mSecondsToRetreat <= 0f)
                        {
                            bool isVictory = mCurrentGameState == GameState.VICTORY;
                            if (isVictory)
                            {
                                // Leftover enemies are cleared from the moment the retreat wait
                                // ends, while allies stay until the camera move finishes.
                                getPoolsManager().freeAllEnemies();
                            }
                            mSecondsToStart -= secondsElapsed;
                            cameraFollower.updateCameraMovingAnimation(secondsElapsed);
                            if (mSecondsToStart <= 0f && isVictory)
                            {
                                getPoolsManager().freeAll();
                                mAlliesEquipManager.fullSpawn();
                                mGameScene.gameUI.freeTextEffects();
                                startWave(mStartWaveOfNextStage);
                                setGameState(GameState.PLAYING);
                            }
                        }
                    }
                    else if (mSecondsToChangeStage <= 0f)
                    {
                        switchStage(mCurrentGameState == GameState.VICTORY);
                    }
                    break;

                case GameState.RESTARTING_BEGIN:
                    // Fires once: the countdown reaching 0 starts the reset effect, and the -1
                    // blocks it on later frames until the effect's callback calls resetGame.
                    // RESTARTING_BEGIN restarts from wave 1 and RESTARTING_TOTAL from the saved
                    // wave.
                    if (mSecondsToChangeStage <= 0f && mSecondsToChangeStage > -1f)
                    {
                        mSecondsToChangeStage = -1;
                        SuperUI.instance.playResetFX(startGameFromBegin);
                        SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                    }
                    break;

                case GameState.RESTARTING_TOTAL:
                    if (mSecondsToChangeStage <= 0f && mSecondsToChangeStage > -1f)
                    {
                        mSecondsToChangeStage = -1;
                        SuperUI.instance.playResetFX(continueLastWave);
                        SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                    }
                    break;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (!mInit)
            {
                return;
            }
            if (pause)
            {
                Utils.collectGC();
            }
        }

        /// <summary>
        /// Removes the three listeners that init registers.
        /// </summary>
        private void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<EndOfDayEvent>(onEndOfDay);
                mRGame.getEventDispatcher().removeListener<PurchasedChestEvent>(onPurchasedChest);
                mRGame.getEventDispatcher().removeListener<PurchasedShopItemEvent>(onPurchasedShopItem);
            }
        }

        /// <summary>
        /// Order matters here. The game scene must be set before BigBossManager is built and before
        /// resetGame reads its UI, the lists before resetGame clears them, and the pools before the
        /// towers that are parented under the battle view. Towers come from PreloadManager when it
        /// has them; otherwise they are created from the prefab. Both are placed at fixed local
        /// positions (-8.5, -1) and (20.3, -1). The game then resumes at the saved wave. An
        /// unclaimed boss fight reward takes priority over the offline gold check.
        /// </summary>
        public void init(GameScene pGameScene)
        {
            mGameScene = pGameScene;
            mCurrentGameMode = GAME_MODE_NORMAL;
            mBigBossManager = new BigBossManager(mGameScene);
            mRGame.getEventDispatcher().addListener<EndOfDayEvent>(onEndOfDay);
            mRGame.getEventDispatcher().addListener<PurchasedChestEvent>(onPurchasedChest);
            mRGame.getEventDispatcher().addListener<PurchasedShopItemEvent>(onPurchasedShopItem);
            mCurrentWave = ProtectedInteger.create();
            mPreSpawnBossWaveEnemies = new List<GameCharacterController>();
            mJustSpawnEnemies = new List<GameCharacterController>();
            getPoolsManager().createPools(this);
            if (PreloadManager.instance.getTower(true) == null)
            {
                alliesTower = ralderix.UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);
                alliesTower.transform.localPosition = new Vector3(-8.5f, -1f);
                alliesTower.name = "alliesTower";
            }
            else
            {
                alliesTower = PreloadManager.instance.getTower(true);
                alliesTower.transform.SetParent(getPoolsManager().battleView.parent);
                alliesTower.transform.localPosition = new Vector3(-8.5f, -1f);
            }
            if (PreloadManager.instance.getTower(false) == null)
            {
                enemyTower = ralderix.UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);
                enemyTower.transform.localPosition = new Vector3(20.3f, -1f);
                enemyTower.name = "enemyTower";
            }
            else
            {
                enemyTower = PreloadManager.instance.getTower(false);
                enemyTower.transform.SetParent(getPoolsManager().battleView.parent);
                enemyTower.transform.localPosition = new Vector3(20.3f, -1f);
            }
            alliesTower.onCreate(this, alliesTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ALLIES);
            enemyTower.onCreate(this, enemyTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ENEMY);
            // Start positions are stored in world space. resetGame puts the towers back here after
            // switchStage has moved them.
            mAlliesTowerStartPosition = alliesTower.transform.position;
            mEnemyTowerStartPosition = enemyTower.transform.position;
            mTowerDistanceX = mEnemyTowerStartPosition.x - mAlliesTowerStartPosition.x;
            mAlliesEquipManager = new AlliesEquipManager(this, 5);
            mAlliesEachLane = new int[4];
            mEnemiesEachLane = new int[4];
            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
            mShakingEffect = ShakingEffect.create(cameraFollower.viewCamera.transform);
            int currentWave = mGamePlayGroup.getCurrentWave();
            resetGame(currentWave);
            mPlayTrackingGroup.checkNewDay();
            mDisableOfflineGoldCheck = true;
            mInit = true;
            BossFightInfo unclaimInfo = GameData.getInstance().getBossFightManager().getUnclaimReward();
            if (unclaimInfo != null)
            {
                GameData.getInstance().getBossFightManager().setCurrentBossFight(unclaimInfo);
                MenuScene.instance.showTimeOutScene(false, false, true);
            }
            else
            {
                checkOfflineGold();
            }
            mDisableOfflineGoldCheck = false;
            mGameData.getShopItemsGroup().checkPromotion();
            checkAndPostScore(mGameData.getGamePlayGroup().getHighestStage());
        }

        /// <summary>
        /// Moves pooled characters, then points the camera at the furthest ally (or at nothing if
        /// none lives). Free camera transition ends as soon as the allies tower is within the
        /// camera's legal range. While a boss is being watched, the first frame with no living boss
        /// enemy signals the boss's disappearance once.
        /// </summary>
        private void updateCharacterBaseInfo(float pSecondsElapsed)
        {
            getPoolsManager().onManagedUpdate(pSecondsElapsed);
            GameCharacterController farestAllies = getPoolsManager().getFarestAllies();
            cameraFollower.setFollowTarget(farestAllies != null ? farestAllies.transform : null);
            cameraFollower.onManagedUpdate(pSecondsElapsed);
            if (cameraFollower.isFreeTransition() && cameraFollower.isInLegalRange(alliesTower.transform))
            {
                cameraFollower.setFreeTransition(false);
            }
            if (mCheckingBossDisapper)
            {
                bool found = false;
                List<GameCharacterController> enemies = getPoolsManager().getAliveEnemies();
                for (int i = 0, len = enemies.Count; i < len; ++i)
                {
                    GameCharacterController enemy = enemies[i];
                    if (enemy.getData().isBoss())
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    SoundManager.getInstance().onBossDisappear(true);
                    mCheckingBossDisapper = false;
                }
            }
        }

        /// <summary>
        /// Decides when the next enemy wave starts. A wave ends when no enemies are alive or only
        /// the ones in mPreSpawnBossWaveEnemies remain. Outside boss waves it can also end early:
        /// the furthest ally must be in view and the camera's right edge within 6 units of the
        /// enemy tower. Then either the only just-spawned enemy must be at or below 40% HP, or the
        /// remaining wave HP must be at or below 40% of its max (current × 10 / max ≤ 4; for
        /// example 350 of 1000 gives 3.5).
        /// </summary>
        private void updateEnemySpawnHandler(float pSecondsElapsed)
        {
            if (mDelayToNextWaveSeconds > 0f)
            {
                mDelayToNextWaveSeconds -= pSecondsElapsed;
                if (mDelayToNextWaveSeconds <= 0f)
                {
                    mDelayToNextWaveSeconds = 0f;
                }
            }
            int totalEnemiesAlives = getTotalEnemiesAlives();
            bool enemiesReadyToAllDie = false;
            GameCharacterController farestAllies = getPoolsManager().getFarestAllies();
            if (farestAllies != null && farestAllies.isInsideGameView())
            {
                Vector2 cameraSize = UIHelper.getCameraSize(cameraFollower.viewCamera);
                // Despite its name, this is the camera's right edge, not the ally's position.
                float farestAlliesX = cameraFollower.viewCamera.transform.position.x + cameraSize.x * 0.5f;
                enemiesReadyToAllDie = !mIsBossWave && farestAlliesX >= enemyTower.transform.position.x - 6f;
                if (enemiesReadyToAllDie)
                {
                    bool reachAllDieCondition = totalEnemiesAlives <= 0 || totalEnemiesAlives - mPreSpawnBossWaveEnemies.Count <= 0;
                    if (!reachAllDieCondition)
                    {
                        if (mJustSpawnEnemies.Count == 1)
                        {
                            reachAllDieCondition = mJustSpawnEnemies[0].getHealthController().getHpPercentage() <= 0.4f;
                        }
                        else
                        {
                            reachAllDieCondition = (mCurrentEnemyHpCurrentWave * 10f / mMaxEnemyHpCurrentWave).CompareTo(4f) <= 0;
                        }
                    }
                    enemiesReadyToAllDie = reachAllDieCondition;
                }
            }
            if (totalEnemiesAlives <= 0 || totalEnemiesAlives - mPreSpawnBossWaveEnemies.Count <= 0 || enemiesReadyToAllDie)
            {
                if (mDelayToNextWaveSeconds <= 0f)
                {
                    // During a boss wave, enemy id 1 keeps spawning while the furthest ally is
                    // still short of the midpoint between the towers. With no living ally nothing
                    // spawns.
                    if (mIsBossWave)
                    {
                        if (farestAllies != null)
                        {
                            bool allyReachDestinationX = farestAllies.transform.position.x >= alliesTower.transform.position.x + mTowerDistanceX * 0.5f;
                            if (!allyReachDestinationX)
                            {
                                spawnEnemy(1);
                            }
                        }
                    }
                    else
                    {
                        // An early end jumps straight to the last wave of the current stage, not
                        // to the next wave.
                        if (enemiesReadyToAllDie)
                        {
                            startWave(mStartWaveOfNextStage - 1);
                            mDelayToNextWaveSeconds = DELAY_NEXT_ENEMY_WAVE;
                        }
                        else
                        {
                            if (mSpawnBossWaveNext)
                            {
                                mSpawnBossWaveNext = false;
                                startWave(mStartWaveOfNextStage - 1);
                            }
                            else
                            {
                                startWave(getCurrentWave() + 1);
                            }
                            mDelayToNextWaveSeconds = DELAY_NEXT_ENEMY_WAVE;
                        }
                    }
                }
            }
        }

        public bool isGameRunning()
        {
            return isGameState(GameState.PLAYING);
        }

        public bool isGameState(int pGameState)
        {
            return mCurrentGameState == pGameState;
        }

        public void setGameState(int pState)
        {
            mCurrentGameState = pState;
        }

        /// <summary>
        /// Rebuilds the battlefield for wave pToWave. Mode-specific HUD visibility is set first.
        /// Pools, wave lists and text effects are then cleared. In boss mode every allied melee
        /// attack gets the boss's range reduction as a range addition, and 0 otherwise. Towers
        /// return to their start positions and are rebuilt, the camera is reset, and lane counts
        /// are zeroed. Finally the saved team is re-equipped as a new game. Waves below 1 become
        /// wave 1, and the state ends as PLAYING.
        /// </summary>
        public void resetGame(int pToWave)
        {
            mSpawnBossWaveNext = false;
            bool isBossMode = mBigBossManager.isEnable();
            UIHelper.setVisible(mGameScene.alliesTowerHpHub, !isBossMode);
            UIHelper.setVisible(mGameScene.enemiesTowerHpHub, !isBossMode);
            UIHelper.setVisible(mGameScene.waveStateProgess, !isBossMode);
            UIHelper.setVisible(mGameScene.bigBossHpHub, isBossMode);
            getPoolsManager().freeAll();
            mJustSpawnEnemies.Clear();
            mPreSpawnBossWaveEnemies.Clear();
            mGameScene.gameUI.freeTextEffects();
            var allies = mGameData.getAlliesGroup();
            for (int i = 0, len = allies.getTotalUnit(); i < len; ++i)
            {
                CharacterData characterData = allies.getUnitByIndex(i);
                List<AttackData> attacks = characterData.getAttackAbility();
                for (int j = 0, lenAttacks = attacks.Count; j < lenAttacks; ++j)
                {
                    AttackData attackData = attacks[j];
                    if (attackData.isMelee())
                    {
                        attackData.setRangeAddition(mBigBossManager.isEnable() ? mBigBossManager.getBossInfo().getCharacterData().getRangeRedution() : 0f);
                    }
                }
            }
            alliesTower.transform.position = mAlliesTowerStartPosition;
            enemyTower.transform.position = mEnemyTowerStartPosition;
            // Levels are updated before setUpTower so that the towers receive data for the target
            // wave; startWave updates them again for the same wave.
            updateEnemyAndTowerLevel(pToWave);
            setUpTower();
            cameraFollower.setFreeTransition(!isBossMode);
            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
            if (isBossMode)
            {
                cameraFollower.setCameraRange(Vector2.zero);
            }
            cameraFollower.moveToStartPosition();
            for (int i = 0; i < mAlliesEachLane.Length; ++i)
            {
                mAlliesEachLane[i] = 0;
                mEnemiesEachLane[i] = 0;
            }
            mDelayToNextWaveSeconds = 0f;
            refreshEquip(true);
            mAlliesEquipManager.update(0f);
            startWave(MathUtils.max(1, pToWave));
            setGameState(GameState.PLAYING);
        }

        /// <summary>
        /// Revives both towers with fresh data and hooks their HP listeners to setTowerHp. The
        /// initial 100% calls pass pGetHit false, so they only refresh the bars. In boss mode both
        /// towers are hidden and marked not ready.
        /// </summary>
        private void setUpTower()
        {
            mDelayToNextWaveSeconds = 0f;
            mSpawnBossWaveNext = false;
            alliesTower.onItemObtain();
            alliesTower.setCharacterType(GameCharacterType.ALLIES).setStandingPosition(alliesTower.transform.position).setData(mGameData.getAlliesTower(), true, true).setInsideGameView(true).startGame().setToIdle();
            enemyTower.onItemObtain();
            enemyTower.setCharacterType(GameCharacterType.ENEMY).setStandingPosition(enemyTower.transform.position).setData(mGameData.getEnemyTower(), true, true).setInsideGameView(true).startGame().setToIdle();
            alliesTower.setHpUpdateListener(updateAlliesTowerHp);
            enemyTower.setHpUpdateListener(updateEnemyTowerHp);
            setTowerHp(1f, GameCharacterType.ALLIES, false);
            setTowerHp(1f, GameCharacterType.ENEMY, false);
            bool visible = !mBigBossManager.isEnable();
            UIHelper.setVisible(alliesTower, visible);
            UIHelper.setVisible(enemyTower, visible);
            if (!visible)
            {
                alliesTower.setCharacterReady(false);
                enemyTower.setCharacterReady(false);
            }
        }

        /// <summary>
        /// Spawns a whole wave into mJustSpawnEnemies and totals its base HP as the wave's max and
        /// starting remaining HP. The first boss found in the wave triggers the warning, the boss
        /// sound and the disappearance watch; later bosses in the same wave do not.
        /// </summary>
        private void spawnEnemy(WaveData pWaveData)
        {
            WaveData waveToSpawn = pWaveData;
            if (CHEAT_ENEMY_WAVE != null)
            {
                waveToSpawn = CHEAT_ENEMY_WAVE;
            }
            waveToSpawn.spawn(this, mJustSpawnEnemies);
            mMaxEnemyHpCurrentWave = new BigNumberAlpha();
            bool beWarnOfBossArpear = false;
            for (int i = 0, count = mJustSpawnEnemies.Count; i < count; ++i)
            {
                var enemy = mJustSpawnEnemies[i];
                mMaxEnemyHpCurrentWave.Add(enemy.getData().getHp());
                mCurrentEnemyHpCurrentWave = mMaxEnemyHpCurrentWave;

                if (enemy.getData().isBoss() && !beWarnOfBossArpear)
                {
                    getPoolsManager().showBossWarning();
                    beWarnOfBossArpear = true;
                    SoundManager.getInstance().onBossApprear();
                    mCheckingBossDisapper = true;
                }
            }
        }

        /// <summary>
        /// Shifts the id by five per world and wraps at 25. Example: id 3 in world 2 gives (3 + 10)
        /// % 25 = 13, and in world 5 gives 28 % 25 = 3. The pool is always asked for the shifted
        /// index. If no data exists for that index, the data for the raw id is used instead.
        /// </summary>
        private GameCharacterController spawnNormalEnemy(int pEnemyId)
        {
            const int WORLD_STEP = 5;
            const int WORLD_CYCLE = 25;
            int enemyIndex = (pEnemyId + (mCurrentWorld * WORLD_STEP)) % WORLD_CYCLE;
            GameCharacterController controller = getPoolsManager().obtainEnemy(enemyIndex);
            EnemiesGroup enemiesGroup = mGameData.getEnemyGroup();
            CharacterData data = enemiesGroup.getUnitById(enemyIndex);
            if (data == null)
            {
                data = enemiesGroup.getUnitById(pEnemyId);
            }
            controller.setData(data, true, true);
            return controller;
        }

        /// <summary>
        /// Ignores pEnemyId and always takes pool entry 0. If the current boss fight stores a
        /// non-empty remaining HP string, the boss starts with that HP instead of full HP.
        /// </summary>
        private GameCharacterController spawnBossEnemy(int pEnemyId)
        {
            BossFightInfo info = GameData.getInstance().getBossFightManager().getCurrentBossFight();
            GameCharacterController controller = getPoolsManager().obtainBossEnemy(0);
            info.refreshBossData();
            string bossHp = info.getRemainBossHp();
            BigNumberAlpha remainBossHp = bossHp.Length > 0 ? new BigNumberAlpha(bossHp) : null;
            controller.setData(info.getCharacterData(), true, true);
            if (remainBossHp != null) {
                controller.getHealthController().setHp(remainBossHp);
            }
            mBigBossManager.setBoss(controller);
            return controller;
        }

        /// <summary>
        /// Negative ids spawn nothing and return null. A normal enemy appears 2.5–7 units past a
        /// reference x: the camera's right edge, capped at the enemy tower. If the camera is left
        /// of the tower and no ally is on screen, the reference is instead the allies tower x - 3 +
        /// camera width. Its march target is 4 units left of the allies tower in the same lane. In
        /// boss mode the boss is placed at (0, 1.5) and left idle.
        /// </summary>
        public GameCharacterController spawnEnemy(int pEnemyId)
        {
            if (pEnemyId >= 0)
            {
                GameCharacterController controller = mBigBossManager.isEnable() ? spawnBossEnemy(pEnemyId) : spawnNormalEnemy(pEnemyId);
                int laneToSpawn = getLaneToSpawn(mEnemiesEachLane);
                Vector2 cameraSize = UIHelper.getCameraSize(cameraFollower.viewCamera);
                float cameraRightX = cameraFollower.viewCamera.transform.position.x + cameraSize.x * 0.5f;
                bool alliesIsInView = false;
                float enemyTowerX = enemyTower.transform.position.x;
                if (cameraRightX < enemyTowerX)
                {
                    List<GameCharacterController> list = getAliveTroops();
                    for (int i = list.Count, j = 0; j < i; ++j)
                    {
                        GameCharacterController controller2 = list[j];
                        if (controller2.isInsideGameView())
                        {
                            alliesIsInView = true;
                            break;
                        }
                    }
                }
                if (cameraRightX > enemyTowerX)
                {
                    cameraRightX = enemyTowerX;
                }
                else if (!alliesIsInView)
                {
                    cameraRightX = alliesTower.transform.position.x - 3f + cameraSize.x;
                }
                Vector3 targetPos = new Vector3(cameraRightX + MathUtils.random(2.5f, 7f), getLanePositionY(laneToSpawn, mEnemiesEachLane.Length, 1f));
                if (mBigBossManager.isEnable())
                {
                    targetPos = new Vector3(0f, 1.5f, 0f);
                }
                controller.transform.position = targetPos;
                controller.setLane(laneToSpawn);
                // Each spawn raises its lane count, and onEnemyRemovedFromList lowers it, so the
                // two must stay paired.
                mEnemiesEachLane[laneToSpawn]++;
                controller.setStandingPosition(new Vector3(alliesTower.transform.position.x - 4f, targetPos.y, targetPos.z)).startGame();
                if (mBigBossManager.isEnable())
                {
                    controller.setToIdle();
                }
                mRGame.getEventDispatcher().raise(new GameCharacterSpawn(controller));
                return controller;
            }
            return null;
        }

        /// <summary>
        /// Allies appear 2.5–7 units behind their own tower in the least crowded lane.
        /// createStandingPosition sets their target just past the enemy tower. The equip manager is
        /// told about the new unit before the lane is chosen.
        /// </summary>
        public GameCharacterController spawnAllies(AlliesEquipSlot pSlot)
        {
            CharacterData data = pSlot.getData();
            GameCharacterController controller = getPoolsManager().obtainAllies(data.getId());
            controller.setData(data, true, true);
            controller.setSkin(data.getCurrentRank());
            onAlliesQuantityChanged(controller, true);
            int laneToSpawn = getLaneToSpawn(mAlliesEachLane);
            controller.setLane((laneToSpawn));
            mAlliesEachLane[laneToSpawn]++;
            Vector3 standingPos = createStandingPosition(data, controller.getLane());
            controller.transform.position = new Vector3(alliesTower.transform.position.x - MathUtils.random(2.5f, 7f), standingPos.y, standingPos.z);
            controller.setStandingPosition(standingPos).startGame();
            mGameScene.onAlliesSpawn(pSlot, controller);
            mRGame.getEventDispatcher().raise(new GameCharacterSpawn(controller));
            return controller;
        }

        private void onAlliesQuantityChanged(GameCharacterController pTroop, bool pAdd)
        {
            mAlliesEquipManager.onAlliesQuantityChanged(pTroop, pAdd);
        }

        /// <summary>
        /// Draws a short-lived line between two points for visual checking. Each call creates a
        /// GameObject and a new material, and destroys the object after 0.5 seconds.
        /// </summary>
        public static void testFireBullet(string pName, Vector3 pFrom, Vector3 pTo, Color pColor, Vector3 pDeviation)
        {
            var line = new GameObject(pName + "_bullet").AddComponent<LineRenderer>();
            line.startWidth = 0.05f;
            line.endWidth = 0.05f;
            line.positionCount = 2;
            line.material = new Material(Shader.Find("Particles/Additive"));
            line.startColor = pColor;
            line.endColor = pColor;
            line.SetPositions(new Vector3[2] { pFrom, pTo + pDeviation });
            Destroy(line.gameObject, 0.5f);
        }

        public void onAlliesRemovedFromList(GameCharacterController pAllies)
        {
            mAlliesEachLane[pAllies.getLane()]--;
            onAlliesQuantityChanged(pAllies, false);
        }

        /// <summary>
        /// Only enemies of the latest spawned wave lower the remaining wave HP. The amount is their
        /// base data HP, not their current HP, so the total falls only as enemies leave the list.
        /// </summary>
        public void onEnemyRemovedFromList(GameCharacterController pEnemy)
        {
            mEnemiesEachLane[pEnemy.getLane()]--;
            if (mJustSpawnEnemies.Contains(pEnemy))
            {
                mCurrentEnemyHpCurrentWave -= pEnemy.getData().getHp();
            }
        }

        /// <summary>
        /// A new game equips each slot straight from the saved list. Otherwise the first pass
        /// reorders the upgrade buttons so that already equipped allies sit at their saved
        /// positions. The second pass equips saved allies that have no slot yet, using the sibling
        /// index that button i now holds as the slot.
        /// </summary>
        public void refreshEquip(bool pNewGame)
        {
            if (CHEAT_ALLIES_WAVE != null)
            {
                int slotIndex = 0;
                for (int i = 0; i < CHEAT_ALLIES_WAVE.Length; i += 2)
                {
                    int quantity = CHEAT_ALLIES_WAVE[i + 1];
                    if (quantity > 0 && slotIndex < mAlliesEquipManager.getMaxAlliesType())
                    {
                        equipAllies(CHEAT_ALLIES_WAVE[i], slotIndex, pNewGame, quantity);
                        slotIndex++;
                    }
                }
            }
            else
            {
                IntArrayString equippedAllies = mGamePlayGroup.getEquippedAllies();
                if (pNewGame)
                {
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        equipAllies(equippedAllies.getValueAt(i), i, pNewGame, -1);
                    }
                }
                else
                {
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        int allyId = equippedAllies.getValueAt(i);
                        if (allyId > -1)
                        {
                            AlliesEquipSlot slot = mAlliesEquipManager.getSlotForId(allyId);
                            if (slot != null && slot.getSlotIndex() != i)
                            {
                                mGameScene.mUpgradeAlliesButtons[slot.getSlotIndex()].transform.SetSiblingIndex(i);
                            }
                        }
                    }
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        int allyId = equippedAllies.getValueAt(i);
                        if (allyId > -1)
                        {
                            AlliesEquipSlot slot = mAlliesEquipManager.getSlotForId(allyId);
                            if (slot == null)
                            {
                                int slotIndex = mGameScene.mUpgradeAlliesButtons[i].transform.GetSiblingIndex();
                                equipAllies(allyId, slotIndex, pNewGame, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The scene is told about the equip before the equip manager, with the same slot index and
        /// data.
        /// </summary>
        private void equipAllies(int pAlliesId, int pSlotIndex, bool pNewGame, int pQuantity)
        {
            CharacterData characterData = mGameData.getAlliesGroup().getUnitById(pAlliesId);
            mGameScene.onAlliesEquipped(pSlotIndex, characterData);
            mAlliesEquipManager.equipAllies(pSlotIndex, characterData, pNewGame, pQuantity);
        }

        public void refreshCharacterInfo(CharacterData pData)
        {
            mGameScene.refreshCharacterInfo(pData);
        }

        /// <summary>
        /// The target is 5 units past the enemy tower at the lane's y, with z forced to 0. Null
        /// data returns Vector3.zero.
        /// </summary>
        public Vector3 createStandingPosition(CharacterData pAllies, int pLaneToSpawn)
        {
            if (pAllies != null)
            {
                float laneY = getLanePositionY(pLaneToSpawn, mAlliesEachLane.Length, 1f);
                Vector3 standingPos = new Vector2(enemyTower.transform.position.x + 5f, laneY);
                standingPos.Set(standingPos.x, standingPos.y, 0f);
                return standingPos;
            }
            return Vector3.zero;
        }

        private void updateAlliesTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ALLIES, pGetHit);
        }

        private void updateEnemyTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ENEMY, pGetHit);
        }

        /// <summary>
        /// Makes pWave current. The wave is saved only in normal mode. The method then recomputes
        /// stage bounds and whether the wave is a boss wave, refreshes the stage UI, enemy levels,
        /// world and background. In boss mode the background comes from the boss manager. On a
        /// stage change it updates achievements, raises a StageChangeEvent and, for a new highest
        /// stage, records and posts it. Last, it spawns the wave, unless this is a boss wave and
        /// pre-spawned enemies exist, in which case those are released instead.
        /// </summary>
        private void startWave(int pWave)
        {
            SoundManager.getInstance().onStartNewWave();
            mCheckingBossDisapper = false;
            int oldWave = getCurrentWave();
            mCurrentWave.setValue(pWave);
            if (mCurrentGameMode == GAME_MODE_NORMAL)
            {
                mGamePlayGroup.setCurrentWave(mCurrentWave.getValue());
            }
            int value = mCurrentWave.getValue();
            Vector3 stageValue = LogicGeneral.calcStartWaveStage(value);
            mStartWaveOfPreStage = (int)stageValue.x;
            mStartWaveOfCurrentStage = (int)stageValue.y;
            mStartWaveOfNextStage = (int)stageValue.z;
            mIsBossWave = LogicGeneral.isBossWave(value, mStartWaveOfNextStage);
            if (DebugManager.instance != null)
            {
                DebugManager.instance.updateWaveInfo(ralderix.Utils.formatString("wave boss {0}", mIsBossWave));
            }
            mGameScene.updateCurrentWaveWave(LogicGeneral.calcStage(value), LogicGeneral.calcStageProgress(value, mStartWaveOfCurrentStage, mStartWaveOfNextStage));
            updateEnemyAndTowerLevel(value);
            Vector2 reachWaveWorldInfo = mGamePlayGroup.onReachWave(value);
            int worldId = (int)reachWaveWorldInfo.x;
            mCurrentWorld = worldId;
            int bgId = mBigBossManager.isEnable() ? mBigBossManager.getBackgroundId() : (int)reachWaveWorldInfo.y;
            gameBgManager.setCurrentBackground(bgId, mCurrentGameMode);
            SuperUI.instance.introManager.setWorldInfo(reachWaveWorldInfo, mCurrentGameMode);
            // The old wave is read before setValue, so the stage comparison sees the wave being
            // left.
            int oldStageValue = LogicGeneral.calcStage(oldWave);
            int newStageValue = LogicGeneral.calcStage(pWave);
            if (oldStageValue != newStageValue)
            {
                mObjectiveGroup.setAchievementCount(ID.ID_ACHI_REACH_STAGE, newStageValue);
                mRGame.getEventDispatcher().raise(new StageChangeEvent() { currentStage = newStageValue });
                if (LogicGeneral.checkReachStage(30))
                {
                    TutorialManager.getInstance().launch(TutGroup.TUT_FREE_CHEST, 4f);
                }
                if (newStageValue > mGamePlayGroup.getHighestStage())
                {
                    mGamePlayGroup.setHighestStage(newStageValue);
                    checkAndPostScore(newStageValue);
                }
            }
            if (mIsBossWave && mPreSpawnBossWaveEnemies.Count > 0)
            {
                for (int i = mPreSpawnBossWaveEnemies.Count, j = 0; j < i; ++j)
                {
                    GameCharacterController item = mPreSpawnBossWaveEnemies[j];
                    item.setCharacterReady(true);
                }
                mPreSpawnBossWaveEnemies.Clear();
            }
            else
            {
                spawnEnemy(mCurrentGameMode == GAME_MODE_BOSS ? mBigBossManager.getBossWave() : mGameData.getEnemyWave(getCurrentWave(), true));
            }
        }

        private void updateEnemyAndTowerLevel(int pCurrentWave)
        {
            mGameData.updateEnemyAndTowerLevel(pCurrentWave);
        }

        /// <summary>
        /// Ends the stage for the side whose tower fell: its units retreat to 10 units beyond that
        /// tower (right of the enemy tower on victory, left of the allies tower on defeat). The
        /// winners go idle and play "idle2" once before returning to "idle" if that clip exists.
        /// A1Rabbit units on both sides are freed at once. The screen shakes and the 3-second
        /// stage-switch countdown starts. A loss also updates the loss count, with an analytics
        /// event on the first loss, and may launch the go-home tutorial.
        /// </summary>
        private void onTowerDestroy(GameCharacterType pDestroySide)
        {
            mCurrentGameState = pDestroySide == GameCharacterType.ENEMY ? GameState.VICTORY : GameState.DEFEATED;
            mSecondsToStart = mSecondsToRetreat = 0f;
            float offset = mCurrentGameState == GameState.VICTORY ? 10 : -10;
            TowerController tower = mCurrentGameState == GameState.VICTORY ? enemyTower : alliesTower;
            List<GameCharacterController> mySideList = getMySideArmy(pDestroySide);
            for (int i = mySideList.Count - 1; i >= 0; --i)
            {
                GameCharacterController controller = mySideList[i];
                if (controller is A1Rabbit)
                {
                    controller.freeCharacter();
                    continue;
                }
                controller.retreat(tower.transform.position + new Vector3(offset, 0f));
            }
            mySideList = getOpponentArmy(pDestroySide);
            for (int i = mySideList.Count - 1; i >= 0; --i)
            {
                GameCharacterController controller = mySideList[i];
                if (controller is A1Rabbit)
                {
                    controller.freeCharacter();
                    continue;
                }
                controller.setToIdle();
                AnimationController anim = controller.getAnimationController();
                if (anim.getAnimationSecondDuration("idle2") > 0f)
                {
                    anim.playAnimation("idle2", false, 1f, "idle");
                }
            }
            shakeScreen(1.25f, 1.5f);
            mSecondsToChangeStage = SECONDS_TO_SWITCH_STAGE;
            if (tower == alliesTower)
            {
                mGameData.getPlayTrackingGroup().lostCount++;
                if (mGameData.getPlayTrackingGroup().lostCount == 1 && RFirebaseManager.analytics != null)
                {
                    int stage = LogicGeneral.calcStage(mGameData.getGamePlayGroup().getCurrentWave());
                    RFirebaseManager.analytics.LogEvent("lost_first_time", new Parameter("stage", stage));
                }
                mRGame.getEventDispatcher().raise(new LostTreeEvent());
                if (LogicGeneral.checkReachWave(GameConstants.MIN_RESETABLE_WAVE) && mGamePlayGroup.getResetTimes() == 0)
                {
                    TutorialManager.getInstance().launch(TutGroup.TUT_GO_HOME, 1f);
                }
            }
        }

        /// <summary>
        /// Leaves the state as VICTORY with a countdown Update never finishes, so a boss fight does
        /// not move on through switchStage.
        /// </summary>
        public void onBigBossDie()
        {
            List<GameCharacterController> list = getAliveTroops();
            for (int i = 0; i < list.Count; ++i)
            {
                GameCharacterController controller = list[i];
                controller.setToIdle();
                AnimationController anim = controller.getAnimationController();
                if (anim.getAnimationSecondDuration("idle2") > 0f)
                {
                    anim.playAnimation("idle2", false, 1f, "idle");
                }
            }
            setGameState(GameState.VICTORY);
            mSecondsToChangeStage = float.MaxValue;
        }

        public void onBigBossTimeOut()
        {
            setGameState(GameState.DEFEATED);
            mSecondsToChangeStage = float.MaxValue;
        }

        /// <summary>
        /// A win moves to the next stage's first wave and a loss restarts the current stage. A win
        /// that changes the world step plays the new-world effect, whose callback resets to the
        /// next stage. Otherwise the two tower references swap and one tower jumps a full tower
        /// gap, so the battlefield leapfrogs. Example with allies at 0 and enemy at 28.8: a win
        /// puts the new allies tower at 28.8 and the new enemy tower at 57.6. A loss puts the new
        /// enemy tower at 0 and the new allies tower at -28.8.
        /// </summary>
        private void switchStage(bool pWin)
        {
            int startFromWave = pWin ? mStartWaveOfNextStage : mStartWaveOfCurrentStage;
            int oldWorldStep = LogicGeneral.calcWorldStep(getCurrentWave());
            int newWorldStep = LogicGeneral.calcWorldStep(startFromWave);
            mGameData.saveGame();
            bool changeWorld = (oldWorldStep != newWorldStep) && pWin;
            if (changeWorld)
            {
                SuperUI.instance.playNewWorldFX(startGameNextWorld);

                mRGame.getEventDispatcher().raise(new WorldChangedEvent());
            }
            else
            {
                Vector3 offset = new Vector3(pWin ? mTowerDistanceX : -mTowerDistanceX, 0f, 0f);
                TowerController temp = alliesTower;
                alliesTower = enemyTower;
                enemyTower = temp;
                if (pWin)
                {
                    enemyTower.transform.position = alliesTower.transform.position + offset;
                }
                else
                {
                    alliesTower.transform.position = enemyTower.transform.position + offset;
                }
                mJustSpawnEnemies.Clear();
                mPreSpawnBossWaveEnemies.Clear();
                cameraFollower.setFreeTransition(true);
                cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
                setUpTower();

                // A win does not start the wave here. It arms the start and retreat timers that
                // Update runs (retreat wait 1 second only if enemies remain) and pans the camera
                // 1.5 units forward over 0.65. A loss resets the field and starts the wave at
                // once.
                if (pWin)
                {
                    mSecondsToStart = 1f;
                    mSecondsToRetreat = getAliveEnemies().Count > 0 ? 1f : 0f;
                    float minCameraX = cameraFollower.getMinCameraX() + 1.5f;
                    cameraFollower.applyMinCameraXForNow(minCameraX);
                    cameraFollower.startMoveTo(minCameraX, 0.65f);
                }
                else
                {
                    getPoolsManager().freeAll();
                    mGameScene.gameUI.freeTextEffects();
                    mAlliesEquipManager.fullSpawn();
                    startWave(startFromWave);
                    setGameState(GameState.PLAYING);
                }
                if (pWin)
                {
                    mObjectiveGroup.addDailyQuestCount(ID.ID_DAILY_Q_BEAT_STAGES, 1);
                }
            }
        }

        /// <summary>
        /// Goes back to wave 1 after a reset effect. startGame sets RESTARTING_TOTAL with a
        /// 0.5-second countdown. This method then overrides it to RESTARTING_BEGIN with the
        /// 3-second countdown, so Update ends up calling startGameFromBegin. The rune reward is
        /// computed from the wave read before mGameData.prestige runs. It is added to the saved
        /// runes and collected before receivedRune is called.
        /// </summary>
        public void prestige()
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
            startGame(GAME_MODE_NORMAL);
            setGameState(GameState.RESTARTING_BEGIN);
            int currentWave = mGamePlayGroup.getCurrentWave();
            int currentRune = mRewardGroup.getSavedRune();
            int newRunePoint = (int)LogicGeneral.calcRunePoint(currentWave, mGameData.getArtifactGroup().getAlliesArtifactBonus().getAttribute(8));
            LogicGeneral.collectRewards(9, newRunePoint + currentRune, -1, true);
            PowerUpData rageData = mGameData.getPowerUpGroup().getPowerUpById(4);
            rageData.addToStock(1);
            mRewardGroup.receivedRune();
            mGameData.prestige();
            mSecondsToChangeStage = SECONDS_TO_SWITCH_STAGE;
            mObjectiveGroup.addAchievementCount(ID.ID_ACHI_RESET_TIMES, 1);
            mObjectiveGroup.addDailyQuestCount(ID.ID_DAILY_Q_GO_HOME, 1);
            mPlayTrackingGroup.bossKillCount = 0;
            mGameData.saveGame();
            if (RFirebaseManager.analytics != null)
            {
                GamePlayGroup gPlayGroup = mGamePlayGroup;
                string eqtList = gPlayGroup.getIdsEquippedAllies();
                int resets = mGamePlayGroup.getResetTimes();
                string resetEqt = resets + "# "+ eqtList;
                // The stage reported is one below the stage of the wave reached.
                RFirebaseManager.analytics.LogEvent("reset", new Parameter("stage", LogicGeneral.calcStage(currentWave) - 1));
                RFirebaseManager.analytics.LogEvent("reset_at_n_time", new Parameter("reset_time_and_current_team", resetEqt));
                RFirebaseManager.analytics.SetUserProperty("reset_times", gPlayGroup.getResetTimes()+"");
                RFirebaseManager.analytics.ResetDailyLogStages();
            }
            mRGame.getEventDispatcher().raise(new PrestigeEvent());
        }

        /// <summary>
        /// Callback of the RESTARTING_TOTAL reset effect. Boss mode always restarts at wave 1;
        /// normal mode resumes the saved wave.
        /// </summary>
        private void continueLastWave()
        {
            int nextWave = mCurrentGameMode == GAME_MODE_BOSS ? 1 : GameData.getInstance().getGamePlayGroup().getCurrentWave();
            resetGame(nextWave);
        }

        /// <summary>
        /// Callback of the RESTARTING_BEGIN reset effect. Reset events are raised once the player
        /// has reset at least once, and the first reset also queues two tutorials.
        /// </summary>
        public void startGameFromBegin()
        {
            resetGame(1);
            int resets = mGamePlayGroup.getResetTimes();
            if (resets > 0)
            {
                mRGame.getEventDispatcher().raise(new ResetToBeginEvent());
            }
            if (resets == 1)
            {
                TutorialManager.getInstance().launch(TutGroup.TUT_AFTER_GO_HOME, 1f);
                TutorialManager.getInstance().launch(TutGroup.TUT_POWER_UP, 3f);
            }
        }

        public void startGameNextWorld()
        {
            resetGame(mStartWaveOfNextStage);
        }

        private int mPreGameState;
        private float mPreTimeScale;

        /// <summary>
        /// Pausing stores the current state and time scale and stops time. It also saves to the
        /// cloud if more than 540 seconds have passed since the last save. Resuming restores both.
        /// Pausing while already paused, or resuming while not paused, does nothing, so the stored
        /// state is not overwritten.
        /// </summary>
        public void pauseGame(bool pause)
        {
            if (pause && mCurrentGameState != GameState.PAUSING)
            {
                mPreGameState = mCurrentGameState;
                mPreTimeScale = Time.timeScale;
                Time.timeScale = 0f;
                mCurrentGameState = GameState.PAUSING;
                if (Time.time - RFirebaseManager.instance.lastTimeSentData > 540)
                {
                    RFirebaseManager.instance.saveGameData(null);
                }
                Utils.collectGC();
            }
            else if (!pause && mCurrentGameState == GameState.PAUSING)
            {
                Time.timeScale = mPreTimeScale;
                mCurrentGameState = mPreGameState;
            }
        }

        /// <summary>
        /// Skipped during restarts. Runs only after tutorials 0 and 1 are complete. A non-null
        /// amount is either shown in the offline gold panel or added straight to gold, depending on
        /// checkLastTimeCheckingOfflineGold.
        /// </summary>
        public void checkOfflineGold()
        {
            if (mCurrentGameState == GameState.RESTARTING_BEGIN || mCurrentGameState == GameState.RESTARTING_TOTAL)
            {
                return;
            }
            bool tut0Passed = mGameData.getTutGroup().isTutCompleted(0);
            bool tut1Passed = mGameData.getTutGroup().isTutCompleted(1);
            if (tut0Passed && tut1Passed)
            {
                BigNumberAlpha offlineGold = LogicGeneral.calcOfflineGold(-1L, -1, true);
                if (offlineGold != null)
                {
                    if (mPlayTrackingGroup.checkLastTimeCheckingOfflineGold())
                    {
                        MenuScene.instance.showOfflineGoldPanel(offlineGold);
                    }
                    else
                    {
                        mGameData.getCurrencyGroup().addGold(offlineGold);
                    }
                }
            }
        }

        public int getCurrentGameMode()
        {
            return mCurrentGameMode;
        }

        /// <summary>
        /// Switches mode and queues a full reset. The challenge button shows the icon of the other
        /// mode. The boss manager is enabled only for boss mode and starts the current boss fight.
        /// Every living unit goes idle, and after 0.5 seconds Update plays the reset effect that
        /// calls continueLastWave. Gifts are turned off in boss mode and on otherwise.
        /// </summary>
        public void startGame(int pGameMode)
        {
            mCurrentGameMode = pGameMode;
            getGameScene().gameUI.btnChallengePanel.transform.GetChild(0).GetComponent<Image>().sprite = SpritesCollection.instance.GetOtherIcon(mCurrentGameMode == GAME_MODE_BOSS ? "iconModeNormal" : "iconModeBoss");
            ralderix.UIHelper.setVisible(mGameScene.clockWaiting, false);
            mBigBossManager.setEnable(mCurrentGameMode == GAME_MODE_BOSS);
            if (mBigBossManager.isEnable())
            {
                mBigBossManager.startGame(GameData.getInstance().getBossFightManager().getCurrentBossFight());
            }
            setGameState(GameState.RESTARTING_TOTAL);
            List<GameCharacterController> about = getAliveTroops();
            int size = about.Count;
            for (int i = 0; i < size; ++i)
            {
                GameCharacterController controller = about[i];
                controller.setToIdle();
            }
            List<GameCharacterController> enemyList = getAliveEnemies();
            size = enemyList.Count;
            for (int i = 0; i < size; ++i)
            {
                GameCharacterController controller = enemyList[i];
                controller.setToIdle();
            }
            mSecondsToChangeStage = 0.5f;
            if (mCurrentGameMode == GAME_MODE_BOSS)
            {
                GiftsManager.instance.deactive();
            }
            else
            {
                GiftsManager.instance.active();
            }
        }

        /// <summary>
        /// Does nothing outside boss mode, where no boss character is expected.
        /// </summary>
        public void updateBigBossHp(bool pNow, bool pHideBg)
        {
            if (mBigBossManager.isEnable())
            {
                GameCharacterController bossController = mBigBossManager.getCharacter();
                mGameScene.bigBossHpHub.updateHp(bossController.getHealthController().getHpPercentage(), pNow, pHideBg);
            }
        }

        public void shakeScreen(float pDuration, float pIntensity)
        {
            mShakingEffect.shake(pDuration, pIntensity);
        }

        public void stopBossFight()
        {
            mBigBossManager.stopGame();
        }

        /// <summary>
        /// Posts only stages above the highest one already posted. The posted value is stored only
        /// when the post succeeds, so a failed post is tried again on the next call with a higher
        /// or equal stage.
        /// </summary>
        private void checkAndPostScore(int pStage)
        {
            var data = GameData.getInstance();
            int highestPostedStage = data.getGamePlayGroup().getHighestStagePosted();
            if (highestPostedStage < pStage)
            {
                GPlayManager gPlayManager = GPlayManager.getInstance();
                if (gPlayManager != null)
                {
                    gPlayManager.postScore(pStage, STAGE_LEADERBOARD_ID, delegate (bool success)
                    {
                        if (success)
                        {
                            GameData.getInstance().getGamePlayGroup().setHighestStagePosted(pStage);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Ends the running boss fight by time-out when the day rolls over.
        /// </summary>
        void onEndOfDay(EndOfDayEvent pEvent)
        {
            mBigBossManager.setTimeOut(true);
        }

        /// <summary>
        /// A purchase with currencyType 3 triggers an immediate cloud save.
        /// </summary>
        void onPurchasedShopItem(PurchasedShopItemEvent e)
        {
            if (e.itemData.currencyType == 3)
            {
                RFirebaseManager.instance.saveGameData(null);
            }
        }

        /// <summary>
        /// Any chest type other than 0 triggers an immediate cloud save.
        /// </summary>
        void onPurchasedChest(PurchasedChestEvent e)
        {
            if (e.chestType != 0)
            {
                RFirebaseManager.instance.saveGameData(null);
            }
        }
    }
}
