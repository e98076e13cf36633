/*
 * One slice of a reward wheel: it keeps its angle and reward data and shows the reward icon. The
 * slice is labelled with x plus the amount, or for gold with an offline-gold value computed from
 * the amount.
 */
using System.Collections;
using DG.Tweening;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
  public class ItemOnWheel : MonoBehaviour
  {
    [SerializeField]
    Image mImgIcon;

    [SerializeField]
    Text mTxtValue;

    internal float startAngle;
    internal RouletteStaticData rewardData;
    internal int itemId { get { return rewardData.id; } }
    internal BigNumberAlpha offlineGold;
    int mIndex;
    private RGame mRGame
    {
      get
      {
        return RGame.getInstance();
      }
    }

    /// <summary>
    /// An amount of zero or less hides the label.
    /// </summary>
    internal void initialize(float angle, RouletteStaticData pRouletteData, int pIndex)
    {
      startAngle = angle;
      rewardData = pRouletteData;
      mImgIcon.sprite = pRouletteData.getIcon();
      mIndex = pIndex;
      int rewardAmount = pRouletteData.rewardAmount;
      int rewardType = pRouletteData.rewardType;
      if (rewardAmount > 0)
      {
        if (rewardType == RewardType.GOLD)
          refeshOfflneGoldValue();
        else
        {
          mTxtValue.gameObject.SetActive(true);
          mTxtValue.text = "x" + rewardAmount;
        }
      }
      else
      {
        mTxtValue.gameObject.SetActive(false);
      }
    }

    private void refeshOfflneGoldValue()
    {
      CoroutineUtil.StartCoroutine(iERefreshOfflineGoldValue());
    }

    /// <summary>
    /// Waits mIndex frames first, which spreads the gold calculations of several slices over
    /// different frames; the amount is multiplied by 60 before being passed to calcOfflineGold.
    /// </summary>
    private IEnumerator iERefreshOfflineGoldValue()
    {
      for (int i = 0; i < mIndex; i++)
        yield return null;
      offlineGold = LogicGeneral.calcOfflineGold(rewardData.rewardAmount * 60, -1, true);
      mTxtValue.text = offlineGold.GetKKKString();
    }

    /// <summary>
    /// Recomputes the gold label each time the slice is enabled.
    /// </summary>
    void OnEnable()
    {
      if (rewardData.rewardType == RewardType.GOLD)
      {
        refeshOfflneGoldValue();
      }
    }
  }
}
