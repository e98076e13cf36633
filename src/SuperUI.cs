using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// The layer above every scene panel: stage transitions, world intros, the processing layer
    /// and the question pop-up.
    /// </summary>
    public class SuperUI : MonoBehaviour
    {
        private static SuperUI mInstance;

        public IntroManager introManager;
        public StageTransitionFXController stageTransitionFX;

        [SerializeField] private GameObject mProcessingLayer;
        [SerializeField] private QuestionPopup mQuestionPopup;

        public static SuperUI instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            mInstance = this;
        }

        private void OnDestroy()
        {
            if (mInstance == this)
            {
                mInstance = null;
            }
        }

        /// <summary>
        /// Input is locked while a stage transition or an intro is on screen, and while the
        /// processing layer shows.
        /// </summary>
        public bool isLockInput()
        {
            return stageTransitionFX.gameObject.activeSelf || introManager.gameObject.activeSelf || mProcessingLayer.activeSelf;
        }

        /// <summary>
        /// pOnFinish runs once the screen is closed, before it opens again.
        /// </summary>
        public void playResetFX(Action pOnFinish)
        {
            stageTransitionFX.startResetFX(pOnFinish);
        }

        public void playNewWorldFX(Action pOnFinish)
        {
            stageTransitionFX.startNewWorldFX(pOnFinish);
        }

        /// <summary>
        /// pOnFinish runs once the screen is fully open.
        /// </summary>
        public void playOpenGameFX(Action pOnFinish)
        {
            stageTransitionFX.startOpenGameFX(pOnFinish);
        }

        public void showProcessingLayer(bool pShow)
        {
            mProcessingLayer.SetActive(pShow);
            mProcessingLayer.transform.SetAsLastSibling();
        }

        public void showQuestionPopup(string pTitle, string pQuestion, Action pOnYes, string pYesAnswer, Action pOnNo,
            string pNoAnswer, bool pShowCloseButton, float pWidth = 0, float pHeight = 0)
        {
            mQuestionPopup.show(pTitle, pQuestion, pOnYes, pYesAnswer, pOnNo, pNoAnswer, pShowCloseButton, pWidth, pHeight);
            showPopup();
        }

        /// <summary>
        /// One green answer button; the close button lets the player back out.
        /// </summary>
        public void showQuestionOneAnswerPopup(string pTitle, string pQuestion, Action pOnSelect, string pAnswer,
            bool pShowCloseButton = true, float pWidth = 0, float pHeight = 0)
        {
            mQuestionPopup.showOnlySelectAnswer(pTitle, pQuestion, pOnSelect, pAnswer, true, pShowCloseButton, pWidth, pHeight);
            showPopup();
        }

        /// <summary>
        /// Activating the pop-up plays its show; it is drawn above the other layers.
        /// </summary>
        private void showPopup()
        {
            mQuestionPopup.gameObject.SetActive(true);
            mQuestionPopup.transform.SetAsLastSibling();
        }
    }
}
