/*
 * Shows a power-up's remaining time as a world-space icon and text that follow a UI root object.
 * setup supplies the timer, icon and root and sets mInitialized; until then Update skips
 * repositioning and the update coroutine waits. The coroutine refreshes the text once per second
 * and hides only the text while any menu panel is open. When the timer stops, it deactivates both
 * the root and this object. Each enable also plays a vertical scale-in driven by mAnimationCurve.
 */
using System.Collections;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class PowerUpCoutdownShowV2 : MonoBehaviour
    {
        public Transform iconCenter;

        [SerializeField]
        private AnimationCurve mAnimationCurve;
        [SerializeField]
        private SpriteRenderer mImgPowerupIcon;
        [SerializeField]
        private TextMesh mTxtCoutdown;

        private Transform mRelatedUIObj;
        private TimerTask mTimerTask;
        private bool mWarning;
        private int mTweenId;
        private Coroutine mWarningCoroutine;
        bool mInitialized;
        int mPowerUpType;
        Vector3 mDefaultTextScale;

        private bool isBlockedUIView
        {
            get { return MenuScene.instance.isThereAnyPanelActive(); }
        }

        /// <summary>
        /// The text mesh is drawn in the icon's sorting layer one order above it, so it renders on
        /// top of the sprite. Its starting scale is saved so that turning the warning off can
        /// restore it.
        /// </summary>
        private void Start()
        {
            mTxtCoutdown.text = string.Empty;
            mTxtCoutdown.GetComponent<MeshRenderer>().enabled = true;
            mTxtCoutdown.GetComponent<MeshRenderer>().sortingLayerName = mImgPowerupIcon.sortingLayerName;
            mTxtCoutdown.GetComponent<MeshRenderer>().sortingOrder = mImgPowerupIcon.sortingOrder + 1;
            mDefaultTextScale = mTxtCoutdown.transform.localScale;
        }

        private void OnEnable()
        {
            StartCoroutine(iEUpdate());

            ScaleFX();
        }

        IEnumerator iEUpdate()
        {
            var updateDelay = new WaitForSeconds(1f);

            // Reset on each run so that a reused instance starts with the warning off.
            mWarning = false;

            while (!mInitialized)
            {
                yield return null;
            }

            while (true)
            {
                if (mTimerTask == null)
                {
                    yield return updateDelay;
                    continue;
                }

                // While a panel is open, the text is hidden and the timer is not read, so a timer
                // that ends meanwhile is noticed on the first tick after the panels close.
                if (!isBlockedUIView)
                {
                    mTxtCoutdown.gameObject.SetActive(true);
                    if (mTimerTask.isRunning())
                    {
                        var remainSec = mTimerTask.getRemainSeconds();
                        mTxtCoutdown.text = Utils.FormatTimeHHMMss(remainSec, false);
                        // The warning is on below ten seconds remaining; e.g. 9 remaining turns it
                        // on, and 10 or more turns it off.
                        if (remainSec < 10)
                        {
                            setWaring(true);
                        }
                        else
                        {
                            setWaring(false);
                        }
                    }
                    else
                    {
                        // Hiding the root as well makes that pair inactive, so the HUD's pool can
                        // hand it out again.
                        mRelatedUIObj.SetActive(false);
                        this.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mTxtCoutdown.gameObject.SetActive(false);
                }

                yield return updateDelay;
            }
        }

        public void setup(TimerTask pTimerTask, Sprite pIcon, Transform pRelatedUIObj)
        {
            mTimerTask = pTimerTask;
            mImgPowerupIcon.sprite = pIcon;
            this.mRelatedUIObj = pRelatedUIObj;
            mInitialized = true;
        }

        private void Update()
        {
            if (!mInitialized)
            {
                return;
            }

            this.transform.position = CameraRenderer.instance.getCorrespondingPositionInMainCamera(mRelatedUIObj);
        }

        /// <summary>
        /// Acts only when the state changes, so calling it every second does no repeated work.
        /// Turning the warning off cancels the tween and coroutine and restores the saved text
        /// scale.
        /// </summary>
        private void setWaring(bool value)
        {
            if (mWarning != value)
            {
                mWarning = value;

                if (value)
                {
                    LeanTween.cancel(mTweenId);
                    if (mWarningCoroutine != null)
                    {
                        StopCoroutine(mWarningCoroutine);
                    }
                }
                else
                {
                    LeanTween.cancel(mTweenId);
                    if (mWarningCoroutine != null)
                    {
                        StopCoroutine(mWarningCoroutine);
                    }
                    mTxtCoutdown.transform.localScale = mDefaultTextScale;
                }
            }
        }

        /// <summary>
        /// Clearing the warning restores the text scale if it was on, so a reused instance starts
        /// from its default size.
        /// </summary>
        private void OnDisable()
        {
            setWaring(false);
            LeanTween.cancel(this.gameObject);
        }

        internal int GetPowerUpType()
        {
            return mPowerUpType;
        }

        /// <summary>
        /// Scale Y follows the curve over 0.6 s and is then set to exactly 1, so the final scale
        /// does not depend on the curve's last key.
        /// </summary>
        private void ScaleFX()
        {
            LeanTween.value(0, 1f, .6f)
               .setOnUpdate((float lerp) =>
               {
                   var scaleY = mAnimationCurve.Evaluate(lerp);
                   this.transform.SetScaleY(scaleY);
                   return;
               })
               .setOnComplete(() =>
               {
                   this.transform.SetScaleY(1);
               });
        }
    }
}
