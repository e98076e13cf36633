/*
 * Virtualised vertical list that presents mNum objective rows using only enough pooled
 * ObjectiveProgress rows to fill the mask plus a buffer. setParentPanel must run before setUp,
 * because setUp measures the panel's root prefab. setUp sizes the container for all rows and
 * places the pooled rows at consecutive indices. Each scrollbar change maps the scroll position to
 * a first index and cycles the pooled rows onto consecutive indices; SetInfo redraws only rows
 * whose index changed. setTarget scrolls to a row one frame later.
 */
using UnityEngine;
using System.Collections;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class ObjectiveScrollview : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.ScrollRect mScrollRect;

        [SerializeField]
        private RectTransform mContainer;

        [SerializeField]
        private RectTransform mMaskRT;

        [SerializeField]
        private int mNum;

        [SerializeField]
        private int mSpacing;

        private int mNumVisible;

        private float mContainerHalfSize;

        private float mPrefabSize;

        private int mNumItems;

        private Vector3 mStartPos;

        private Vector3 mOffsetVec;

        private RectTransform mPrefabRT;

        private ObjectivePanel mObjectivePanel;

        private int mDataType;

        [SerializeField]
        private List<ObjectiveProgress> listItems = new List<ObjectiveProgress>();

        /// <summary>
        /// Extra pooled rows beyond the visible count, also used to start the window this many rows
        /// before the first visible one.
        /// </summary>
        private int mNumBuffer = 2;

        /// <summary>
        /// Maps a pooled row's RectTransform instance id to an array whose element 0 holds that
        /// row's current list index.
        /// </summary>
        private Dictionary<int, int[]> mItemDict = new Dictionary<int, int[]>();

        private List<RectTransform> mListItemsRect = new List<RectTransform>();

        private void Awake()
        {
            mScrollRect.verticalScrollbar.onValueChanged.AddListener (onVerticalScrollbarValueChanged);
        }

        // Use this for initialization
        void Start()
        {
        }

        public void setParentPanel(ObjectivePanel pObjectivePanel)
        {
            mObjectivePanel = pObjectivePanel;
            if (mPrefabRT == null) mPrefabRT = mObjectivePanel.getRootPrefab().GetComponent<RectTransform>();
        }

        /// <summary>
        /// Example: mask height 500, item height 100 and spacing 10 give a step of 110,
        /// ceil(500/110) = 5 visible rows and min(mNum, 7) pooled rows.
        /// </summary>
        public void setUp(int pDataType, int pGridSize)
        {
            mDataType = pDataType;
            mNum = pGridSize;

            mContainer.anchoredPosition3D = Vector3.zero;

            Vector2 itemSize = mPrefabRT.rect.size;
            mPrefabSize = itemSize.y + mSpacing;

            mContainer.sizeDelta = new Vector2(itemSize.x, mPrefabSize * mNum);

            mContainerHalfSize = mContainer.rect.size.y * 0.5f;

            mNumVisible = Mathf.CeilToInt(mMaskRT.rect.size.y / mPrefabSize); //number of visible
            mOffsetVec = Vector3.down;

            // mStartPos is the centre of the first row at the container's top edge; row i sits i
            // steps below it.
            mStartPos = mContainer.anchoredPosition3D
                         - mOffsetVec * mContainerHalfSize
            + mOffsetVec * itemSize.y * 0.5f;

            mNumItems = Mathf.Min(mNum, mNumVisible + mNumBuffer);

            mItemDict = new Dictionary<int, int[]>();

            // Every pooled row is released before a new set is obtained, and each row is set up
            // and force-refreshed because its previous index and type may match by chance.
            listItems.free();
            mListItemsRect.Clear();
            for (int i = 0; i < mNumItems; i++)
            {
                var item = listItems.obtain(mContainer);
                var rt = item.GetComponent<RectTransform>();

                rt.anchoredPosition3D = mStartPos + mOffsetVec * i * mPrefabSize;

                mListItemsRect.Add(rt);
                mItemDict.Add(rt.GetInstanceID(), new int[] { i , i});

                item.setUp(mObjectivePanel);
                item.SetInfo(i, mDataType, true);
                item.SetActive(true);
            }

            mContainer.anchoredPosition3D += mOffsetVec * (mContainerHalfSize - mMaskRT.rect.size.y * 0.5f);
        }

        /// <summary>
        /// The value is inverted so that 0 means the top of the list. Example: mNum 20, 5 visible
        /// and 7 pooled rows, inverted position 0.5 → x = ceil(7.5) = 8 and startIndex 6. Slot 6
        /// takes index 6, then slots 0 to 5 take 7 to 12, so each slot keeps a fixed position in
        /// the cycle.
        /// </summary>
        void onVerticalScrollbarValueChanged(float pNormalPos)
        {
            pNormalPos = 1f - pNormalPos;

            int x = Mathf.CeilToInt(pNormalPos * (mNum - mNumVisible));

            int startIndex = Mathf.Max(0, x - mNumBuffer);

            // With no pooled rows the modulo below would divide by zero.
            if (mNumItems == 0) return;

            int indexRef = startIndex % mNumItems;

            int i = startIndex;

            for (int j = indexRef; j < mNumItems; j++)
            {
                moveItemByIndex(mListItemsRect[j], i);
                listItems[j].SetInfo(i, mDataType, false);

                i++;
            }

            for (int j = 0; j < indexRef; j++)
            {
                moveItemByIndex(mListItemsRect[j], i);
                listItems[j].SetInfo(i, mDataType, false);

                i++;
            }
        }

        void moveItemByIndex (RectTransform item, int index)
        {
            int itemId = item.GetInstanceID();

            mItemDict[itemId][0] = index;

            item.anchoredPosition3D = mStartPos + mOffsetVec * index * mPrefabSize;
        }

        public void setTarget (int pTargetIndex)
        {
            CoroutineUtil.StartCoroutine(iETargetTo(pTargetIndex));
        }

        /// <summary>
        /// Waits one frame and then sets the normalized position from the target's share of mNum;
        /// for targets past index 3, the content's Y is then set directly from the prefab row
        /// height.
        /// </summary>
        IEnumerator iETargetTo (int pTargetIndex)
        {
            yield return null;

            float normalize = (float)pTargetIndex / (float)mNum;

            mScrollRect.verticalNormalizedPosition = 1f - normalize;

            onVerticalScrollbarValueChanged(normalize);

            if (pTargetIndex > 3)
            {
                float calculatedY = mPrefabRT.rect.height * (pTargetIndex + 1) + 175;

                mScrollRect.content.SetY(calculatedY);
            }
        }
    }
}
