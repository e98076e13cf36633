/*
 * Runs the settings dialog, which hosts several SubPanels (options, languages, credits, gift code
 * and cloud restore) inside one resizable frame. A stack of open sub-panels decides which content
 * is visible, the title, the frame size and whether the back button shows. showPanel pushes the
 * options page, and OnEnable hides every page and empties the stack first. The option toggles
 * write to FreeData and SoundManager. The gift code page submits the code to the server and turns
 * the reply into rewards. The restore page backs up or restores save data through the Firebase
 * wrappers; the listeners for all of this are attached in initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using ralderix;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using SimpleJSON;

#pragma warning disable 0414
namespace IdleDefense
{
	public class SettingPanel : BasePanel
	{
		#region inspector
		[SerializeField] Button mBtnClose2;
		[SerializeField] Button mBtnBack;
		[SerializeField] Text mTxtTitle;
		[SerializeField] RectTransform mainPanel;

		[Header("*Options")]
		[SerializeField] SubPanel mOptionsPanel;
		[SerializeField] ToggleButton mToggleMusic;
		[SerializeField] ToggleButton mToggleSound;
		[SerializeField] ToggleButton mToggleNotification;
		[SerializeField] Button mBtnCloudSave;
		[SerializeField] Button mBtnLanguage;
		[SerializeField] Button mBtnAchievement;
		[SerializeField] Button mBtnLeaderboard;
		[SerializeField] Button mBtnFacebook;
		[SerializeField] Button mBtnCommunity;
		[SerializeField] Button mBtnGiftCode;
		[SerializeField] Button mBtnCredit;
		[SerializeField] Button mBtnFeedback;

		[Header("* Languages")]
		[SerializeField] SubPanel mLanguagesPanel;

		[Header("* Gift Codes")]
		[SerializeField] SubPanel mGiftCodePanel;

		[SerializeField] Button mBtnConfimCode;
		[SerializeField] InputField mFieldCode;
		[SerializeField] Text mTxtCodeMessage;
		[SerializeField] Button mBtnPasteCode;

		[Header("* Credit Panel")]
		[SerializeField] SubPanel mCreditPanel;

		[SerializeField] GameObject mDebugMenu;
		[Header("* Restore Data Panel")]
		[SerializeField] SubPanel mRestorePanel;
		[SerializeField] Text mTxtPlayerName;
		[SerializeField] Text mTxtSyncTime;
		[SerializeField] Text mTxtHighestStage;
		[SerializeField] Text mTxtCurrentStage;
		[SerializeField] Text mTxtResetTime;
		[SerializeField] Button mBtnRestore;
		[SerializeField] Button mBtnBackUp;

		/// <summary>
		/// A navigation stack of open sub-panels; only the top one has its content active, and it
		/// supplies the title and the frame size.
		/// </summary>
		Stack<SubPanel> mCurrentPanels = new Stack<SubPanel>();

		#endregion

		#region Life Circle
		protected void Start()
		{
            mBtnClose2.onClick.AddListener(this.hidePanel);
			// The language and community buttons are greyed out and made non-interactive at start,
			// although initialize still attaches their click listeners.
			enableButton(mBtnLanguage, false);
			enableButton(mBtnCommunity, false);
		}

		protected override void OnEnable()
		{
			// Every enable hides all page contents and empties the stack, so showPanel can push
			// the options page onto an empty stack.
			mOptionsPanel.content.SetActive(false);
			mLanguagesPanel.content.SetActive(false);
			mCreditPanel.content.SetActive(false);
			mGiftCodePanel.content.SetActive(false);
			mRestorePanel.content.SetActive(false);

			mTxtCodeMessage.text = string.Empty;

			while (mCurrentPanels.Count > 0) {
				PopPanel();
			}

			base.OnEnable();
		}

		protected override void OnDisable()
		{
            base.OnDisable();
        }

        void OnDestroy()
        {

        }

        #endregion

        #region Interface
        public override void initialize()
        {
            base.initialize();

            mType = PanelType.Panel;

            // The toggles are seeded from FreeData before their change handlers are subscribed
            // just below.
            mToggleMusic.setUp(FreeData.enableMusic);
            mToggleSound.setUp(FreeData.enableSFX);
            mToggleNotification.setUp(FreeData.enableNotification);

            mToggleMusic.onValueChanged += onMusicValueChanged;
            mToggleSound.onValueChanged += onSoundValueChanged;
            mToggleNotification.onValueChanged += onNotificationValueChanged;

            mBtnLanguage.onClick.AddListener(btnLanguage_Pressed);
            mBtnAchievement.onClick.AddListener(btnAchievement_Pressed);
            mBtnLeaderboard.onClick.AddListener(btnLeaderboard_Pressed);
            mBtnFacebook.onClick.AddListener(btnFacebook_Pressed);
            mBtnCommunity.onClick.AddListener(btnCommunity_Pressed);

            mBtnGiftCode.onClick.AddListener(btnGiftCode_Pressed);
            mBtnCredit.onClick.AddListener(btnCredit_Pressed);
            mBtnFeedback.onClick.AddListener(btnFeedback_Pressed);

            mBtnPasteCode.onClick.AddListener(btnPasteCode_Pressed);
            mBtnCloudSave.onClick.AddListener(btnCloudSave_Pressed);

            mBtnConfimCode.onClick.AddListener(BtnConfimCode_Pressed);
            // Each typed character hides the previous gift code result message through
            // onValidateCode.
            mFieldCode.onValidateInput += onValidateCode;
            mTxtCodeMessage.enabled = false;

            mBtnRestore.onClick.AddListener(btnRestorePanel_Pressed);
            mBtnBackUp.onClick.AddListener(btnBackUp_Pressed);
            mBtnBack.onClick.AddListener(btnBack_Pressed);
        }

        public override void hidePanel()
        {
            // Calls onDidHide directly rather than going through base.hidePanel.
            onDidHide();
        }

        protected override void showPanel()
        {
            base.showPanel();
            // Showing always lands on the options page; PushPanel ignores the push if options is
            // already on top.
            PushPanel(mOptionsPanel);
        }
        #endregion

        #region implement
        void PushPanel(SubPanel pPanel)
        {
            // Pushing the page that is already on top does nothing, so repeated presses do not
            // stack duplicates.
            if (mCurrentPanels.Count > 0 && pPanel == mCurrentPanels.Peek()) {
                return;
            }

            if (mCurrentPanels.Count > 0) {
                SubPanel current = mCurrentPanels.Peek();
                current.content.SetActive(false);
            }

            // Example: with options open, pushing the gift code page hides options, resizes the
            // frame to the gift code panelSize, sets its title and shows Back because the stack
            // now holds two entries.
            mainPanel.sizeDelta = pPanel.panelSize;
            mCurrentPanels.Push(pPanel);
            SubPanel newSubPanel = mCurrentPanels.Peek();
            newSubPanel.content.SetActive(true);
            mTxtTitle.text = newSubPanel.title;

            if (mCurrentPanels.Count > 1) {
                mBtnBack.SetActive(true);
            } else {
                mBtnBack.SetActive(false);
            }
        }

        void PopPanel()
        {
            // Popping an empty stack is harmless; the newly exposed top page, if any, gets its
            // content, title and frame size back.
            if (mCurrentPanels.Count > 0) {
                SubPanel pop = mCurrentPanels.Pop();
                pop.content.SetActive(false);
            }

            if (mCurrentPanels.Count > 0) {
                SubPanel panel = mCurrentPanels.Peek();
                panel.content.SetActive(true);
                mTxtTitle.text = panel.title;
                mainPanel.sizeDelta = panel.panelSize;
            }

            // Back stays visible only while more than one page is stacked, so the root page cannot
            // be popped from the UI.
            if (mCurrentPanels.Count > 1) {
                mBtnBack.SetActive(true);
            } else {
                mBtnBack.SetActive(false);
            }
        }

        void enableButton(Button pButton, bool pValue)
        {
            // Adds a CanvasGroup on first use so the button can be dimmed; a disabled button is
            // drawn at 65% alpha and ignores input.
            CanvasGroup mCanvasGroup = pButton.GetComponent<CanvasGroup>();
            if (mCanvasGroup == null) {
                mCanvasGroup = pButton.gameObject.AddComponent<CanvasGroup>();
            }

            if (pValue == false) {
                mCanvasGroup.alpha = .65f;
                mCanvasGroup.interactable = false;
            } else {
                mCanvasGroup.alpha = 1;
                mCanvasGroup.interactable = true;
            }
        }

        void onMusicValueChanged(bool pValue)
        {
            // Stores the choice in FreeData and applies it at once through SoundManager.
            FreeData.enableMusic = pValue;
            SoundManager.getInstance().setMusicEnable(pValue);
        }

        void onSoundValueChanged(bool pValue)
        {
            FreeData.enableSFX = pValue;
            SoundManager.getInstance().setSoundEnable(pValue);
        }

        void onNotificationValueChanged(bool pValue)
        {
            FreeData.enableNotification = pValue;
        }

        void btnCommunity_Pressed()
        {
            Application.OpenURL("https://community.example/page/");
        }

        void btnFacebook_Pressed()
        {
            Application.OpenURL("https://community.example/page/");
        }

        void btnLeaderboard_Pressed()
        {
			GPlayManager gp = GPlayManager.getInstance();
			if (gp != null)
			{
				// The leaderboard is requested inside the sign-in callback, once the sign-in
				// attempt has finished.
				gp.signIn(true, (bool successed) =>
			 	{
					gp.showLeaderboard("LEADERBOARD_ID_PLACEHOLDER");	 
				});
			}
        }

        void btnAchievement_Pressed()
        {
			GPlayManager gp = GPlayManager.getInstance();
			if (gp != null)
			{
				gp.signIn(true, (bool successed) =>
					{
						gp.showAchievement();	 
					});
			}
        }

        void btnLanguage_Pressed()
        {
            PushPanel(mLanguagesPanel);
        }

        void btnBack_Pressed()
        {
            PopPanel();
        }

        void btnCredit_Pressed()
        {
            PushPanel(mCreditPanel);
        }

        void btnFeedback_Pressed()
        {
            // Opens the default mail app with two empty text arguments and the recipient and CC
            // address configured in RServer.
            EmailUtil.sendEmailByDefaultApp(string.Empty, string.Empty, RServer.EMAIL_TO, new string[] { RServer.EMAIL_CC_TO });
        }

        void btnGiftCode_Pressed()
        {
            PushPanel(mGiftCodePanel);
        }

        char onValidateCode(string text, int charIndex, char addedChar)
        {
            mTxtCodeMessage.enabled = false;
            // The typed character is always accepted unchanged; this hook only clears the result
            // message.
            return addedChar;
        }

        void BtnConfimCode_Pressed()
        {
            useCode();
        }

        void useCode()
        {
            // The processing overlay stays up until the server callback hides it again.
            SuperUI.instance.showProcessingLayer(true);
            // Sends the trimmed code and the player id as parallel key and value arrays through
            // RServer's logged-in request.
            RServer.submitRequestWithLogin(
                RServer.URL_USE_GIFT_CODE,
                new string[] {
                        "giftCode",
                        "playerId",

                },
                new string[]{

                    mFieldCode.text.Trim(),
                    FreeData.playerId.ToString()

                }, e =>
                {
                    SuperUI.instance.showProcessingLayer(false);
                    if (e.sendSuccess)
                    {
                        //parse data to know the result
                        try
                        {
                            JSONNode giftCodeResult = JSON.Parse(e.data);
                            // Any reply whose first element has a result other than "error" counts
                            // as success, and the reward type, id and amount are read as integers
                            // from that same element.
                            bool usedServerCondition = giftCodeResult[0]["result"] != "error";

                            if (usedServerCondition)
                            {
                                int type = giftCodeResult[0]["reward_type"];
                                int id = giftCodeResult[0]["reward_id"];
                                int amount = giftCodeResult[0]["reward_amount"];
								                              
								//Collect rewards into the game
								LogicGeneral.collectRewardsFixedFX(type, amount, id);

                                //Close this option panel to show the result popup
                                hidePanel();

								// The reward popup shows the same type, id and amount that were
								// just collected.
								MenuScene.instance.showRewardPopup(type, id, amount);
                            }
                            else
                            {
                                mTxtCodeMessage.enabled = true;
                                mTxtCodeMessage.color = Color.red;
								mTxtCodeMessage.text = "Code is not available";
                            }

                        }
                        catch (System.Exception ex)
                        {
                            mTxtCodeMessage.enabled = true;
                            mTxtCodeMessage.color = Color.red;
                            mTxtCodeMessage.text = "Something went wrong, let's try again later!";
                            Debug.LogError(ex.ToString() + "\n" + e.data);
                        }
                    }
                    else
                    {//Error on connection !
                        mTxtCodeMessage.enabled = true;
                        mTxtCodeMessage.color = Color.red;
                        mTxtCodeMessage.text = "Could not connect to server!";
                    }
                    // The input field is cleared on every outcome, whether the code succeeded or
                    // failed.
                    mFieldCode.text = string.Empty;
                }
            );
        }

        void btnPasteCode_Pressed()
        {
            string codeCopied = UniClipboard.GetText();
            // An empty clipboard leaves the current input untouched.
            if (!string.IsNullOrEmpty(codeCopied))
            {
                mFieldCode.text = codeCopied;
            }
        }

        void btnCloudSave_Pressed()
        {
            PushPanel(mRestorePanel);

            refreshBackUpInfo();

            // Button highlights need both a database instance and a Firebase login; otherwise both
            // buttons are shown without highlight.
            if (RFirebaseManager.database != null && Temp.loggedFirebaseData)
            {
                // If the stored backup record parses to null, no backup exists yet and restore
                // stays unhighlighted.
                RFirebaseDatabase.BaseCompareData backUpData = JsonUtility.FromJson<RFirebaseDatabase.BaseCompareData>(FreeData.lastBackUp);
                if (backUpData == null)
                {//initial state
                    mBtnRestore.SwitchGreenButtonColor_B(false);
                }
                else
                {
                    mBtnRestore.SwitchGreenButtonColor_B(true);
                }

                GameData gameData = GameData.getInstance();
                // Gathers the local highest stage, reset count, money invested and current stage;
                // the current stage is derived from the current wave.
                int highestStage = gameData.getGamePlayGroup().getHighestStage();
                int resetTimes = gameData.getGamePlayGroup().getResetTimes();
                float iceShardSpent = gameData.getPlayTrackingGroup().totalMoneyInvest;
                int currStage = LogicGeneral.calcStage(gameData.getGamePlayGroup().getCurrentWave());
                
                // Backup is highlighted when the database's comparison of these local values
                // against the server copy returns true.
                bool shouldBackUp = RFirebaseManager.database.CompareDataLcToSv(highestStage, iceShardSpent, resetTimes, currStage);
                mBtnBackUp.SwitchGreenButtonColor_B(shouldBackUp);
            }
            else
            {
                mBtnRestore.SwitchGreenButtonColor_B(false);
                mBtnBackUp.SwitchGreenButtonColor_B(false);
            }


        }

        void refreshBackUpInfo()
        {
            // Fills the restore page from the last backup record kept in FreeData, or with
            // placeholder text when there is none.
            RFirebaseDatabase.BaseCompareData backUpData = JsonUtility.FromJson<RFirebaseDatabase.BaseCompareData>(FreeData.lastBackUp);
            if (backUpData != null)
            {
                mTxtSyncTime.text = backUpData.lastTimeSync;
                mTxtResetTime.text = string.Format("Reset Time: {0}", backUpData.resetTime);
                mTxtHighestStage.text = string.Format("Highest Stage: {0}", backUpData.highestStage);
                mTxtCurrentStage.text = string.Format("Current Stage: {0}", backUpData.currentStage);
                mTxtPlayerName.text = Temp.loggedPlayServiceUserName;
            }
            else
            {//initial state
                mTxtSyncTime.text = "--/--/-- --:--:--";
                mTxtResetTime.text = string.Format("Reset Time: {0}", "NA");
                mTxtHighestStage.text = string.Format("Highest Stage: {0}", "NA");
                mTxtCurrentStage.text = string.Format("Current Stage: {0}", "NA");
                mTxtPlayerName.text = "NA";
            }
        }

		/// <summary>
		/// Guards against overlapping backups; it is set before the save starts and cleared in the
		/// save callback whether or not the save succeeded.
		/// </summary>
		bool mBackingUp = false;
		void btnBackUp_Pressed()
		{
			// A backup request is ignored without a Firebase login or while another backup is
			// still running.
			if (Temp.loggedFirebaseData == false) {
				return;
			}

			if (mBackingUp) {
				return;
			}
			mBackingUp = true;
			SuperUI.instance.showProcessingLayer(true);
            RFirebaseManager.instance.saveGameData(delegate (bool result)
			{
				SuperUI.instance.showProcessingLayer(false);
				if (result) {
					refreshBackUpInfo();
					// On success the labels are refreshed from the new backup record and the
					// backup button loses its highlight.
					mBtnBackUp.SwitchGreenButtonColor_B(false);
				}
                mBackingUp = false;
            });

            // CustomWait is given a time of 15, a break condition that becomes true once the save
            // callback clears mBackingUp, and an onDone that hides the processing overlay, so the
            // overlay has a second path to being hidden.
            CustomWait wait = new CustomWait();
            wait.breakCondition = delegate () {
                return mBackingUp == false;
            };

            wait.onBreak = delegate ()
            {
                //NOTHING
            };
            wait.onDone = delegate ()
            {
                SuperUI.instance.showProcessingLayer(false);
            };
            wait.time = 15;
            wait.Run();
		}

        void btnRestorePanel_Pressed()
        {
            if (Temp.loggedFirebaseData == false)
            {
                return;
            }
            // The restore runs only after the player confirms the question popup.
            SuperUI.instance.showQuestionPopup(Lang.get(358), Lang.get(359), delegate ()
            {
                SuperUI.instance.showProcessingLayer(true);

                RFirebaseManager.database.getBackUpData().getGameData(delegate (string loadData)
                {
                    Debug.Log("Restoring data");
                    SuperUI.instance.showProcessingLayer(false);
                    // An empty download changes nothing. Otherwise the downloaded text replaces
                    // the local save through the OneKeyDataSaver and is reloaded into GameData,
                    // then LoadingScene is opened.
                    if (string.IsNullOrEmpty(loadData) == false)
                    {
                        GameData gameData = GameData.getInstance();
                        OneKeyDataSaver saver = gameData.getDataSaver() as OneKeyDataSaver;
                        string prevData = saver.getFullDataContent();

                        if (!string.IsNullOrEmpty(loadData))
                        {
                            gameData = GameData.getInstance();
                            saver.saveTextContent(loadData);
                            saver.loadTextContent();

                            gameData.load();
                            gameData.postLoad();
                            SceneManager.LoadScene("LoadingScene");
                        }
                    }
                });
            }, "YES", null, "NO", false, 900f, 600f);
        }

        /// <summary>
        /// Sets the frame size from the first sub-panel whose content is active, checked in a fixed
        /// order; if none is active, the size is left unchanged.
        /// </summary>
        public void autoResize()
        {
            if (mOptionsPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mOptionsPanel.panelSize;
            }
            else if (mLanguagesPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mLanguagesPanel.panelSize;
            }
            else if (mCreditPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mCreditPanel.panelSize;
            }
            else if (mGiftCodePanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mGiftCodePanel.panelSize;
            }
            else if (mRestorePanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mRestorePanel.panelSize;
            }
        }

        public void showGiftCodePanel()
        {
            PushPanel(mGiftCodePanel);
        }

        public void showCreditPanel()
        {
            PushPanel(mCreditPanel);
        }

        public void showOptionPanel()
        {
            PushPanel(mOptionsPanel);
        }
        #endregion

        #region subclass
        /// <summary>
        /// One page of the dialog: its content root, the title shown while it is on top, and the
        /// frame size it needs, which defaults to 1400 by 960.
        /// </summary>
        [System.Serializable]
        public class SubPanel
        {
            public RectTransform content;
            public string title;
            public Vector2 panelSize = new Vector2(1400, 960);
        }
        #endregion
    }
}
