/*
 * Base for large popups that assemble themselves from a frame prefab, a header prefab and a
 * content view built by the subclass. initialize builds that hierarchy once and wires both the
 * frame's close button and the OnClosePopUp delegate to hideScene. showScene and hideScene then
 * toggle visibility, while OnEnable and OnDisable report activation through the show and hide
 * events. mAllowClose lets a caller block normal closing and hide the header close button, though
 * forceToHide still deactivates the object.
 */
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public abstract class BigPopUpScene : MonoBehaviour, IPanel
    {
        public BigPopUpFrame framePrefabs;
        public PopUpHeader headerPrefab;
        public Sprite headerIcon;
        public string headerTitle;
        private PopUpHeader mPopUpHeader;
        private Button mBtnClose;
        public delegate void ClosePopUp ();
        public ClosePopUp OnClosePopUp;

        /// <summary>
        /// Called once from initialize with the frame's content hub; subclasses instantiate their
        /// view there and may use the header.
        /// </summary>
        protected abstract Transform createContentView (Transform pContentHub, PopUpHeader pPopUpHeader);

        private bool mAllowClose = true;
        bool mInitialized;

        public bool active { get; set ; }

        public UnityAction onDidShowEvent { get; set; }

        public UnityAction onDidHideEvent { get; set; }

        public PanelType panelType {
            get { return PanelType.Panel; }
        }

        protected virtual void OnEnable ()
        {
            active = true;

            if (onDidShowEvent != null) {
                onDidShowEvent ();
            }
        }

        protected virtual void OnDisable ()
        {
            active = false;

            if (onDidHideEvent != null) {
                onDidHideEvent ();
            }
        }

        public virtual void initialize ()
        {
            OnClosePopUp += hideScene;

            BigPopUpFrame lFrame = framePrefabs.instantiate (transform, true);

            if (lFrame.btnCloseFrame != null)
                lFrame.btnCloseFrame.onClick.AddListener (() => { hideScene (); });

            mPopUpHeader = headerPrefab.instantiate (lFrame.headerHub, true);
            mPopUpHeader.create (this, headerIcon, headerTitle);

            createContentView (lFrame.contentHub, mPopUpHeader);

            // Taken from the header only after create has run, so getCloseButton returns null
            // until initialize completes.
            mBtnClose = mPopUpHeader.buttonClose;

            mInitialized = true;
        }

        public void showScene ()
        {
            // Needs initialize to have run first, since mPopUpHeader is only assigned there.
            transform.setVisible (true);

            mPopUpHeader.refresh ();
        }

        public void hideScene ()
        {
            if (!mAllowClose)
                return;

            transform.setVisible (false);
        }

        public Button getCloseButton ()
        {
            return mBtnClose;
        }

        public void allowClose (bool pValue)
        {
            mAllowClose = pValue;

            mPopUpHeader.buttonClose.gameObject.SetActive (mAllowClose);
        }

        public bool isInitialized ()
        {
            return mInitialized;
        }

        public void forceToHide ()
        { 
            gameObject.SetActive (false);
        }

        GameObject IPanel.gameObject {
            get {
                return base.gameObject;
            }
        }
    }
}
