/*
 * Builds a shop screen. create fills the chest and gem lists from prefabs and GameData, adds a
 * silo card and hooks the casino button. It also subscribes updateDailyOffers to
 * UpdateDailyOffersEvent before asking GameData to check its daily offers. OnEnable does nothing
 * until create has set mInitialized; after that it rechecks the offers and refreshes the silo
 * label. setUp must supply the MenuScene before openChest or the casino button is used, because
 * both forward to it. OnDestroy removes the event listener added in create.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ShopView : MonoBehaviour
    {

        [Header("* Prefabs")]
		public CharacterOfferCard characterCardPrefab;
        public Button buttonBuyCardPrefab;
        public BuyChestCard buyChestCardPrefab;
        public ShopItemCard buyGemCardPreab;
        public BuyPowerUpCard buyPowerUpCardPreab;
        public BuyEquipmentPack buyEquipmentPackPrefab;
		public Transform dailyOfferList;
		public Transform chestList;
        public Transform gemList;
        public Button mBtnCasino;

        MenuScene mMenuScene;
        GameManager mGameManager;
        BigPopUpScene mScene;

        /// <summary>
        /// Daily offer cards, filled only by updateDailyOffers; OnEnable reads its count to decide
        /// whether to force an offer check.
        /// </summary>
        List<CharacterOfferCard> mOffers = new List<CharacterOfferCard>();
        bool mInitialized = false;
        ShopItemCard mSiloCard;

        public void create(BigPopUpScene pScene)
        {
            mScene = pScene;
            GameData gameData = GameData.getInstance();

            //create wooden chests
            BuyChestCard buyChestCard = UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            buyChestCard.setData(0);
            //create silver chests card
            buyChestCard = UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            buyChestCard.setData(1);
            //create gold chests card
            buyChestCard = UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            buyChestCard.setData(2);


            //create powerUp card
            PowerUpGroup powerUpGroup = gameData.getPowerUpGroup();
            int nTotalPowerUp = powerUpGroup.getTotalPowerUp();
            for (int i = 0; i < nTotalPowerUp; i++)
            {
                BuyPowerUpCard powerUpBtnCard = UIHelper.instantiate<BuyPowerUpCard>(buyPowerUpCardPreab, gemList);

                // Each power-up card gets its data, a null owner panel and its index within the
                // power-up group.
                powerUpBtnCard.setData(powerUpGroup.getPowerUpByIndex(i), null, i);
            }

            // Ten more cards from the gem prefab are placed under gemList; none of them is given
            // data here.
            for (int i = 0; i < 10; i++)
            {
                ShopItemCard shopCard = UIHelper.instantiate<ShopItemCard>(buyGemCardPreab, gemList);
            }

            mBtnCasino.onClick.AddListener(btnCasino_Pressed);
            mSiloCard = UIHelper.instantiate<ShopItemCard>(buyGemCardPreab, gemList);
            // The silo card's labels are addressed by position among its Text children, so the
            // prefab needs at least two: index 0 takes the caption here and index 1 the status set
            // in OnEnable.
            Text[] sliloBtnLabels = mSiloCard.GetComponentsInChildren<Text>();
            sliloBtnLabels[0].text = "silo 12h";


            // Subscribing before checkDailyOfferData means an UpdateDailyOffersEvent raised during
            // that check already reaches updateDailyOffers.
            EventDispatcher eventDispatcher = ralderix.RGame.getInstance().getEventDispatcher();
            eventDispatcher.addListener<UpdateDailyOffersEvent>(updateDailyOffers);

            GameData.getInstance().checkDailyOfferData();

            mInitialized = true;
        }

        private void OnEnable()
        {
            if(mInitialized == false)
            {
                return;
            }

            // Fewer than three built offer cards, which also happens when some offer ids matched
            // no character, makes each enable call checkDailyOfferData with true.
            if(mOffers.Count < 3)
            {
                GameData.getInstance().checkDailyOfferData(true);
            }

            if(mSiloCard)
            {
                GamePlayGroup gamePlay = GameData.getInstance().getGamePlayGroup();
                // Any silo level above 0 counts as unlocked and shows "purchased"; level 0 shows
                // "upgrade".
                bool isUnlock = gamePlay.getSiloLevel() > 0;

                Text[] sliloBtnLabels = mSiloCard.GetComponentsInChildren<Text>();
                sliloBtnLabels[1].text = isUnlock ? "purchased" : "upgrade";
            }
        }

        void OnDestroy()
        {
            // The dispatcher is reached through RGame, so the removal is skipped when that
            // instance is already null.
            if (RGame.getInstance() != null)
                RGame.getInstance().getEventDispatcher().removeListener<UpdateDailyOffersEvent>(updateDailyOffers);
        }

        internal void updateDailyOffers(UpdateDailyOffersEvent e)
        {
            GameData gameData = GameData.getInstance();
            DailyOfferData dailyOfferData = gameData.getDailyOfferData();
            int total = dailyOfferData.countOffers();

            mOffers.free();

            // Ids with no matching ally character are skipped while i still advances, so setData
            // gets the offer's slot in DailyOfferData, not its position in mOffers; with slots [A,
            // missing, C], C gets index 2.
            for (int i = 0; i < total; ++i)
            {
                CharacterData characterData = gameData.getAlliesGroup().getCharacterById(dailyOfferData.getCardId(i));
                
                if (characterData == null)
                    continue;

                CharacterOfferCard card =
                    mOffers.obtain<CharacterOfferCard>(characterCardPrefab.gameObject, dailyOfferList);
                card.SetActive(true);
                card.transform.Reset();

                card.setData(characterData, i);
            }
        }

        void buyGem()
        {
        }

        public void openChest(int pChestType, int pChestCost)
        {
            // Relies on setUp having assigned mMenuScene.
            mMenuScene.showChestDetailPanel(pChestType, pChestCost);
        }

        public void setUp(MenuScene pMenuScene, GameManager pGameManager)
        {
            mMenuScene = pMenuScene;
            mGameManager = pGameManager;
        }

        void btnCasino_Pressed()
        {
            mMenuScene.showCasinoPanel();
        }

        void buySilo()
        {
            GamePlayGroup gamePlay = GameData.getInstance().getGamePlayGroup();
            // Upgrades only from level 0; a silo that is already unlocked is left unchanged.
            bool isUnlock = gamePlay.getSiloLevel() > 0;
            if(!isUnlock)
            {
                gamePlay.upgradeSilo();
            }
        }
    }
}
