/*
 * Shows one reward as an icon, an amount label and an optional row of difficulty stars. setShow
 * stores the display type before anything else, because setAmount formats the amount from it. The
 * amount goes into one of two text styles, with the other style hidden, and both labels share the
 * same color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class SimpleRewardView : MonoBehaviour {

        public Image imgIcon;
        [SerializeField]
        Text txtAmountType1;
        [SerializeField]
        Text txtAmountType2;

        [SerializeField]
        DisplayType displayType;
        /// <summary>
        /// Difficulty Stars
        /// </summary>
        [SerializeField]
        UnityEngine.UI.HorizontalLayoutGroup mStarsGrid;
        [SerializeField]
        List<UnityEngine.UI.Image> mImgStars;

        public void setShow(Sprite pIcon, string pAmount, bool pShowCurrency, Color pTextColor, DisplayType pDisplayType, int pStarCount = 0)
        {
            displayType = pDisplayType;
            // Must follow the displayType assignment above, since setAmount reads that field.
            setAmount(pShowCurrency, pAmount);
            setIcon(pIcon);
            setTextColor(pTextColor);

            // A star count of 0, the default, is passed on unchanged to populateStars15.
            SpritesCollection.populateStars15(mImgStars, pStarCount, mStarsGrid);
        }

        public void setAmount(bool pIsType1, string pValue)
        {
            string lTemp = string.Empty;
            // An amount of exactly "1" leaves the label empty. Otherwise minutes give "30m",
            // seconds give "45s", and number gives "x" plus the unit-formatted value.
            if (pValue != "1")
            {
                switch (displayType)
                {
                    case DisplayType.minutes:
                        lTemp += pValue + "m";
                        break;
                    case DisplayType.seconds:
                        lTemp += pValue + "s";
                        break;
                    case DisplayType.number:
                        lTemp += "x" + LogicGeneral.formatUnit(pValue, 3);
                        break;
                }
            }

            // Exactly one of the two labels is visible at a time; the hidden one keeps its old
            // text.
            if (pIsType1)
            {
                txtAmountType1.SetActive(true);
                txtAmountType2.SetActive(false);
                txtAmountType1.text = lTemp;
            }
            else
            {
                txtAmountType2.SetActive(true);
                txtAmountType1.SetActive(false);
                txtAmountType2.text = lTemp;
            }
        }

        public void setIcon(Sprite pIcon)
        {
            imgIcon.sprite = pIcon;
            RectTransform lRT = imgIcon.GetComponent<RectTransform>();
            // Icons narrower than 150 are enlarged to a 150 by 150 square, which also replaces the
            // height. Wider icons keep their size.
            if (lRT.sizeDelta.x < 150)
            {
                lRT.sizeDelta = new Vector2(150,150);
            }
        }

        public void setTextColor(Color color)
        {
            txtAmountType1.color = color;
            txtAmountType2.color = color;
        }

        public enum DisplayType
        {
            minutes,
            seconds,
            number
        }
    }
}
