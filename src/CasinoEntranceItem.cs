/*
 * Menu entry for the casino. OnEnable uses tutorial progress to decide whether the entry is
 * locked. When unlocked, it shows the spin stock and starts a one-second loop that refreshes the
 * free-spin cooldown, the stock count and the button caption. The button opens the casino panel
 * through MenuScene whether or not the entry is locked. freeSpinNow caches the caption state, so
 * freeSpin rewrites the button text only when the free or paid state flips.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class CasinoEntranceItem : MonoBehaviour
    {
        [SerializeField] private Text mTxtMessage;
        [SerializeField] private Text mTxtQuantity;
        [SerializeField] private Button mBtnOpen;
        [SerializeField] private Text mTxtButton;
        WaitForSeconds mWaitForUpdate = new WaitForSeconds(1f);
        /// <summary>
        /// The last caption state written by freeSpin. OnEnable resets it to false along with the
        /// "LUCKY SPIN" caption so the two agree at the start.
        /// </summary>
        private bool freeSpinNow;

        public void Start()
        {
            mBtnOpen.onClick.AddListener(btnOpen_Pressed);
        }

        private void OnEnable()
        {
            // Unlocked only when the tutorial group reports both given tutorial steps as ready or
            // complete. Otherwise the entry shows a locked message and no update loop runs.
            if ((!GameData.getInstance().getTutGroup().isReadyOrComplete(new int[] { TutGroup.TUT_FREE_CHEST, TutGroup.TUT_POWER_UP })))
            {
                mTxtQuantity.SetActive(false);
                mBtnOpen.SwitchGreenButtonColor_M(false);
                mTxtMessage.text = "Available at stage 30";
            }
            else
            {
                mBtnOpen.SwitchGreenButtonColor_M(true);
                mTxtMessage.text = string.Empty;
                mTxtButton.text = "LUCKY SPIN";
                freeSpinNow = false;

                // Filled here once so the count is right before the first loop tick.
                var _spinInStock = GameData.getInstance().getRewardGroup().getSpinQuantity();
                if (_spinInStock > 0)
                {
                    mTxtQuantity.SetActive(true);
                    mTxtQuantity.text = "x" + _spinInStock.ToString();
                }
                else
                {
                    mTxtQuantity.SetActive(false);
                }
                // Unity stops coroutines when the object is disabled, so each enable starts one
                // new loop.
                StartCoroutine(iEUpdate());
            }
        }

        IEnumerator iEUpdate()
        {
            while (true)
            {
                var _remainingTime = GameData.getInstance().getFreeSpinCooldown();
                if (_remainingTime > 0)
                {
                    // A cooldown above zero shows a countdown; zero or below shows FREE NOW.
                    mTxtMessage.text = ralderix.Utils.FormatTimeHHMMss(_remainingTime, true);
                }
                else
                {
                    mTxtMessage.text = "FREE NOW";
                }

                var _spinInStock = GameData.getInstance().getRewardGroup().getSpinQuantity();
                if (_spinInStock > 0)
                {
                    mTxtQuantity.SetActive(true);
                    mTxtQuantity.text = "x" + _spinInStock.ToString();
                }
                else
                {
                    mTxtQuantity.SetActive(false);
                }
                // Example: the cooldown drops from 1 to 0, so freeSpin(true) changes the caption
                // to FREE SPIN once; later ticks at 0 change nothing.
                freeSpin(_remainingTime <= 0);
                yield return mWaitForUpdate;
            }
        }

        private void freeSpin(bool pValue)
        {
            // The change check keeps the caption from being reassigned every second.
            if (freeSpinNow != pValue)
            {
                freeSpinNow = pValue;
                if (!freeSpinNow)
                {
                    mTxtButton.text = "LUCKY SPIN";
                }
                else
                {
                    mTxtButton.text = "FREE SPIN";
                }
            }
        }

        private void btnOpen_Pressed()
        {
            MenuScene.instance.showCasinoPanel();
        }
    }
}
