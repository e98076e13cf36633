using System.Linq;
using System.Reflection;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Chests, casino, daily check-in, objectives, courier and drops.
    /// </summary>
    public class RewardTests : GameTest
    {
        private static GameData data => GameData.getInstance();

        private static CurrencyGroup currency => data.getCurrencyGroup();

        private static GameUI gameUI => GameManager.instance.getGameScene().gameUI;

        private static int gems => new BigNumberAlpha(currency.getCurrentGem()).ToInt();

        private static double gold => new BigNumberAlpha(currency.getCurrentGold()).readableValue;

        private static double crystals => new BigNumberAlpha(currency.getCurrentCrystal()).readableValue;

        /// <summary>
        /// A screen's serialized button, found by its field's name (the stand-in names it so).
        /// </summary>
        private static Button button(Component pOwner, string pField)
        {
            return pOwner.GetComponentsInChildren<Button>(true).First(b => b.name == pField);
        }

        private static BuyChestCard chestCard(int pType)
        {
            gameUI.btnStorePanel.onClick.Invoke();
            step(2);
            return MenuScene.instance.storePanel.GetComponentsInChildren<BuyChestCard>()
                .First(c => c.getType() == pType);
        }

        // A chest bought with gems takes its price and credits its rewards; without the
        // gems it neither opens nor takes anything.
        [Fact]
        public void chestBoughtWithGemsPaysItsRewards()
        {
            startPastFirstTutorials();
            // A player who has had item pieces before: the receive-item tutorial is behind them.
            data.getTutGroup().setTutCompleted(TutGroup.TUT_RECIEVE_ITEM);
            // A chest's cards for two ranks of a locked hero: the popup's rank label follows its
            // ranks, each shown until the player taps, up to its rank 3, and never runs ahead.
            data.getTutGroup().setTutCompleted(TutGroup.TUT_EQUIP_HERO);
            CharacterData locked = Enumerable.Range(0, 15).Select(i => data.getAlliesGroup().getUnitById(i)).First(h => h.getCurrentRank() == 0 && !h.isUnlocked());
            RewardWillShow cards = LogicGeneral.collectRewards(RewardUtils.C_BONUS_HERO_NOMAL, 12, locked.getId(), true, null);
            Assert.Equal(3, locked.getCurrentRank());
            MenuScene.instance.showChestRewardPanel(new System.Collections.Generic.List<RewardWillShow> { cards }, 0, null);
            Text rank = (Text)typeof(ChestRewardPopup).GetField("mTxtBarValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MenuScene.instance.chestRewardPopup);
            Assert.False(stepUntil(() =>
            {
                if (Time.frameCount % 15 == 0)
                {
                    Input.tapForTest();
                }
                return rank.text == "4";
            }, 400));
            Assert.Equal("3", rank.text);
            MenuScene.instance.chestRewardPopup.hidePanel();
            step(30);

            currency.addGem(BigNumberAlpha.Create(300));
            int gemsBefore = gems;
            int itemsBefore = data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_GET_ITEMS).currentCount;
            double crystalsBefore = crystals;
            int opened = data.getPlayTrackingGroup().totalOpenedChest;

            BuyChestCard itemChest = chestCard(3);
            itemChest.getButton().onClick.Invoke();
            ChestDetailPopup detail = MenuScene.instance.chestDetailPopup;
            Assert.True(detail.gameObject.activeSelf);
            detail.buttonBuy.onClick.Invoke();
            step(60);

            // The item chest costs 200 gems; its three draws each give item pieces or crystals.
            Assert.Equal(gemsBefore - 200, gems);
            Assert.Equal(opened + 1, data.getPlayTrackingGroup().totalOpenedChest);
            int items = data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_GET_ITEMS).currentCount - itemsBefore;
            Assert.True(items + (crystals - crystalsBefore) >= 3);
            Assert.True(MenuScene.instance.chestRewardPopup.gameObject.activeSelf);
            MenuScene.instance.chestRewardPopup.hidePanel();
            step(30);

            // 100 gems left: not enough for a second one.
            itemChest.getButton().onClick.Invoke();
            detail.buttonBuy.onClick.Invoke();
            step(30);
            Assert.Equal(gemsBefore - 200, gems);
            Assert.Equal(opened + 1, data.getPlayTrackingGroup().totalOpenedChest);
        }

        // The free chest opens once its timer is over, costs nothing, and restarts the timer.
        [Fact]
        public void freeChestOpensWhenItsTimerEndsAndRestartsIt()
        {
            startPastFirstTutorials();
            BuyChestCard wooden = chestCard(0);
            Text status = wooden.GetComponentsInChildren<Text>(true).First(t => t.name == "mTxtChestStatus");
            ChestDetailPopup detail = MenuScene.instance.chestDetailPopup;
            // A new game waits 8 hours for its first free chest; meanwhile it sells for 100 gems.
            step(40);
            Assert.Matches("^0(8:00|7:59):", status.text);
            wooden.getButton().onClick.Invoke();
            Assert.Equal("100", detail.txtChestCost.text);
            detail.hidePanel();
            step(30);

            // The free-chest tutorial ends the wait, as the clock would after 8 hours.
            data.getRewardGroup().cooldownFreeChest(true);
            step(40);
            Assert.Equal("Free Now", status.text);
            int gemsBefore = gems;
            int opened = data.getPlayTrackingGroup().totalOpenedChest;
            wooden.getButton().onClick.Invoke();
            Assert.Equal("OPEN", detail.txtChestCost.text);
            detail.buttonBuy.onClick.Invoke();
            step(40);

            Assert.True(gems >= gemsBefore);
            Assert.Equal(opened + 1, data.getPlayTrackingGroup().totalOpenedChest);
            Assert.Matches("^0(8:00|7:59):", status.text);
            Assert.Equal(1, data.getObjectiveGroup().dailyQuestsData.getDataById<DailyQuestData>(ID.ID_DAILY_Q_FREE_CHESTS).currentCount);
        }

        /// <summary>
        /// The balance a reward of that kind is credited to. A power-up's time counts on the
        /// device clock, so in whole minutes.
        /// </summary>
        private static double balance(int pType, int pId)
        {
            switch (pType)
            {
                case RewardUtils.C_BONUS_GEM: return gems;
                case RewardType.GOLD: case RewardUtils.C_BONUS_GOLD_OFF: return gold;
                case RewardUtils.C_BONUS_CRYSTAL: return crystals;
                case RewardUtils.C_BONUS_RUNE: return currency.getCurrentRune();
                case RewardUtils.C_BONUS_CHEST_WORLD: return data.getRewardGroup().getChestQuantity(pId);
                case RewardUtils.C_BONUS_LUCKY_SPIN: return data.getRewardGroup().getSpinQuantity();
                case RewardUtils.C_BONUS_SPEED_UP: return data.getPowerUpGroup().getPowerUpById(pId).getQuantityInStock();
                case RewardUtils.C_BONUS_POWER_UP_DODGE: return System.Math.Ceiling(data.getPowerUpGroup().getTimerTaskByType(pId).getRemainSeconds() / 60.0) * 60;
                default: return double.NaN;
            }
        }

        private static RouletteStaticData roll(CasinoPanel pCasino)
        {
            return (RouletteStaticData)typeof(CasinoPanel).GetField("mRouletteReward", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pCasino);
        }

        // The free spin, then its cooldown; spins paid with gems; the slice the wheel
        // stops on is credited; without the gems the wheel does not turn.
        [Fact]
        public void casinoFreeSpinThenGemSpinPayTheReward()
        {
            startPastFirstTutorials();
            Assert.Equal(0, data.getFreeSpinCooldown());
            currency.addGem(BigNumberAlpha.Create(120));
            gameUI.btnCasino.onClick.Invoke();
            step();
            CasinoPanel casino = MenuScene.instance.casinoPanel;
            Assert.True(casino.gameObject.activeSelf);
            Button spin = button(casino, "mBtnSpin");

            for (int i = 0; i < 2; i++)
            {
                int gemsBefore = gems;
                int spinsBefore = data.getRewardGroup().getSpinQuantity();
                spin.onClick.Invoke();
                RouletteStaticData rolled = roll(casino);
                if (i == 0)
                {
                    // The free spin costs nothing and starts its 24-hour cooldown.
                    Assert.Equal(gemsBefore, gems);
                    Assert.True(data.getFreeSpinCooldown() > 23 * 3600);
                }
                else if (spinsBefore == 0)
                {
                    Assert.Equal(gemsBefore - 60, gems);
                }
                double before = balance(rolled.rewardType, rolled.rewardId);
                // The button comes back once the wheel has stopped and paid; closing stays off
                // while the wheel turns, also past the last spin's 2.5-second reward display.
                Assert.False(spin.enabled);
                run(3f);
                Assert.False(button(casino, "mBtnClose").enabled);
                Assert.True(stepUntil(() => spin.enabled));
                // A gold slice pays the offline gold shown on it, not its table amount.
                double paid = balance(rolled.rewardType, rolled.rewardId) - before;
                Assert.True(rolled.rewardType == RewardType.GOLD ? paid > 0 : paid >= rolled.rewardAmount);
            }

            // No free spin, no stored spin, too few gems: the button is off, and nothing turns.
            data.getRewardGroup().addSpinToStock(-data.getRewardGroup().getSpinQuantity());
            currency.payGem(BigNumberAlpha.Create(gems));
            Assert.False(spin.enabled);
            int spinsOfCasino = data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_USE_CASINO_TIMES).currentCount;
            spin.onClick.Invoke();
            Assert.Equal(spinsOfCasino, data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_USE_CASINO_TIMES).currentCount);
        }

        // The day's check-in reward is paid once; when the day timer ends the next day's
        // reward is offered and paid.
        [Fact]
        public void dailyCheckinPaysTheDaysRewardOnce()
        {
            startPastFirstTutorials();
            // The daily gift opens at stage 20 (wave 191).
            data.getGamePlayGroup().setCurrentWave(191);
            DailyRewardPanel panel = MenuScene.instance.dailyRewardPanel;
            Button claim = button(panel, "mBtnClaimAnyWhere");
            // The daily gift button of the menu.
            button(Object.FindObjectOfType<ShowDailyGift>(), "mBtnShowDailyGifts").onClick.Invoke();
            Assert.True(stepUntil(() => panel.gameObject.activeSelf));
            step(2);

            // Day 1 pays 10 gems, once: a second press, closing and reopening pay nothing more.
            int gemsBefore = gems;
            claim.onClick.Invoke();
            Assert.Equal(gemsBefore + 10, gems);
            claim.onClick.Invoke();
            panel.hidePanel();
            step(30);
            MenuScene.instance.showCheckinRewardPanel();
            step(30);
            claim.onClick.Invoke();
            panel.hidePanel();
            step(30);
            Assert.Equal(gemsBefore + 10, gems);

            // The day timer runs out, as the device clock would after 24 hours: the panel shows
            // again with day 2, 30 minutes of gold.
            data.getPlayTrackingGroup().setDailyTimer(0);
            Assert.True(stepUntil(() => panel.gameObject.activeSelf));
            step(2);
            double goldBefore = gold;
            claim.onClick.Invoke();
            Assert.True(gold > goldBefore);
            Assert.True(data.getRewardGroup().getCheckinRewardData(2, 0).claimed);
        }

        // An achievement's last tier claimed, then the game killed and opened again: it stays
        // finished, so its reward is not offered again.
        [Fact]
        public void achievementsLastTierStaysFinishedAfterTheGameIsKilled()
        {
            startPastFirstTutorials();
            data.getObjectiveGroup().setAchievementCount(ID.ID_ACHI_REACH_CARD_LVL, 1000000);
            AchievementData commander = data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_REACH_CARD_LVL);
            for (int i = 0; i < 10 && !commander.isFinished(); i++)
            {
                commander.claim();
            }
            Assert.True(commander.isFinished());

            EngineLoop.Reset();
            reopenStore();
            Assert.True(startGame());
            Assert.True(data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_REACH_CARD_LVL).isFinished());
        }

        // Upgrading heroes fills the daily quest and an achievement; each claim pays once,
        // the all-done quest counts the quest, and the achievement moves to its next tier.
        [Fact]
        public void objectivesFilledByPlayArePaidOnceWhenClaimed()
        {
            startPastFirstTutorials();
            currency.addGold(BigNumberAlpha.Create(1000000000L));
            AlliesSlot slot = Object.FindObjectsOfType<AlliesSlot>().First(s => s.getCharacterData() != null);
            for (int i = 0; i < 20; i++)
            {
                slot.onUpgradePointerDown();
                slot.onUpgradePointerUp();
            }
            ObjectiveGroup objectives = data.getObjectiveGroup();
            DailyQuestData upgrades = objectives.dailyQuestsData.getDataById<DailyQuestData>(ID.ID_DAILY_Q_UPGRADE_CARDS);
            AchievementData commander = objectives.achievementsData.getDataById<AchievementData>(ID.ID_ACHI_REACH_CARD_LVL);
            Assert.Equal(1f, upgrades.getCurrentProgress());

            gameUI.btnObjectivePanel.onClick.Invoke();
            ObjectivePanel panel = MenuScene.instance.objectivePanel;
            step(10);
            Assert.True(panel.gameObject.activeSelf);
            // The daily quests tab.
            panel.show(1);
            step(10);
            // The daily quests tab lists the quests in order: the upgrade quest first.
            Button claimQuest = button(panel.GetComponentsInChildren<ObjectiveProgress>().First(), "mBtnClaim");
            int gemsBefore = gems;
            claimQuest.onClick.Invoke();
            claimQuest.onClick.Invoke();
            step(60);
            Assert.Equal(gemsBefore + 10, gems);
            Assert.True(upgrades.isFinished());
            Assert.Equal(1, objectives.dailyQuestsData.getDataById<DailyQuestData>(ID.ID_DAILY_Q_COMPLETE_ALL).currentCount);

            // The achievements tab: hero level 10 reached pays 5 gems; the next tier is level 20.
            panel.show(3);
            step(10);
            Button claimAchievement = button(panel.GetComponentsInChildren<ObjectiveProgress>().First(), "mBtnClaim");
            gemsBefore = gems;
            claimAchievement.onClick.Invoke();
            Assert.Equal(gemsBefore + 5, gems);
            Assert.Equal(2, commander.currentTaget);
            Assert.Equal(20, commander.getNextTarget());
            panel.hidePanel();
            step(30);

            // The battle goes on at wave 41, stage 5, as a saved game continues there: the stage 5
            // milestone pops up, and closing it pays its 20 gems (they drop and are collected).
            GameManager.instance.resetGame(41);
            MilestonePopup milestone = MenuScene.instance.milestonePopup;
            Assert.True(stepUntil(() => milestone.gameObject.activeSelf));
            step(30);
            gemsBefore = gems;
            button(milestone, "mBtnClose").onClick.Invoke();
            run(15f);
            Assert.True(objectives.getMileStoneById(0).isFinished());
            Assert.True(gems >= gemsBefore + 20);
        }

        // Enemies' gold drops are collected into the gold; the courier comes after a
        // minute, a tap on it offers an egg, and the egg's reward is credited.
        [Fact]
        public void courierEggAndDropsAreCollected()
        {
            startPastFirstTutorials();
            run(20f);
            Assert.True(gold > 0);

            Courier courier = null;
            Assert.True(stepUntil(() => (courier = Object.FindObjectsOfType<Courier>().FirstOrDefault(c => c.gameObject.activeInHierarchy)) != null, 60 * 30));
            int taps = data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_TAP_CHICKEN_TIMES).currentCount;
            // The player's tap on the courier.
            courier.onHit.Invoke();
            CourierPopup popup = MenuScene.instance.courierPopup;
            Assert.True(stepUntil(() => popup.gameObject.activeSelf));
            Assert.Equal(taps + 1, data.getObjectiveGroup().achievementsData.getDataById<AchievementData>(ID.ID_ACHI_TAP_CHICKEN_TIMES).currentCount);
            // The reward the popup offers (ads are never ready, so an egg without an ad).
            RewardWillShow offered = (RewardWillShow)typeof(GiftsManager).GetField("mRewardInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GiftsManager.instance);
            double before = balance(offered.rewardType, offered.rewardId);

            button(popup, "mBtnConfirm").onClick.Invoke();
            run(15f);
            // The balances are kept in whole units.
            double amount = double.Parse(offered.rewardAmountStr, System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(balance(offered.rewardType, offered.rewardId) > before + amount - 1);
        }
    }
}
