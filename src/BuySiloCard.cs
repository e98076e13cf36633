/*
 * Shows one silo purchase option as its level, a price string and a "PIGGY" name. Pressing the
 * button asks the gameplay data for a silo upgrade only while the player owns no silo. setData
 * stores the values, sets the button green and draws the card; the press path redraws it from the
 * same stored fields.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BuySiloCard : MonoBehaviour
    {
        #region Internal
            #region Fields
                [SerializeField]
                private Button mbtnBuy;
                [SerializeField]
                private Image mImgIcon;
                [SerializeField]
                private Text mTxtPrice;
                [SerializeField]
                private Text mTxtSiloValue;
                [SerializeField]
                private Text mTxtName;

                private int mSiloLevel;
                /// <summary>
                /// Kept only for display. It is joined directly to the symbol, so 4.99 with "$"
                /// shows "4.99$".
                /// </summary>
                private float mPrice;
                private string mSymbol;
            #endregion

        #endregion

        #region Methods
            #region Getters & Setters

            #endregion

            #region Other
                /// <summary>
                /// Each call replaces the click listener, so calling it twice on one card still runs
                /// btnBuy_Pressed once per press.
                /// </summary>
                public void setData(int pSiloLevel, float pPrice, string pCurrencySymbol)
                {
                    mbtnBuy.onClick.RemoveListener(btnBuy_Pressed);
                    mbtnBuy.onClick.AddListener(btnBuy_Pressed);
                    
                    mSiloLevel = pSiloLevel;
                    mPrice = pPrice;
                    mSymbol = pCurrencySymbol;
                    
                    
                    mbtnBuy.SwitchGreenButtonColor_M(true);
                    
                    updateInfo();
                }
            #endregion

            #region Custom Methods
                /// <summary>
                /// Draws only from the stored fields, so it shows the same text until setData is
                /// called again. For example, level 2 shows "2" and "PIGGY 2".
                /// </summary>
                private void updateInfo()
                {
                    mTxtSiloValue.text = mSiloLevel.ToString();
                    mTxtPrice.text = mPrice + mSymbol;

                    mTxtName.text = "PIGGY " + mSiloLevel;
                }

                #region Button Actions
                    private void btnBuy_Pressed()
                    {
                        Debug.Log("Buy silo level: "+ mSiloLevel);
                        
                        GamePlayGroup aGameplayGroup = GameData.getInstance().getGamePlayGroup();
                        // A silo level of 0 or below counts as no silo. Only then is upgradeSilo
                        // called, so presses after the first purchase change nothing. The call
                        // does not use mSiloLevel or mPrice.
                        bool hasSilo = aGameplayGroup.getSiloLevel() > 0;
                        
                        if (!hasSilo)
                        {
                            aGameplayGroup.upgradeSilo();
                        }
                        
                        updateInfo();
                    }
                #endregion
            #endregion

        #endregion

        #region Mediators
        #endregion
    }
}
