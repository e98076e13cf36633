using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// Boot and save, battle, skills, server, language.
    /// </summary>
    public class BootBattleTests : GameTest
    {
        private static GameData data
        {
            get { return GameData.getInstance(); }
        }

        private static GameCharacterController hero(int pId)
        {
            foreach (GameCharacterController lTroop in GameManager.instance.getAliveTroops())
            {
                if (lTroop.getData().getId() == pId)
                {
                    return lTroop;
                }
            }
            return null;
        }

        /// <summary>
        /// As if the game was closed and opened again: a fresh engine on the same save folder.
        /// </summary>
        private void restart()
        {
            EngineLoop.Reset();
            reopenStore();
            Assert.True(startGame());
        }

        /// <summary>
        /// The platform and the session's sign-in outlive the engine: back to this machine's.
        /// </summary>
        public override void Dispose()
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
            Temp.loggedGameService = Temp.loggedFirebaseData = false;
            Temp.loggedPlayServiceUserId = Temp.loggedPlayServiceUserName = string.Empty;
            typeof(GPlayManager).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            GPlayManager.onLogin = null;
            base.Dispose();
        }

        // Boot builds the core from the save; game data is saved as it changes, and the
        // settings kept beside it are saved when the game pauses and when it quits, not before.
        [Fact]
        public void gameSavedOnPauseAndOnQuitLoadsBackOnNextStart()
        {
            Assert.True(startGame());
            Assert.NotNull(RGame.getInstance());
            Assert.NotNull(AdManager.getInstance());
            Assert.NotNull(RFirebaseManager.instance);
            Assert.NotNull(GamePayment.getInstance());
            Assert.True(SoundManager.getInstance().isMusicEnable());
            data.getCurrencyGroup().addGold(new BigNumberAlpha(1234));
            FreeData.enableMusic = false;

            // Paused, then killed in the background.
            EngineLoop.Pause(true);
            restart();
            Assert.Equal("1234", data.getCurrencyGroup().getCurrentGold());
            Assert.False(SoundManager.getInstance().isMusicEnable());

            FreeData.enableSFX = false;
            EngineLoop.Quit();
            restart();
            Assert.False(SoundManager.getInstance().isSoundEnable());

            // Killed with no pause or quit: the setting changed since is lost.
            FreeData.enableSFX = true;
            restart();
            Assert.False(SoundManager.getInstance().isSoundEnable());
        }

        // An older save's runes, kept in the old store, are moved to the new one once: runes spent
        // after that stay spent when the game is killed and opened again.
        [Fact]
        public void oldSavesRunesMovedOnceSoSpentRunesStaySpent()
        {
            Assert.True(startGame());
            LongData runeEx = (LongData)typeof(CurrencyGroup).GetField("mCurrentRuneEx", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(data.getCurrencyGroup());
            runeEx.setValue(100);
            runeEx.save();
            restart();
            Assert.Equal(100f, data.getCurrencyGroup().getCurrentRune());

            Assert.True(data.getCurrencyGroup().payRune(30));
            restart();
            Assert.Equal(70f, data.getCurrencyGroup().getCurrentRune());
        }

        // Signed in with the editor's test account and nothing in the cloud yet,
        // a new player makes the first backup from the settings; quitting logs no fault; on a new
        // device the account's backup replaces the empty local save.
        [Fact]
        public void cloudBackupRestoredOnANewDevice()
        {
            withServer(pServer =>
            {
                // The backup is stamped with the server's time.
                Assert.True(startGame());
                Assert.True(stepUntilAnswered(() => Temp.loggedFirebaseData && RServer.getCurrentTime().HasValue));
                data.getCurrencyGroup().addGold(new BigNumberAlpha(777));

                MenuScene.instance.showSettingPanel();
                step(2);
                SettingPanel lPanel = MenuScene.instance.settingPanel;
                System.Func<string, Button> lButton = (string pName) => (Button)typeof(SettingPanel).GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lPanel);
                lButton("mBtnCloudSave").onClick.Invoke();
                Button lBackUp = lButton("mBtnBackUp");
                Assert.True(lBackUp.enabled);
                Assert.False(lButton("mBtnRestore").enabled);
                lBackUp.onClick.Invoke();
                Assert.True(stepUntil(() => !lBackUp.enabled));
                Assert.Equal("tester", FreeData.lastPlayServiceUserId);

                TextWriter lOut = System.Console.Out;
                StringWriter lLog = new StringWriter();
                System.Console.SetOut(lLog);
                try
                {
                    EngineLoop.Quit();
                }
                finally
                {
                    System.Console.SetOut(lOut);
                }
                Assert.DoesNotContain("Exception", lLog.ToString());

                EngineLoop.Reset();
                File.Delete(Path.Combine(mDataPath, "PlayerPrefs.json"));
                reopenStore();
                Temp.loggedFirebaseData = false;
                FreeData.testUserId = "tester";
                Assert.True(startGame());
                Assert.Equal("777", data.getCurrencyGroup().getCurrentGold());
                Assert.Equal("tester", FreeData.lastPlayServiceUserId);
                Assert.True(Temp.loggedFirebaseData);
            });
        }

        // On a device, the start signs in to Google Play; refused, the game goes on to the
        // battle without the cloud.
        [Fact]
        public void androidStartReachesTheBattleWithSignInRefused()
        {
            Application.platform = RuntimePlatform.Android;
            Assert.True(startGame());
            Assert.False(Temp.loggedGameService);
            Assert.False(Temp.loggedFirebaseData);
        }

        // Killed waves move the wave on and pay their bounty; hitting the enemy tower
        // brings the boss wave, its fall starts the next stage; a fallen allied tower retreats to
        // the stage's first wave.
        [Fact]
        public void killedWavesMoveOnAndPayGold_towerFallsEndTheStage()
        {
            startPastFirstTutorials();
            // The opening transition after the first start's intro plays and lets go of the input.
            Assert.True(SuperUI.instance.isLockInput());
            Assert.True(stepUntil(() => !SuperUI.instance.isLockInput(), 300));
            GamePlayGroup lPlay = data.getGamePlayGroup();
            CurrencyGroup lCurrency = data.getCurrencyGroup();
            Assert.Equal(1, lPlay.getCurrentWave());
            Assert.Equal("0", lCurrency.getCurrentGold());

            Assert.True(stepUntil(() => lPlay.getCurrentWave() > 1));
            Assert.True(stepUntil(() => lCurrency.getCurrentGold() != "0"));
            Assert.True(stepUntil(() => lPlay.getCurrentWave() == 10));
            Assert.True(stepUntil(() => lPlay.getCurrentWave() > 10, 6000));
            Assert.Equal(11, lPlay.getCurrentWave());
            Assert.Equal(2, lPlay.getHighestStage());

            // The enemies break the allied tower as their attacks do.
            Assert.True(stepUntil(() => lPlay.getCurrentWave() > 11));
            GameManager lGm = GameManager.instance;
            TowerController lTower = lGm.getMyTower(GameCharacterType.ALLIES);
            GameCharacterController lEnemy = lGm.getAliveEnemies()[0];
            lTower.getHit(new AttackInfo(lEnemy, lTower.getData().getHp() * 10f, false, false), false);
            Assert.True(lGm.isGameState(GameState.DEFEATED));
            Assert.True(stepUntil(() => lGm.isGameState(GameState.PLAYING), 300));
            Assert.Equal(11, lPlay.getCurrentWave());
            Assert.Equal(1, data.getPlayTrackingGroup().lostCount);
        }

        // A lineup of heroes that fight with bullets alone (2, 8, 12) lands its shots: the
        // enemies lose HP, and the last wave of the stage is cleared, the enemy tower hit included.
        [Fact]
        public void bulletHeroesAloneWoundTheEnemiesAndClearTheStage()
        {
            startPastFirstTutorials();
            data.getTutGroup().setTutCompleted(TutGroup.TUT_EQUIP_HERO);
            // The lineup as the lineup screen writes it, and the game opened again on it.
            IntArrayString lLineup = data.getGamePlayGroup().getEquippedAllies();
            int[] lHeroes = { 2, 8, 12, -1, -1 };
            for (int i = 0; i < lHeroes.Length; i++)
            {
                if (lHeroes[i] >= 0)
                {
                    data.getAlliesGroup().getUnitById(lHeroes[i]).unlock();
                }
                lLineup.setValueAt(i, lHeroes[i]);
            }
            lLineup.save();
            data.getGamePlayGroup().setCurrentWave(10);
            data.saveGame();
            restart();
            Assert.Equal(3, GameManager.instance.getAliveTroops().Count);
            Assert.True(stepUntil(() => GameManager.instance.getAliveEnemies().Exists(e => e.getHealthController().isLostHp()), 900));
            Assert.True(stepUntil(() => data.getGamePlayGroup().getCurrentWave() > 10, 3000));
        }

        // Winning the last stage of a world opens the next world at its first wave.
        [Fact]
        public void lastStageOfAWorldWonOpensTheNextWorld()
        {
            startPastFirstTutorials();
            // A player at the last wave of the first world (stage 20).
            data.getGamePlayGroup().setCurrentWave(200);
            data.saveGame();
            restart();
            GamePlayGroup lPlay = data.getGamePlayGroup();
            Assert.Equal(200, lPlay.getCurrentWave());

            // The heroes break the enemy tower as their attacks do.
            GameManager lGm = GameManager.instance;
            TowerController lTower = lGm.getMyTower(GameCharacterType.ENEMY);
            lTower.getHit(new AttackInfo(lGm.getAliveTroops()[0], lTower.getData().getHp() * 10f, false, false), false);
            Assert.True(lGm.isGameState(GameState.VICTORY));
            run(3.5f);
            Assert.Equal(200, lPlay.getCurrentWave());
            // The new-world transition closes the screen, the next world starts behind it, and
            // the screen opens again.
            Assert.True(stepUntil(() => lGm.isGameState(GameState.PLAYING), 300));
            Assert.Equal(201, lPlay.getCurrentWave());
            Assert.Equal(21, lPlay.getHighestStage());
            Assert.True(stepUntil(() => !SuperUI.instance.isLockInput(), 300));
        }

        // A hero's skill cast with its skill button buffs the allies and goes on cooldown;
        // with the auto-skill power-up running, skills cast with no input.
        [Fact]
        public void heroSkillCastByButtonBuffsAndCoolsDown_autoSkillCastsAlone()
        {
            startPastFirstTutorials();
            GameCharacterController lHero = hero(0);
            DurationEffectManager lAlly = hero(1).getDurationEffectManager();
            Assert.True(stepUntil(() => lHero.isInsideGameView() && hero(1).canBeTarget()));
            SkillBehavior lSkill = lHero.getSkillController().getActiveSkill();
            Assert.True(lSkill.canDoSkill());
            Assert.Equal(0f, lAlly.getEffectValue(EffectType.ATK_SPEED));

            AlliesSlot lButton = GameManager.instance.getGameScene().mUpgradeAlliesButtons[0];
            lButton.onSkillPointerDown();
            lButton.onSkillPointerUp();
            Assert.False(lSkill.canDoSkill());
            // The buff lands on the allies at the cast clip's event.
            Assert.True(stepUntil(() => lAlly.getEffectValue(EffectType.ATK_SPEED) == 50f, 60));
            Assert.True(lAlly.getEffectValue(EffectType.ATK) > 0f);
            // A second press while cooling down casts nothing.
            step();
            float lFill = lSkill.getFillPercentage();
            Assert.True(lFill > 0f && lFill < 1f);
            lButton.onSkillPointerDown();
            lButton.onSkillPointerUp();
            step();
            Assert.True(lSkill.getFillPercentage() < lFill);
            Assert.True(stepUntil(() => lSkill.canDoSkill(), 30 * 25));

            // The auto-skill power-up from stock: the ready skill casts by itself.
            PowerUpData lAuto = data.getPowerUpGroup().getPowerupByType((int)PowerUpTypes.AUTO_SKILL)[0];
            lAuto.addToStock(1);
            lAuto.use(1);
            Assert.True(stepUntil(() => !lSkill.canDoSkill(), 30));
        }
        // Every enemy skill casts by itself, every hero's kit casts from its skill button
        // and goes on cooldown, and none logs a fault.
        [Fact]
        public void everyHeroAndEnemySkillCasts()
        {
            startPastFirstTutorials();
            data.getTutGroup().setTutCompleted(TutGroup.TUT_EQUIP_HERO);
            data.getAlliesGroup().unlockAll();
            TextWriter lOut = System.Console.Out;
            StringWriter lLog = new StringWriter();
            System.Console.SetOut(lLog);
            try
            {
                foreach (int lId in new[] { 0, 5, 10, 15, 20 })
                {
                    // Kept alive until it meets the heroes.
                    GameCharacterController lEnemy = GameManager.instance.spawnEnemy(lId).setInvincible(true);
                    SkillBehavior lSkill = lEnemy.getSkillController().getActiveSkill();
                    Assert.True(stepUntil(() => lSkill.getFillPercentage() > 0f, 900), "enemy " + lId);
                    lEnemy.setInvincible(false);
                }
                IntArrayString lLineup = data.getGamePlayGroup().getEquippedAllies();
                for (int lFirst = 0; lFirst < 15; lFirst += 5)
                {
                    // The lineup as the lineup screen writes it.
                    for (int i = 0; i < 5; i++)
                    {
                        lLineup.setValueAt(i, lFirst + i);
                    }
                    lLineup.save();
                    GameManager.instance.refreshEquip(false);
                    foreach (AlliesSlot lButton in GameManager.instance.getGameScene().mUpgradeAlliesButtons)
                    {
                        int lId = lButton.getCharacterData().getId();
                        // Ready: in the field, not stunned, skill cooled down; for hero 4's heal, hero 0
                        // within its reach.
                        Assert.True(stepUntil(() => hero(lId) != null && hero(lId).isInsideGameView() && hero(lId).getCharacterState().notState(CharacterState.STUN) && hero(lId).getSkillController().getActiveSkill().canDoSkill()
                            && (lId != 4 || hero(0) != null && hero(4).getAttackController().isTargetInAttackRange(hero(4).getAttackController().getAttackData(true), hero(0), true)), 900), "hero " + lId);
                        // Hero 4's heal bullet goes to the most hurt ally in reach: hero 0 at 40% HP, held
                        // where the shot is aimed (stunned, and kept alive), the others whole.
                        HealthController lHurt = lId == 4 ? hero(0).getHealthController() : null;
                        if (lHurt != null)
                        {
                            hero(0).onBlocked(3f, false);
                            hero(0).setInvincible(true);
                            foreach (GameCharacterController lAlly in GameManager.instance.getAliveTroops())
                            {
                                lAlly.getHealthController().setHp(lAlly.getHealthController().getMaxHp() * (lAlly.getHealthController() == lHurt ? 0.4f : 1f));
                            }
                        }
                        lButton.onSkillPointerDown();
                        lButton.onSkillPointerUp();
                        Assert.False(hero(lId).getSkillController().getActiveSkill().canDoSkill(), "hero " + lId);
                        Assert.True(lHurt == null || stepUntil(() => lHurt.getHp().CompareTo(lHurt.getMaxHp() * 0.4f) > 0, 75), "heal");
                    }
                    run(3f);
                }
            }
            finally
            {
                System.Console.SetOut(lOut);
            }
            Assert.DoesNotContain("Exception", lLog.ToString());
        }

        // Against the server stand-in, boot gets the server's date and the game config
        // and logs the signed-in player in; with the server down, login reports failure.
        [Fact]
        public void serverGivesDateConfigAndPlayerId_downServerFailsLogin()
        {
            withServer(pServer =>
            {
                Assert.True(startGame());
                Assert.True(stepUntilAnswered(() => FreeData.playerId > 0 && RServer.EMAIL_TO == "support@localhost"));
                Assert.True(RServer.connected);
                System.DateTime? lNow = RServer.getCurrentTime();
                Assert.True(lNow.HasValue && System.Math.Abs((lNow.Value - System.DateTime.Now).TotalMinutes) < 1);

                pServer.Stop();
                bool? lResult = null;
                RServer.loginToRalderixServer((bool pOk) => lResult = pOk);
                Assert.True(stepUntilAnswered(() => lResult.HasValue));
                Assert.False(lResult.Value);
            });
        }

        // Every row of the language file reaches Lang, every id the code asks for is in
        // it, and the game's labels and messages show its text.
        [Fact]
        public void labelsAndMessagesShowTheLanguageFilesText()
        {
            Assert.True(startGame());
            string lFile = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "lang.txt");
            JsonNode lRows = JsonNode.Parse(System.Convert.FromBase64String(File.ReadAllText(lFile)))["data"];
            foreach (JsonNode lRow in lRows.AsArray())
            {
                Assert.Equal((string)lRow["text"], Lang.get((int)lRow["id"]));
            }
            foreach (string lSource in Directory.GetFiles(sourceFolder(), "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match lId in Regex.Matches(File.ReadAllText(lSource), @"Lang\.get\((\d+)\)"))
                {
                    Assert.True(Lang.get(int.Parse(lId.Groups[1].Value)) != "", lSource + ": " + lId.Value);
                }
            }

            // The intro's message, and a label set to an id.
            string lIntro = Lang.get(351);
            Assert.True(stepUntil(() => System.Array.Exists(TutorialManager.getInstance().getTutorialScene().GetComponentsInChildren<Text>(true), (Text pText) => pText.text == lIntro), 60));
            GameObject lGo = new GameObject("label");
            Text lLabel = lGo.AddComponent<Text>();
            lGo.AddComponent<LanguageLabel>().localizationId = 1;
            step();
            Assert.Equal((string)lRows[1]["text"], lLabel.text);
        }

        private static string sourceFolder([CallerFilePath] string pThisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(pThisFile), "..", "src");
        }
    }
}
