/*
 * Shows a limited pack offer as a popup. show fills the name, price and up to three reward groups
 * from a LimitedPackData. OnEnable starts a one-second countdown against server time when the pack
 * is not expired, and the buy button sends the pack's IAP package to GamePayment. A successful
 * purchase hides the panel and opens the chest reward panel with the pack's rewards. The buy
 * listener is added in OnEnable and removed in OnDisable, so it is attached once per enabled
 * period.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;
using GooglePlayGames;

namespace IdleDefense
{
    public class SpecialPackPopup : BasePanel
    {
        [SerializeField]
        List<PackRewardShow> mRewardsShow;
        [SerializeField]
        Text mTxtPackName;
        [SerializeField]
        Button mBtnBuy;
        [SerializeField]
        Text mTxtPrice;

        [SerializeField]
        ChestAnimation mChestAnimation;
        [SerializeField]
        Text mTxtExpiration;

        LimitedPackData mPackData;
        /// <summary>
        /// Set while a purchase is pending so repeat taps are ignored; purchaseFinish clears it.
        /// </summary>
        bool mProcessing;
        List<RewardShow> mList1 = new List<RewardShow>();
        List<RewardShow> mList2 = new List<RewardShow>();
        List<RewardShow> mList3 = new List<RewardShow>();

        WaitForSeconds mWaitForUpdate = new WaitForSeconds(1);

        /// <summary>
        /// Nullable because RServer may report no current time; OnEnable treats null as
        /// unavailable.
        /// </summary>
        DateTime? mCurrentSeverTime
        {
            get
            {
                return RServer.getCurrentTime();
            }
        }

        protected void Start()
        {
            mType = PanelType.Popup;
            // Chest animation type 2 is set here and again in show; onDidShow closes the
            // animation.
            mChestAnimation.setType(2);//here show bonus reward
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (mPackData != null && mCurrentSeverTime != null)
            {
                setAvailable(true);
                // The countdown coroutine starts only when checkExpiration returns false for the
                // current server time.
                if (!mPackData.checkExpiration(mCurrentSeverTime))
                {
                    StartCoroutine(iEUpdate());
                }
            }
            else
            {
                setAvailable(false);
            }

            mBtnBuy.onClick.AddListener(btnBuy_Pressed);
        }


        protected override void OnDisable()
        {
            base.OnDisable();
            mBtnBuy.onClick.RemoveListener(btnBuy_Pressed);
        }

        IEnumerator iEUpdate()
        {
            mTxtExpiration.text = string.Empty;

            while (true)
            {
                if (mPackData == null)
                {
                    setAvailable(false);
                    break;
                }

                // Recomputed from server time on every tick, so the label follows the server clock
                // rather than counting down locally; 0 or below marks the pack expired and ends
                // the coroutine.
                float remainingTime = (float)mPackData.getLeftTimeExpiration(mCurrentSeverTime.Value);
                
                if (remainingTime > 0)
                {
                    mTxtExpiration.text = Utils.FormatTimeDayHHMMss(remainingTime, false);
                    setAvailable(true);
                }
                else
                {
                    setAvailable(false);
                    break;
                }
                
                yield return mWaitForUpdate;
            }
        }

        public void show(LimitedPackData pShopItemData)
        {
            mChestAnimation.setType(2);
            mPackData = pShopItemData;

            if (mPackData.type == 1)
            {
                mTxtPackName.text = "STARTER PACK";
            }
            else
            {
                mTxtPackName.text = "SPECIAL PACK";
            }
            
            mTxtPrice.text = mPackData.getDisplayPrice();

            // Fresh lists on each call, so rewards from a previously shown pack do not carry into
            // this one.
            mList1 = new List<RewardShow>();
            mList2 = new List<RewardShow>();
            mList3 = new List<RewardShow>();

            mRewardsShow.free();
            for (int i = 0; i < mPackData.rewards.Count; i++)
            {
                int reward_Type = mPackData.rewards[i].rewardType;
                float reward_Amount = mPackData.rewards[i].rewardAmount;
                int reward_Id = mPackData.rewards[i].rewardId;
                // Rewards are grouped by type: 4 to 7 into mList1, 1 into mList2, and 3 and 8 into
                // mList3; any other type is not displayed. For example, types [1, 4, 5, 9] give
                // two entries in mList1 and one in mList2, and the 9 is dropped.
                switch (mPackData.rewards[i].rewardType)
                {

                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        mList1.Add(new RewardShow
                        {
                            rewardType = reward_Type,
                            rewardAmount = reward_Amount,
                            rewardId = reward_Id

                        });
                        break;
                    case 1:
                        mList2.Add(new RewardShow
                        {
                            rewardType = reward_Type,
                            rewardAmount = reward_Amount,
                            rewardId = reward_Id

                        });
                        break;
                    case 3:
                    case 8:
                        mList3.Add(new RewardShow
                        {
                            rewardType = reward_Type,
                            rewardAmount = reward_Amount,
                            rewardId = reward_Id

                        });
                        break;
                }

            }

            // One PackRewardShow per non-empty group is obtained from mRewardsShow using its first
            // element's parent, so the list must keep at least one element; the example above
            // shows two panels.
            if(mList1.Count >0) {
            PackRewardShow show = mRewardsShow.obtain<PackRewardShow>(mRewardsShow[0].transform.parent, null);
            show.Initialize(mList1);
            show.SetActive(true);
            }
            if (mList2.Count > 0)
            {
                PackRewardShow show = mRewardsShow.obtain<PackRewardShow>(mRewardsShow[0].transform.parent, null);
            show.Initialize(mList2);
            show.SetActive(true);
            }
            if (mList3.Count > 0)
            {
                PackRewardShow show = mRewardsShow.obtain<PackRewardShow>(mRewardsShow[0].transform.parent, null);
            show.Initialize(mList3);
            show.SetActive(true);
            }
        }

        protected override void onDidShow()
        {
            base.onDidShow();

            mChestAnimation.close();
        }

        void btnBuy_Pressed()
        {
            if (mProcessing)
            {
                return;
            }
            // The flag is set only off Android, so on Android this guard does not block a second
            // tap while a purchase is pending.
            if(Application.platform != RuntimePlatform.Android)
            {
                mProcessing = true;
            }
            GamePaymentListener buyListener = new GamePaymentListener();
            buyListener.onBuySuccessed = packageName => {
                purchaseFinish(true);
            };
            buyListener.onBuyFailed = message => {
                purchaseFinish(false);
            };

            GamePayment.getInstance().purchase(mPackData.iapPackage, buyListener);
        }

        void purchaseFinish(bool pResult)
        {
            // Cleared on both outcomes; a failed purchase leaves the popup open and does nothing
            // more.
            mProcessing = false;
            if (pResult)
            {
                // The popup is hidden before the reward panel opens; the 2 matches the chest
                // animation type used in Start and show.
                onDidHide();
                MenuScene.instance.showChestRewardPanel(mPackData.rewardsWillShow, 2, mChestAnimation.transform);
            }
        }

        void setAvailable(bool pValue)
        {
            // Returns early when mBtnBuy.enabled already equals pValue; otherwise switches the
            // button colour and, when turning off, shows "Expired".
            if(mBtnBuy.enabled == pValue)
            {
                return;
            }
            mBtnBuy.SwitchGreenButtonColor_B(pValue);
            
            if (!pValue)
            {
                mTxtExpiration.text = "Expired";
            }
        }

        public LimitedPackData getPackData()
        {
            return mPackData;
        }

    }
	
}
