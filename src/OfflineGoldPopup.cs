/*
 * Offers gold earned while offline. setInfo animates a silo fill gauge and counts the formatted
 * amount up from zero. The player collects it, doubles it through a video ad, or opens the silo
 * store. Collection is raised as a CollectOfflineGoldEvent through the game's event dispatcher.
 * mSelected, cleared on each enable, makes hidePanel route an unchosen close into a normal
 * collection.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;
 
namespace IdleDefense
{
    public class OfflineGoldPopup : BasePanel
    {
        [SerializeField]
        private Text mTxtGoldValue;
        [SerializeField]
        private Button mBtnConfirm;
        [SerializeField]
        private Button mBtnX2ByAd;
        [SerializeField]
        private Button mBtnUpgradeSilo;
        [SerializeField]
        private Text mTxtSiloLevel;
        [SerializeField]
        private Image mImgSiloFillMask;
        private BigNumberAlpha mOfflineGold;
        private bool mSelected;

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            mSelected = false;
        }

        void OnDestroy()
        {
            
        }

        /// <summary>
        /// The silo label shows siloLevel + 1, e.g. stored level 0 displays "1", and the upgrade
        /// button is hidden once the maximum level is reached.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Popup;

            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
            mBtnX2ByAd.onClick.AddListener(btnX2ByAd_Pressed);
            mBtnUpgradeSilo.onClick.AddListener (btnUpgradeSilo_Pressed);

            int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
            if (siloLevel >= GameConstants.getMaxSiloLevel())
            {
                mBtnUpgradeSilo.SetActive(false);
            } else
            {
                mBtnUpgradeSilo.SetActive(true);
            }
            mTxtSiloLevel.text = (siloLevel + 1).ToString ();
        }

        public void setInfo (BigNumberAlpha pValue)
        {
            mOfflineGold = pValue;

            //silo mask fill amount
            GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();
            long offlineSeconds = gamePlayGroup.getOfflineSeconds();
            long maxOfflineSeconds = gamePlayGroup.getMaxOfflineSeconds();
            // The fraction of the silo's capacity used is clamped to [0.2, 1]. Example: 3600 of
            // 14400 seconds → 0.25, so the fill animates from 1 down to 0.75; 600 of 14400 rounds
            // up to 0.2 and ends at 0.8. A max of 0 with a positive offline time gives infinity,
            // which clamps to 1.
            float percent = (float)offlineSeconds * 1f / (float)maxOfflineSeconds * 1.0f;
            if (percent < 0.2f) percent = 0.2f;
            if (percent > 1) percent = 1;

            mImgSiloFillMask.fillAmount = 1.0f;

            LeanTween.value(1f, 1f - percent, 1.0f)
                     .setDelay(0.2f)
                 .setOnUpdate((float val) => {
                     mImgSiloFillMask.fillAmount = val;
                 })
            ;


            mTxtGoldValue.text = string.Empty;

            string stringPart;
            string numberStr;
            // The formatted amount is split into its number and its unit text, so the number can
            // be tweened from 0 while the unit is appended unchanged.
            Utils.SeparateStringAndNum(LogicGeneral.formatUnit(pValue.ToString(), 3), out numberStr, out stringPart);

            float goldNum = float.Parse(numberStr);

            float buffer = goldNum;
            LeanTween.value(0, buffer, 1f)
                .setDelay(0.2f)
                .setOnUpdate((float val)=> {
                    // The tweened value is rounded to 2 places and then printed with one decimal.
                    mTxtGoldValue.text = string.Format("{0:0.0}{1}", System.Math.Round(val, 2), stringPart);
            }).setOnComplete(()=> {
                FXController.Bubble(mTxtGoldValue.transform, 0.2f);
            });

            // The ad button's colour reflects ad readiness only at the moment setInfo runs.
            if (!AdManager.getInstance().isAdReady())
            {
                mBtnX2ByAd.SwitchGreenButtonColor_M(false);
            } else
            {
                mBtnX2ByAd.SwitchGreenButtonColor_M(true);
            }
        }

        /// <summary>
        /// Sets mSelected before a ready ad so that closing the panel does not collect the gold
        /// unless the ad callback does.
        /// </summary>
        private void btnX2ByAd_Pressed()
        {
            var adManager = AdManager.getInstance();
            if (adManager.isAdReady())
            {
                mSelected = true;
                // Inside the callback the stored amount is multiplied by two before being raised
                // with bonusWithAds set, and the panel then hides with mSelected already true.
                adManager.showVideoAd((callback) => {
                    mOfflineGold.Multiply(BigNumberAlpha.Two);
                    mRGame.getEventDispatcher().raise(new CollectOfflineGoldEvent()
                            { 
                                offlineGold = mOfflineGold, 
                                afterSleep = true,
                                bonusWithAds = true
                            });

                    hidePanel();

                    if (RFirebaseManager.analytics != null)
                    {
                        RFirebaseManager.analytics.LogEvent("x2_offline_gold");
                    }
                });
            }
        }

        /// <summary>
        /// mSelected is set before hidePanel so hidePanel goes straight to the base close instead
        /// of calling back into this method; the event is raised after hiding.
        /// </summary>
        private void btnConfirm_Pressed()
        {
            mSelected = true;
            hidePanel();
            mRGame.getEventDispatcher().raise(new CollectOfflineGoldEvent() { 
                offlineGold = mOfflineGold, 
                afterSleep = true,
                bonusWithAds = false
            });
        }

        private void btnUpgradeSilo_Pressed()
        {
            // Opens the store on the silo tab; onSiloUpgraded refreshes the popup's silo level and
            // button afterwards.
            MenuScene.instance.storePanel.setTargetStore((int)StoreType.STORE_TYPE_SILO);
            MenuScene.instance.showStorePanel();
        }

        public void onSiloUpgraded()
        {
            int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
            if (siloLevel >= GameConstants.getMaxSiloLevel())
            {
                mBtnUpgradeSilo.SetActive(false);
            } else
            {
                mBtnUpgradeSilo.SetActive(true);
            }
            mTxtSiloLevel.text = (siloLevel + 1).ToString();
        }

        /// <summary>
        /// An unchosen close runs btnConfirm_Pressed, which sets mSelected and calls hidePanel
        /// again, so base.hidePanel runs once and the gold is collected at normal value.
        /// </summary>
        public override void hidePanel()
        {
            if (!mSelected) {
                btnConfirm_Pressed();
                return;//either button click or android button fire this function
            }
            base.hidePanel();
        }
    }
}
