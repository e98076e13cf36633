/*
 * Places one reward marker along a boss HP bar and shows its mark once enough HP is gone.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BossRewardPhase : MonoBehaviour
    {
        [SerializeField] Image mImgIconReward;

        [SerializeField] Image mImgMark;

        internal void setInfo (Reward pReward, float pBarWidth, float pHPProgress)
        {
            Sprite lIconSprite = LogicGeneral.getRewardIcon (pReward.rewardType, pReward.rewardId);

            mImgIconReward.sprite = lIconSprite;

            // Stages map onto the bar in 25ths: stage 10 gives 0.4, so x is 40% of the width, and
            // the mark shows once at least 40 percent of HP is lost.
            float lPercent = pReward.stage / 25f;

            RectTransform lRT = GetComponent<RectTransform> ();

            lRT.SetX (lPercent * pBarWidth);

            lRT.SetY (0f);

            mImgMark.SetActive (100 - pHPProgress >= lPercent * 100);
        }
    }
}
