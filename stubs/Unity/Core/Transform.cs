// Stand-in for Unity's engine (headless): Transform (parent, children, sibling order, local and world
// position, rotation and scale) and RectTransform (anchored position and size, without a layout pass).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        private Vector3 mLocalPosition = new Vector3(0f, 0f, 0f);
        private Quaternion mLocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 mLocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        // --- hierarchy ---

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform lT = this;
                while (lT.mParent != null)
                {
                    lT = lT.mParent;
                }
                return lT;
            }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public void SetParent(Transform pParent)
        {
            SetParent(pParent, true);
        }

        public void SetParent(Transform pParent, bool pWorldPositionStays)
        {
            if (pParent == mParent)
            {
                return;
            }
            Vector3 lPos = position;
            Quaternion lRot = rotation;
            Vector3 lScale = lossyScale;
            bool lWasActive = gameObject.activeInHierarchy;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            mParent = pParent;
            if (pParent != null)
            {
                pParent.mChildren.Add(this);
                // Attaching a child here makes a parent that is still marked blank active. Unity's
                // SetParent never changes the parent's active state.
                if (pParent.gameObject.mBlank)
                {
                    pParent.gameObject.SetActive(true);
                }
            }
            if (pWorldPositionStays)
            {
                position = lPos;
                rotation = lRot;
                Vector3 lParentScale = mParent != null ? mParent.lossyScale : new Vector3(1f, 1f, 1f);
                mLocalScale = new Vector3(div(lScale.x, lParentScale.x), div(lScale.y, lParentScale.y), div(lScale.z, lParentScale.z));
            }
            bool lIsActive = gameObject.activeInHierarchy;
            if (lWasActive != lIsActive)
            {
                Lifecycle.hierarchyActivityChanged(gameObject, lIsActive);
            }
        }

        public Transform GetChild(int pIndex)
        {
            // A stand-in's child that the missing scene or prefab had (an icon in a button): a
            // blank one, made when asked for, carrying the components asked of it.
            while (gameObject.mIsPlaceholder && pIndex >= mChildren.Count)
            {
                GameObject lChild = new GameObject("child" + mChildren.Count);
                lChild.mIsPlaceholder = true;
                lChild.transform.mParent = this;
                mChildren.Add(lChild.transform);
            }
            return mChildren[pIndex];
        }

        public int GetSiblingIndex()
        {
            // An object with no parent gives 0 here. Unity gives its place among the scene's root
            // objects.
            return mParent != null ? mParent.mChildren.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int pIndex)
        {
            // A root object is left where it is, whereas Unity moves it among the scene's root
            // objects.
            if (mParent == null)
            {
                return;
            }
            List<Transform> lSiblings = mParent.mChildren;
            lSiblings.Remove(this);
            lSiblings.Insert(System.Math.Clamp(pIndex, 0, lSiblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }

        // --- local values ---

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        // --- world values ---

        public Vector3 position
        {
            get { return mParent != null ? mParent.TransformPoint(mLocalPosition) : mLocalPosition; }
            set { mLocalPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return mParent != null ? mParent.rotation * mLocalRotation : mLocalRotation; }
            set { mLocalRotation = mParent != null ? Quaternion.Inverse(mParent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// Product of the local scales up the hierarchy (rotation ignored).
        public Vector3 lossyScale
        {
            get
            {
                Vector3 lS = mLocalScale;
                for (Transform lT = mParent; lT != null; lT = lT.mParent)
                {
                    lS = new Vector3(lS.x * lT.mLocalScale.x, lS.y * lT.mLocalScale.y, lS.z * lT.mLocalScale.z);
                }
                return lS;
            }
        }

        public Vector3 right
        {
            get { return rotation * (new Vector3(1f, 0f, 0f)); }
        }

        public Vector3 forward
        {
            get { return rotation * (new Vector3(0f, 0f, 1f)); }
        }

        public Vector3 TransformPoint(Vector3 pLocal)
        {
            Vector3 lP = mLocalRotation * (new Vector3(pLocal.x * mLocalScale.x, pLocal.y * mLocalScale.y, pLocal.z * mLocalScale.z));
            lP = new Vector3(lP.x + mLocalPosition.x, lP.y + mLocalPosition.y, lP.z + mLocalPosition.z);
            return mParent != null ? mParent.TransformPoint(lP) : lP;
        }

        public Vector3 InverseTransformPoint(Vector3 pWorld)
        {
            Vector3 lP = mParent != null ? mParent.InverseTransformPoint(pWorld) : pWorld;
            lP = Quaternion.Inverse(mLocalRotation) * (new Vector3(lP.x - mLocalPosition.x, lP.y - mLocalPosition.y, lP.z - mLocalPosition.z));
            return new Vector3(div(lP.x, mLocalScale.x), div(lP.y, mLocalScale.y), div(lP.z, mLocalScale.z));
        }

        public void Rotate(Vector3 pEulers)
        {
            mLocalRotation = mLocalRotation * Quaternion.Euler(pEulers);
        }

        private static float div(float pA, float pB)
        {
            return pB == 0f ? 0f : pA / pB;
        }
    }

    /// Rectangle of a UI object: its size and anchored position (local position) are kept as set.
    public sealed class RectTransform : Transform
    {
        private Vector2 mSizeDelta = new Vector2(100f, 100f);
        private Vector2 mPivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return mPivot; }
            set { mPivot = value; }
        }

        /// <summary>
        /// No anchors are kept, so the rect's size always equals sizeDelta. In Unity that holds
        /// only when the anchors coincide; stretched anchors add the parent's size.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-mPivot.x * mSizeDelta.x, -mPivot.y * mSizeDelta.y, mSizeDelta.x, mSizeDelta.y); }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - mSizeDelta.x * mPivot.x, anchoredPosition.y - mSizeDelta.y * mPivot.y); }
            set
            {
                Vector2 lOld = offsetMin;
                float lDx = value.x - lOld.x, lDy = value.y - lOld.y;
                mSizeDelta = new Vector2(mSizeDelta.x - lDx, mSizeDelta.y - lDy);
                anchoredPosition = new Vector2(anchoredPosition.x + lDx * (1f - mPivot.x), anchoredPosition.y + lDy * (1f - mPivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + mSizeDelta.x * (1f - mPivot.x), anchoredPosition.y + mSizeDelta.y * (1f - mPivot.y)); }
            set
            {
                Vector2 lOld = offsetMax;
                float lDx = value.x - lOld.x, lDy = value.y - lOld.y;
                mSizeDelta = new Vector2(mSizeDelta.x + lDx, mSizeDelta.y + lDy);
                anchoredPosition = new Vector2(anchoredPosition.x + lDx * mPivot.x, anchoredPosition.y + lDy * mPivot.y);
            }
        }
    }
}
