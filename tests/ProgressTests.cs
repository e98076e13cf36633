using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ralderix;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Power-ups, artifacts, prestige, boss mode and offline gold.
    /// </summary>
    public class ProgressTests : GameTest
    {
        /// The serialized button named pName under pHost (stand-in children are named after their field).
        static Button button(Component pHost, string pName)
        {
            return pHost.GetComponentsInChildren<Button>(true).First(b => b.name == pName);
        }

        // A power-up used from stock, then bought with gems, runs its timer (stacking) and
        // speeds the game up; the gold power-up pays its gold at once.
        [Fact]
        public void powerUpUsedFromStockOrBoughtWithGemsRunsItsTimer()
        {
            startPastFirstTutorials();
            GameData data = GameData.getInstance();
            CurrencyGroup currency = data.getCurrencyGroup();
            PowerUpGroup powerUps = data.getPowerUpGroup();
            PowerUpData speed = powerUps.getPowerupByType((int)PowerUpTypes.GAME_SPEED)[0];
            speed.addToStock(1);
            currency.addGem(BigNumberAlpha.Create(speed.getGemPrice()));
            MenuScene.instance.showStorePanel();
            step();
            Button speedButton = button(MenuScene.instance.storePanel.getReadyPowerUp(), "mBtnBuy");

            speedButton.onClick.Invoke();
            TimerTask timer = powerUps.getTimerTaskByType((int)PowerUpTypes.GAME_SPEED);
            int seconds = speed.getSecondsDuration();
            Assert.Equal(0, speed.getQuantityInStock());
            Assert.Equal(speed.getGemPrice().ToString(), currency.getCurrentGem());
            Assert.InRange(timer.getRemainSeconds(), seconds - 1, seconds);
            step();
            Assert.Equal(2f, GameProperties.getInstance().getGameSpeed());

            speedButton.onClick.Invoke();
            Assert.Equal("0", currency.getCurrentGem());
            Assert.InRange(timer.getRemainSeconds(), 2 * seconds - 2, 2 * seconds);

            PowerUpData gold = powerUps.getPowerupByType((int)PowerUpTypes.GOLD)[0];
            gold.addToStock(1);
            string goldBefore = currency.getCurrentGold();
            button(MenuScene.instance.storePanel.getReadyPowerUp(), "mBtnBuy").onClick.Invoke();
            Assert.Equal(0, gold.getQuantityInStock());
            Assert.True(BigNumberAlpha.Create(currency.getCurrentGold()).CompareTo(BigNumberAlpha.Create(goldBefore)) > 0);
        }

        /// The artifact scene's cards in slot order (each row holds five).
        static ArtifactCard[] artifactSlots()
        {
            return MenuScene.instance.artifactScene.artifactView.artifactContentPanel.GetComponentsInChildren<ArtifactRowList>(true)
                .SelectMany(r => r.getCardsArray()).ToArray();
        }

        /// pTotal holds each bonus of pArtifact (the only artifact).
        static void assertBonusOf(ArtifactData pArtifact, BuffData pTotal)
        {
            BuffData buff = pArtifact.getBaseBuffData();
            Assert.NotEmpty(buff.getAttIdList());
            foreach (int id in buff.getAttIdList())
            {
                Assert.Equal(buff.getAttribute(id), pTotal.getAttribute(id));
            }
        }

        // An artifact unlocked with runes, a slot bought with gems, a reroll paid with
        // runes and taken; the allies' bonus follows the artifact.
        [Fact]
        public void artifactUnlockedWithRunesSlotBoughtWithGemsAndRerolled()
        {
            startPastFirstTutorials();
            GameData data = GameData.getInstance();
            CurrencyGroup currency = data.getCurrencyGroup();
            ArtifactGroup artifacts = data.getArtifactGroup();
            currency.addRune(artifacts.getNextArtifactCost());
            currency.addGem(BigNumberAlpha.Create(artifacts.getSlotGemCost()));
            MenuScene.instance.showArtifactScene();
            step();
            ArtifactCard[] slots = artifactSlots();

            slots[0].getBuyButton().onClick.Invoke();
            PurchaseArtifactPopup reveal = MenuScene.instance.purchaseArtifactPopup;
            Assert.True(stepUntil(() => button(reveal, "mBtnSubmit").gameObject.activeSelf, 300));
            Assert.Equal(1, artifacts.getTotalArtifactUnlocked());
            Assert.Equal(0f, currency.getCurrentRune());
            button(reveal, "mBtnSubmit").onClick.Invoke();
            Assert.True(stepUntil(() => !reveal.gameObject.activeSelf, 300));
            ArtifactData artifact = artifacts.getArtifactByIndex(0);
            assertBonusOf(artifact, artifacts.getAlliesArtifactBonus());

            slots[5].getBuyButton().onClick.Invoke();
            Assert.Equal(6, artifacts.getTotalSlots());
            Assert.Equal("0", currency.getCurrentGem());

            // As if the artifact had rolled the gold pick-up bonus: the pick-up buff follows it and
            // is back at its base once the reroll (a first one: hero ATK and HP) takes it away.
            artifact.getBaseBuffData().setAttribute(ID.BUFF_GOLD_PICK_UP, 28f);
            artifacts.updateBonusInfo();
            Assert.Equal(128, GameProperties.getInstance().getPickUpGoldBuff());
            MenuScene.instance.artifactScene.artifactView.artifactInfoBoard.setFirstTimeReroll(true);

            float power = artifact.getBasePower();
            currency.addRune(artifact.getUpgradeCost());
            slots[0].button.onClick.Invoke();
            MenuScene.instance.artifactScene.artifactView.artifactInfoBoard.buttonRemake.onClick.Invoke();
            RerollArtifactPopup reroll = MenuScene.instance.rerollArtifactPopup;
            Assert.True(stepUntil(() => button(reroll, "mBtnSelect2").gameObject.activeSelf, 300));
            Assert.Equal(0f, currency.getCurrentRune());
            button(reroll, "mBtnSelect2").onClick.Invoke();
            Assert.True(artifact.getBasePower() > power);
            assertBonusOf(artifact, artifacts.getAlliesArtifactBonus());
            Assert.Equal(100, GameProperties.getInstance().getPickUpGoldBuff());
        }

        // Prestige at stage 40 pays its runes and the bonus power-up, clears the gold and
        // restarts from wave 1.
        [Fact]
        public void prestigePaysRunesAndRestartsFromWaveOne()
        {
            startPastFirstTutorials();
            GameData data = GameData.getInstance();
            CurrencyGroup currency = data.getCurrencyGroup();
            // Before stage 40 the prestige is not offered.
            MenuScene.instance.showArtifactScene();
            step();
            ArtifactScene scene = MenuScene.instance.artifactScene;
            Assert.False(scene.getPrestigeButton().enabled);
            scene.hideScene();
            step();

            data.getGamePlayGroup().setCurrentWave(399);
            currency.addGold(BigNumberAlpha.Create(1000));
            int runes = (int)LogicGeneral.calcRunePoint(399);
            PowerUpData bonus = data.getPowerUpGroup().getPowerUpById((int)PowerUpData.PowerUpType.BONUS_RUNE);
            MenuScene.instance.showArtifactScene();
            step();
            Assert.True(scene.getPrestigeButton().enabled);

            scene.getPrestigeButton().onClick.Invoke();
            scene.getResetButton().onClick.Invoke();
            Assert.Equal((float)runes, currency.getCurrentRune());
            Assert.Equal(1, bonus.getQuantityInStock());
            Assert.Equal("0", currency.getCurrentGold());
            Assert.Equal(1, data.getGamePlayGroup().getResetTimes());
            // The reset transition closes the screen, the battle starts again behind it, and the
            // screen opens again.
            Assert.True(GameManager.instance.isGameState(GameState.RESTARTING_BEGIN));
            Assert.True(stepUntil(() => GameManager.instance.isGameState(GameState.PLAYING)));
            Assert.Equal(1, data.getGamePlayGroup().getCurrentWave());
            Assert.True(stepUntil(() => !SuperUI.instance.isLockInput()));
        }

        // A boss fight takes a ticket, lasts 60 s, climbs the boss's stages and pays the
        // rewards of the stages cleared; closing the result goes back to normal mode.
        [Fact]
        public void bossFightTakesATicketAndPaysTheStagesCleared()
        {
            startPastFirstTutorials();
            GameData data = GameData.getInstance();
            BossFightInfo boss = data.getBossFightManager().getBossFightInfoByIndex(0);
            // As a milestone does; and a team levelled up enough to break the first stages.
            data.getBossFightManager().unlockBoss(boss.getCharacterData().getId());
            IntArrayString team = data.getGamePlayGroup().getEquippedAllies();
            for (int i = 0; i < team.getTotalValues(); i++)
            {
                data.getAlliesGroup().getUnitById(team.getValueAt(i))?.setLevel(60);
            }
            MenuScene.instance.showBossPanel();
            step();
            BossInfoShow show = MenuScene.instance.bossPanel.GetComponentsInChildren<BossInfoShow>().Single();
            Assert.True(stepUntil(() => show.canFight()));

            show.getFightButton().onClick.Invoke();
            Assert.Equal(4, data.getTicketGroup().getTotalTickets());
            Assert.Equal(GameManager.GAME_MODE_BOSS, GameManager.instance.getCurrentGameMode());
            // The fight starts behind the reset transition.
            Assert.True(stepUntil(() => GameManager.instance.isGameState(GameState.PLAYING) && !SuperUI.instance.isLockInput()));
            TimeOutScene result = MenuScene.instance.timeOutScene;
            run(55f);
            Assert.False(result.gameObject.activeSelf);
            Assert.True(stepUntil(() => result.gameObject.activeSelf, 300));
            int stages = boss.getStageIndex();
            Assert.True(stages > 0);
            int gems = boss.getAllRewards().Where(r => r.stage <= stages && r.rewardType == RewardType.GEM).Sum(r => r.rewardAmount);
            Assert.Equal(gems.ToString(), data.getCurrencyGroup().getCurrentGem());

            button(result, "mBtnClose").onClick.Invoke();
            Assert.True(stepUntil(() => !result.gameObject.activeSelf));
            Assert.Equal(GameManager.GAME_MODE_NORMAL, GameManager.instance.getCurrentGameMode());
            // The normal battle comes back behind the reset transition.
            Assert.True(stepUntil(() => GameManager.instance.isGameState(GameState.PLAYING) && !SuperUI.instance.isLockInput()));
        }

        // Tickets won above the cap of five outlast the refill timer that ends after them.
        [Fact]
        public void ticketsAboveTheCapOutlastTheRefillTimer()
        {
            startPastFirstTutorials();
            TicketGroup tickets = GameData.getInstance().getTicketGroup();
            Assert.True(tickets.useTicket());
            LogicGeneral.collectRewards(RewardUtils.C_BONUS_ADD_MORE_TICKET, 3, -1, true);
            Assert.Equal(7, tickets.getTotalTickets());

            TimerTask refill = (TimerTask)typeof(TicketGroup).GetField("mTicketCountdown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tickets);
            refill.start(0);
            step();
            Assert.False(refill.isRunning());
            Assert.Equal(7, tickets.getTotalTickets());
        }

        static BigNumberAlpha gold()
        {
            return BigNumberAlpha.Create(GameData.getInstance().getCurrencyGroup().getCurrentGold());
        }

        // Gold won in battle, the game closed for an hour: on return the popup offers the
        // offline gold (its x2 needs an ad, never ready here) and collecting it pays it.
        [Fact]
        public void offlineGoldComputedOnReturnAndCollected()
        {
            startPastFirstTutorials();
            GameData data = GameData.getInstance();
            // The game measures the time away from two saved marks: the device's time since boot
            // (RNative) at the last gold won in battle, and the wall clock at the last check. The
            // game closed for an hour: the wall clock's mark an hour back, the device's clock an
            // hour on.
            LongData goldMark = data.getGamePlayGroup().getDataById<LongData>(2);
            Assert.True(stepUntil(() => goldMark.getValue() > 0));
            data.getPlayTrackingGroup().getDataById<StringData>(3).setValue(System.DateTime.UtcNow.AddHours(-1).ToString());
            EngineLoop.Quit();
            RNative.passTimeForTest(3600 * 1000L);

            // Opened again: a new engine on the same save.
            EngineLoop.Reset();
            reopenStore();
            Assert.True(startGame());
            OfflineGoldPopup popup = MenuScene.instance.offlineGoldPopup;
            Assert.True(popup.gameObject.activeSelf);
            BigNumberAlpha paid = null;
            RGame.getInstance().getEventDispatcher().addListener<CollectOfflineGoldEvent>(e => paid = e.offlineGold);
            BigNumberAlpha before = gold();
            button(popup, "mBtnX2ByAd").onClick.Invoke();
            step();
            Assert.True(popup.gameObject.activeSelf);
            Assert.Null(paid);
            // With no ad ready, x2 did nothing: closing with the back button collects, as confirm does.
            popup.hidePanel();
            Assert.True(paid.CompareTo(0) > 0);
            Assert.True(stepUntil(() => gold().CompareTo(before + paid) >= 0));
            Assert.False(popup.gameObject.activeSelf);

            // The team's crits add to the gold it earns away (bonuses of the reopened game's data).
            BigNumberAlpha plain = LogicGeneral.calcOfflineGold(3600, 1, false);
            GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().setAttribute(ID.BUFF_CRIT_CHANCE, 20f);
            Assert.True(LogicGeneral.calcOfflineGold(3600, 1, false).CompareTo(plain) > 0);
        }
    }
}
