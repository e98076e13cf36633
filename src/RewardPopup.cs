/*
 * RewardWillShow holds one reward's type, amount and id, together with text fields and an item
 * dictionary for display code. RewardPopup shows a single reward: its icon from LogicGeneral, its
 * amount as text, and a fixed outline colour on that text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class RewardWillShow
    {
        public int rewardType;
        public float rewardAmount;
        public int rewardId;
        public Dictionary<int, List<Vector2>> itemDic;

        public int preLevel;
        public string preAmountStr;
        public string rewardAmountStr;

        public RewardWillShow(int pRewardType, float pRewardAmount, int pRewardId)
        {
            rewardType = pRewardType;
            rewardAmount = pRewardAmount;
            rewardId = pRewardId;
            // The string is made once here from the float; later changes to rewardAmount do not
            // update it.
            rewardAmountStr = rewardAmount.ToString();

            // Defaults are level 0, empty previous-amount text and an empty dictionary, so readers
            // never get null.
            preLevel = 0;
            preAmountStr = string.Empty;

            itemDic = new Dictionary<int, List<Vector2>>();
        }
    }

    public class RewardPopup : BasePanel
    {
        [SerializeField] private Image mImgRewardIcon;
        [SerializeField] private Text mTxtRewardAmount;

        public void setData(int pRewardType, int pRewardId, int pRewardAmount)
        {
            mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pRewardType, pRewardId);
            mTxtRewardAmount.text = pRewardAmount.ToString();

            Color color = Color.white;

            // Types 2, 11 and 15 share one colour, types 1 and 9 each have their own, and every
            // other type stays white.
            switch (pRewardType)
            {
                case 1:
                    color = Utils.hexToColor("E880FFFF");
                    break;
                case 2:
                case 11:
                case 15:
                    color = Utils.hexToColor("FFB800FF");
                    break;
                case 9:
                    color = Utils.hexToColor("67E8FBFF");
                    break;
                default:
                    color = Color.white;
                    break;
            }
            // Outline derives from Shadow, so the cast exposes effectColor. The outline gets the
            // same colour for every reward type.
            var outLine = mTxtRewardAmount.GetComponent<Outline>() as Shadow;
            outLine.effectColor = Utils.hexToColor("1A3D69FF");
        }
    }
}
