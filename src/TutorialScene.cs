using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    /// <summary>
    /// The overlay the tutorial steps draw on: a focus frame around the target, an arrow beside
    /// it, a message box and a layer that blocks input to the game below. The arrow and the
    /// message share the focus frame's parent, so their places are counted from the frame.
    /// </summary>
    public class TutorialScene : MonoBehaviour
    {
        public enum FocusAlign
        {
            Top,
            TopLeft,
            TopRight,
            Bottom,
            BottomLeft,
            Right
        }

        [SerializeField] private GameObject mBlockInputLayer;
        [SerializeField] private RectTransform mFocusFX;
        [SerializeField] private RectTransform mTutArrow;
        [SerializeField] private RectTransform mMessageBox;
        [SerializeField] private Text mTxtMessage;

        private Transform mFocusTarget;

        /// <summary>
        /// Builds the tutorial manager of this battle scene; the overlay starts hidden.
        /// </summary>
        public void init(GameScene pGameScene)
        {
            TutorialManager.newInstance(pGameScene.gameManager, this);
            setSceneVisible(false);
        }

        /// <summary>
        /// The frame follows a moving target, such as a card in a scrolling list.
        /// </summary>
        private void LateUpdate()
        {
            if (mFocusTarget != null)
            {
                mFocusFX.position = mFocusTarget.position;
            }
        }

        public TutorialScene setSceneVisible(bool pVisible)
        {
            gameObject.SetActive(pVisible);
            return this;
        }

        public TutorialScene setBlockInput(bool pBlock)
        {
            mBlockInputLayer.SetActive(pBlock);
            return this;
        }

        public TutorialScene hideAll()
        {
            stopSwipeFocus();
            setFocusFXVisble(false);
            setTutArrowVisible(false);
            setMessageVisible(false);
            return this;
        }

        /// <summary>
        /// The frame closes from pFromSize to pToSize around the target in pDuration real seconds,
        /// then pOnFocused runs.
        /// </summary>
        public TutorialScene focusTo(Transform pTarget, Vector2 pFromSize, Vector2 pToSize, float pDuration, Action pOnFocused)
        {
            stopSwipeFocus();
            mFocusTarget = pTarget;
            mFocusFX.position = pTarget.position;
            return playFocus(pFromSize, pToSize, pDuration, pOnFocused);
        }

        public TutorialScene focusTo(Vector2 pPosition, Vector2 pFromSize, Vector2 pToSize, float pDuration, Action pOnFocused)
        {
            stopSwipeFocus();
            mFocusFX.position = pPosition;
            return playFocus(pFromSize, pToSize, pDuration, pOnFocused);
        }

        private TutorialScene playFocus(Vector2 pFromSize, Vector2 pToSize, float pDuration, Action pOnFocused)
        {
            setFocusFXVisble(true);
            mFocusFX.sizeDelta = pFromSize;
            LeanTween.value(mFocusFX.gameObject, 0f, 1f, pDuration).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                mFocusFX.sizeDelta = pFromSize + (pToSize - pFromSize) * val;
            }).setOnComplete(() =>
            {
                if (pOnFocused != null)
                {
                    pOnFocused();
                }
            });
            return this;
        }

        /// <summary>
        /// Frames the target at pScale times its size and keeps following it.
        /// </summary>
        public void setFocusTarget(Transform pTarget, float pScale)
        {
            stopSwipeFocus();
            mFocusTarget = pTarget;
            mFocusFX.position = pTarget.position;
            RectTransform targetRect = pTarget.GetComponent<RectTransform>();
            if (targetRect != null)
            {
                mFocusFX.sizeDelta = targetRect.sizeDelta * pScale;
            }
            setFocusFXVisble(true);
        }

        /// <summary>
        /// Frames a fixed place with a fixed size.
        /// </summary>
        public void pointTo(Vector2 pPosition, Vector2 pSize)
        {
            stopSwipeFocus();
            mFocusFX.position = pPosition;
            mFocusFX.sizeDelta = pSize;
            setFocusFXVisble(true);
        }

        /// <summary>
        /// Stops the frame following its target and any frame animation.
        /// </summary>
        public void stopSwipeFocus()
        {
            LeanTween.cancel(mFocusFX.gameObject);
            mFocusTarget = null;
        }

        /// <summary>
        /// The arrow sits on the pAlign side of the frame, moved by pOffset.
        /// </summary>
        public void showArrow(FocusAlign pAlign, Vector2 pOffset = default(Vector2))
        {
            mTutArrow.localPosition = mFocusFX.localPosition + toLocal(scaleBy(getDirection(pAlign), mFocusFX.sizeDelta * 0.5f) + pOffset);
            setTutArrowVisible(true);
        }

        /// <summary>
        /// The box sits on the pAlign side of the frame, beyond the arrow. With pPopIn it grows in
        /// from nothing.
        /// </summary>
        public void showMessage(string pMessage, FocusAlign pAlign, bool pPopIn = false)
        {
            Vector2 reach = mFocusFX.sizeDelta * 0.5f + mTutArrow.sizeDelta + mMessageBox.sizeDelta * 0.5f;
            showMessage(mFocusFX.localPosition + toLocal(scaleBy(getDirection(pAlign), reach)), pMessage, pPopIn);
        }

        /// <summary>
        /// pPosition is counted from the centre of the overlay.
        /// </summary>
        public void showMessage(string pMessage, Vector2 pPosition, bool pPopIn)
        {
            showMessage(toLocal(pPosition), pMessage, pPopIn);
        }

        private void showMessage(Vector3 pLocalPosition, string pMessage, bool pPopIn)
        {
            mTxtMessage.text = pMessage;
            mMessageBox.localPosition = pLocalPosition;
            setMessageVisible(true);
            LeanTween.cancel(mMessageBox.gameObject);
            mMessageBox.localScale = Vector3.one;
            if (pPopIn)
            {
                LeanTween.value(mMessageBox.gameObject, 0f, 1f, 0.3f).setIgnoreTimeScale(true).setOnUpdate((float val) =>
                {
                    mMessageBox.localScale = Vector3.one * val;
                });
            }
        }

        public void setTutArrowVisible(bool pVisible)
        {
            mTutArrow.gameObject.SetActive(pVisible);
        }

        public void setFocusFXVisble(bool pVisible)
        {
            mFocusFX.gameObject.SetActive(pVisible);
        }

        public void setMessageVisible(bool pVisible)
        {
            mMessageBox.gameObject.SetActive(pVisible);
        }

        private static Vector2 getDirection(FocusAlign pAlign)
        {
            switch (pAlign)
            {
                case FocusAlign.Top:
                    return new Vector2(0f, 1f);
                case FocusAlign.TopLeft:
                    return new Vector2(-1f, 1f);
                case FocusAlign.TopRight:
                    return new Vector2(1f, 1f);
                case FocusAlign.Bottom:
                    return new Vector2(0f, -1f);
                case FocusAlign.BottomLeft:
                    return new Vector2(-1f, -1f);
                default:
                    return new Vector2(1f, 0f);
            }
        }

        private static Vector2 scaleBy(Vector2 pDirection, Vector2 pReach)
        {
            return new Vector2(pDirection.x * pReach.x, pDirection.y * pReach.y);
        }

        private static Vector3 toLocal(Vector2 pValue)
        {
            return new Vector3(pValue.x, pValue.y, 0f);
        }
    }
}
