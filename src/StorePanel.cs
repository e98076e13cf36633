/*
 * Builds and runs a scrolling store with sections for daily hero offers, chests, power-ups, gem
 * packs, gold packs and silo upgrades. initialize builds every card once, registers for
 * UpdateDailyOffersEvent so offer cards are rebuilt whenever it fires, and sets mInitialized.
 * OnEnable does nothing until that flag is set. Each card list gets its prefab added and then
 * freed, and later cards are obtained with list[0] as template, so that first element must stay in
 * place. setTargetStore picks a section that the next OnEnable scrolls to one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class StorePanel : BasePanel
    {
        [SerializeField]
        ScrollRect mScrollView;
        [SerializeField]
        RectTransform mContentRect;

        [Header("* Header")]
        [SerializeField]
        CurrencyHub mGemHub;
        [SerializeField]
        Button mBtnCloseStore;

        [Header("* Daily offers")]
        [SerializeField]
        RectTransform mDailyOfferBox;
        [SerializeField]
        Transform mDailyOffersGrid;
        [SerializeField]
        CharacterOfferCard mBuyCharacterPrefab;
        [Header("* Chests")]
        [SerializeField]
        RectTransform mChestsBox;
        [SerializeField]
        Transform mChestsGrid;
        [SerializeField]
        BuyChestCard mBuyChestPrefab;
        [Header("* Powerup")]
        [SerializeField]
        RectTransform mPowersUpBox;
        [SerializeField]
        Transform mPowersupGrid;
        [SerializeField]
        BuyPowerUpCard mBuyPowerupPrefab;
        [Header("* Gem cards")]
        [SerializeField]
        RectTransform mGemBox;
        [SerializeField]
        Transform mGemsGrid;
        [SerializeField]
        ShopItemCard mShopItemPrefab;
        [Header("* Gold cards")]
        [SerializeField]
        RectTransform mGoldBox;
        [SerializeField]
        Transform mGoldCardsGrid;
        [Header("* Miscs cards")]
        [SerializeField]
        RectTransform mMics;
        [SerializeField]
        Transform mMicsGrid;
        [SerializeField]
        BuyEquipmentPack mBuyEquipmentPackPrefab;

        [Header("* Starter pack")]
        [SerializeField]
        PromotionPackShow mStarterPackShow;

        List<CharacterOfferCard> mCharacterOffers = new List<CharacterOfferCard>();
        List<BuyChestCard> mChests = new List<BuyChestCard>();
        List<BuyPowerUpCard> mPowersUp = new List<BuyPowerUpCard>();
        List<ShopItemCard> mShopItems = new List<ShopItemCard>();
        List<BuyEquipmentPack> mEquipmentPacks = new List<BuyEquipmentPack>();

        internal CustomFX customFX;
        /// <summary>
        /// Offline gold for 900 seconds, that is 15 minutes, at the current wave; recomputed in
        /// initialize and on each enable so it follows wave progress.
        /// </summary>
        internal BigNumberAlpha offlineGold15m;
        /// <summary>
        /// Section index read by iEClampScrollView, 0 to 5; -1 means none and is restored after
        /// each scroll.
        /// </summary>
        int mTargetStore = -1;

        RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        protected void Start()
        {

            if (mBtnCloseStore != null)
            {
                mBtnCloseStore.onClick.AddListener(hidePanel);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // mInitialized belongs to the base panel and is set at the end of initialize.
            if (mInitialized == false)
                return;
            // Only targets above 0 start the scroll coroutine; target 0 and -1 both reset the
            // content to the top.
            if (mTargetStore > 0)
                StartCoroutine(iEClampScrollView());
            else
                mContentRect.SetY(0);


            // The daily offer section is hidden while LogicGeneral reports too few heroes;
            // otherwise GameData rechecks its daily offers on every opening.
            if (!LogicGeneral.hasEnoughHeroes())
            {
                mDailyOfferBox.SetActive(false);
            }
            else
            {
                mDailyOfferBox.SetActive(true);
                GameData.getInstance().checkDailyOfferData();
            }
            int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            offlineGold15m = LogicGeneral.calcOfflineGold(900, currentWave, false);

        }

        void OnDestroy()
        {
            // Pairs with the addListener call in initialize.
            mRGame.getEventDispatcher().removeListener<UpdateDailyOffersEvent>(updateDailyOffers);
        }

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Panel;
            mChestsBox.SetActive(true);
            mPowersUpBox.SetActive(true);
            mGemBox.SetActive(true);
            mGoldBox.SetActive(true);
            mMics.SetActive(true);

            mGemHub.createGem();

            mCharacterOffers.Add(mBuyCharacterPrefab);
            mCharacterOffers.free();
            mRGame.getEventDispatcher().addListener<UpdateDailyOffersEvent>(updateDailyOffers);
            if (LogicGeneral.hasEnoughHeroes())
            {
                updateDailyOffers(new UpdateDailyOffersEvent());
                mDailyOfferBox.SetActive(true);
            }
            else
            {
                mDailyOfferBox.SetActive(false);
            }

            // Four chest cards receive setData 0 to 3; getWoodenChest later finds the one
            // reporting type 0.
            mChests.Add(mBuyChestPrefab);
            mChests.free();
            //create wooden chests
            BuyChestCard buyChestCard = mChests.obtain<BuyChestCard>(mChests[0].gameObject, mChestsGrid);
            buyChestCard.setData(0);
            buyChestCard.SetActive(true).transform.Reset();

            //create silver chests card
            buyChestCard = mChests.obtain<BuyChestCard>(mChests[0].gameObject, mChestsGrid);
            buyChestCard.setData(1);
            buyChestCard.SetActive(true).transform.Reset();
            //create gold chests card
            buyChestCard = mChests.obtain<BuyChestCard>(mChests[0].gameObject, mChestsGrid);
            buyChestCard.setData(2);
            buyChestCard.SetActive(true).transform.Reset();
            //create legend chests card
            buyChestCard = mChests.obtain<BuyChestCard>(mChests[0].gameObject, mChestsGrid);
            buyChestCard.setData(3);
            buyChestCard.SetActive(true).transform.Reset();

            mPowersUp.Add(mBuyPowerupPrefab);
            mPowersUp.free();
            GameData gameData = GameData.getInstance();
            PowerUpGroup powerUpGroup = gameData.getPowerUpGroup();

            // Types 0, 2, 1 and 4 are fetched in the order they are interleaved below; type 3
            // becomes the gold cards further down.
            List<PowerUpData> autoDamagePowerup = powerUpGroup.getPowerupByType(0);
            List<PowerUpData> attackSpeedPowerup = powerUpGroup.getPowerupByType(2);
            List<PowerUpData> attackDamagePowerUp = powerUpGroup.getPowerupByType(1);
            List<PowerUpData> offlineGoldPowerUp = powerUpGroup.getPowerupByType(4);

            // Interleaves the four types round by round, running as many rounds as the longest
            // list so every entry is shown even when the counts differ.
            int powerupRounds = Mathf.Max(autoDamagePowerup.Count, attackSpeedPowerup.Count, attackDamagePowerUp.Count, offlineGoldPowerUp.Count);
            // For counts 2, 1, 3 and 0 this runs 3 rounds that add 3, 2 and 1 cards; each card's
            // index is its position within its own type, so cards of the same round share an
            // index.
            for (int i = 0; i < powerupRounds; i++)
            {

                if (i < autoDamagePowerup.Count) assignPowerUp(autoDamagePowerup[i], mPowersupGrid, i);
                if (i < attackSpeedPowerup.Count) assignPowerUp(attackSpeedPowerup[i], mPowersupGrid, i);
                if (i < attackDamagePowerUp.Count) assignPowerUp(attackDamagePowerUp[i], mPowersupGrid, i);
                if (i < offlineGoldPowerUp.Count) assignPowerUp(offlineGoldPowerUp[i], mPowersupGrid, i);


           }

            mEquipmentPacks.Add(mBuyEquipmentPackPrefab);
            mEquipmentPacks.free();
            //create item card
            ShopItemsGroup shopGroup = gameData.getShopItemsGroup();
            mShopItems.Add(mShopItemPrefab);
            mShopItems.free();
            List<ShopItemData> gemPacks = shopGroup.getGemPacks();
            foreach (ShopItemData shopItemData in gemPacks)
            {

                ShopItemCard shopItemCard = mShopItems.obtain<ShopItemCard>(mShopItems[0].gameObject, mGemsGrid);
                shopItemCard.setData(shopItemData, this);
                shopItemCard.transform.Reset();
                shopItemCard.SetActive(true);
            }

            // Silo upgrade packs reuse the shop item pool but go into the misc grid, and
            // SetSiblingIndex(childCount) moves each new card after any cards already there.
            List<ShopItemData> upgradePack = shopGroup.getSiloUpgradePacks();
            foreach (ShopItemData shopItemData in upgradePack)
            {

                ShopItemCard shopItemCard = mShopItems.obtain<ShopItemCard>(mShopItems[0].gameObject, mMicsGrid);
                shopItemCard.setData(shopItemData, this);
                shopItemCard.transform.Reset();
                shopItemCard.SetActive(true);
                shopItemCard.transform.SetSiblingIndex(mMicsGrid.childCount);
            }

            int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            offlineGold15m = LogicGeneral.calcOfflineGold(900, currentWave, false);


            // Type 3 power-ups become the gold cards, indexed by their position in this list.
            List<PowerUpData> powerUpByType = powerUpGroup.getPowerupByType(3);
            assignPowersUp(powerUpByType, mGoldCardsGrid);
            mInitialized = true;
        }

        public void create()
        {
        }

        public void setTargetStore(int pTargetStore)
        {
            mTargetStore = pTargetStore;
        }

        /// <summary>
        /// Scans mPowersUp in pool order and returns the first card whose data has stock above 0,
        /// or null if none does.
        /// </summary>
        public BuyPowerUpCard getReadyPowerUp()
        {
            for (int i = 0; i < mPowersUp.Count; ++i)
            {
                if (mPowersUp[i].getData().getQuantityInStock() > 0)
                {
                    return mPowersUp[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True disables the ScrollRect, which stops user scrolling.
        /// </summary>
        public void lockScrollView(bool pValue)
        {
            mScrollView.enabled = !pValue;
        }

        /// <summary>
        /// Builds one card per entry, using the entry's list position as its index.
        /// </summary>
        void assignPowersUp(List<PowerUpData> pPowers, Transform pParent)
        {
            for (int i = 0; i < pPowers.Count; i++)
            {
                BuyPowerUpCard powerUpBtnCard = mPowersUp.obtain<BuyPowerUpCard>(mPowersUp[0].gameObject, pParent);
                powerUpBtnCard.setData(pPowers[i], this, i);
                powerUpBtnCard.transform.Reset();
                powerUpBtnCard.SetActive(true);
            }
        }

        /// <summary>
        /// Single-card form used by the interleaving loop, where the caller supplies the index.
        /// </summary>
        void assignPowerUp(PowerUpData pPower, Transform pParent, int index)
        {
            BuyPowerUpCard powerUpBtnCard = mPowersUp.obtain<BuyPowerUpCard>(mPowersUp[0].gameObject, pParent);
            powerUpBtnCard.setData(pPower, this,index);
            powerUpBtnCard.transform.Reset();
            powerUpBtnCard.SetActive(true);
        }

        internal void updateDailyOffers(UpdateDailyOffersEvent e)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so an
            // event arriving after destruction returns here.
            if (this == null)
                return;
            GameData gameData = GameData.getInstance();
            DailyOfferData dailyOfferData = gameData.getDailyOfferData();
            int total = dailyOfferData.countOffers();

            mCharacterOffers.free();

            // Ids with no matching ally are skipped while i still advances, so setData receives
            // the offer's slot index rather than a running card count.
            for (int i = 0; i < total; ++i)
            {
                CharacterData characterData = gameData.getAlliesGroup().getCharacterById(dailyOfferData.getCardId(i));

                if (characterData == null)
                    continue;

                CharacterOfferCard card =
                    mCharacterOffers.obtain<CharacterOfferCard>(mBuyCharacterPrefab.gameObject, mDailyOffersGrid);
                card.SetActive(true);
                card.transform.Reset();

                card.setData(characterData, i);
            }
        }

        void btnCasino_Pressed()
        {
            MenuScene.instance.showCasinoPanel();
        }

        IEnumerator iEClampScrollView()
        {
            // Waits one frame before reading rect heights, so the sizes used below reflect the
            // layout after the panel was enabled.
            yield return null;
            RectTransform target = null;
            switch (mTargetStore)
            {
                case 0:
                    target = mDailyOfferBox;
                    break;
                case 1:
                    target = mChestsBox;
                    break;
                case 2:
                    target = mPowersUpBox;
                    break;
                case 3:
                    target = mGemBox;
                    break;
                case 4:
                    target = mGoldBox;
                    break;
                case 5:
                    target = mMics;
                    break;
            }

            float contentHeight = mContentRect.rect.height;
            float viewPortHeight = mContentRect.parent.GetComponent<RectTransform>().rect.height;
            // The largest content Y is the content height minus the viewport height, with the
            // content's parent taken as the viewport.
            float minContenRectPosY = contentHeight - viewPortHeight;

            float targetPos = -target.anchoredPosition.y;
            // For example, content 3000, viewport 1200 and a box at y -2200: the target of 2200 is
            // clamped to 1800, so the content stops at the end of its scroll range.
            if (targetPos > minContenRectPosY)
            {
                targetPos = minContenRectPosY;
            }
            mContentRect.SetY(targetPos);
            // StopMovement drops any scroll inertia so the jump holds; the reset makes the next
            // opening start at the top unless a new target is set.
            mScrollView.StopMovement();
            mTargetStore = -1;
        }

        internal BuyChestCard getWoodenChest()
        {
            foreach (BuyChestCard card in mChests)
            {
                if (card.getType() == 0)
                    return card;
            }
            return null;
        }
    }
}
