/*
 * Pack card placed inside another view rather than opened as a panel. show fills the price, name
 * and a one-entry reward preview from a ShopItemData, and the buy button sends the pack's IAP
 * package to GamePayment. OnEnable starts a one-second countdown, but only when data is already
 * present. The countdown keeps running after time reaches zero and stops only when RServer returns
 * no time; it then hides the label and rebuilds the preview. The sale label is set only in
 * OnEnable, so calling show on an active card leaves that label as it was.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BasicPackShow : MonoBehaviour
    {
        [SerializeField] private Text mTxtBasicPackName;
        [SerializeField] private Image mBasicPackIcon;
        [SerializeField] private Text mTxtBasicPackPrice;
        [SerializeField] private PackRewardShow mBasicPackRewardShow;
        [SerializeField] private Button mBtnBuyBasicPack;

        [SerializeField] private Text mTxtFakePrice;
        [SerializeField] private Text mTxtExpiration;
        private ShopItemData mBasicPackData;

        void Start()
        {
            mBtnBuyBasicPack.onClick.AddListener(btnBuyBasicPack_Pressed);
        }

        void OnEnable()
        {
            // Hidden first so a card with no data never shows a leftover countdown.
            mTxtExpiration.SetActive(false);
            if (mBasicPackData != null)
            {
                mTxtExpiration.SetActive(true);
                StartCoroutine(iEUpdate());
                if (mBasicPackData.isOnSale)
                {
                    mTxtFakePrice.transform.parent.SetActive(true);
                }
                else
                {
                    mTxtFakePrice.transform.parent.SetActive(false);
                }
            }
        }

        IEnumerator iEUpdate()
        {
            // A new wait object is made for each run of the coroutine, that is, once per enable.
            WaitForSeconds updateTime = new WaitForSeconds(1f);
            while(true)
            {
                System.DateTime? _currentTime = RServer.getCurrentTime();
                if (_currentTime != null)
                {
                    // The remaining time is written as is, with no check for zero or negative
                    // values, so the label keeps updating after expiry.
                    var _timer = mBasicPackData.getLeftTimeExpiration(_currentTime.Value);
                    mTxtExpiration.text =  ralderix.Utils.FormatTimeHHMMss((float)_timer, true);
                }
                else
                {

                    // A null server time ends the loop: the label is hidden and show runs again
                    // with the same data to refresh the reward preview.
                    mTxtExpiration.SetActive(false);
                    show(mBasicPackData);
                    break;
                }
                yield return updateTime;
            }
        }

        internal void show(ShopItemData pData)
        {
            mBasicPackData = pData;
            mTxtBasicPackPrice.text = mBasicPackData.getDisplayPrice();
            mTxtFakePrice.text = mBasicPackData.getStoreNonDiscountPrice();
            mTxtBasicPackName.text = mBasicPackData.idName > 0 ? Lang.get(mBasicPackData.idName) : string.Empty;

            RewardShow _item = new RewardShow();
            // When checkExpiration is true for the current server time the bonus shown is 0;
            // otherwise bonusAmount is used.
            if (mBasicPackData.checkExpiration(RServer.getCurrentTime()))
            {
                _item = new RewardShow
                {
                    rewardType = mBasicPackData.rewardsType,
                    rewardAmount = mBasicPackData.rewardsAmount,
                    rewardId = mBasicPackData.rewardsId,
                    bonusAmount = 0
                };
            }
            else
            {
                _item = new RewardShow
                {
                    rewardType = mBasicPackData.rewardsType,
                    rewardAmount = mBasicPackData.rewardsAmount,
                    rewardId = mBasicPackData.rewardsId,
                    bonusAmount = mBasicPackData.bonusAmount
                };
            }
            mBasicPackRewardShow.Initialize(new List<RewardShow> { _item });
            mBasicPackRewardShow.SetActive(true);
        }

        private void btnBuyBasicPack_Pressed()
        {
            // A new listener per press keeps each purchase's callbacks separate.
            var _gamePaymentListener = new GamePaymentListener();
            _gamePaymentListener.onBuySuccessed = (string packageName) => { onPurchaseResult(true); };
            _gamePaymentListener.onBuyFailed = (string message) => { onPurchaseResult(false); };
            GamePayment.getInstance().purchase(mBasicPackData.iapPackage, _gamePaymentListener);
        }

        private void onPurchaseResult(bool pSuccessed)
        {
            // Reacts only to a successful purchase with rewardsType 1. It logs an analytics event
            // ending in the pack id when Firebase analytics exists, then plays the gem effect at
            // the icon.
            if (pSuccessed && mBasicPackData.rewardsType == 1)
            {
                if (RFirebaseManager.analytics != null)
                {
                    RFirebaseManager.analytics.LogEvent(string.Format("total_buy_gem_pack_{0}", mBasicPackData.getId()));
                }
                // Server time is read directly here and may be null.
                CanvasFX.playGemFX(mBasicPackIcon.transform.position, mBasicPackData.getAmount(RServer.getCurrentTime()).ToString());
            }
        }
    }
}
