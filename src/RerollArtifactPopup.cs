/*
 * Offers a choice between an artifact's current roll and a new one. setInfo restores both item
 * panels to the positions captured in initialize, fills names, descriptions, icons and stars, and
 * hides both items; onDidShow then slides the new item in during a Spine animation before
 * revealing the current one. selectItem applies the choice, replacing the current data only when
 * the new roll is taken, and hidePanel flies the chosen icon to the originating card and refreshes
 * that card. initialize must run before setInfo, since the positions it records are reused on
 * every opening.
 */
using ralderix;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class RerollArtifactPopup : BasePanel
    {
        [Header("* Item 1")]
        [SerializeField]
        private CanvasGroup mStarsGroup1;

        [SerializeField]
        private HorizontalLayoutGroup mStarsGrid1;

        [SerializeField]
        private GameObject mItem1;

        [SerializeField]
        private Image mImgIcon1;

        [SerializeField]
        private Text mTxtName1;

        [SerializeField]
        private Text mTxtDescription1;

        [SerializeField]
        private Button mBtnSelect1;

        [SerializeField]
        private List<Image> mImgStars1;

        [Header("* Item 2")]
        [SerializeField]
        private CanvasGroup mStarsGroup2;

        [SerializeField]
        private HorizontalLayoutGroup mStarsGrid2;

        [SerializeField]
        private GameObject mItem2;

        [SerializeField]
        private Image mImgIcon2;

        [SerializeField]
        private Text mTxtName2;

        [SerializeField]
        private Text mTxtDescription2;

        [SerializeField]
        private Button mBtnSelect2;

        [SerializeField]
        private List<Image> mImgStars2;

        [Header("* FX")]
        [SerializeField]
        private SkeletonGraphic mOpenArtifactFX;

        [SerializeField]
        [SpineAnimation]
        private string mOpenAnimation;

        [SerializeField]
        private Transform mStartMoveFXPoint;

        [SerializeField]
        private Transform mEndtMoveFXPoint;

        /// <summary>
        /// Card the reroll came from; its position is the flight target, and it is refreshed after
        /// the icon lands.
        /// </summary>
        private ArtifactCard mSelectedArtifactCard;

        private ArtifactData mCurrentData;
        private ArtifactData mNewData;

        private Vector3 mDefaultCurrentCardPos;
        private Vector3 mDefaultNewCardPos;

        private GameObject mSelectedIcon;
        private Vector3 mSelectedIconPosition;

        /// <summary>
        /// Gate for hidePanel: stays false until a choice is made, so the popup cannot be closed
        /// without choosing.
        /// </summary>
        private bool mSelected = false;

        public override void initialize()
        {
            base.initialize();

            // Positions are captured once here and restored by setInfo, undoing the move onDidShow
            // applies to the new item.
            mDefaultCurrentCardPos = mItem1.transform.position;
            mDefaultNewCardPos = mItem2.transform.position;

            mBtnSelect1.onClick.AddListener(() =>
            {
                selectItem(mCurrentData);
            });

            mBtnSelect2.onClick.AddListener(() =>
            {
                selectItem(mNewData);
            });
        }
        internal void setInfo(ArtifactData pArtifact1, ArtifactData pArtifact2, ArtifactCard pSelectedCard)
        {
            mItem1.transform.position = mDefaultCurrentCardPos;
            mItem2.transform.position = mDefaultNewCardPos;
            mBtnSelect1.gameObject.SetActive(true);
            mBtnSelect2.gameObject.SetActive(true);
            mImgIcon1.gameObject.SetActive(true);
            mImgIcon2.gameObject.SetActive(true);
            // Both items start hidden; onDidShow reveals the new one first and the current one
            // only after the slide-in.
            this.mItem2.SetActive(false);
            this.mItem1.SetActive(false);
            mSelectedArtifactCard = pSelectedCard;
            mCurrentData = pArtifact1;
            mNewData = pArtifact2;
            mImgIcon1.sprite = mCurrentData.getIcon();
            mTxtName1.text = mCurrentData.getName();
            mTxtDescription1.text = mCurrentData.getInfo();
            mImgIcon2.sprite = mNewData.getIcon();
            mTxtName2.text = mNewData.getName();
            mTxtDescription2.text = mNewData.getInfo();

            displayStars2(mCurrentData.getStars(), mImgStars1, mStarsGrid1);
            displayStars2(mNewData.getStars(), mImgStars2, this.mStarsGrid2);

            if (RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogEvent("reroll_artifact");
            }

            // Cleared on each opening so the popup stays open until the player chooses again.
            mSelected = false;
        }

        /// <summary>
        /// Same close sequence as the purchase popup, except the flying copy starts from the chosen
        /// icon's stored position and heads for the source card, and the close is refused until a
        /// choice is made or while a close is running.
        /// </summary>
        public override void hidePanel()
        {
            if (!mSelected)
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

            GameObject iconFx = Instantiate(this.mSelectedIcon.gameObject);
            iconFx.transform.SetParent(this.transform.parent);
            iconFx.transform.position = mSelectedIconPosition;
            iconFx.transform.localScale = Vector3.one;
            iconFx.GetComponent<Image>().color = Color.white;

            mSelectedIcon.SetActive(false);

            // Flight time is distance divided by 9, e.g. 2.7 units takes 0.3 seconds; the card is
            // refreshed only after landing, so it updates as the icon arrives.
            float time = Vector2.Distance(iconFx.transform.position, this.mSelectedArtifactCard.transform.position) / 9;

            LeanTween.move(iconFx, this.mSelectedArtifactCard.transform.position, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                if (this.onDidHideEvent != null)
                {
                    this.onDidHideEvent();
                }

                mSelectedArtifactCard.refresh();

                Destroy(iconFx);
            });

            FXController.ClosePopup(this.mMainHub.transform, () =>
            {
                this.onDidHide();

                mProcess = false;
            });
        }

        private IEnumerator iESortStars()
        {
            yield return null;

            mStarsGrid1.enabled = false;
            mImgStars1.Reverse();

            for (int i = 0; i < mImgStars1.Count; i++)
            {
                mImgStars1[i].transform.SetSiblingIndex(i);
            }

            mStarsGrid2.enabled = false;
            mImgStars2.Reverse();

            for (int i = 0; i < mImgStars2.Count; i++)
            {
                mImgStars2[i].transform.SetSiblingIndex(i);
            }
        }

        protected override void onDidShow()
        {
            base.onDidShow();

            // The new item is made active with its text and select button hidden, then placed at
            // the start point so it can slide to the end point.
            this.mItem2.SetActive(true);
            this.mTxtDescription2.gameObject.SetActive(false);
            this.mTxtName2.gameObject.SetActive(false);
            mBtnSelect2.gameObject.SetActive(false);
            this.mItem2.transform.position = mStartMoveFXPoint.position;
            mOpenArtifactFX.playFromStart(mOpenAnimation, false, () => { hideIcon(); }
                ,
                (trackEntry) =>
                {
                    // The 0.25 second slide ends by revealing the new item's text and button and
                    // only then showing the current item.
                    LeanTween.move(mItem2.gameObject, mEndtMoveFXPoint, 0.25f).setOnComplete(() =>
                    {
                        mTxtDescription2.gameObject.SetActive(true);
                        mTxtName2.gameObject.SetActive(true);
                        mBtnSelect2.gameObject.SetActive(true);
                        this.mItem1.SetActive(true);
                    });
                }
                ,
                (trackEntry, e) =>
                {
                    showIcon();
                });
        }

        /// <summary>
        /// Only the new item's icon and stars are faded; the current item keeps its normal colours.
        /// </summary>
        private void hideIcon()
        {
            Color color = Color.white;
            color.a = 0f;
            this.mImgIcon2.color = color;
            this.mStarsGroup2.alpha = 0;
        }

        private void showIcon()
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.get_new_artifact);
            this.mImgIcon2.gameObject.SetActive(true);
            LeanTween.value(0, 1, 0.2f).setOnUpdate((float val) =>
           {
               this.mStarsGroup2.alpha = val;
               Color color = Color.white;
               color.a = 1 * val;
               this.mImgIcon2.color = color;
           });
        }

        /// <summary>
        /// Both buttons are hidden first so the choice can only be made once. Keeping the current
        /// roll just hides the new item; taking the new one calls replace on the current data, then
        /// has the artifact group recompute bonuses and run its unlock-or-upgrade handling before
        /// hiding the old item. A null argument logs an error and returns before any data changes
        /// or mSelected is set.
        /// </summary>
        private void selectItem(ArtifactData pArtifactData)
        {
            mBtnSelect1.gameObject.SetActive(false);
            mBtnSelect2.gameObject.SetActive(false);
            if (pArtifactData == null)
            {
                Debug.LogError("artifact data can not be null!");
                return;
            }

            if (pArtifactData == mCurrentData)
            {
                mItem2.SetActive(false);
                mSelectedIcon = mImgIcon1.gameObject;
                mSelectedIconPosition = mImgIcon1.transform.position;
            }
            else if (pArtifactData == mNewData)
            {
                mCurrentData.replace(mNewData);
                // Bonus info is recomputed after replace so it reads the new roll's values.
                mCurrentData.getArtifactGroup().updateBonusInfo();
                mCurrentData.getArtifactGroup().onArtifactUnlockOrUpgrade();

                mItem1.SetActive(false);

                mSelectedIcon = mImgIcon2.gameObject;
                mSelectedIconPosition = mImgIcon2.transform.position;
            }

            // Set before hidePanel, which refuses to run while it is false.
            mSelected = true;

            hidePanel();
        }

        /// <summary>
        /// Re-enables the layout group, then has SpritesCollection.populateStars15 set the star
        /// images for the count.
        /// </summary>
        private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid)
        {
            pStarsGrid.enabled = true;
            SpritesCollection.populateStars15(pStars, pNumberStar, pStarsGrid);
        }
    }
}
