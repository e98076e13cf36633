using System.Collections.Generic;
using System.Reflection;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Hero upgrade and respawn, the lineup, hero cards and offers,
    /// items, tutorials.
    /// </summary>
    public class HeroTests : GameTest
    {
        private static GameData data
        {
            get { return GameData.getInstance(); }
        }

        private static CurrencyGroup currency
        {
            get { return GameData.getInstance().getCurrencyGroup(); }
        }

        private static AlliesSlot heroSlot(int pIndex)
        {
            return GameManager.instance.getGameScene().mUpgradeAlliesButtons[pIndex];
        }

        private static BigNumberAlpha gold()
        {
            return BigNumberAlpha.Create(currency.getCurrentGold());
        }

        // A tap on the upgrade button buys one level for its cost; without the gold it does nothing.
        [Fact]
        public void heroUpgradedWithGoldRaisesLevelAndTakesCost()
        {
            startPastFirstTutorials();
            AlliesSlot lSlot = heroSlot(0);
            CharacterData lHero = lSlot.getCharacterData();
            int lLevel = lHero.getLevel();
            BigNumberAlpha lCost = lHero.getUpgradeCost();

            lSlot.onUpgradePointerDown();
            lSlot.onUpgradePointerUp();
            Assert.Equal(lLevel, lHero.getLevel());

            currency.addGold(lCost + 5);
            Assert.True(lSlot.isCanUpgrade());
            lSlot.onUpgradePointerDown();
            lSlot.onUpgradePointerUp();
            Assert.Equal(lLevel + 1, lHero.getLevel());
            Assert.Equal(BigNumberAlpha.Create(5), gold());
            Assert.False(lSlot.isCanUpgrade());
        }

        // Holding the button repeats the upgrade; after 3 seconds one tick buys every level the gold
        // covers and pays each of them.
        [Fact]
        public void heroUpgradeHeldGoesAllInAndPaysEveryLevel()
        {
            startPastFirstTutorials();
            AlliesSlot lSlot = heroSlot(1);
            CharacterData lHero = lSlot.getCharacterData();
            int lLevel = lHero.getLevel();
            currency.addGold(BigNumberAlpha.Create("1000000000000"));

            lSlot.onUpgradePointerDown();
            run(1f);
            Assert.True(lHero.getLevel() > lLevel + 2);
            int lBefore;
            BigNumberAlpha lGoldBefore;
            int lFrames = 0;
            do
            {
                lBefore = lHero.getLevel();
                lGoldBefore = gold();
                step();
            }
            while (lHero.getLevel() <= lBefore + 1 && ++lFrames < 150);
            lSlot.onUpgradePointerUp();
            Assert.True(lHero.getLevel() > lBefore + 1);

            BigNumberAlpha lPaid = new BigNumberAlpha();
            for (int i = lBefore; i < lHero.getLevel(); i++)
            {
                lPaid = lPaid + lHero.calcUpgradeCost(i);
            }
            // The stored balance drops the fraction of a coin.
            BigNumberAlpha lSpent = lGoldBefore - gold();
            Assert.True(lPaid.CompareTo(lSpent - 1) > 0 && lPaid.CompareTo(lSpent + 1) < 0);
            Assert.False(currency.canPayGold(lHero.getUpgradeCost()));
        }

        // A dead hero leaves its slot and comes back after its respawn time.
        [Fact]
        public void deadHeroRespawnsAfterItsTime()
        {
            startPastFirstTutorials();
            GameManager lGame = GameManager.instance;
            List<GameCharacterController> lTroops = lGame.getAliveTroops();
            int lCount = lTroops.Count;
            GameCharacterController lHero = lTroops[0];
            CharacterData lData = lHero.getData();
            lHero.lostHp(null, lHero.getHealthController().getMaxHp() * 10);
            Assert.Equal(0, lHero.getHealthController().getHp().CompareTo(0));
            Assert.True(stepUntil(() => !lTroops.Contains(lHero), 300));
            Assert.Equal(lCount - 1, lTroops.Count);

            float lWaited = 0f;
            for (int i = 0; i < 900 && lTroops.Count < lCount; i++)
            {
                step();
                lWaited += GameProperties.getInstance().getGameTimeDelta();
            }
            Assert.Equal(lCount, lTroops.Count);
            Assert.InRange(lWaited, lData.getRespawnTime() - 0.1f, lData.getRespawnTime() + 0.1f);
            Assert.Same(lData, lTroops[lCount - 1].getData());
        }

        private static CharacterCard listCard(EquipCharacterView pView, CharacterData pHero)
        {
            foreach (CharacterCard lCard in pView.characterListRoot.GetComponentsInChildren<CharacterCard>(true))
            {
                if (lCard.getData() == pHero)
                {
                    return lCard;
                }
            }
            return null;
        }

        // A hero chosen in the characters panel and sent to a slot joins the lineup and the
        // battle when the panel closes (the equip tutorial, which a new hero launches, is done).
        [Fact]
        public void heroesEquippedToSlotsJoinTheBattle()
        {
            startPastFirstTutorials();
            data.getTutGroup().setTutCompleted(TutGroup.TUT_EQUIP_HERO);
            CharacterData lNew = data.getAlliesGroup().getUnitById(3);
            lNew.unlock();

            GameManager.instance.getGameScene().gameUI.btnCharactersPanel.onClick.Invoke();
            EquipCharacterScene lPanel = MenuScene.instance.equipCharacterScene;
            EquipCharacterView lView = lPanel.equipCharacterView;
            step();
            listCard(lView, lNew).button.onClick.Invoke();
            Assert.Same(lNew, lView.getCurrentCharacterView().getData());
            lView.getNavButton(3).onClick.Invoke();
            lPanel.getCloseButton().onClick.Invoke();

            Assert.Equal(new List<int> { 0, 1, 2, 3, -1 }, data.getGamePlayGroup().getEquippedAllies().listValues());
            Assert.Same(lNew, heroSlot(3).getCharacterData());
            Assert.True(stepUntil(() => GameManager.instance.getAliveTroops().Exists(t => t.getData() == lNew), 60));

            // Sent to a taken slot, a hero replaces the one there, in the panel and in the battle.
            CharacterData lOld = heroSlot(0).getCharacterData();
            CharacterData lOther = data.getAlliesGroup().getUnitById(4);
            lOther.unlock();
            GameManager.instance.getGameScene().gameUI.btnCharactersPanel.onClick.Invoke();
            step();
            listCard(lView, lOther).button.onClick.Invoke();
            lView.getNavButton(0).onClick.Invoke();
            lPanel.getCloseButton().onClick.Invoke();
            Assert.Equal(new List<int> { 4, 1, 2, 3, -1 }, data.getGamePlayGroup().getEquippedAllies().listValues());
            Assert.Same(lOther, heroSlot(0).getCharacterData());
            Assert.True(stepUntil(() => GameManager.instance.getAliveTroops().Exists(t => t.getData() == lOther), 60));
            Assert.False(GameManager.instance.getAliveTroops().Exists(t => t.getData() == lOld));
        }

        /// <summary>
        /// A serialized field the scene fills (a panel's button, a label), read as Unity's inspector
        /// would wire it.
        /// </summary>
        private static T serialized<T>(object pOwner, string pName)
        {
            for (System.Type lType = pOwner.GetType(); lType != null; lType = lType.BaseType)
            {
                FieldInfo lField = lType.GetField(pName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (lField != null)
                {
                    return (T)lField.GetValue(pOwner);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Every card a hero has collected: the copies spent on its ranks above 1 and those held.
        /// </summary>
        private static long copies(CharacterData pHero)
        {
            long lCopies = pHero.getCardCollected();
            for (int i = 1; i < pHero.getCurrentRank(); i++)
            {
                lCopies += pHero.getNextTargetOfRank(i);
            }
            return lCopies;
        }

        // A daily hero offer in the store, bought with gems, takes the shown price, gives the
        // hero its cards (a locked hero is unlocked, ranks follow the copies) and raises the price;
        // short of gems nothing is given.
        [Fact]
        public void dailyHeroOfferBoughtWithGemsGivesItsCards()
        {
            startPastFirstTutorials();
            data.getTutGroup().setTutCompleted(TutGroup.TUT_EQUIP_HERO);
            GameManager.instance.getGameScene().gameUI.btnStorePanel.onClick.Invoke();
            step();
            DailyOfferData lOffers = data.getDailyOfferData();
            Assert.Equal(Constants.DAILY_OFFER_COUNT_NORMAL, lOffers.countOffers());
            CharacterOfferCard lCard = null;
            foreach (CharacterOfferCard lEach in MenuScene.instance.storePanel.GetComponentsInChildren<CharacterOfferCard>(true))
            {
                if (lCard == null && lEach.gameObject.activeSelf)
                {
                    lCard = lEach;
                }
            }
            CharacterData lHero = data.getAlliesGroup().getCharacterById(lOffers.getCardId(0));
            long lCopies = copies(lHero);

            PurchaseCharacterPopup lPopup = MenuScene.instance.purchaseCharacterPopup;

            serialized<Button>(lCard, "mBtnOffer").onClick.Invoke();
            Assert.True(lPopup.gameObject.activeSelf);
            Button lBuy10 = serialized<Button>(lPopup, "mBtnOption2");
            Text lPrice = serialized<Text>(lPopup, "mTxtOption2Price");
            int lCost = int.Parse(lPrice.text);
            Assert.True(lCost > 0);
            lBuy10.onClick.Invoke();
            step();
            Assert.Equal(lCopies, copies(lHero));

            currency.addGem(BigNumberAlpha.Create(lCost + 1));
            lBuy10.onClick.Invoke();
            step();
            Assert.Equal(BigNumberAlpha.Create(1), BigNumberAlpha.Create(currency.getCurrentGem()));
            Assert.Equal(lCopies + 10, copies(lHero));
            Assert.True(lHero.isUnlocked());
            Assert.Equal(10, lOffers.getToDayBuyCount(0));
            Assert.True(int.Parse(lPrice.text) > lCost);

            // A locked hero given cards for two ranks: the popup's rank label follows its ranks up
            // to its rank 3 and never runs ahead.
            CharacterData lLocked = null;
            for (int i = 0; lLocked == null || lLocked.getCurrentRank() != 0 || lLocked.isUnlocked(); i++)
            {
                lLocked = data.getAlliesGroup().getUnitById(i);
            }
            Text lRank = serialized<Text>(lPopup, "mTxtBarValue");
            LogicGeneral.collectRewards(RewardUtils.C_BONUS_HERO_NOMAL_RE, 12, lLocked.getId(), false);
            Assert.Equal(3, lLocked.getCurrentRank());
            Assert.False(stepUntil(() => int.Parse(lRank.text) > 3, 200));
            Assert.Equal("3", lRank.text);
        }

        // Item pieces give a hero its item, equipped with its bonus; in the item board crystals
        // level it up, and pieces with crystals rank it up; short of either nothing changes.
        [Fact]
        public void itemPiecesEquipAndCrystalsLevelAndRankItUp()
        {
            startPastFirstTutorials();
            data.getTutGroup().setTutCompleted(TutGroup.TUT_RECIEVE_ITEM).setTutCompleted(TutGroup.TUT_RANK_UP_ITEM).setTutCompleted(TutGroup.TUT_LEVEL_UP_ITEM);
            CharacterData lHero = heroSlot(0).getCharacterData();
            BigNumberAlpha lDamage = lHero.getBiggestAttackData().getDamage(false);
            ItemAtt lWeapon = data.getItemInfo(lHero, (int)ItemCategory.Slot.WEAPON);
            LogicGeneral.addItemsToCharacter(new List<Vector2> { new Vector2(lWeapon.id, 4) });
            ItemCraftInfo lItem = lHero.getItemInfoAtSlot(lWeapon.itemType);
            Assert.Equal(1, lItem.getLevel());
            Assert.Equal(4, lItem.getQuantity());
            Assert.NotNull(lHero.getEquippedItemAtSlot(lWeapon.itemType));
            Assert.True(lHero.getBiggestAttackData().getDamage(false).CompareTo(lDamage) > 0);

            GameManager.instance.getGameScene().gameUI.btnCharactersPanel.onClick.Invoke();
            EquipCharacterView lView = MenuScene.instance.equipCharacterScene.equipCharacterView;
            Assert.Same(lHero, lView.getCurrentCharacterView().getData());
            ItemInfoBoard lBoard = lView.itemInfoBoard;
            lView.getCurrentCharacterView().weaponSlot.button.onClick.Invoke();
            Assert.True(lBoard.gameObject.activeSelf);

            lBoard.getUpgradeButton().onClick.Invoke();
            Assert.Equal(1, lItem.getLevel());
            currency.addCrystal(BigNumberAlpha.Create(lItem.getCostToLevelUp() + lItem.getCostToRankUp()));
            lBoard.getUpgradeButton().onClick.Invoke();
            Assert.Equal(2, lItem.getLevel());
            Assert.Equal(BigNumberAlpha.Create(lItem.getCostToRankUp()), BigNumberAlpha.Create(currency.getCurrentCrystal()));
            BigNumberAlpha lLevelledDamage = lHero.getBiggestAttackData().getDamage(false);
            Assert.True(lLevelledDamage.CompareTo(lDamage) > 0);

            lBoard.setCurrentTab(ItemInfoBoard.TAB_RANKUP);
            long lPieces = lItem.getPiecesToRankUp();
            lBoard.getEnhanceButton().onClick.Invoke();
            Assert.Equal(2, lItem.getStar());
            Assert.Equal(4 - lPieces, lItem.getQuantity());
            Assert.Equal("0", currency.getCurrentCrystal());
            Assert.True(lHero.getBiggestAttackData().getDamage(false).CompareTo(lLevelledDamage) > 0);

            currency.addCrystal(BigNumberAlpha.Create(lItem.getCostToRankUp()));
            lBoard.getEnhanceButton().onClick.Invoke();
            Assert.Equal(2, lItem.getStar());
        }

        // A new game's first item piece launches the receive-item tutorial: it leads to the
        // heroes panel, the hero who got the item and its slot, and is recorded once done.
        [Fact]
        public void firstItemPieceLeadsThroughTheReceiveItemTutorial()
        {
            startPastFirstTutorials();
            CharacterData lHero = heroSlot(0).getCharacterData();
            ItemAtt lWeapon = data.getItemInfo(lHero, (int)ItemCategory.Slot.WEAPON);
            LogicGeneral.addItemsToCharacter(new List<Vector2> { new Vector2(lWeapon.id, 4) });
            Assert.True(stepUntil(() => TutorialManager.getInstance().isProcessing(), 90));
            Assert.Equal(0f, Time.timeScale);
            GameManager.instance.getGameScene().gameUI.btnCharactersPanel.onClick.Invoke();
            Assert.Same(lHero, MenuScene.instance.equipCharacterScene.equipCharacterView.getCurrentCharacterView().getData());
            // The hero's card, then its item's slot, each tapped after the half second.
            for (int i = 0; i < 2; i++)
            {
                step(20);
                Input.tapForTest();
                step();
            }
            Assert.True(data.getTutGroup().isTutCompleted(TutGroup.TUT_RECIEVE_ITEM));
            Assert.Equal(1f, Time.timeScale);
        }

        // A new game leads through the intro, the first skill cast and the first upgrade, each
        // raising StartTutorialEvent and recorded in TutGroup when done; a finished step isn't run again.
        [Fact]
        public void newGameRunsTheFirstTutorialsOnce()
        {
            Assert.True(startGame());
            List<int> lStarted = new List<int>();
            RGame.getInstance().getEventDispatcher().addListener<StartTutorialEvent>(e => lStarted.Add(e.tutorialId));
            TutGroup lTuts = data.getTutGroup();
            Assert.True(stepUntil(() => lStarted.Count > 0, 60));
            Assert.Equal(TutGroup.TUT_INTRO, lStarted[0]);
            Assert.Equal(0f, Time.timeScale);
            // The intro takes a tap after a second.
            run(1.1f);
            Input.tapForTest();
            step();
            Assert.True(lTuts.isTutCompleted(TutGroup.TUT_INTRO));
            Assert.Equal(1f, Time.timeScale);
            TutorialManager.getInstance().launch(TutGroup.TUT_INTRO, 0f);

            Assert.True(stepUntil(() => lStarted.Count > 1, 3000));
            Assert.Equal(TutGroup.TUT_ACTIVE_SKILL, lStarted[1]);
            run(1f);
            heroSlot(0).onSkillPointerDown();
            heroSlot(0).onSkillPointerUp();
            run(2f);
            Input.tapForTest();
            step();
            Assert.True(lTuts.isTutCompleted(TutGroup.TUT_ACTIVE_SKILL));

            currency.addGold(BigNumberAlpha.Create(1000));
            Assert.True(stepUntil(() => lStarted.Count > 2, 300));
            Assert.Equal(TutGroup.TUT_UPGRADE_HERO, lStarted[2]);
            run(1f);
            AlliesSlot lSlot = GameManager.instance.getGameScene().getNearestHeroCanUpgrade();
            lSlot.onUpgradePointerDown();
            lSlot.onUpgradePointerUp();
            step(2);
            Assert.True(lTuts.isTutCompleted(TutGroup.TUT_UPGRADE_HERO));
            Assert.False(TutorialManager.getInstance().isProcessing());
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(new List<int> { TutGroup.TUT_INTRO, TutGroup.TUT_ACTIVE_SKILL, TutGroup.TUT_UPGRADE_HERO }, lStarted);
        }
    }
}
