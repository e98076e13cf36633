using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using ralderix;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// The shop with real money, rewarded ads, settings, sound,
    /// intros, notifications and prompts.
    /// </summary>
    public class ServiceTests : GameTest
    {
        /// <summary>
        /// A serialized (private) field of a scene object, as the scene wires it.
        /// </summary>
        static T field<T>(object pObject, string pName)
        {
            for (System.Type type = pObject.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(pName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return (T)info.GetValue(pObject);
                }
            }
            throw new System.MissingFieldException(pObject.GetType().Name, pName);
        }

        /// <summary>
        /// Starts a new game past the opening intro and the first tutorials, so game time runs.
        /// </summary>
        static void startPlaying()
        {
            startPastFirstTutorials();
            Assert.True(stepUntil(() => !SuperUI.instance.introManager.gameObject.activeSelf && !TutorialManager.getInstance().isProcessing(), 300));
        }

        /// <summary>
        /// A tap on a settings toggle, shown as in the scene (the stand-in keeps it hidden).
        /// </summary>
        static void press(ToggleButton pToggle)
        {
            pToggle.gameObject.SetActive(true);
            step();
            pToggle.getButton().onClick.Invoke();
        }

        /// <summary>
        /// The sound manager's audio sources of one kind: "Music", "UI_SFX" or "Battle_SFX".
        /// </summary>
        static AudioSource[] sources(string pKind)
        {
            return SoundManager.getInstance().GetComponentsInChildren<AudioSource>(true).Where(s => s.gameObject.name == pKind).ToArray();
        }

        /// <summary>
        /// Runs frames, tapping the loading screen when it asks, until the battle is playing.
        /// </summary>
        static bool playOn()
        {
            return stepUntil(() =>
            {
                if (LoadingScene.instance != null && LoadingScene.instance.btnTapAnyWhere.gameObject.activeSelf)
                {
                    LoadingScene.instance.btnTapAnyWhere.onClick.Invoke();
                }
                return LoadingScene.instance == null && GameManager.instance != null && GameManager.instance.isGameState(GameState.PLAYING);
            });
        }

        static string gems()
        {
            return GameData.getInstance().getCurrencyGroup().getCurrentGem();
        }

        // The shop lists its packs; billing answers unpaid, so every purchase fails and grants nothing.
        [Fact]
        public void shopPurchaseUnpaidGrantsNothing()
        {
            Assert.True(startGame());
            GameManager.instance.getGameScene().gameUI.btnStorePanel.onClick.Invoke();
            step(5);
            StorePanel store = MenuScene.instance.storePanel;
            Assert.True(store.gameObject.activeSelf);
            ShopItemsGroup shop = GameData.getInstance().getShopItemsGroup();
            List<ShopItemCard> cards = store.GetComponentsInChildren<ShopItemCard>(true).Where(c => c.gameObject.activeSelf).ToList();
            Assert.Equal(shop.getGemPacks().Count + shop.getSiloUpgradePacks().Count, cards.Count);
            // Every pack, limited ones included, is registered with the store.
            IStoreController controller = field<IStoreController>(GamePayment.getInstance(), "mStoreController");
            Assert.All(shop.getIAPItems(), pack => Assert.NotNull(controller.products.WithID(pack.iapPackage)));
            Assert.Contains(shop.getIAPItems(), pack => pack is LimitedPackData);
            string gemsBefore = gems();
            int siloBefore = GameData.getInstance().getGamePlayGroup().getSiloLevel();
            foreach (ShopItemCard card in cards)
            {
                field<Button>(card, "mBtnBuy").onClick.Invoke();
                step(2);
            }

            // Paid at the store, but the receipt does not validate: still nothing is granted.
            StoreController.succeedNextPurchaseForTest = true;
            field<Button>(cards[0], "mBtnBuy").onClick.Invoke();
            step(2);
            Assert.False(StoreController.succeedNextPurchaseForTest);
            Assert.False(field<bool>(cards[0], "mProcessing"));

            // The special (limited) pack's and the basic pack's popups.
            MenuScene.instance.showSpecialPackPopup(shop.getLimitedPackById(6));
            step(5);
            field<Button>(MenuScene.instance.specialPackPopup, "mBtnBuy").onClick.Invoke();
            MenuScene.instance.showBasicPackPopup(shop.getShopItemDataById(2));
            step(5);
            field<Button>(MenuScene.instance.basicPackPopup, "mBtnBuyPack").onClick.Invoke();
            step(2);

            Assert.Equal(gemsBefore, gems());
            Assert.Equal(siloBefore, GameData.getInstance().getGamePlayGroup().getSiloLevel());
            Assert.All(shop.getIAPItems(), pack => Assert.Equal(0, pack.buyCount));
            Assert.Equal(0f, GameData.getInstance().getPlayTrackingGroup().totalMoneyInvest);
        }

        // No rewarded ad is ever ready, so the ad offers are switched off and grant nothing.
        [Fact]
        public void rewardedAdNeverReadyGrantsNothing()
        {
            startPlaying();
            Assert.False(AdManager.getInstance().isAdReady());

            // Offline gold: the "x2 by ad" button is off, and pressing it collects nothing.
            CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
            MenuScene.instance.showOfflineGoldPanel(BigNumberAlpha.Create(1000));
            OfflineGoldPopup offline = MenuScene.instance.offlineGoldPopup;
            Assert.True(stepUntil(() => offline.gameObject.activeSelf));
            string goldBefore = currency.getCurrentGold();
            Button x2 = field<Button>(offline, "mBtnX2ByAd");
            Assert.False(x2.enabled);
            x2.onClick.Invoke();
            step(10);
            Assert.Equal(goldBefore, currency.getCurrentGold());
            Assert.True(offline.gameObject.activeSelf);
            Assert.False(GameManager.instance.isGameState(GameState.PAUSING));
            field<Button>(offline, "mBtnConfirm").onClick.Invoke();
            step(10);

            // The courier: its egg never asks for an ad, only a plain confirm is offered.
            GiftsManager gifts = GiftsManager.instance;
            Assert.True(stepUntil(() => field<bool>(gifts, "mActiveCourier"), 2400));
            step(30);
            field<Courier>(gifts, "mCourier").onHit();
            step(5);
            CourierPopup popup = MenuScene.instance.courierPopup;
            Assert.True(popup.gameObject.activeSelf);
            Assert.False(field<GameObject>(popup, "mWatchAdsOption").activeSelf);
            Assert.True(field<GameObject>(popup, "mSimpleOption").activeSelf);
        }

        // The first start plays the opening intro with game time stopped; it ends on its
        // animation, is recorded, and a new world plays its own intro once.
        [Fact]
        public void introPlaysOnceThenGameTimeRuns()
        {
            // A fresh start of the app (the flag is static, as in Unity, and survives scene loads).
            typeof(IntroManager).GetField("mJustStartedGame", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            Assert.True(startGame());
            IntroManager intro = SuperUI.instance.introManager;
            PlayTrackingGroup tracking = GameData.getInstance().getPlayTrackingGroup();
            Assert.True(intro.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(tracking.IsIntroHasPlayed(0, 0));
            Assert.True(stepUntil(() => !intro.gameObject.activeSelf, 300));
            Assert.Equal(1f, Time.timeScale);

            intro.setWorldInfo(new Vector2(1, 1), 0);
            Assert.True(intro.gameObject.activeSelf);
            Assert.True(tracking.IsIntroHasPlayed(1, 0));
            Assert.True(stepUntil(() => !intro.gameObject.activeSelf, 300));
            intro.setWorldInfo(new Vector2(2, 2), 0);
            Assert.True(stepUntil(() => !intro.gameObject.activeSelf, 300));
            intro.setWorldInfo(new Vector2(1, 1), 0);
            Assert.False(intro.gameObject.activeSelf);
        }

        // The settings panel's toggles save the choices, feedback opens a mail to the
        // support address, a gift code without the server reports it and grants nothing, and the
        // cloud backup is off without a signed-in account.
        [Fact]
        public void settingsToggleSaveAndServicesAnswer()
        {
            Assert.True(startGame());
            GameManager.instance.getGameScene().gameUI.btnSettingPanel.onClick.Invoke();
            step(2);
            SettingPanel panel = MenuScene.instance.settingPanel;
            Assert.True(panel.gameObject.activeSelf);

            press(field<ToggleButton>(panel, "mToggleMusic"));
            press(field<ToggleButton>(panel, "mToggleSound"));
            press(field<ToggleButton>(panel, "mToggleNotification"));
            Assert.False(FreeData.enableMusic);
            Assert.False(FreeData.enableSFX);
            Assert.False(FreeData.enableNotification);
            Assert.False(SoundManager.getInstance().isMusicEnable());
            Assert.False(SoundManager.getInstance().isSoundEnable());

            field<Button>(panel, "mBtnFeedback").onClick.Invoke();
            Assert.StartsWith("mailto:" + RServer.EMAIL_TO, Application.lastOpenedURL);

            string gemsBefore = gems();
            field<Button>(panel, "mBtnGiftCode").onClick.Invoke();
            Assert.True(field<SettingPanel.SubPanel>(panel, "mGiftCodePanel").content.gameObject.activeSelf);
            field<InputField>(panel, "mFieldCode").text = "WELCOME";
            field<Button>(panel, "mBtnConfimCode").onClick.Invoke();
            Text message = field<Text>(panel, "mTxtCodeMessage");
            Assert.True(stepUntilAnswered(() => message.text.Length > 0));
            Assert.Equal("Could not connect to server!", message.text);
            Assert.Equal(gemsBefore, gems());

            field<Button>(panel, "mBtnBack").onClick.Invoke();
            field<Button>(panel, "mBtnCloudSave").onClick.Invoke();
            Assert.True(field<SettingPanel.SubPanel>(panel, "mRestorePanel").content.gameObject.activeSelf);
            Assert.False(field<Button>(panel, "mBtnBackUp").enabled);
            Assert.False(field<Button>(panel, "mBtnRestore").enabled);
            field<Button>(panel, "mBtnBackUp").onClick.Invoke();
            step(5);
            Assert.Equal(string.Empty, FreeData.lastBackUp);
        }

        // The battle's music and the effects follow the music and sound settings, also
        // after a restart.
        [Fact]
        public void soundFollowsMusicAndEffectsSettings()
        {
            startPlaying();
            // The effect clip lasts a second, as a real one does (the stand-in's blank clips last 0).
            field<SoundsCollection>(SoundManager.getInstance(), "mSoundCollection").getSound(SoundsCollection.KEY.button_click).length = 1f;
            Assert.True(sources("Music")[0].isPlaying);
            SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
            Assert.Contains(sources("UI_SFX"), s => s.isPlaying);

            MenuScene.instance.showSettingPanel();
            step(2);
            SettingPanel panel = MenuScene.instance.settingPanel;
            press(field<ToggleButton>(panel, "mToggleMusic"));
            Assert.DoesNotContain(sources("Music"), s => s.isPlaying);
            press(field<ToggleButton>(panel, "mToggleSound"));
            step(40);
            SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
            Assert.DoesNotContain(sources("UI_SFX"), s => s.isPlaying);

            press(field<ToggleButton>(panel, "mToggleSound"));
            SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
            Assert.Contains(sources("UI_SFX"), s => s.isPlaying);

            // Restarted with the music off: the battle starts silent.
            EngineLoop.Quit();
            EngineLoop.Reset();
            reopenStore();
            Assert.True(startGame());
            step(30);
            Assert.False(SoundManager.getInstance().isMusicEnable());
            Assert.DoesNotContain(sources("Music"), s => s.isPlaying);
            Assert.True(SoundManager.getInstance().isSoundEnable());
            // Music turned on in the settings plays at once.
            MenuScene.instance.showSettingPanel();
            step(2);
            press(field<ToggleButton>(MenuScene.instance.settingPanel, "mToggleMusic"));
            Assert.Contains(sources("Music"), s => s.isPlaying && s.clip != null);
        }

        // Leaving the game schedules the daily reminder unless notifications are off,
        // coming back clears it; the review prompt records the player's answer; after a reset the
        // like prompt comes 180 s into the game and pays its gems.
        [Fact]
        public void notificationsAndPromptsFollowThePlayer()
        {
            startPlaying();
            // The device's list (static) as a new start has it, whatever a test before left.
            LocalNotification.ClearNotifications();
            // The rest of the day, read on the wall clock just before and after the pause.
            long dayLeftBefore = GameData.getInstance().getPlayTrackingGroup().getRemainSecondsOfDay() * 1000L;
            EngineLoop.Pause(true);
            long dayLeftAfter = GameData.getInstance().getPlayTrackingGroup().getRemainSecondsOfDay() * 1000L;
            var reminder = Assert.Single(LocalNotification.scheduled);
            Assert.Equal(1, reminder.id);
            Assert.InRange(reminder.delayMs, dayLeftAfter, dayLeftBefore);
            Assert.Equal(Lang.get(328), reminder.message);
            EngineLoop.Pause(false);
            Assert.Empty(LocalNotification.scheduled);
            FreeData.enableNotification = false;
            EngineLoop.Pause(true);
            Assert.Empty(LocalNotification.scheduled);
            EngineLoop.Pause(false);

            PlayTrackingGroup tracking = GameData.getInstance().getPlayTrackingGroup();
            MenuScene.instance.showReviewRequestPopup();
            ReviewRequestPopup review = MenuScene.instance.reviewPopup;
            Assert.True(stepUntil(() => review.gameObject.activeSelf));
            step();
            field<Button>(review, "mBtnLater").onClick.Invoke();
            Assert.True(tracking.reviewedLater);
            Assert.False(tracking.ShouldShowReivew());
            review.goToReview();
            Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.lastOpenedURL);
            Assert.True(tracking.ShouldShowReivew());

            GameData.getInstance().getGamePlayGroup().prestige();
            EngineLoop.Quit();
            EngineLoop.Reset();
            reopenStore();
            startPlaying();
            LikeRequestPopup like = MenuScene.instance.likeRequestPopup;
            run(170f, 0.1f);
            Assert.False(like.gameObject.activeSelf);
            run(15f, 0.1f);
            Assert.True(like.gameObject.activeSelf);
            string gemsBefore = gems();
            field<Button>(like, "mBtnConfirm").onClick.Invoke();
            Assert.True(GameData.getInstance().getPlayTrackingGroup().pressedLike);
            Assert.Equal("https://fanpage.example/", Application.lastOpenedURL);
            Assert.Equal(BigNumberAlpha.Create(gemsBefore) + 100, BigNumberAlpha.Create(gems()));
        }

        // Signed in (the editor's test account) with the server up, a gift code pays its
        // reward once, and the settings back the game up to the cloud database and restore it.
        [Fact]
        public void giftCodeAndCloudBackupWithServerUp()
        {
            withServer(pServer =>
            {
                SceneManager.LoadScene("LoadingScene");
                Assert.True(stepUntil(() => Temp.loggedFirebaseData));
                Assert.True(playOn());
                // Logged in to the game's server: the gift code goes with the player's id.
                Assert.True(stepUntilAnswered(() => FreeData.playerId > 0));

                // A gift code: the server's reward, once.
                MenuScene.instance.showSettingPanel();
                step(2);
                SettingPanel panel = MenuScene.instance.settingPanel;
                BigNumberAlpha gemsBefore = BigNumberAlpha.Create(gems());
                field<Button>(panel, "mBtnGiftCode").onClick.Invoke();
                field<InputField>(panel, "mFieldCode").text = "WELCOME";
                field<Button>(panel, "mBtnConfimCode").onClick.Invoke();
                Assert.True(stepUntilAnswered(() => MenuScene.instance.rewardPopup.gameObject.activeSelf));
                Assert.False(panel.gameObject.activeSelf);
                Assert.Equal(gemsBefore + 100, BigNumberAlpha.Create(gems()));
                MenuScene.instance.showSettingPanel();
                step(2);
                field<Button>(panel, "mBtnGiftCode").onClick.Invoke();
                field<InputField>(panel, "mFieldCode").text = "WELCOME";
                field<Button>(panel, "mBtnConfimCode").onClick.Invoke();
                Text message = field<Text>(panel, "mTxtCodeMessage");
                Assert.True(stepUntilAnswered(() => message.text.Length > 0));
                Assert.Equal("Code is not available", message.text);
                Assert.Equal(gemsBefore + 100, BigNumberAlpha.Create(gems()));

                // The backup.
                field<Button>(panel, "mBtnBack").onClick.Invoke();
                field<Button>(panel, "mBtnCloudSave").onClick.Invoke();
                Button backUp = field<Button>(panel, "mBtnBackUp");
                Assert.True(backUp.enabled);
                GameData.getInstance().getCurrencyGroup().addGem(BigNumberAlpha.Create(300));
                string saved = gems();
                backUp.onClick.Invoke();
                Assert.True(stepUntil(() => !backUp.enabled));
                Assert.Equal(JsonUtility.FromJson<RFirebaseDatabase.BaseCompareData>(FreeData.lastBackUp).lastTimeSync, field<Text>(panel, "mTxtSyncTime").text);

                GameData.getInstance().getCurrencyGroup().addGem(BigNumberAlpha.Create(500));
                // Opened again, the cloud panel offers the backup just made.
                field<Button>(panel, "mBtnBack").onClick.Invoke();
                field<Button>(panel, "mBtnCloudSave").onClick.Invoke();
                Assert.True(field<Button>(panel, "mBtnRestore").enabled);
                field<Button>(panel, "mBtnRestore").onClick.Invoke();
                QuestionPopup question = field<QuestionPopup>(SuperUI.instance, "mQuestionPopup");
                Assert.True(stepUntil(() => question.gameObject.activeSelf));
                step();
                field<Button>(question, "mBtnYes").onClick.Invoke();
                // The restore runs in the cloud's answer, off the frame loop: once the popup has
                // closed on the answer, no frame runs until the restore has asked for the reload.
                Assert.True(stepUntil(() => !question.gameObject.activeSelf));
                IList pendingLoads = (IList)typeof(SceneManager).GetField("sPending", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.True(SpinWait.SpinUntil(() => pendingLoads.Count > 0, 10000));
                Assert.True(playOn());
                Assert.Equal(saved, gems());
            });
        }
    }
}
