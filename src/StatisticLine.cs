/*
 * Shows one statistic row: value text, icon, a max marker, and a background shade picked from the
 * row index.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class StatisticLine : MonoBehaviour
	{
		[SerializeField] Image mImgBackground;
		[SerializeField] Text mTxtValue;
		[SerializeField] Color mDarkColor;
		[SerializeField] Color mLightColor;
		[SerializeField] Image mImgIcon;
		[SerializeField] Text mTxtMax;


		public void setShow(string pValue, Sprite pIcon, int mIndex, bool pIsMax)
		{
			mTxtValue.text = pValue;
			mImgIcon.sprite = pIcon;

			// Odd row indices get the dark color and even ones the light color, so rows 1 and 3
			// are dark and row 2 is light.
			if (mIndex % 2 != 0) {
                mImgBackground.color = mDarkColor;
			} else {
                mImgBackground.color = mLightColor;
			}
			mTxtMax.SetActive(pIsMax);
		}
	}
}
