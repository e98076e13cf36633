/*
 * Fills one reward slot of a pack display with one icon per distinct reward sprite and the summed
 * amount and bonus of the rewards given to it. The layout padding changes depending on whether any
 * bonus exists.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
  public class PackRewardShow : MonoBehaviour
  {
    [SerializeField]
    Text mTxtAmount;
    [SerializeField]
    Text mTxtBonusAmount;
    HorizontalOrVerticalLayoutGroup mVerticalGroup;
    [SerializeField]
    List<Image> mImgIcons = new List<Image>();
    [SerializeField]
    List<RewardShow> mShowList = new List<RewardShow>();

    /// <summary>
    /// Passing the same list instance again does nothing.
    /// </summary>
    public void Initialize(List<RewardShow> pShowList)
    {
      if (mShowList == pShowList)
        return;
      if (mVerticalGroup == null)
      {
        mVerticalGroup = mTxtAmount.transform.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
      }

      float amountAll = 0;
      float bonusAmountAll = 0;
      // mImgIcons.free() runs first; then each distinct sprite reuses a matching Image or obtains
      // a new one under the parent of mImgIcons[0], which therefore must exist.
      mImgIcons.free();
      mShowList = pShowList;
      for (int i = 0; i < pShowList.Count; i++)
      {
        Sprite icon = LogicGeneral.getRewardIcon(pShowList[i].rewardType, pShowList[i].rewardId);
        if (icon != null)
        {
          Image temp = hadIcon(icon);
          if (temp == null)
          {
            temp = mImgIcons.obtain(mImgIcons[0].transform.parent);
            temp.sprite = icon;
            temp.SetActive(true);
          }
          else
          {
            temp.SetActive(true);
          }
        }
        amountAll += pShowList[i].rewardAmount;
        bonusAmountAll += pShowList[i].bonusAmount;
      }
      mTxtAmount.text = string.Format("{0}", amountAll);
      mTxtBonusAmount.text = string.Format("+{0}", bonusAmountAll);
      // A zero bonus total hides the bonus text and clears the vertical padding; otherwise the
      // group gets top -15 and bottom 15.
      if (bonusAmountAll == 0)
      {
        if (mVerticalGroup != null
            && mVerticalGroup is VerticalLayoutGroup)
        {
          mVerticalGroup.padding.left = 0;
          mVerticalGroup.padding.right = 0;
          mVerticalGroup.padding.top = 0;
          mVerticalGroup.padding.bottom = 0;
        }
        mTxtBonusAmount.SetActive(false);
      }
      else
      {
        if (mVerticalGroup != null
            && mVerticalGroup is VerticalLayoutGroup)
        {
          mVerticalGroup.padding.left = 0;
          mVerticalGroup.padding.right = 0;
          mVerticalGroup.padding.top = -15;
          mVerticalGroup.padding.bottom = 15;
        }
        mTxtBonusAmount.SetActive(true);
      }
    }

    /// <summary>
    /// Returns the first icon already holding this exact sprite, or null.
    /// </summary>
    Image hadIcon(Sprite pIcon)
    {
      foreach (Image temp in mImgIcons)
      {
        if (temp.sprite == pIcon)
        {
          return temp;
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Plain data passed from LimitedPackShow to PackRewardShow.
  /// </summary>
  public class RewardShow
  {
    public int rewardType;
    public float rewardAmount;
    public float bonusAmount;
    public int rewardId;
  }
}
