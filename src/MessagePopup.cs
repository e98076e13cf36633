/*
 * Shows a modal message popup that pauses the game while it is open. onDidShow saves
 * Time.timeScale and sets it to 0; onDidHide restores it, reports the chosen action through
 * onDecided, and quits the application when the message was a crash report. setShow must run first
 * to set the text and to choose which of the send-email and try-again buttons appear. The action
 * resets to Ignore on each enable and becomes TryAgain only through the try-again button.
 */
using ralderix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class MessagePopup : BasePanel
    {
        [SerializeField]
        private Text mTxtMessage;

        [SerializeField]
        private Button mBtnSendEmail;

        [SerializeField]
        private Button mBtnTryAgain;

        private bool mForceToRestart;

        private bool mIsCrashReport;

        private string mEmailContent;

        public Action<MessagePopup.ActionType> onDecided;

        private MessagePopup.ActionType mActionType;

        private float mPreTimeScale;

        protected override void OnEnable()
        {
            base.OnEnable();
            this.mActionType = MessagePopup.ActionType.Ignore;
        }

        public void setShow(bool pIsCrashReport, string pMessage, bool pCanTryAgain = false, string pEmailContent = "")
        {
            this.mIsCrashReport = pIsCrashReport;
            this.mTxtMessage.text = pMessage;
            this.mEmailContent = pEmailContent;
            if (this.mIsCrashReport)
            {
                this.mForceToRestart = true;
                this.mBtnSendEmail.SetActive(true);
            }
            else
            {
                this.mForceToRestart = false;
                this.mBtnSendEmail.SetActive(false);
            }
            if (pCanTryAgain)
            {
                this.mBtnTryAgain.SetActive(true);
            }
            else
            {
                this.mBtnTryAgain.SetActive(false);
            }
        }

        /// <summary>
        /// Calls onDidHide directly rather than base.hidePanel, and showPanel likewise calls
        /// onDidShow, so this popup handles its own pause and restore.
        /// </summary>
        public override void hidePanel()
        {
            this.onDidHide();
        }

        protected override void showPanel()
        {
            this.onDidShow();
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            // Listeners are added on each show and removed with matching delegates in onDidHide,
            // so they don't pile up across shows.
            this.mBtnSendEmail.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnSendEmail_Pressed));
            this.mBtnTryAgain.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnTryAgain_Pressed));
            this.mPreTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            Time.timeScale = this.mPreTimeScale;
            this.mBtnSendEmail.onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.btnSendEmail_Pressed));
            this.mBtnTryAgain.onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.btnTryAgain_Pressed));
            if (this.onDecided != null)
            {
                this.onDecided(this.mActionType);
            }
            // Crash reports end the app after the callback; setShow sets this flag only for them.
            if (this.mForceToRestart)
            {
                Application.Quit();
            }
        }

        private void btnTryAgain_Pressed()
        {
            this.mActionType = MessagePopup.ActionType.TryAgain;
            this.hidePanel();
        }

        private void btnSendEmail_Pressed()
        {
            // Sends the report through the device's default mail app, then quits at once without
            // hiding the popup, so neither onDecided nor the time-scale restore runs.
            string pSubject = Utils.createEmailSubject();
            string pEmailBody = Utils.createEmailContent(this.mEmailContent);
            ralderix.EmailUtil.sendEmailByDefaultApp(pSubject, pEmailBody, RServer.EMAIL_TO, new string[]
            {
                RServer.EMAIL_CC_TO
            });
            Application.Quit();
        }

        public enum ActionType
        {
            Ignore,
            TryAgain
        }
    }
}
