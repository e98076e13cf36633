/*
 * Runs the top-bar gold and gem display. While the view is enabled it listens for gold and gem
 * change events; each event sets the amount text from the current currency data and plays the gain
 * sound. If no menu panel is open, the handler also bubbles the icon and, for a positive gain,
 * floats a "+amount" text taken from a per-currency list. setAmount lets callers write both texts
 * directly, and the icon-position getters give other code a target point in canvas or main-camera
 * space.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CurrencyView : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the icon bubble played on each change.
        /// </summary>
        private const float CURRENCY_FX_TIME = 0.25f;

        [Header("* Gold")]
        [SerializeField] private Image mImgGoldIcon;
        [SerializeField] private Text mTxGoldtAmount;
        [SerializeField] private Transform mFXsGoldContainer;
        /// <summary>
        /// Floating "+amount" texts handed out through obtain and hidden again when their tween
        /// ends.
        /// </summary>
        [SerializeField] List<Text> mTxtGoldFXs;

        [Header("* Gem")]
        [SerializeField] private Image mImgGemIcon;
        [SerializeField] private Text mTxtGemAmount;
        [SerializeField] private Transform mFxsGemContainer;
        [SerializeField] List<Text> mTxtGemFXs;

        RGame mRGame { get { return RGame.getInstance(); } }

        /// <summary>
        /// True whenever MenuScene has any panel open; the change handlers then update the text but
        /// skip the visual effects.
        /// </summary>
        private bool isBlockedUIView { get { return MenuScene.instance.isThereAnyPanelActive(); } }

        private void Awake()
        {
        }

        private void Start()
        {
            mTxtGemFXs.free();
            mTxtGoldFXs.free();
        }

        void OnEnable()
        {
            // Subscriptions follow the enabled state, so a disabled view misses changes until
            // setAmount or the next event brings it up to date.
            mRGame.getEventDispatcher().addListener<GoldChangeEvent>(this.onGoldChanged);
            mRGame.getEventDispatcher().addListener<GemChangeEvent>(this.onGemChanged);
        }

        void OnDisable()
        {
            mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(this.onGoldChanged);
            mRGame.getEventDispatcher().removeListener<GemChangeEvent>(this.onGemChanged);
        }

        public void OnDestroy()
        {
        }

        public void initialize()
        {
        }

        public void setAmount(string pGold, string pGem)
        {
            this.mTxGoldtAmount.text = pGold;
            this.mTxtGemAmount.text = pGem;
        }

        public Vector3 getGemIconPosition(bool inCanvas = false)
        {
            // With inCanvas true the icon's own world position is returned; otherwise
            // CameraRenderer converts the icon transform to the matching position in the main
            // camera.
            if (inCanvas)
                return this.mImgGemIcon.transform.position;
            return CameraRenderer.instance.getCorrespondingPositionInMainCamera(this.mImgGemIcon.transform);
        }

        public Vector3 getGoldIconPosition(bool inCanvas = false)
        {
            if (inCanvas)
                return this.mImgGoldIcon.transform.position;
            return CameraRenderer.instance.getCorrespondingPositionInMainCamera(this.mImgGoldIcon.transform);
        }

        /// <summary>
        /// true plays the effect on the gold icon, false on the gem icon.
        /// </summary>
        private void playCurrencyFX(bool isGoldOrGem)
        {
            if (isGoldOrGem) {
                // Cancelling the running tween and resetting the scale makes a quick second change
                // start the bubble from normal size instead of mid-bubble.
                LeanTween.cancel(this.mImgGoldIcon.gameObject);
                this.mImgGoldIcon.transform.localScale = Vector3.one;
                FXController.Bubble(this.mImgGoldIcon.transform, CURRENCY_FX_TIME);
            } else {
                LeanTween.cancel(this.mImgGemIcon.gameObject);
                this.mImgGemIcon.transform.localScale = Vector3.one;
                FXController.Bubble(this.mImgGemIcon.transform, CURRENCY_FX_TIME);
            }
        }

        private void onGoldChanged(GoldChangeEvent e)
        {
            // Any exception in the handler ends it silently, so the steps after the failing one
            // are skipped for that event.
            try
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.gold_gain);
                this.mTxGoldtAmount.text = GameData.getInstance().getCurrencyGroup().getGoldDistplay();

                // The amount text has already been set at this point, so an open panel only
                // suppresses the bubble and the floating text.
                if (this.isBlockedUIView)
                    return;

                this.playCurrencyFX(true);

                GoldChangeEvent lEvent = e;
                // Only a positive gain floats text; a spend or a zero change still bubbles the
                // icon.
                if (lEvent.additionalGold.CompareTo(0f) > 0)
                {
                    this.showCurrencyTextFX(true, lEvent.additionalGold.GetKKKString());
                }
            }
            catch (Exception) {
                
            }
        }

        private void onGemChanged(GemChangeEvent e)
        {
            try
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.gem_gain);
                // getCurrentGem is used here, whereas CurrencyHub shows gems through
                // getGemDisplay.
                string gemAmount = GameData.getInstance().getCurrencyGroup().getCurrentGem();
                this.mTxtGemAmount.text = gemAmount;

                if (this.isBlockedUIView)
                    return;

                this.playCurrencyFX(false);

                GemChangeEvent lEvent = e;
                if (lEvent.additionalGem.CompareTo(0f) > 0)
                {
                    this.showCurrencyTextFX(false, lEvent.additionalGem.GetKKKString());
                }
            }
            catch (Exception)
            {

            }
        }

        #region JUICY

        private void showCurrencyTextFX(bool pIsGold, string pValue)
        {
            Text txt = null;
            if (pIsGold)
            {
                // Gets a Text from the gold list through obtain, under the gold FX container; the
                // gem branch does the same with the gem list.
                txt = mTxtGoldFXs.obtain(mFXsGoldContainer, 5);
            }
            else
                txt = mTxtGemFXs.obtain(mFxsGemContainer, 5);
            txt.SetActive(true);

            txt.text = string.Format("+{0}", pValue);
            // Moving the text to the last sibling draws it above the other texts in its container.
            txt.transform.SetAsLastSibling();
            // A reused Text may still be moving; cancelling first keeps two tweens from driving
            // the same object.
            LeanTween.cancel(txt.gameObject);
            // Slides the text's local X from 0 to 30 over 0.75 seconds, then hides it so it can be
            // handed out again.
            LeanTween.value(txt.gameObject, 0, 30, 0.75f).setOnUpdate((float val) => {
                txt.transform.SetLocalX(val);
            }).setOnComplete(() => {
                txt.SetActive(false);                
            });
        }

        #endregion
    }
}
