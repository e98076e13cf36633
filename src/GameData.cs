using System.Collections.Generic;
using System.Text;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Save root. Builds every data group and static table once and hands them out. Only the groups
    /// added as children are saved, under the key given to newInstance; enemies, bosses, towers and
    /// the tables are rebuilt from the data files on every start.
    /// </summary>
    public class GameData : DataGroup
    {
        private const string WAVES_PATH = "Data/Waves";
        private const string ROULETTE_PATH = "Data/Roulette";
        private const string ITEM_BONUS_PATH = "Data/ItemBonus";
        private const string ITEM_ATTRIBUTES_PATH = "Data/ItemAttributes";
        private const string BIG_BOSS_PATH = "Data/BigBoss";

        // Child ids are save keys; keep them stable.
        private const int ID_VERSION = 0;
        private const int ID_GAME_PLAY = 1;
        private const int ID_PLAY_TRACKING = 2;
        private const int ID_CURRENCY = 3;
        private const int ID_TICKET = 4;
        private const int ID_ARTIFACT = 5;
        private const int ID_ALLIES = 6;
        private const int ID_REWARD = 7;
        private const int ID_OBJECTIVE = 8;
        private const int ID_POWER_UP = 9;
        private const int ID_SHOP_ITEMS = 10;
        private const int ID_TUT = 11;
        private const int ID_BOSS_FIGHT = 12;
        private const int ID_DAILY_OFFER = 13;
        private const int ID_FREE_SPIN = 14;

        private const int ALLIES_TOWER_ID = 0;
        private const int ENEMY_TOWER_ID = 1;
        private const int DUMMY_PIG_ID = 0;
        private const float DUMMY_PIG_ATTACK_RANGE = 1f;
        private const float DUMMY_PIG_LOOKING_SIGHT = 4f;

        /// <summary>
        /// Decodes the Resources tables. It has no key and is ready before newInstance, since the
        /// language file is read first.
        /// </summary>
        public static IDataEncryption assetEncryption = GameEncryption.create(null);

        private static GameData mInstance;

        private VersionManager mVersionManager;
        private GamePlayGroup mGamePlayGroup;
        private PlayTrackingGroup mPlayTrackingGroup;
        private CurrencyGroup mCurrencyGroup;
        private TicketGroup mTicketGroup;
        private ArtifactGroup mArtifactGroup;
        private AlliesGroup mAlliesGroup;
        private RewardGroup mRewardGroup;
        private ObjectiveGroup mObjectiveGroup;
        private PowerUpGroup mPowerUpGroup;
        private ShopItemsGroup mShopItemsGroup;
        private TutGroup mTutGroup;
        private BossFightManager mBossFightManager;
        private DailyOfferData mDailyOfferData;
        private TimerTask mFreeSpinTask;

        private EnemiesGroup mEnemiesGroup;
        private BigBossGroup mBigBossGroup;
        private CharacterData mAlliesTower;
        private CharacterData mEnemyTower;
        private List<WaveData> mWaves;
        private List<ItemBonus> mItemBonusList;
        private Dictionary<int, List<ItemAtt>> mItemAtts;
        private ChickenEggCollection mChickenEggsCollection;
        private List<RouletteStaticData> mRoulettesData;

        private GameData(int pId) : base(pId)
        {
            // Set first: the groups built below and their attribute updates look up the save root.
            mInstance = this;

            mItemBonusList = new List<ItemBonus>();
            BuffDataParser.parserItemBonus(ITEM_BONUS_PATH, mItemBonusList);
            mItemAtts = new Dictionary<int, List<ItemAtt>>();
            ItemAttributesParser.parser(ITEM_ATTRIBUTES_PATH, mItemAtts);
            mWaves = new List<WaveData>();
            WaveDataParser.parser(WAVES_PATH, mWaves);

            // Children load and post-load in this order: artifacts fill their bonus before the
            // allies refresh their attributes with it.
            mVersionManager = addData(new VersionManager(ID_VERSION));
            mGamePlayGroup = addData(new GamePlayGroup(ID_GAME_PLAY));
            mPlayTrackingGroup = addData(new PlayTrackingGroup(ID_PLAY_TRACKING));
            mCurrencyGroup = addData(new CurrencyGroup(ID_CURRENCY));
            mTicketGroup = addData(new TicketGroup(ID_TICKET));
            mArtifactGroup = addData(new ArtifactGroup(ID_ARTIFACT));
            mAlliesGroup = addData(new AlliesGroup(ID_ALLIES));
            mRewardGroup = addData(new RewardGroup(ID_REWARD));
            mObjectiveGroup = addData(new ObjectiveGroup(ID_OBJECTIVE));
            mPowerUpGroup = addData(new PowerUpGroup(ID_POWER_UP));
            mShopItemsGroup = addData(new ShopItemsGroup(ID_SHOP_ITEMS));
            mTutGroup = addData(new TutGroup(ID_TUT));
            mDailyOfferData = addData(new DailyOfferData(ID_DAILY_OFFER));
            mFreeSpinTask = addData(new TimerTask(ID_FREE_SPIN, RGame.getInstance().getTimerTaskManager()));

            mEnemiesGroup = new EnemiesGroup(0);
            mBigBossGroup = new BigBossGroup(0);
            CharacterDataParser.parser(BIG_BOSS_PATH, mBigBossGroup, false);
            mAlliesGroup.setArtifactBonus(mArtifactGroup.getAlliesArtifactBonus());
            mEnemiesGroup.setArtifactBonus(mArtifactGroup.getEnemiesArtifactBonus());

            // A new save starts with the heroes unlocked by default in the team; loading replaces
            // this line-up with the saved one. Every unit gets its skills here.
            SkillGroup skillGroup = new SkillGroup();
            mAlliesGroup.defaultEquip(mGamePlayGroup.getEquippedAllies(), skillGroup);
            mEnemiesGroup.defaultEquip(null, skillGroup);
            mBigBossGroup.defaultEquip(null, skillGroup);
            mBossFightManager = addData(new BossFightManager(ID_BOSS_FIGHT, mBigBossGroup));

            mAlliesTower = CharacterData.create(ALLIES_TOWER_ID, -1, GameConstants.TOWER_BASE_HP, GameConstants.TOWER_HP_PER_LEVEL, 0f, 0f, 0, 0f, 0, 0, 0, ID.BIG, null, null, 0, 0f, 0f, 0f, 0f, 0, false, 0, 0);
            mEnemyTower = CharacterData.create(ENEMY_TOWER_ID, -1, GameConstants.ENEMY_TOWER_BASE_HP, GameConstants.ENEMY_TOWER_HP_PER_LEVEL, 0f, 0f, 0, 0f, 0, 0, 0, ID.BIG, null, null, 0, 0f, 0f, 0f, 0f, 0, false, 0, 0);
        }

        public static GameData newInstance(string pKey, DataSaver pDataSaver)
        {
            GameData gameData = new GameData(0);
            gameData.setKey(pKey);
            gameData.setDataSaver(pDataSaver);
            return gameData;
        }

        public static GameData getInstance()
        {
            return mInstance;
        }

        public void saveGame()
        {
            save();
        }

        /// <summary>
        /// Enemy and tower stats exist only once setLevel has run, so they are brought to the
        /// loaded wave before anything reads them.
        /// </summary>
        public override void postLoad()
        {
            base.postLoad();
            updateEnemyAndTowerLevel(mGamePlayGroup.getCurrentWave());
        }

        /// <summary>
        /// Back to wave 1 with no gold and every hero at level 1. Cards, items, gems, crystals,
        /// runes and artifacts are kept.
        /// </summary>
        public void prestige()
        {
            mGamePlayGroup.prestige();
            mGamePlayGroup.setCurrentWave(1);
            mCurrencyGroup.prestige();
            mAlliesGroup.prestige();
        }

        public VersionManager getVersionManager()
        {
            return mVersionManager;
        }

        public GamePlayGroup getGamePlayGroup()
        {
            return mGamePlayGroup;
        }

        public PlayTrackingGroup getPlayTrackingGroup()
        {
            return mPlayTrackingGroup;
        }

        public CurrencyGroup getCurrencyGroup()
        {
            return mCurrencyGroup;
        }

        public TicketGroup getTicketGroup()
        {
            return mTicketGroup;
        }

        public ArtifactGroup getArtifactGroup()
        {
            return mArtifactGroup;
        }

        public AlliesGroup getAlliesGroup()
        {
            return mAlliesGroup;
        }

        public EnemiesGroup getEnemyGroup()
        {
            return mEnemiesGroup;
        }

        public RewardGroup getRewardGroup()
        {
            return mRewardGroup;
        }

        public ObjectiveGroup getObjectiveGroup()
        {
            return mObjectiveGroup;
        }

        public PowerUpGroup getPowerUpGroup()
        {
            return mPowerUpGroup;
        }

        public ShopItemsGroup getShopItemsGroup()
        {
            return mShopItemsGroup;
        }

        public TutGroup getTutGroup()
        {
            return mTutGroup;
        }

        public BossFightManager getBossFightManager()
        {
            return mBossFightManager;
        }

        public DailyOfferData getDailyOfferData()
        {
            return mDailyOfferData;
        }

        /// <summary>
        /// New offers are drawn once a local day, or at once when pReset is set.
        /// </summary>
        public void checkDailyOfferData(bool pReset = false)
        {
            mDailyOfferData.checkDailyOffer(pReset);
            mDailyOfferData.save();
        }

        public ChickenEggCollection getChickenEggsCollection()
        {
            if (mChickenEggsCollection == null)
            {
                mChickenEggsCollection = new ChickenEggCollection();
                mChickenEggsCollection.setUp();
            }
            return mChickenEggsCollection;
        }

        public List<RouletteStaticData> getRoulettesData()
        {
            if (mRoulettesData == null)
            {
                RouletteDataParser.syncDatabase(ROULETTE_PATH, ref mRoulettesData);
            }
            return mRoulettesData;
        }

        public CharacterData getAlliesTower()
        {
            return mAlliesTower;
        }

        public CharacterData getEnemyTower()
        {
            return mEnemyTower;
        }

        /// <summary>
        /// The table holds whole stages of GameConstants.ENEMY_WAVE_STEP rows, in wave order, the
        /// last row of each stage being its boss wave. Past the table, a wave takes the row at the
        /// same place in a stage picked at random, or in turn when pRandom is off.
        /// </summary>
        public WaveData getEnemyWave(int pWave, bool pRandom = true)
        {
            int step = GameConstants.ENEMY_WAVE_STEP;
            int index = pWave - 1;
            if (index >= mWaves.Count)
            {
                int stages = mWaves.Count / step;
                int stage = pRandom ? UnityEngine.Random.Range(0, stages) : (index / step) % stages;
                index = stage * step + index % step;
            }
            return mWaves[index];
        }

        /// <summary>
        /// Enemies and both towers gain a level every GameConstants.ENEMY_WAVE_STEP waves, so the
        /// level equals the stage of the wave.
        /// </summary>
        public void updateEnemyAndTowerLevel(int pCurrentWave)
        {
            int level = (pCurrentWave - 1) / GameConstants.ENEMY_WAVE_STEP + 1;
            for (int i = 0; i < mEnemiesGroup.getTotalUnit(); i++)
            {
                mEnemiesGroup.getUnitByIndex(i).setLevel(level);
            }
            mAlliesTower.setLevel(level);
            mEnemyTower.setLevel(level);
        }

        /// <summary>
        /// The pig a unit is turned into keeps the unit's attack rhythm but deals no damage. Its
        /// health is not used: the unit keeps its own.
        /// </summary>
        public CharacterData getDummyPig(float pAttackSpeed)
        {
            AttackData attack = AttackData.createMelee(0, 0, pAttackSpeed, DUMMY_PIG_ATTACK_RANGE, DUMMY_PIG_LOOKING_SIGHT);
            CharacterData pig = CharacterData.create(DUMMY_PIG_ID, -1, 0, 0, 0f, 0f, 0, 0f, 0, 0, 0, ID.SMALL, attack, null, 0, 0f, 0f, 0f, 0f, 0, false, 0, 0);
            pig.setLevel(1);
            return pig;
        }

        /// <summary>
        /// Seconds until the next free spin; 0 when it is ready.
        /// </summary>
        public long getFreeSpinCooldown()
        {
            return mFreeSpinTask.getRemainSeconds();
        }

        public void cooldownFreeSpin()
        {
            mFreeSpinTask.start(GameConstants.ROULETTE_FREE_COOLDOWN * 3600L);
            mFreeSpinTask.save();
        }

        /// <summary>
        /// Looks the item up by id over every item type; null when no row has it.
        /// </summary>
        public ItemAtt getItemAtt(int pId)
        {
            foreach (List<ItemAtt> items in mItemAtts.Values)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].id == pId)
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Item rows by item type.
        /// </summary>
        public Dictionary<int, List<ItemAtt>> getItemAtts()
        {
            return mItemAtts;
        }

        /// <summary>
        /// The item a hero owns in one slot: the row of that item type whose heroID is the hero's
        /// id; null when the table has none.
        /// </summary>
        public ItemAtt getItemInfo(UpgradableData pOwner, int pItemType)
        {
            List<ItemAtt> items;
            if (mItemAtts.TryGetValue(pItemType, out items))
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].heroID == pOwner.getId())
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// One line per positive attribute, written with the text of its item bonus.
        /// </summary>
        public string getItemInfo(BuffData pBuff)
        {
            StringBuilder builder = new StringBuilder();
            List<int> attIds = pBuff.getAttIdList();
            for (int i = 0; i < attIds.Count; i++)
            {
                float value = pBuff.getAttribute(attIds[i]);
                ItemBonus bonus = getItemBonus(attIds[i]);
                if (value > 0f && bonus != null)
                {
                    builder.Append(ralderix.Utils.formatString(Lang.get(bonus.getTextId()), LogicGeneral.formatUnit(value.ToString("#"), 3)));
                    builder.Append(System.Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Null when the item bonus table has no such id.
        /// </summary>
        public ItemBonus getItemBonus(int pId)
        {
            for (int i = 0; i < mItemBonusList.Count; i++)
            {
                if (mItemBonusList[i].getId() == pId)
                {
                    return mItemBonusList[i];
                }
            }
            return null;
        }

        public UnityEngine.Sprite getItemIcon(CharacterData pCharacter, int pSlot)
        {
            return getItemInfo(pCharacter, pSlot).getIcon();
        }
    }
}
