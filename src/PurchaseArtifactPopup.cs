/*
 * Reveals a newly bought artifact: setInfo fills the icon, name, description and stars and records
 * where the card sits, then onDidShow plays a Spine opening animation whose callbacks hide the
 * icon, fade it and the stars in, and reveal the text and submit button. Closing is blocked until
 * that fade has started; hidePanel then flies a copy of the icon to the card position while the
 * popup itself closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System;
using Spine.Unity;
using Spine;

namespace IdleDefense
{
    public class PurchaseArtifactPopup : BasePanel
    {
        private const float ICON_FX_TIME = 1.5f;

        [Header("* Info")]
        [SerializeField]
        private GameObject mArtifactInfoBox;

        [SerializeField]
        private Image mImgArtifactIcon;

        [SerializeField]
        private Button mBtnSubmit;

        [SerializeField]
        private Text mTxtName;

        [SerializeField]
        private Text mTxtDescription;

        [SerializeField]
        private CanvasGroup mStarsGroup;

        [SerializeField]
        private HorizontalLayoutGroup mStarsGrid;

        [SerializeField]
        private List<Image> mStars;

        [Header("* FX")]
        [SerializeField]
        private SkeletonGraphic mOpenArtifactFX;

        [SerializeField]
        [SpineAnimation]
        private string mOpenAnimation;

        /// <summary>
        /// World position the icon copy flies to on close, supplied by setInfo.
        /// </summary>
        private Vector3 mCardPosition;

        /// <summary>
        /// Gate for hidePanel: false while the reveal is in progress, set true once the fade tween
        /// updates or the popup is disabled.
        /// </summary>
        private bool mDone;

        /// <summary>
        /// Every element of the reveal is hidden before the base enable runs, so a reopened popup
        /// starts blank; mDone is cleared last.
        /// </summary>
        protected override void OnEnable()
        {
            mArtifactInfoBox.SetActive(false);
            mTxtDescription.gameObject.SetActive(false);
            mTxtName.gameObject.SetActive(false);
            mBtnSubmit.gameObject.SetActive(false);
            mImgArtifactIcon.gameObject.SetActive(false);
            base.OnEnable();
            mDone = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mDone = true;
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            mArtifactInfoBox.SetActive(true);
            
            // hideIcon zeroes the icon's alpha and the star group, and showIcon, run from the
            // two-argument callback that receives a Spine event, fades them back in; the
            // single-argument callback reveals the text and submit button.
            mOpenArtifactFX.playFromStart(mOpenAnimation, false, () => { hideIcon(); }
                ,
                (trackEntry) => {
                    mTxtDescription.gameObject.SetActive(true);
                    mTxtName.gameObject.SetActive(true);
                    mBtnSubmit.gameObject.SetActive(true);
                }
                ,
                (trackEntry, e) => {
                    showIcon();
                });
        }

        public override void initialize()
        {
            base.initialize();

            mType = PanelType.Popup;
            // The submit button goes through hidePanel, so it is subject to the same mDone and
            // mProcess guards.
            mBtnSubmit.onClick.AddListener(btnSubmit);
        }

        internal void setInfo(ArtifactData artifactData, Vector3 pCardPosition)
        {
            this.mImgArtifactIcon.sprite = artifactData.getIcon();
            this.mTxtDescription.text = artifactData.getInfo();
            this.mTxtName.text = artifactData.getName();
            mCardPosition = pCardPosition;
            displayStars2(artifactData.getStars(), mStars, mStarsGrid);

            // The analytics event is logged only when RFirebaseManager.analytics is set.
            if (RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogEvent("buy_artifact");
            }
        }

        private IEnumerator iESortStars()
        {
            yield return null;

            mStarsGrid.enabled = false;
            mStars.Reverse();

            for (int i = 0; i < mStars.Count; i++)
            {
                mStars[i].transform.SetSiblingIndex(i);
            }
        }

        private void btnSubmit()
        {
            hidePanel();
        }
        private void hideIcon()
        {
            Color color = Color.white;
            color.a = 0f;
            mImgArtifactIcon.color = color;
            this.mStarsGroup.alpha = 0;
        }
        private void showIcon()
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.get_new_artifact);
            this.mImgArtifactIcon.gameObject.SetActive(true);
            // Fades icon and stars from 0 to 1 over 0.2 seconds; mDone flips true on the first
            // update, which is what unlocks hidePanel.
            LeanTween.value(0, 1, 0.2f).setOnUpdate((float val) =>
            {
                this.mStarsGroup.alpha = val;
                Color color = Color.white;
                color.a = 1 * val;
                this.mImgArtifactIcon.color = color;
                mDone = true;
            });
        }
        /// <summary>
        /// Replaces the base close: it returns early while the reveal is unfinished or a close is
        /// already running, and unhooks the close button so further taps do nothing. The icon is
        /// copied under the popup's parent so it stays visible while the popup shrinks away.
        /// </summary>
        public override void hidePanel()
        {
            if (!mDone)
            {
                return;
            }

            if (mProcess)
            {
                return;
            }
            if (this.mBtnClose != null)
            {
                this.mBtnClose.onClick.RemoveListener(this.hidePanel);
            }

            mProcess = true;

            GameObject iconFx = Instantiate(this.mImgArtifactIcon.gameObject);
            iconFx.transform.SetParent(this.transform.parent);
            iconFx.transform.position = this.mImgArtifactIcon.transform.position;
            iconFx.transform.localScale = Vector3.one;
            iconFx.GetComponent<Image>().color = Color.white;

            mImgArtifactIcon.gameObject.SetActive(false);

            // Flight time is distance divided by 9, e.g. 4.5 units takes 0.5 seconds.
            float time = Vector2.Distance(iconFx.transform.position, mCardPosition) / 9;

            // onDidHideEvent fires when the icon lands, separately from onDidHide, which runs when
            // the close animation ends and also clears mProcess.
            LeanTween.move(iconFx, mCardPosition, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                if (this.onDidHideEvent != null)
                {
                    this.onDidHideEvent();
                }

               Destroy(iconFx);
            });

            FXController.ClosePopup(this.mMainHub.transform, () =>
            {
                this.onDidHide();

                mProcess = false;
            });
        }

        /// <summary>
        /// Re-enables the layout group before SpritesCollection.populateStars15 sets the star
        /// images for the given count.
        /// </summary>
        private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid)
        {
            pStarsGrid.enabled = true;
            SpritesCollection.populateStars15(pStars, pNumberStar, pStarsGrid);
        }
    }
}
