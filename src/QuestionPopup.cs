/*
 * Yes/no dialog. show or showOnlySelectAnswer fill the texts, store the callbacks and can resize
 * the main frame. Pressing a button records the choice and hides the panel, and onDidHide runs the
 * matching callback once the hide is done. OnEnable resets the choice, so closing the popup any
 * other way runs neither callback. The callbacks stay stored until the next show call replaces
 * them.
 */
using ralderix;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class QuestionPopup : BasePanel
    {
        public Action onPressedYes;
        public Action onPressedNo;

        [SerializeField] private Text mTxtYes;
        [SerializeField] private Text mTxtNo;
        [SerializeField] private Button mBtnYes;
        [SerializeField] private Button mBtnNo;
        [SerializeField] private Text mTxtTitle;
        [SerializeField] private Text mTxtQuestion;
        /// <summary>
        /// The choice made during the current showing; onDidHide reads it.
        /// </summary>
        private Selection mSelection;

        void Start()
        {
            mBtnYes.onClick.AddListener(BtnYest_Pressed);
            mBtnNo.onClick.AddListener(BtnNo_Pressed);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Reset on each opening so a choice from an earlier showing cannot fire its callback
            // again.
            mSelection = Selection.None;
        }

        public void show(string pTitle, string pQuestion, Action pOnYes, string pYesAnswer, Action pOnNo,
            string pNoAnswer, bool pShowCloseButton, float pWidth = 0, float pHeight = 0)
        {
            mBtnYes.SetActive(true);
            mBtnNo.SetActive(true);

            onPressedYes = pOnYes;
            onPressedNo = pOnNo;
            mTxtYes.text = pYesAnswer;
            mTxtNo.text = pNoAnswer;
            mTxtQuestion.text = pQuestion;
            mTxtTitle.text = pTitle;
            mBtnClose.SetActive(pShowCloseButton);

            // Only positive values change the size. A 0 keeps the current width or height, which
            // may come from an earlier call since nothing resets it. Example: pWidth 600 and
            // pHeight 0 give a width of 600 and leave the height unchanged.
            if (pWidth > 0 || pHeight > 0)
            {
                RectTransform lRT = mMainHub.GetComponent<RectTransform>();
                if (pWidth > 0)
                {
                    lRT.sizeDelta = new Vector2(pWidth, lRT.sizeDelta.y);
                }

                if (pHeight > 0)
                {
                    lRT.sizeDelta = new Vector2(lRT.sizeDelta.x, pHeight);
                }
            }
        }

        public void showOnlySelectAnswer(string pTitle, string pQuestion, Action pOnSelect, string pAnswer,
            bool showGreenOrRed, bool pShowCloseButton, float pWidth = 0, float pHeight = 0)
        {
            // true shows only the yes button, bound to pOnSelect; false shows only the no button.
            // The other callback is set to null so it cannot fire.
            if (showGreenOrRed)
            {
                mBtnYes.SetActive(true);
                mBtnNo.SetActive(false);
                onPressedYes = pOnSelect;
                onPressedNo = null;
                mTxtYes.text = pAnswer;
            }
            else
            {
                mBtnYes.SetActive(false);
                mBtnNo.SetActive(true);
                onPressedNo = pOnSelect;
                onPressedYes = null;
                mTxtNo.text = pAnswer;
            }

            mTxtQuestion.text = pQuestion;
            mTxtTitle.text = pTitle;
            mBtnClose.SetActive(pShowCloseButton);

            if (pWidth > 0 || pHeight > 0)
            {
                RectTransform lRT = mMainHub.GetComponent<RectTransform>();
                if (pWidth > 0)
                {
                    lRT.sizeDelta = new Vector2(pWidth, lRT.sizeDelta.y);
                }

                if (pHeight > 0)
                {
                    lRT.sizeDelta = new Vector2(lRT.sizeDelta.x, pHeight);
                }
            }
        }

        private void BtnNo_Pressed()
        {
            mSelection = Selection.No;
            // The callback runs later from onDidHide, not here, so it fires after the panel has
            // hidden.
            hidePanel();
        }

        private void BtnYest_Pressed()
        {
            mSelection = Selection.Yes;
            hidePanel();
        }

        protected override void onDidHide()
        {
            // Null callbacks are skipped, and Selection.None runs nothing.
            if (mSelection == Selection.No)
            {
                if (onPressedNo != null)
                {
                    onPressedNo();
                }
            }
            else if (mSelection == Selection.Yes)
            {
                if (onPressedYes != null)
                {
                    onPressedYes();
                }
            }

            // The base hide logic runs after the callback.
            base.onDidHide();
        }

        public enum Selection
        {
            None,
            Yes,
            No
        }
    }
}
