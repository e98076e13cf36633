/*
 * Gives UI panels a shared show and hide lifecycle driven by GameObject activation: enabling the
 * object runs showPanel, and each hide path ends in onDidHide, which deactivates it again.
 * Popup-type panels animate their main hub through FXController and use mProcess to ignore
 * overlapping requests until the animation callback fires, while other types switch state at once.
 * initialize must run once to mark the panel ready and leave it hidden.
 */
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BasePanel : MonoBehaviour, IPanel
    {
        [SerializeField] protected Button mBtnClose;

        [SerializeField] protected GameObject mMainHub;

        /// <summary>
        /// True while an open or close animation is running; showPanel and hidePanel return early
        /// while it is set, and only the animation callbacks or forceToHide clear it.
        /// </summary>
        protected bool mProcess;

        protected bool mInitialized;

        [SerializeField] protected PanelType mType;

        public bool active { get; set; }

        public UnityAction onDidShowEvent { get; set; }

        public UnityAction onDidHideEvent { get; set; }

        public PanelType panelType {
            get {
                return mType;
            }
            set {
                mType = value;
            }
        }

        protected virtual void OnEnable ()
        {
            showPanel ();
        }

        protected virtual void OnDisable ()
        {
            LeanTween.cancel (gameObject);
        }

        protected virtual void showPanel ()
        {
            if (mType == PanelType.Popup) {
                // The sound plays before the mProcess check, so a repeated show during an
                // animation still plays it.
                SoundManager.PlayUISFX (SoundsCollection.KEY.pop_up);

                if (mProcess)
                    return;
                
                mProcess = true;

                FXController.OpenPopup (mMainHub.transform, () => {
                    onDidShow ();
                    mProcess = false;
                });
            } else {
                onDidShow ();
            }
        }

        public virtual void hidePanel ()
        {
            if (mType == PanelType.Popup) {
                if (mProcess)
                    return;
                
                mProcess = true;

                FXController.ClosePopup (mMainHub.transform, () => {
                    mProcess = false;

                    onDidHide ();
                });
            } else {
                onDidHide ();    
            }
            

        }

        public void forceToHide ()
        {
            LeanTween.cancel (mMainHub);

            // Clears mProcess here instead of waiting for a popup callback, so the next show or
            // hide is not blocked by an interrupted animation.
            mProcess = false;

            onDidHide ();
        }

        public virtual void initialize ()
        {
            mInitialized = true;

            gameObject.SetActive (false);
        }

        public bool isInitialized ()
        {
            return mInitialized;
        }

        protected virtual void onDidShow ()
        {
            if (onDidShowEvent != null) {
                onDidShowEvent ();
            }

            if (mBtnClose) {
                mBtnClose.onClick.AddListener (hidePanel);
            }

            active = true;
        }

        protected virtual void onDidHide ()
        {
            // Deactivating first triggers OnDisable, which cancels tweens on the panel object
            // before listeners hear about the hide.
            gameObject.SetActive (false);

            if (onDidHideEvent != null) {
                onDidHideEvent ();
            }

            if (mBtnClose) {
                // Pairs with the AddListener in onDidShow, so the close button is wired to
                // hidePanel only while the panel is shown.
                mBtnClose.onClick.RemoveListener (hidePanel);
            }

            active = false;
        }

        GameObject IPanel.gameObject {
            get {
                return base.gameObject;
            }
        }
    }
}
