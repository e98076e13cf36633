/*
 * Displays one selectable item. setData fills the icon, name, info text and stars, and the select
 * button's callbacks are supplied from outside through addBunttonListener. create records the
 * current position and marks the view ready. show moves the view back to that position and reveals
 * it and its button, but does nothing until create has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class SelectItemView : MonoBehaviour
    {
        [SerializeField]
        private Image itemIcon;
        [SerializeField]
        private Text itemName;
        [SerializeField]
        private Text itemInfo;
        [SerializeField]
        private Button selectButton;

        public StarViewer starViewerPrefab;

        private ItemData mItemData;
        private Vector3 mDefautlPosition;
        private bool mFirstActive = true;
        private StarViewer mStarViewer;

        public void setData(ItemData pData)
        {
            mItemData = pData;
            if(mItemData != null)
            {
                itemIcon.setSprite(mItemData.getIcon());
                itemName.setText(mItemData.getName());
                itemInfo.setText(mItemData.getInfo());

                // Stars are drawn under the icon at full scale, with the viewer kept in
                // mStarViewer through the ref argument.
                StarViewer.showStar(ref mStarViewer, mItemData.getStars(), starViewerPrefab, itemIcon.transform, 1);
            }
        }

        public void create()
        {
            mDefautlPosition = this.transform.position;
            mFirstActive = false;
        }

        public ItemData getData()
        {
            return mItemData;
        }

        /// <summary>
        /// Listeners accumulate; nothing here removes earlier ones.
        /// </summary>
        public void addBunttonListener(UnityEngine.Events.UnityAction pCallback)
        {
            selectButton.onClick.AddListener(pCallback);
        }

        public void setActiveButton(bool active)
        {
            selectButton.gameObject.SetActive(active);
        }

        public void show()
        {
            if(mFirstActive)
            {
                return;
            }
            this.transform.position = mDefautlPosition;
            this.gameObject.SetActive(true);
            selectButton.gameObject.SetActive(true);
        }
    }
}
