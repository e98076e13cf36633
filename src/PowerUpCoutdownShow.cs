/*
 * Shows a power-up icon and its remaining time, refreshing the text every 0.75 s from a coroutine
 * started on each enable. setup supplies the timer and icon; until then the loop just waits. Once
 * the timer stops running, the object deactivates itself, which also ends the coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class PowerUpCoutdownShow : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image mImgPowerupIcon;
    [SerializeField]
    private UnityEngine.UI.Text mTxtCoutdown;

    private TimerTask mTimerTask;
    /// <summary>
    /// One cached WaitForSeconds is reused for every wait instead of allocating a new one each
    /// tick.
    /// </summary>
    private WaitForSeconds mCoutdownDelay = new WaitForSeconds(.75f);
    internal void setup(TimerTask pTimerTask, Sprite pIcon)
    {
        mTimerTask = pTimerTask;
        mImgPowerupIcon.sprite = pIcon;
    }

    private void OnEnable()
    {
        mTxtCoutdown.text = string.Empty;

        StartCoroutine(iEUpdate());
    }

    private IEnumerator iEUpdate()
    {
        while (true)
        {
            if (mTimerTask == null)
            {
                yield return mCoutdownDelay;
                continue;
            }

            if (mTimerTask.isRunning())
            {
                var remainSec = mTimerTask.getRemainSeconds();
                mTxtCoutdown.text = Utils.FormatTimeHHMMss(remainSec, true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }

            yield return mCoutdownDelay;
        }
    }
}
