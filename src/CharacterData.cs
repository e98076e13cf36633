/*
 * Holds one unit's static stats and derived combat values, and reacts to card collection, rank-ups
 * and item crafting. The static create call builds the object and runs init, which stores raw
 * stats and registers up to two attacks. updateAttributes, an override of a base hook that takes a
 * level and a wave, then recomputes HP, bounty, the strongest attack and the average attack speed
 * from those raw values plus artifact and item bonuses. The unlock, collect and rank-up paths
 * raise game events, update achievement counts and call onInfoChanged so listeners refresh. Bosses
 * also get per-stage HP and attack tables from setBossConfig.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class CharacterData : CardData
    {
        /// <summary>
        /// Number of boss stages that setBossConfig precomputes; getMaxBossStage then reports 24 as
        /// the highest valid index.
        /// </summary>
        private const int MAX_STAGE = 25;

        /// <summary>
        /// Data id under which the constructor registers the persisted collectable flag.
        /// </summary>
        private const int COLLECTABLE = 4;
        private const int MAX_WAITING_ITEM_EACH_SLOT = 1;
        /// <summary>
        /// Raw values set in init; mBaseBounty and mBountyPerLevel stay null when both bounty
        /// inputs are zero.
        /// </summary>
        private BigNumberAlpha mBaseHp;
        private BigNumberAlpha mHpPerLevel;
        private BigNumberAlpha mBaseBounty;
        private BigNumberAlpha mBountyPerLevel;

        /// <summary>
        /// Recomputed by updateAttributes with bonuses applied; mHp can also be overwritten through
        /// setHp.
        /// </summary>
        private BigNumberAlpha mHp;
        private BigNumberAlpha mBounty;
        /// <summary>
        /// Highest single-attack damage from the last updateAttributes pass; it is null before that
        /// pass runs or when there are no attacks.
        /// </summary>
        private BigNumberAlpha mBiggestDamage;
        private List<AttackData> mAttackAbility;
        private float mMaxMoveRange;
        private float mMoveSpeed;
        private float mRespawnTime;
        private float mMaxAttackRange;
        private int mSlot;
        private int mUnitSize;
        private int mUnitType;
        private float mBulletSpeed;
        private float mBulletGravity;

        private float mSkillBulletSpeed;
        private float mSkillBulletGravity;

        private int mDefaultState;
        private int mBaseCritChance;

        /// <summary>
        /// Set by addAttackAbility from each attack's isMelee result, so a unit with both kinds of
        /// attack has both flags true.
        /// </summary>
        private bool mHasRangeAttack = false;
        private bool mHasMeleeAttack = false;
        private AttackData mBiggestAttackData;
        private HeroSkill mSkillData;
        /// <summary>
        /// Starts as raw base HP in init and becomes the bonus-adjusted level-one HP after
        /// updateAttributes.
        /// </summary>
        private BigNumberAlpha mHpLevelOne;

        /// <summary>
        /// Set by unlock and onRankUp; it is not serialized, so it is not kept in the serialized
        /// form.
        /// </summary>
        [System.NonSerialized]
        public bool justRankedUp;

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        private BoolData mCollectable;

        private bool mHero;
        private int mRace;

        /// <summary>
        /// Mean attack speed over all attacks; it is rewritten only when the summed speed is
        /// nonzero.
        /// </summary>
        private float mAvergeAttackSpeed;

        #region AudioConfig

        private string mSfxSkill;
        private string mSfxAttackRange;
        private string mSfxAttackMelee;
        private string mSfxDie;

        #endregion AudioConfig

        /// <summary>
        /// Creates only the empty collections and the stored collectable flag; the stats come from
        /// init, which create calls right after.
        /// </summary>
        public CharacterData(int pId)
            : base(pId)
        {
            mAttackAbility = new List<AttackData>();
            mHasRangeAttack = false;
            mHasMeleeAttack = false;
            mBounty = new BigNumberAlpha();

            mCollectable = (BoolData)addData(BoolData.create(COLLECTABLE, false));
        }

        public BigNumberAlpha getHp()
        {
            return mHp;
        }

        public BigNumberAlpha getHpLevelOne()
        {
            return mHpLevelOne;
        }

        public CharacterData setHp(BigNumberAlpha pHp)
        {
            mHp = pHp;
            return this;
        }

        /// <summary>
        /// Passes the buff's magnitude together with a flag for its sign, so -20 becomes magnitude
        /// 20 with the flag false, and 20 becomes 20 with the flag true.
        /// </summary>
        public float getMoveSpeed(float pBuffPerentage)
        {
            float result = LogicGeneral.calcBonusValue(mMoveSpeed, MathUtils.abs(pBuffPerentage), pBuffPerentage >= 0 ? true : false);
            return result;
        }

        public List<AttackData> getAttackAbility()
        {
            return mAttackAbility;
        }

        public float getMaxMoveRange()
        {
            return mMaxMoveRange;
        }

        public bool hasRangeAttack()
        {
            return mHasRangeAttack;
        }

        public bool hasMeleeAttack()
        {
            return mHasMeleeAttack;
        }

        public int getSlot()
        {
            return mSlot;
        }

        /// <summary>
        /// Applies the artifact and item bonuses for item type 7 to the raw respawn time, then
        /// clamps the result at zero, so bonuses that drive it negative yield 0.
        /// </summary>
        public float getRespawnTime()
        {
            float result = LogicGeneral.calcBonusValue(mRespawnTime, getArtifactBonus(), getItemBonus(), 7);

            if (result < 0) result = 0;

            return result;
        }

        public BigNumberAlpha getBounty()
        {
            return mBounty;
        }

        /// <summary>
        /// Every character uses rally point 0.
        /// </summary>
        public int getRallyPointIndex()
        {
            return 0;
        }

        public float getMaxAttackRange()
        {
            return mMaxAttackRange;
        }

        public bool isBossOrMiniBoss()
        {
            return getUnitType() == Constants.UNIT_TYPE_BOSS || getUnitType() == Constants.UNIT_TYPE_MINI_BOSS;
        }

        public bool isBoss()
        {
            return getUnitType() == Constants.UNIT_TYPE_BOSS;
        }

        /// <summary>
        /// Runs the bonus formula on a base of 100 and keeps only the increase. If the bonuses turn
        /// 100 into 115, the result is the base crit chance plus 15.
        /// </summary>
        public long getCritChance()
        {
            return mBaseCritChance + (long)(LogicGeneral.calcBonusValue(100, getArtifactBonus(), getItemBonus(), CraftingItem.ITEM_TYPE_CRIT_CHANCE) - 100);
        }

        /// <summary>
        /// Skill lookups reuse the card id.
        /// </summary>
        public int getSkillId()
        {
            return getId();
        }

        public int getUnitSize()
        {
            return mUnitSize;
        }

        public BigNumberAlpha getBiggestDamage()
        {
            return mBiggestDamage;
        }

        public AttackData getBiggestAttackData()
        {
            return mBiggestAttackData;
        }

        /// <summary>
        /// Progress value at level 1 from the raw base HP, without the artifact and item bonuses
        /// that mHpLevelOne carries.
        /// </summary>
        public BigNumberAlpha getBaseHp()
        {
            return LogicGeneral.calcProgressValue(this, 1, mBaseHp);
        }

        public BigNumberAlpha getHpPerLevel()
        {
            return mHpPerLevel;
        }

        public BigNumberAlpha getBaseBounty()
        {
            return mBaseBounty;
        }

        public BigNumberAlpha getBountyPerLevel()
        {
            return mBountyPerLevel;
        }

        public int getUnitType()
        {
            return mUnitType;
        }

        public HeroSkill getSkillData()
        {
            return mSkillData;
        }

        /// <summary>
        /// Also gives the skill a back reference to this character; passing null clears the skill
        /// and leaves the old one untouched.
        /// </summary>
        public CharacterData setSkillData(HeroSkill pSkillData)
        {
            mSkillData = pSkillData;

            if (mSkillData != null)
                mSkillData.setCharacter(this);

            return this;
        }

        public bool isHero()
        {
            return mHero;
        }

        public float getBulletSpeed()
        {
            return mBulletSpeed;
        }

        public float getBulletGravity()
        {
            return mBulletGravity;
        }

        public float getSkillBulletSpeed()
        {
            return mSkillBulletSpeed;
        }

        public float getSkillBulletGravity()
        {
            return mSkillBulletGravity;
        }

        /// <summary>
        /// Cached sprite index, which stays -1 until the first GetBWIcon call resolves one.
        /// </summary>
        private int mIconBWIndex = -1;

        /// <summary>
        /// Returns the color icon once the character is unlocked, the BW icon while it is only
        /// collectable, and the lock background otherwise.
        /// </summary>
        public Sprite getIcon()
        {
            if (isUnlocked())
                return getUnlockedIcon();
            else if (isCollectable())
                return GetBWIcon();
            else
                return getInactiveIcon();
        }

        /// <summary>
        /// The first call resolves the sprite through Utils and stores its index; later calls fetch
        /// the sprite from SpritesCollection by that index instead.
        /// </summary>
        public Sprite GetBWIcon()
        {
            if (mIconBWIndex == -1)
            {
                var sprite = Utils.getAlliesIconBW(this);

                mIconBWIndex = Utils.getAlliesIconBWIndex(sprite);

                return sprite;
            }
            else
            {
                return SpritesCollection.instance.GetAllyIcon(mIconBWIndex, true);
            }
        }

        private int mIconColorIndex = -1;

        /// <summary>
        /// Same caching as GetBWIcon, with a separate index for the color sprite.
        /// </summary>
        public Sprite getUnlockedIcon()
        {
            if (mIconColorIndex == -1)
            {
                var icon = Utils.getAlliesIcon(this);

                mIconColorIndex = Utils.getAlliesIconColorIndex(icon);

                return icon;
            }
            else
            {
                return SpritesCollection.instance.GetAllyIcon(mIconColorIndex, false);
            }
        }

        public Sprite getInactiveIcon()
        {
            return SpritesCollection.instance.GetOtherIcon("BgLock");
        }

        /// <summary>
        /// True when the stored flag is set or the default state is above 0, so
        /// setCollectable(false) cannot make a character with a default state of 1 or more
        /// uncollectable.
        /// </summary>
        public bool isCollectable()
        {
            return mCollectable.getValue() || mDefaultState > 0;
        }

        public void setCollectable(bool value)
        {
            mCollectable.setValue(value);
        }

        /// <summary>
        /// Heroes use a milestone bonus of 2.5 and 10 steps per milestone; other units use 3 and
        /// 20.
        /// </summary>
        public float getMileStoneBonus()
        {
            return isHero() ? 2.5f : 3;
        }

        public int getStepPerMilestone()
        {
            return isHero() ? 10 : 20;
        }

        public int getRace()
        {
            return mRace;
        }

        public delegate void OnInfoChangedDelegate();

        public OnInfoChangedDelegate onInfoChanged;

        /// <summary>
        /// A default state of 2 or more counts as unlocked whatever the base state says.
        /// </summary>
        public override bool isUnlocked()
        {
            return base.isUnlocked() || mDefaultState >= 2;
        }

        /// <summary>
        /// Only characters unlocked through play are reset: their rank goes to 0, the collectable
        /// flag is cleared and they are unequipped. A default state of 2 or more keeps isUnlocked
        /// true, so the guard skips those characters.
        /// </summary>
        public void lockCharacter()
        {
            if (isUnlocked() && mDefaultState < 2)
            {
                setCurrentRank(0);
                setCollectable(false);
                setEquipped(false);
            }
        }

        /// <summary>
        /// After the base unlock, marks the character collectable, announces it through the event
        /// dispatcher, sets justRankedUp and notifies onInfoChanged listeners.
        /// </summary>
        public override void unlock()
        {
            base.unlock();
            setCollectable(true);
            mRGame.getEventDispatcher().raise(new UnlockNewCharactersEvent() { newCharacter = this });
            justRankedUp = true;

            if (onInfoChanged != null)
                onInfoChanged();
        }

        public float getAverageAttackSpeed()
        {
            return mAvergeAttackSpeed;
        }

        /// <summary>
        /// Returns the indices of equipment slots whose item can rank up now. An exception in any
        /// slot ends the scan, and the indices gathered so far are returned. Each hit also launches
        /// a tutorial through checkItemCanRankUp.
        /// </summary>
        internal List<int> checkItemsCanRankUp()
        {
            var ret = new List<int>();

            try
            {
                for (int i = 0; i < Constants.ALLY_ITEMS_SLOTS; i++)
                {
                    var itemInfo = getItemInfoAtSlot(i);

                    if (checkItemCanRankUp(itemInfo))
                        ret.Add(i);
                }
            }
            catch (System.Exception e)
            { }

            return ret;
        }

        /// <summary>
        /// True when the item level is above 0, enough pieces are held and the crystal balance
        /// covers the rank-up cost. For example, 12 held pieces against 10 required, with 600
        /// crystals against a cost of 500, passes. Each true result also launches the rank-up
        /// tutorial.
        /// </summary>
        internal bool checkItemCanRankUp(ItemCraftInfo itemInfo)
        {
            if (itemInfo.getLevel() > 0)
            {
                long cost = itemInfo.getCostToRankUp();
                long requiredQuantity = itemInfo.getPiecesToRankUp();
                long currentQuantity = itemInfo.getQuantity();
                if (requiredQuantity <= currentQuantity && GameData.getInstance().getCurrencyGroup().canPayCrystal(BigNumberAlpha.Create(cost)))
                {
                    TutorialManager.getInstance().launch(Constants.TUTORIAL_EQUIPMNENT_RANK_UP, 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as checkItemsCanRankUp, but it tests level-up instead.
        /// </summary>
        internal List<int> checkItemsCanLevelUp()
        {
            var ret = new List<int>();

            try
            {
                for (int i = 0; i < Constants.ALLY_ITEMS_SLOTS; i++)
                {
                    var itemInfo = getItemInfoAtSlot(i);

                    if (checkItemCanLevelUp(itemInfo))
                        ret.Add(i);
                }
            }
            catch (System.Exception e)
            { }

            return ret;
        }

        /// <summary>
        /// Only the crystal cost matters here; no pieces are required. A true result also launches
        /// the level-up tutorial.
        /// </summary>
        internal bool checkItemCanLevelUp(ItemCraftInfo pItem)
        {
            if (pItem.getLevel() > 0)
            {
                long crystalRequired = pItem.getCostToLevelUp();
                if (GameData.getInstance().getCurrencyGroup().canPayCrystal(BigNumberAlpha.Create(crystalRequired)))
                {
                    TutorialManager.getInstance().launch(Constants.TUTORIAL_EQUIPMNENT_LEVEL_UP, 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// At rank 0 the character is unlocked first and the base class adds the cards afterwards,
        /// so listeners see the character as unlocked.
        /// </summary>
        public override void collectCard(long pQuantity)
        {
            int rank = getCurrentRank();
            if (rank == 0)
            {
                unlock();
            }
            base.collectCard(pQuantity);

            if (onInfoChanged != null)
                onInfoChanged();
        }

        /// <summary>
        /// Marks the rank-up and raises the event. It then sets the commander-rank achievement to
        /// the highest rank across all allies, not to this character's rank.
        /// </summary>
        protected override void onRankUp()
        {
            justRankedUp = true;

            var eventDispatcher = mRGame.getEventDispatcher();
            eventDispatcher.raise(new CharacterRankedUpEvent(this));

            var gameData = GameData.getInstance();
            var alliesGroup = gameData.getAlliesGroup();
            var objectiveGroup = gameData.getObjectiveGroup();
            objectiveGroup.setAchievementCount(Constants.ACHIEVE_COMMANDER_RANK, alliesGroup.getHighestRank());
        }

        /// <summary>
        /// Slots already flagged as holding a newly enabled item. collectItemCraft uses the list so
        /// that the tutorial and the notification are not repeated for a slot.
        /// </summary>
        [System.NonSerialized]
        internal System.Collections.Generic.List<int> slotsHasNewItem = new System.Collections.Generic.List<int>();

        /// <summary>
        /// Rebuilds every derived stat for the given level and wave. The base class runs first. HP
        /// and bounty are then recomputed from progress values plus artifact and item bonuses, and
        /// each attack is leveled while the strongest one and the mean speed are tracked. Finally
        /// listeners, the game manager and hero achievements are updated.
        /// </summary>
        protected override void updateAttributes(int pLevel, int pWave)
        {
            base.updateAttributes(pLevel, pWave);
            // Kept so the HP gain can be reported. On the first call it is null and the diff is
            // zero, so no upgrade event fires.
            BigNumberAlpha oldHp = mHp;

            mHpLevelOne = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, 1, mBaseHp), getArtifactBonus(), getItemBonus(), CraftingItem.ITEM_TYPE_HP);
            mHp = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, pLevel, mBaseHp), getArtifactBonus(), getItemBonus(), CraftingItem.ITEM_TYPE_HP);

            var hpDiff = oldHp != null ? mHp - oldHp : new BigNumberAlpha();
            // Bosses and mini-bosses use the boss-bounty item bonus and other units the normal
            // bounty bonus; both also take the bounty-and-resonate-time bonus. Units without
            // bounty data get zero.
            if (mBaseBounty != null)
                mBounty = LogicGeneral.calcBonusValue(
                        LogicGeneral.calcProgressValue(this, pLevel, mBaseBounty),
                        getArtifactBonus(), getItemBonus(),
                        isBossOrMiniBoss() ? CraftingItem.ITEM_TYPE_BOSS_BOUNTY : CraftingItem.ITEM_TYPE_BOUNTY, CraftingItem.ITEM_TYPE_BOUNTY_AND_RESONATE_TIME);
            else
                mBounty = new BigNumberAlpha();

            // Reset so the first attack always seeds the maximum; with no attacks it stays null.
            mBiggestDamage = null;
            var averageSpeed = 0f;
            for (int i = 0, length = mAttackAbility.Count; i < length; ++i)
            {
                AttackData data = mAttackAbility[i];
                data.setLevel(pLevel, pWave);
                BigNumberAlpha damage = data.getDamage(false);

                if (mBiggestDamage == null)
                {
                    mBiggestDamage = damage;
                    mBiggestAttackData = data;
                }
                else if (mBiggestDamage.CompareTo(damage) < 0)
                {
                    // The strict comparison keeps the earlier attack on a tie. Because init adds
                    // melee before range, melee wins an equal-damage tie.
                    mBiggestDamage = damage;
                    mBiggestAttackData = data;
                }

                // Speed is read with argument 0; two attacks with speeds 1.0 and 0.5 give a mean
                // of 0.75.
                averageSpeed += data.getAttackSpeed(0);
            }

            // A zero sum leaves the previous average in place and also avoids dividing by a zero
            // count.
            if (averageSpeed != 0)
            {
                mAvergeAttackSpeed = (averageSpeed) / mAttackAbility.Count;
            }

            // Only an HP increase is announced; a drop or no change raises nothing.
            if (hpDiff.CompareTo(0) > 0)
            {
                mRGame.getEventDispatcher().raise(new HpUpgradeEvent(this, hpDiff));
            }

            if (mSkillData != null)
            {
                mSkillData.updateAttributes();
            }

            if (onInfoChanged != null)
                onInfoChanged();

            var gameManager = GameManager.instance;
            // Uses Unity object truthiness, so an absent or destroyed manager is skipped.
            if (gameManager)
            {
                gameManager.refreshCharacterInfo(this);
            }

            // The commander-level achievement tracks the highest level across all allies and is
            // refreshed only from unlocked heroes.
            if (isHero() && isUnlocked())
            {

                var gameData = GameData.getInstance();
                var alliesGroup = gameData.getAlliesGroup();
                var objectiveGroup = gameData.getObjectiveGroup();
                objectiveGroup.setAchievementCount(Constants.ACHIEVE_COMMANDER_LEVEL, alliesGroup.getHighestLevel());
            }
        }

        /// <summary>
        /// Captures the item level before and after the base collect to detect a slot going from 0
        /// to the enabled level.
        /// </summary>
        public override void collectItemCraft(int pItemType, int pQuantity)
        {
            var itemInfo = getItemInfoAtSlot(pItemType);
            var oldLevel = itemInfo.getLevel();

            base.collectItemCraft(pItemType, pQuantity);

            var newLevel = itemInfo.getLevel();

            bool newItem = false;
            // A slot already in slotsHasNewItem does not trigger the tutorial or the new-item
            // notification again.
            if (newLevel == Constants.ITEM_ENABLED_LEVEL && oldLevel == 0 && !slotsHasNewItem.Contains(pItemType))
            {
                newItem = true;
                slotsHasNewItem.Add(pItemType);
                TutorialManager.getInstance().launch(tutorialType: Constants.TUTORIAL_EQUIPMENT_SPARE_ITEM_FOUND, delay: 1f);
            }

            // The results are discarded; these calls run for the tutorials they launch when an
            // upgrade is affordable.
            checkItemCanRankUp(itemInfo);

            checkItemCanLevelUp(itemInfo);

            if (onInfoChanged != null)
                onInfoChanged();

            if (newItem)
                RGame.getInstance().getEventDispatcher().raise(new ItemNotificationEvent());

            // The achievement counts collected pieces, so collecting 5 adds 5 whether or not a new
            // item appeared.
            GameData.getInstance().getObjectiveGroup().addAchievementCount(Constants.ACHIEVE_ITEM_COLLECTED, pQuantity);
        }

        /// <summary>
        /// Sets the attack's back reference, flags melee or range, and raises mMaxAttackRange to
        /// the largest range seen so far.
        /// </summary>
        private CharacterData addAttackAbility(AttackData pAttackData)
        {
            pAttackData.setCharacter(this);
            mAttackAbility.Add(pAttackData);

            if (pAttackData.isMelee())
                mHasMeleeAttack = true;
            else
                mHasRangeAttack = true;

            if (pAttackData.getMaxAttackRange() > mMaxAttackRange)
                mMaxAttackRange = pAttackData.getMaxAttackRange();

            return this;
        }

        /// <summary>
        /// Stores the raw stats passed to create. mHpLevelOne starts as raw base HP until
        /// updateAttributes replaces it. Melee is registered before range, so it comes first in
        /// mAttackAbility.
        /// </summary>
        private void init(int pNameKey, int pBaseHp, int pHpPerLevel, float pMoveSpeed, float pMaxMoveRange, int pSlot, float pRespawnTime,
            int pBaseBounty, int pBountyPerLevel, int pRarity, int pSize, AttackData pMeleeAttack, AttackData pRangeAttack, int pUnitType, float pBulletSpeed, float pBulletGravity, float pSkillBulletSpeed, float pSkillBulletGravity, int pDefaultState, bool pHero, int pRace, int pBaseCritChance)
        {
            init(pNameKey);
            mBaseHp = BigNumberAlpha.Create(pBaseHp);
            mHpLevelOne = mBaseHp;
            mHpPerLevel = BigNumberAlpha.Create(pHpPerLevel);
            mMoveSpeed = pMoveSpeed;
            mMaxMoveRange = pMaxMoveRange;
            mSlot = pSlot;
            mRespawnTime = pRespawnTime;

            // The bounty fields stay null when both inputs are 0, and updateAttributes turns that
            // into a zero bounty.
            if (pBaseBounty != 0 || pBountyPerLevel != 0)
            {
                mBaseBounty = BigNumberAlpha.Create(pBaseBounty);
                mBountyPerLevel = BigNumberAlpha.Create(pBountyPerLevel);
            }

            if (pMeleeAttack != null) addAttackAbility(pMeleeAttack);
            if (pRangeAttack != null) addAttackAbility(pRangeAttack);

            setRarity(pRarity);
            mUnitSize = pSize;
            mUnitType = pUnitType;

            mBulletSpeed = pBulletSpeed;
            mBulletGravity = pBulletGravity;

            mSkillBulletSpeed = pSkillBulletSpeed;
            mSkillBulletGravity = pSkillBulletGravity;

            mDefaultState = pDefaultState;
            mHero = pHero;
            mRace = pRace;

            mBaseCritChance = pBaseCritChance;
        }

        /// <summary>
        /// Builds the object and runs init in one step.
        /// </summary>
        public static CharacterData create(int pId, int pNameKey, int pBaseHp, int pHpPerLevel, float pMoveSpeed, float pMaxMoveRange, int pSlot, float pRespawnTime, int pBaseBounty, int pBountyPerLevel, int pRarity, int pSize, AttackData pMeleeAttack, AttackData pRangeAttack
            , int pUnitType, float pBulletSpeed, float pBulletGravity, float pSkillBulletSpeed, float pSkillBulletGravity, int pDefaultState, bool pHero, int pRace, int pBaseCritChance)
        {
            CharacterData character = new CharacterData(pId);
            character.init(pNameKey, pBaseHp, pHpPerLevel, pMoveSpeed, pMaxMoveRange, pSlot, pRespawnTime,
                pBaseBounty, pBountyPerLevel, pRarity, pSize, pMeleeAttack, pRangeAttack, pUnitType, pBulletSpeed, pBulletGravity, pSkillBulletSpeed, pSkillBulletGravity, pDefaultState, pHero, pRace, pBaseCritChance);
            return character;
        }

        public CharacterData setSoundConfig(string pSfxSkill, string pSfxAtkRange, string pSfxAtkMelee, string pSfxDie)
        {
            mSfxSkill = pSfxSkill;
            mSfxAttackRange = pSfxAtkRange;
            mSfxAttackMelee = pSfxAtkMelee;
            mSfxDie = pSfxDie;

            return this;
        }

        public string getSfxDie()
        {
            return mSfxDie;
        }

        public string getSfxSkill()
        {
            return mSfxSkill;
        }

        /// <summary>
        /// true selects the ranged attack sound and false the melee one.
        /// </summary>
        public string getSfxAttack(bool pRange)
        {
            return pRange ? mSfxAttackRange : mSfxAttackMelee;
        }

        #region BOSS_CONFIG

        private float mRangeReduction;//<! chỉ có boss mới dùng ,dùng để bắn boss chạm tới enemies

        public float getRangeRedution()
        {
            return mRangeReduction;
        }

        /// <summary>
        /// Fills 25 stage tables starting from the parsed HP and attack strings and multiplies both
        /// by pGrow between stages. With HP 100 and growth 2 the stages hold 100, 200, 400 and so
        /// on. The last iteration skips the multiply because no stage follows it.
        /// </summary>
        public CharacterData setBossConfig(float pRangeReduce, string pHp, string pAtk, int pGrow)
        {
            mRangeReduction = pRangeReduce;

            var stageCount = MAX_STAGE;

            var tempHp = LogicGeneral.toNumber(pHp);
            var tempAtk = LogicGeneral.toNumber(pAtk);

            var tempGrow = BigNumberAlpha.Create(pGrow);

            mBossHp = new BigNumberAlpha[stageCount];
            mBossAtk = new BigNumberAlpha[stageCount];

            for (int i = 0; i < stageCount; i++)
            {
                // Each entry is built from the running value's string form rather than storing the
                // running value itself, which keeps being multiplied.
                mBossHp[i] = BigNumberAlpha.Create(tempHp.ToString());
                mBossAtk[i] = BigNumberAlpha.Create(tempAtk.ToString());

                if (i < (stageCount - 1))
                {
                    tempHp.Multiply(tempGrow);
                    tempAtk.Multiply(tempGrow);
                }
            }

            return this;
        }

        private BigNumberAlpha[] mBossHp;
        private BigNumberAlpha[] mBossAtk;

        /// <summary>
        /// pStageIndex ranges from 0 to getMaxBossStage(), and setBossConfig must have run first.
        /// </summary>
        public BigNumberAlpha getBossAtk(int pStageIndex)
        {
            return mBossAtk[pStageIndex];
        }

        public BigNumberAlpha getBossHP(int pStageIndex)
        {
            return mBossHp[pStageIndex];
        }

        public int getMaxBossStage()
        {
            return mBossAtk.Length - 1;
        }

        /// <summary>
        /// Rank is capped at 3, so ranks 0 to 3 map to skins "0" to "3", and any higher rank uses
        /// "3".
        /// </summary>
        public string getSkinName()
        {
            int rank = getCurrentRank();

            if (rank > 3) rank = 3;

            return ralderix.Utils.formatString("{0}", rank);
        }

        #endregion BOSS_CONFIG
    }
}
