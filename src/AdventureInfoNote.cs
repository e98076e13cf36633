/*
 * Fills one row of the reset-detail list from an AdventureInfoLine, showing the icon only when the
 * line carries one and striping rows by index so neighbouring rows alternate between dark and
 * light backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class AdventureInfoNote : MonoBehaviour
    {
        [SerializeField]
        private Color mLightColor;

        [SerializeField]
        private Color mDarkColor;

        [SerializeField]
        private Color mLightColorText;

        [SerializeField]
        private Color mDarkColorText;

        [SerializeField]
        private Image mImgBackground;

        [SerializeField]
        private Text mTxtDescription;

        [SerializeField]
        private Text mTxtNote;

        [SerializeField]
        private Image mIcon;

        private int mIndex;
        /// <summary>
        /// Index parity picks the stripe: row 0 gets the dark background with light note text, row
        /// 1 the light background with dark note text, and so on; the description's colour is not
        /// touched here.
        /// </summary>
        public void setInfo(int pIndex, ResetDetailPopup.AdventureInfoLine pLine)
        {
            mIndex = pIndex;
            mTxtDescription.text = pLine.description;
            mTxtNote.text = pLine.note;

            if (pLine.icon != null)
            {
                // The tab is appended only on this branch, so a description without an icon gets
                // no trailing gap.
                mTxtDescription.text += "\t";
                mIcon.sprite = pLine.icon;
                mIcon.SetActive(true);
            }
            else
            {
                mIcon.SetActive(false);
            }

            if (mIndex % 2 == 0)
            {
                mImgBackground.color = mDarkColor;
                mTxtNote.color = mLightColorText;
            }
            else
            {
                mImgBackground.color = mLightColor;
                mTxtNote.color = mDarkColorText;
            }
        }
    }
}
