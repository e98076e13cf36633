/*
 * Drives a daily gift button: on each enable it asks LogicGeneral whether the gift is available
 * and sets the message, the button's enabled flag and its colour to match, while a press opens the
 * check-in reward panel on MenuScene.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ShowDailyGift : MonoBehaviour
    {
        [SerializeField]
        Button mBtnShowDailyGifts;
        [SerializeField]
        Text mTxtMessage;

        /// <summary>
        /// Unity runs Start after the first OnEnable, so the listener and "OPEN" label are set
        /// once, after the first unlock check.
        /// </summary>
        void Start()
        {
            mBtnShowDailyGifts.onClick.AddListener(btnShowDailyGift_Pressed);
            mBtnShowDailyGifts.GetComponentInChildren<Text>().text = "OPEN";
        }

        void OnEnable()
        {
            bool unlock = LogicGeneral.checkDailyGiftCondition();

            if (!unlock)
            {
                mTxtMessage.text = "Unlock at stage 20";
                mBtnShowDailyGifts.enabled = false;
                mBtnShowDailyGifts.SwitchGreenButtonColor_M(false);
            }
            else
            {
                mTxtMessage.text = "Daily Gift";
                mBtnShowDailyGifts.enabled = true;
                mBtnShowDailyGifts.SwitchGreenButtonColor_M(true);
            }


        }
        void btnShowDailyGift_Pressed()
        {
            MenuScene.instance.showCheckinRewardPanel();
        }

    }
}
