/*
 * Shows one purchasable shop pack in a popup. show copies a ShopItemData into the labels and into
 * a one-entry reward preview. OnEnable starts a once-per-second expiry countdown for the last pack
 * shown, and the buy button passes the pack's IAP package to GamePayment. When time runs out, the
 * countdown calls show again, so the preview is rebuilt from checkExpiration's answer at that
 * moment. mPackData is the shared state, and OnEnable does nothing while it is null, so show must
 * have run before an enable for the timer and sale label to start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BasicPackPopup : BasePanel
    {
        [SerializeField] private Text mTxtPackName;
        [SerializeField] private Image mPackIcon;
        [SerializeField] private Text mTxtPackPrice;
        [SerializeField] private PackRewardShow mPackRewardShow;
        [SerializeField] private Button mBtnBuyPack;
        [SerializeField] private Text mTxtFakePrice;
        [SerializeField] private Text mTxtExpiration;
        private ShopItemData mPackData;

        /// <summary>
        /// One cached wait object is reused on every pass of the loop instead of creating a new one
        /// each second.
        /// </summary>
        private WaitForSeconds mWaitForUpdate = new WaitForSeconds(1f);
        /// <summary>
        /// Reads RServer on every access, so two reads in a row may differ, and either may be null
        /// when no server time is available.
        /// </summary>
        private DateTime? mCurrentSeverTime
        {
            get
            {
                return RServer.getCurrentTime();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (mPackData != null)
            {
                // Unity stops the coroutine when the object is disabled, so each enable starts a
                // fresh countdown.
                StartCoroutine(iEUpdateTimer());
                if (mPackData.isOnSale)
                {

                    // The parent of the non-discount price label is toggled, so the whole group
                    // around it shows or hides together.
                    mTxtFakePrice.transform.parent.SetActive(true);
                }
                else
                {

                    mTxtFakePrice.transform.parent.SetActive(false);
                }
            }
        }

        private void Start()
        {
            // Start runs once, so repeated enables never add duplicate listeners.
            mBtnBuyPack.onClick.AddListener(btnBuyPack_Pressed);
        }

        internal void show(ShopItemData pData)
        {
            mPackData = pData;
            mTxtPackPrice.text = mPackData.getDisplayPrice();
            mTxtFakePrice.text = mPackData.getStoreNonDiscountPrice();
            mTxtPackName.text = mPackData.idName > 0 ? Lang.get(mPackData.idName) : string.Empty;

            RewardShow _item = new RewardShow();

            // When checkExpiration is true for the current server time, the preview shows a bonus
            // of 0; otherwise it includes the pack's bonusAmount. Type, amount and id are the same
            // in both branches.
            if (mPackData.checkExpiration(RServer.getCurrentTime()))
            {
                _item = new RewardShow
                {
                    rewardType = mPackData.rewardsType,
                    rewardAmount = mPackData.rewardsAmount,
                    rewardId = mPackData.rewardsId,
                    bonusAmount = 0
                };
            }
            else
            {
                _item = new RewardShow
                {
                    rewardType = mPackData.rewardsType,
                    rewardAmount = mPackData.rewardsAmount,
                    rewardId = mPackData.rewardsId,
                    bonusAmount = mPackData.bonusAmount
                };
            }
            mPackRewardShow.Initialize(new List<RewardShow> { _item });
            mPackRewardShow.SetActive(true);

            if (mPackData.isOnSale)
            {
                mTxtFakePrice.transform.parent.SetActive(true);
            }
            else
            {
                mTxtFakePrice.transform.parent.SetActive(false);
            }
        }

        IEnumerator iEUpdateTimer()
        {
            while(true)
            {
                // Ends the loop if the pack data has been cleared.
                if (mPackData == null) break;

                if (mCurrentSeverTime != null)
                {
                    var _timer = mPackData.getLeftTimeExpiration(mCurrentSeverTime.Value);
                    // At zero or below, the label is cleared and show runs again so the preview
                    // takes the expired branch. The loop then stops until the next enable.
                    if (_timer <= 0)
                    {
                        mTxtExpiration.text = string.Empty;
                        show(mPackData);
                        break;
                    }
                    else
                    {
                        // The remaining time is cast to float for the formatter and rewritten on
                        // every pass.
                        mTxtExpiration.text = ralderix.Utils.FormatTimeHHMMss((float)_timer, true);
                    }
                }
                else
                {
                    // Without server time the remaining time cannot be computed, so the label is
                    // blanked and the countdown stops.
                    mTxtExpiration.text = string.Empty;
                    break;
                }
                yield return mWaitForUpdate;
            }
        }

        private void btnBuyPack_Pressed()
        {
            // A new listener is built on each press, so each purchase call gets its own callbacks
            // bound to this popup.
            var _gamePaymentListener = new GamePaymentListener();
            _gamePaymentListener.onBuySuccessed = (string packageName) => { onPurchaseResult(true); };
            _gamePaymentListener.onBuyFailed = (string message) => { onPurchaseResult(false); };
            GamePayment.getInstance().purchase(mPackData.iapPackage, _gamePaymentListener);
        }

        private void onPurchaseResult(bool pSuccessed)
        {
            // Only a successful purchase of a pack whose rewardsType is 1 reacts here; failures
            // and other types do nothing in this popup.
            if (pSuccessed && mPackData.rewardsType == 1)
            {
                if (RFirebaseManager.analytics != null)
                {
                    RFirebaseManager.analytics.LogEvent(string.Format("total_buy_gem_pack_{0}", mPackData.getId()));
                }
                // The amount is read at the current server time, which is null when the server
                // clock is unavailable.
                CanvasFX.playGemFX(mPackIcon.transform.position, mPackData.getAmount(mCurrentSeverTime).ToString());
            }
        }
    }
}
