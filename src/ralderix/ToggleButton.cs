/*
 * Two-state button whose images and texts switch between enabled and disabled sets. A click flips
 * the value through setValue. setValue only acts on a real change: it raises onValueChanged and
 * redraws each image and text. setUp also redraws unconditionally, so the visuals are correct even
 * when the value was already set. The sprite, string and text arrays are read in parallel with
 * mImgObjects and need at least as many entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    public class ToggleButton : MonoBehaviour
    {
        public Action<bool> onValueChanged;

        [SerializeField]
        Button mButton;
        [SerializeField]
        Sprite[] mSpritesEnable;
        [SerializeField]
        Sprite[] mSpritesDisable;

        [SerializeField]
        Image[] mImgObjects;
        [SerializeField]
        Text[] mTxtObjects;
        [SerializeField]
        string[] mStringsEnable;
        [SerializeField]
        string[] mStringsDisable;

        /// <summary>
        /// Starts false, so setValue(false) on a fresh button changes nothing; setUp covers that
        /// first draw.
        /// </summary>
        bool mValue;

        public void Start()
        {
            // The click listener is added in Start, so clicks before Start do nothing.
            mButton.onClick.AddListener(() =>
            {
                setValue(!mValue);
            });
        }

        public void setUp(bool pValue)
        {
            // Raises onValueChanged when the value differs, before the redraw that follows.
            setValue(pValue);
            for (int i = 0; i < mImgObjects.Length; i++)
            {
                if (pValue)
                {
                    mImgObjects[i].sprite = mSpritesEnable[i];
                    mTxtObjects[i].text = mStringsEnable[i];
                }
                else
                {
                    mImgObjects[i].sprite = mSpritesDisable[i];
                    mTxtObjects[i].text = mStringsDisable[i];
                }
            }
        }

        public void setValue(bool pValue)
        {
            // Setting the current value again neither raises the callback nor redraws.
            if (mValue != pValue)
            {
                mValue = pValue;
                if (onValueChanged != null)
                {
                    // Listeners run before the visuals update, so they still see the previous
                    // sprites and texts.
                    onValueChanged(mValue);
                }
                for (int i = 0; i < mImgObjects.Length; i++)
                {
                    if (mValue)
                    {
                        mImgObjects[i].sprite = mSpritesEnable[i];
                        mTxtObjects[i].text = mStringsEnable[i];
                    }
                    else
                    {
                        mImgObjects[i].sprite = mSpritesDisable[i];
                        mTxtObjects[i].text = mStringsDisable[i];
                    }
                }
            }
        }

        public Button getButton()
        {
            return mButton;
        }
    }
}
