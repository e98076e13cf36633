/*
 * Displays one limited-time pack: its prices, its rewards grouped into three fixed display slots,
 * and a countdown refreshed once per second that greys the buy button at expiry. Pressing buy
 * hands the pack to the menu's special pack popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
  public class LimitedPackShow : MonoBehaviour
  {
    [SerializeField]
    List<PackRewardShow> mRewardsShow;
    [SerializeField]
    Text mTxtName;
    [SerializeField]
    Button mBtnBuy;
    [SerializeField]
    Text mTxtExpiration;
    [SerializeField]
    Text mTxtPrice;
    [SerializeField]
    Text mTxtFakePrice;

    LimitedPackData mPackData;
    Coroutine mStaterPackCoroutine;

    /// <summary>
    /// Cached so the countdown loop does not allocate a new wait each second.
    /// </summary>
    WaitForSeconds mWaitForUpdate = new WaitForSeconds(1);

    DateTime? mCurrentSeverTime
    {
      get
      {
        return RServer.getCurrentTime();
      }
    }

    void Start()
    {
      mBtnBuy.onClick.AddListener(btnBuy_Pressed);
    }

    /// <summary>
    /// Rewards are grouped by type: heroes go to slot 0, gems to slot 1, and items and power-ups to
    /// slot 2; any other type is not shown. A slot with no rewards is left in whatever state it
    /// had. Each call starts another countdown coroutine.
    /// </summary>
    public void show(LimitedPackData pData)
    {
      mPackData = pData;
      mTxtPrice.text = mPackData.getDisplayPrice();
      mTxtFakePrice.text = mPackData.getStoreNonDiscountPrice();

      List<RewardShow> heroRewards = new List<RewardShow>();
      List<RewardShow> currencyRewards = new List<RewardShow>();
      List<RewardShow> otherRewards = new List<RewardShow>();
      for (int i = 0; i < mPackData.rewards.Count; i++)
      {
        int rewardType = mPackData.rewards[i].rewardType;
        float rewardAmount = mPackData.rewards[i].rewardAmount;
        int rewardId = mPackData.rewards[i].rewardId;
        float bonusRewardAmount = mPackData.rewards[i].bonusAmount;
        switch (mPackData.rewards[i].rewardType)
        {
          case RankingReward.HERO_COMMON:
          case RankingReward.HERO_RARE:
          case RankingReward.HERO_EPIC:
          case RankingReward.HERO_LEGEND:
            heroRewards.Add(new RewardShow { rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId, bonusAmount = bonusRewardAmount });
            break;
          case RankingReward.GEM:
            currencyRewards.Add(new RewardShow { rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId, bonusAmount = bonusRewardAmount });
            break;
          case RankingReward.ITEM:
          case RankingReward.POWER_UP:
            otherRewards.Add(new RewardShow { rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId, bonusAmount = bonusRewardAmount });
            break;
        }
      }

      if (heroRewards.Count > 0)
      {
        mRewardsShow[0].Initialize(heroRewards);
        mRewardsShow[0].SetActive(true);
      }

      if (currencyRewards.Count > 0)
      {
        mRewardsShow[1].Initialize(currencyRewards);
        mRewardsShow[1].SetActive(true);
      }

      if (otherRewards.Count > 0)
      {
        mRewardsShow[2].Initialize(otherRewards);
        mRewardsShow[2].SetActive(true);
      }

      gameObject.SetActive(true);
      StartCoroutine(iEUpdateStarterPack());
      // The crossed-out store price is visible only for packs on sale.
      if (mPackData.isOnSale)
      {
        mTxtFakePrice.transform.parent.SetActive(true);
      }
      else
      {
        mTxtFakePrice.transform.parent.SetActive(false);
      }
    }

    void btnBuy_Pressed()
    {
      MenuScene.instance.showSpecialPackPopup(mPackData);
    }

    /// <summary>
    /// Polls every second. A cleared pack, or a remaining time at or below zero, greys the buy
    /// button, shows Expired and ends the loop. While the server time is unknown, the text is left
    /// as it was.
    /// </summary>
    IEnumerator iEUpdateStarterPack()
    {
      mTxtExpiration.text = string.Empty;
      while (true)
      {
        if (mPackData == null)
        {
          mBtnBuy.SwitchGreenButtonColor_B(false);
          mTxtExpiration.text = "Expired";
          yield break;
        }
        if (mCurrentSeverTime != null)
        {
          // 260 is subtracted from the remaining time, and both the countdown text and the expiry
          // test use the reduced value.
          float leftTime = (float)mPackData.getLeftTimeExpiration((DateTime)mCurrentSeverTime) - 260f;
          mTxtExpiration.text = Utils.FormatTimeDayHHMMss(leftTime);
          if (leftTime <= 0)
          {
            mBtnBuy.SwitchGreenButtonColor_B(false);
            mTxtExpiration.text = "Expired";
            yield break;
          }
        }
        yield return mWaitForUpdate;
      }
    }
  }
}
