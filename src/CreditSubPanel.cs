/*
 * Scrolls the credits content upward in an endless loop while enabled. It starts from y = 0,
 * tweens to mTop's y, then jumps to mBot's y and runs again; disabling cancels the running tween.
 */
#pragma warning disable 0414
using UnityEngine;

using UnityEngine.UI;
using ralderix;


namespace IdleDefense
{
	public class CreditSubPanel : MonoBehaviour
	{
		[SerializeField] ScrollRect mScroll;
		[SerializeField] RectTransform mContent;
		[SerializeField] RectTransform mTop;
		[SerializeField] RectTransform mBot;
		int mTweenId;

		void Start()
		{
			mScroll.vertical = false;
		}

		void OnEnable()
		{
			mContent.SetY(0);
			moveSlowly();
		}


		void moveSlowly()
		{
			float mStartVal = mContent.anchoredPosition.y;
			float mEndVal = mTop.anchoredPosition.y;
			// The duration keeps a constant speed of 60 units per second, e.g. a 1200-unit
			// distance takes 20 seconds.
			float mTime = Mathf.Abs(mStartVal - mEndVal) / 60f;
			mTweenId = LeanTween.value(mStartVal, mEndVal, mTime).setOnUpdate((float val) => {
                mContent.SetY(val);
			}).setOnComplete(()=>{
                mContent.SetY(mBot.anchoredPosition.y);
				moveSlowly();
			}).id;
		}

		void OnDisable()
		{
			LeanTween.cancel(mTweenId);
		}
	}
}
