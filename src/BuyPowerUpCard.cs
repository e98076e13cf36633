/*
 * Shows one power-up in the store and runs its buy-or-use button. setData fills the static text
 * and icon and sets mInitialzed. OnEnable then subscribes to the power-up's onInfoChanged and the
 * game's GemChangeEvent, and both lead back to the same redraw: with stock, the card shows the
 * count and "USE"; without stock, it shows the gem price and tints the button by whether the
 * player can pay. Type 3 (offline gold) keeps its computed amount in mGold, which feeds the
 * description, the purchase and the FX text. playFX replaces the effect stored on the shared
 * StorePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BuyPowerUpCard : MonoBehaviour
    {
        #region Internal
            #region Fields
                [SpaceAttribute(5)]
                [SerializeField]
                private Image mImgItemIcon;
                [SerializeField]
                private Text mTxtDescription;
                [SerializeField]
                private Text mTxtPrice;
                [SerializeField]
                private Text mTxtQuantity;
                [SerializeField]
                private Text mTxtName;
                [SerializeField]
                private Button mBtnBuy;
                [SerializeField]
                private Image mImgCurrencyIcon;
                
                private PowerUpData mPowerUpData;
                /// <summary>
                /// Guards updateInfo and updateGoldValue, since OnEnable can run before setData has
                /// supplied the data.
                /// </summary>
                private bool mInitialzed;
                private StorePanel mStorePanel;
                /// <summary>
                /// Holds the offline-gold amount for type 3 only. setData resets it to null, and
                /// updateGoldValue recomputes it in OnEnable and after a stocked use.
                /// </summary>
                private ralderix.BigNumberAlpha mGold;
                private int mIndex;
            #endregion

        #endregion

        #region Methods
            #region Getters & Setters
                /// <summary>
                /// Looks up the singleton on every access rather than caching it, so each null
                /// check sees the current instance.
                /// </summary>
                private ralderix.RGame mRGame
                {
                    get
                    {
                        return ralderix.RGame.getInstance();
                    }
                }
            #endregion

            #region Other
                /// <summary>
                /// Must be called before the card is enabled for the subscriptions in OnEnable to
                /// attach. Each call replaces the click listener, so calling it twice on one card
                /// still runs btnBuy_Pressed once per press.
                /// </summary>
                public void setData(PowerUpData pPowerUpData, StorePanel pStorePanel, int pIndex)
                {
                    mPowerUpData = pPowerUpData;
                    mStorePanel = pStorePanel;
                    mIndex = pIndex;
                    mBtnBuy.onClick.RemoveListener(btnBuy_Pressed);
                    mBtnBuy.onClick.AddListener(btnBuy_Pressed);

                    mImgItemIcon.sprite = mPowerUpData.getIcon();
                    mGold = null;
                    mTxtDescription.text = mPowerUpData.getDescription();
                    
                    // Looks up the localized name only for a positive id. An id of 0, or a lookup
                    // that returns empty, falls back to the default name, so id 0 always shows
                    // getDefaultName().
                    string nameLangKey = mPowerUpData.getIdName() > 0
                        ? Lang.get(mPowerUpData.getIdName())
                        : string.Empty;
                    
                    if (string.IsNullOrEmpty(nameLangKey))
                    {
                        mTxtName.text = mPowerUpData.getDefaultName();
                    }
                    else
                    {
                        mTxtName.text = nameLangKey;
                    }

                    mInitialzed = true;
                }
            #endregion
            #region API Methods

            #endregion
            #region Standard Unity Methods
                /// <summary>
                /// The gold value is recomputed here as well as the stock and price, so the
                /// offline-gold amount is fresh each time the card is shown.
                /// </summary>
                void OnEnable()
                {
                    // If setData has not run yet, mPowerUpData is null and no onInfoChanged
                    // subscription is made; the two update calls below also return early in that
                    // case.
                    if (mPowerUpData != null)
                    {
                        mPowerUpData.onInfoChanged += onInfoChanged;
                    }

                    if (mRGame != null)
                    {
                        mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
                    }

                    updateInfo();
                    updateGoldValue();
                }

                /// <summary>
                /// Mirrors the subscriptions made in OnEnable, so a hidden card stops reacting to
                /// info and gem changes.
                /// </summary>
                void OnDisable()
                {
                    if (mPowerUpData != null)
                    {
                        mPowerUpData.onInfoChanged -= onInfoChanged;
                    }

                    if (mRGame != null)
                    {
                        mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
                    }
                }

                /// <summary>
                /// Repeats the gem-listener removal for a card destroyed without going through
                /// OnDisable's path.
                /// </summary>
                void OnDestroy()
                {
                    if (mRGame != null)
                    {
                        mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
                    }
                }
            #endregion

            #region Custom Methods
                #region Update logic
                    /// <summary>
                    /// checkQuantity always writes the quantity and price text. checkPrice runs
                    /// only when there is no stock, because a stocked card keeps its green "USE"
                    /// state regardless of the gem balance.
                    /// </summary>
                    private void updateInfo()
                    {
                        if (!mInitialzed)
                        {
                            return;
                        }

                        bool hasEnoughQty = checkQuantity();
                        if (!hasEnoughQty)
                        {
                            checkPrice();
                        }
                    }

                    private void updateGoldValue()
                    {
                        if (!mInitialzed)
                        {
                            return;
                        }
                
                        // Only type 3 derives a gold amount. For the other types mGold stays as it
                        // was and the description keeps the text set in setData.
                        if (mPowerUpData.getType() == 3)
                        {
                            // Counts 15-minute (900-second) intervals in the power-up's duration.
                            // For example, 3600 seconds gives 4 intervals, and the gold is the
                            // per-15-minute offline gold times 4.
                            long intervalAmount = Mathf.CeilToInt((mPowerUpData.getSecondsDuration() / (15 * 60)));
                            // Reads the rate from MenuScene.instance.storePanel, not from the
                            // panel passed to setData.
                            mGold = MenuScene.instance.storePanel.offlineGold15m * intervalAmount;

                            // Replaces the description from setData with the formatted gold
                            // amount.
                            mTxtDescription.text = mGold.GetKKKString();
                        }
                    }
                
                    /// <summary>
                    /// Returns true only for stock above zero, and callers use that result to
                    /// decide whether price tinting applies. For example, stock 3 shows "x3" and
                    /// "USE" and hides the currency icon. Stock 0 clears the count, shows the gem
                    /// price and shows the icon, but leaves the button color to checkPrice.
                    /// </summary>
                    private bool checkQuantity()
                    {
                        int quantity = mPowerUpData.getQuantityInStock();
                  
                        if (quantity > 0)
                        {
                            mTxtQuantity.text = string.Format("x{0}", quantity);
                            mTxtPrice.text = "USE";
                            mImgCurrencyIcon.gameObject.SetActive(false);
                            
                            mBtnBuy.SwitchGreenButtonColor_M(true);
                        }
                        else
                        {
                            mTxtQuantity.text = string.Empty;
                            mTxtPrice.setText(mPowerUpData.getGemPrice().ToString());
                            
                            mImgCurrencyIcon.gameObject.SetActive(true);
                        }
                
                        return quantity > 0;
                    }

                    private void checkPrice()
                    {
                        CurrencyGroup aCurrencyGroup = GameData.getInstance().getCurrencyGroup();
                        // The integer gem price is wrapped in a BigNumberAlpha to compare against
                        // the balance. An affordable price gets the active purple button;
                        // otherwise purple is switched off.
                        if (aCurrencyGroup.canPayGem(ralderix.BigNumberAlpha.Create(mPowerUpData.getGemPrice())))
                        {
                            mBtnBuy.SwitchPurpleButtonColor_M(true);
                        }
                        else
                        {
                            mBtnBuy.SwitchPurpleButtonColor_M(false);
                        }
                    }
                #endregion

                #region Button actions
                    private void btnBuy_Pressed()
                    {
                        // A quantity of zero buys with gems and one above zero consumes stock. A
                        // negative quantity matches neither branch, so the press does nothing.
                        int quantity = mPowerUpData.getQuantityInStock();
                        
                        if (quantity == 0)
                        {
                            CurrencyGroup aCurrencyGroup = GameData.getInstance().getCurrencyGroup();
                            // Nothing is applied, logged or played unless payGem succeeds. This
                            // branch does not call updateInfo itself, so the card redraws through
                            // onInfoChanged or onGemChanged when those fire.
                            if (aCurrencyGroup.payGem(ralderix.BigNumberAlpha.Create(mPowerUpData.getGemPrice())))
                            {
                                if (RFirebaseManager.analytics != null)
                                {
                                    RFirebaseManager.analytics.LogEvent("buy_power_up", 
                                        new Firebase.Analytics.Parameter("power_up_name", mPowerUpData.getDefaultName()));
                                }

                                switch(mPowerUpData.getType())
                                {
                                    case 1:
                                        // The gem-bought branch passes 0 as the first argument to
                                        // use and useOfflineGold, where the stocked branch passes
                                        // 1.
                                        mPowerUpData.use(0, null);   
                                        if (RFirebaseManager.analytics != null)
                                        {
                                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_auto_skill", "total_gem", mPowerUpData.getGemPrice());
                                        }
                                        break;
                                    case 2:
                                        mPowerUpData.use(0, null);   
                                        if (RFirebaseManager.analytics != null)
                                        {
                                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_boost_dmg", "total_gem", mPowerUpData.getGemPrice());
                                        }
                                        break;
                                    case 3:
                                        // Passes the amount last computed by updateGoldValue.
                                        mPowerUpData.useOfflineGold(0, mGold);   
                                        if (RFirebaseManager.analytics != null)
                                        {
                                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_gold", "total_gem", mPowerUpData.getGemPrice());
                                        }
                                        break;
                                    case 0:
                                        mPowerUpData.use(0, null);   
                                        if (RFirebaseManager.analytics != null)
                                        {
                                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_speed_up", "total_gem", mPowerUpData.getGemPrice());
                                        }
                                        break;
                                    case 4:
                                        mPowerUpData.use(0, null);   
                                        if (RFirebaseManager.analytics != null)
                                        {
                                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_x2_gold", "total_gem", mPowerUpData.getGemPrice());
                                        }
                                        break;
                                }
                                playFX(mPowerUpData.getType() == 3);
                            }
                        }
                        else if (quantity > 0)
                        {
                            if (mPowerUpData.getType() != 3)
                            {
                                mPowerUpData.use(1, null);
                                playFX(false);
                            }
                            else
                            {
                                // Uses the current mGold, then recomputes it before playFX, so the
                                // effect text shows the recomputed amount.
                                mPowerUpData.useOfflineGold(1, mGold);
                                updateGoldValue();
                                playFX(true);
                            }

                            // Redraws the count, and the "USE" or price state, after one unit of
                            // stock is consumed.
                            updateInfo();
                        }
                    }
                #endregion

                #region FXs
                    private void playFX(bool isGold)
                    {
                        SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
                        // The StorePanel holds a single effect shared by all its cards. The
                        // previous one is cleared and disabled first, so a new press from any card
                        // stops the last effect before starting its own.
                        if (mStorePanel.customFX != null)
                        {
                            mStorePanel.customFX.clear();
                            mStorePanel.customFX.enabled=false;
                        }
                        		
                        		
                        if (isGold)
                        {
                            // Stores the returned particle on the panel so the next playFX call
                            // can stop it. The gold variant labels the effect with mGold's
                            // formatted value.
                            mStorePanel.customFX = CanvasFX.playGoldMinimalFX(mImgItemIcon.transform.position, mGold.GetKKKString());
                        }
                        else
                        {
                            mStorePanel.customFX = CanvasFX.playStarMinimalFX(mImgItemIcon.transform.position);
                        }
                    }
                #endregion

                #region Listeners
                    private void onInfoChanged()
                    {
                        updateInfo();
                    }

                    /// <summary>
                    /// Re-evaluates stock and affordability when the gem balance changes, so the
                    /// price tint follows the balance while the card is enabled.
                    /// </summary>
                    private void onGemChanged(GemChangeEvent e)
                    {
                        bool hasEnoughQty = checkQuantity();
                        
                        if (!hasEnoughQty)
                        {
                            checkPrice();
                        }
                    }
                #endregion
            
            #endregion

        #endregion

        #region Mediators

            /// <summary>
            /// Gives other code in the assembly the power-up shown by this card and its button.
            /// </summary>
            internal PowerUpData getData()
            {
                return mPowerUpData;
            }
            
            internal Button getBuyButton()
            {
                return mBtnBuy;
            }

        #endregion
    }
}
