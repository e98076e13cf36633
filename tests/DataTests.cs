/*
 * Starts GameInit on a fresh engine and checks that it builds a new GameData without printing
 * "Exception" to the console. It then reads one value from each table, collection and resource
 * through the game's own accessors and compares it with a fixed expected value. Console output
 * goes to a StringWriter only while frames run. It is restored in a finally block, so a failed
 * wait still gives the console back. The limited pack's rewards are read from a non-public field
 * by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ralderix;
using UnityEngine;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Every shipped table and collection loads on a clean start and reads back through
    /// the game's own parsers.
    /// </summary>
    public class DataTests : GameTest
    {
        // GameInit builds the core from every table without a logged exception, and one
        // value of each table reads back as the file has it.
        [Fact]
        public void everyTableLoadsThroughTheGameParsers()
        {
            // The old instance is kept so the wait can tell when GameInit has made a new one,
            // since the check compares references.
            GameData lOld = GameData.getInstance();
            TextWriter lOut = Console.Out;
            StringWriter lLog = new StringWriter();
            // Output is captured so that anything printed while the init runs, a logged exception
            // included, can be searched afterwards.
            Console.SetOut(lLog);
            try
            {
                new GameObject("GameInit").AddComponent<GameInit>();
                // Waits at most 10 frames for the singleton to change, then runs 5 more frames
                // whose output is also captured.
                Assert.True(stepUntil(() => GameData.getInstance() != lOld, 10));
                step(5);
            }
            finally
            {
                // Restored in finally so a failing wait does not leave the console redirected for
                // later tests.
                Console.SetOut(lOut);
            }
            // A plain substring search: any captured text containing "Exception" fails the test.
            Assert.DoesNotContain("Exception", lLog.ToString());

            GameData lData = GameData.getInstance();
            Assert.Equal("Robin", Lang.get(1));
            CharacterData lHero = lData.getAlliesGroup().getUnitById(0);
            Assert.Equal(BigNumberAlpha.Create(12), lHero.getHpPerLevel());
            Assert.Equal(30L, lHero.getSkillData().getSkillByIndex(0).getPower());
            Assert.Equal(BigNumberAlpha.Create(7), lData.getEnemyGroup().getUnitById(0).getHpPerLevel());
            Assert.Equal(BigNumberAlpha.Create(5000), lData.getBossFightManager().getBossFightInfoById(0).getCharacterData().getBossHP(0));
            Assert.Equal(20, new SpellGroup(0).getDataByIndex<SpellData>(0).getManaCost());
            Assert.Equal(4, lData.getEnemyWave(10).getTotalEnemies());
            Assert.Equal(150, lData.getArtifactGroup().getBonusInfoList()[0].getTextId());
            Assert.Equal(5f, lData.getItemBonus(0).getGainPerStar());
            Assert.Equal(22, lData.getItemAtt(1).subAtt2);
            Assert.Equal(30, lData.getPowerUpGroup().getPowerUpById(5).getGemPrice());
            Assert.Equal(12f, lData.getChickenEggsCollection().get(2).rate);
            Assert.Equal(30, lData.getRoulettesData()[1].rewardAmount);
            // The first chest reward's maximum amounts are compared as a whole array, element by
            // element.
            Assert.Equal(new[] { 5, 30, 3 }, lData.getRewardGroup().getRewardOfChest(0)[0].rewardAmountMax);
            Assert.Equal(30f, lData.getRewardGroup().getCheckinRewardData(2, CheckinRewardKind.FIRST_WEEK).rewardAmount);
            ObjectiveGroup lObjectives = lData.getObjectiveGroup();
            Assert.Equal(10, lObjectives.achievementsData.getDataById<AchievementData>(1).count);
            Assert.Equal(10, lObjectives.getMileStoneById(1).stage);
            Assert.Equal(20, lObjectives.dailyQuestsData.getDataById<DailyQuestData>(1).count);
            ShopItemsGroup lShop = lData.getShopItemsGroup();
            Assert.Equal(100f, lShop.getShopItemDataById(0).rewardsAmount);
            LimitedPackData lPack = lShop.getLimitedPackById(5);
            Assert.Equal(72f, lPack.duration);
            // The pack's rewards are internal to the game; read as its popups read them.
            var lRewards = (List<LimitedPackRewardDataParse>)typeof(LimitedPackData).GetField("rewards", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lPack);
            Assert.Equal(300f, lRewards[0].rewardAmount);
            Assert.Equal(3, lData.getBossFightManager().getRewardById(0).mFirstWinReward[0].rewardAmount);

            // Loaded assets are checked by name only, which shows which asset each id or key maps
            // to, not its contents.
            Assert.Equal("enemy_0", PrefabCollection.instance.getEnemyPrefab(0).name);
            Assert.Equal("i_allies_0", SpritesCollection.instance.GetAllyIcon(0).name);
            Assert.Equal("attack_harp", Resources.Load<SoundsCollection>("Collections/SoundsCollection").getSound(SoundsCollection.KEY.attack_harp).name);
        }
    }
}
