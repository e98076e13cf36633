/*
 * Shows one equipment slot of a character. setData fetches the item for a slot type from
 * CharacterData and shows its icon, type background, stars and a notification dot. It also
 * subscribes to that item's onUpgraded event, so the dot refreshes when the item changes. create
 * wires the button once to open the shared ItemInfoBoard for this slot. The subscription moves
 * from the old item to the new one on every setData and is dropped in OnDestroy, so a slot only
 * listens to the item it currently shows.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ralderix;
using UnityEngine.UI;


namespace IdleDefense
{
    public class ItemSlot : MonoBehaviour
    {
        public Button button;
        public Image background;
        public Image iconView;
        public ItemInfoBoard itemInfoBoard;
        public GameObject notification;

        public StarViewer starViewerPrefab;

        private CharacterData mCharacterData;
        private ItemCraftInfo mItemData;
        private Coroutine mSwapItemsCoroutine;
        private int mItemType;

        [Header("* Settings")]
        public Sprite attackBg;
        public Sprite armorBg;
        public Sprite accessoryBg;

        bool mInitialized = false;

        private StarViewer mStarViewer;

        public ItemCraftInfo getData()
        {
            return mItemData;
        }

        public void setData(CharacterData pCharacterData, int pItemType)
        {
            #region IDCFW-1501

            // Unsubscribe from the previously shown item, otherwise a slot reused for another
            // character or slot type would still react to that item's upgrades.
            if (mItemData != null)
            {
                mItemData.onUpgraded -= onUpgraded;
            }

            #endregion

            mItemType = pItemType;
            mCharacterData = pCharacterData;

            // May be null when the character has nothing in this slot; each later use checks for
            // that.
            mItemData = mCharacterData.getItemInfoAtSlot(pItemType);

            #region IDCFW-1501
            if (mItemData != null)
            {
                mItemData.onUpgraded += onUpgraded;
            }
            #endregion

            updateStar();

            // An item counts as collected only if it exists and its isCollected flag is set;
            // otherwise the icon is hidden.
            bool collected = mItemData != null && mItemData.isCollected();

            iconView.SetActive(collected);

            if (mSwapItemsCoroutine != null)
            {
                transform.localScale = Vector3.one;
                StopCoroutine(mSwapItemsCoroutine);
            }

            // The dot is cleared first and is raised again only through showNotification for
            // collected items.
            notification.SetActive(false);

            if (collected)
            {
                // The info board is refreshed only when it is showing this very slot.
                if (itemInfoBoard.getSlot() == this)
                {
                    itemInfoBoard.updateInfo();
                }
                if (mItemData != null)
                {
                    iconView.sprite = GameData.getInstance().getItemIcon(mCharacterData, mItemType);

                    // The item type picks the background: 0 attack, 1 armor, 2 accessory. Any
                    // other value keeps the current sprite.
                    if (pItemType == 0)
                    {
                        background.setSprite(attackBg);
                    } else if (pItemType == 1)
                    {
                        background.setSprite(armorBg);
                    } else if (pItemType == 2)
                    {
                        background.setSprite(accessoryBg);
                    }
                }

                showNotification();
            }
        }

        public int getItemType()
        {
            return mItemType;
        }

        private void OnDestroy()
        {
            #region IDCFW-1501
            if (mItemData != null)
            {
                mItemData.onUpgraded -= onUpgraded;
            }
            #endregion
        }

        /// <summary>
        /// Guarded by mInitialized so repeated calls do not stack click handlers.
        /// RemoveAllListeners also drops any runtime listeners added elsewhere on this button.
        /// </summary>
        public void create()
        {
            if(mInitialized)
            {
                return;
            }
            mInitialized = true;

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(delegate 
            {
                itemInfoBoard.show(this);
                showNotification();
                updateStar();
            });
        }

        public void showNotification()
        {
            if(mCharacterData != null
                && mItemData != null)
            {
                // The dot is on when the item can rank up or the slot has a pending new-item
                // marker. The marker is removed right after it is read, so a second call shows the
                // dot only for a possible rank-up.
                bool canUpgrade = mCharacterData.checkItemCanRankUp(mItemData);
                bool hasNewItem = mCharacterData.slotsHasNewItem.Contains(mItemType);
                notification.SetActive(canUpgrade || hasNewItem);
                mCharacterData.slotsHasNewItem.Remove(mItemType);
            } else
            {
                notification.SetActive(false);
            }
        }

        public void updateStar()
        {
            // A null item or an item at level 0 shows zero stars; otherwise the item's star count
            // is drawn under this transform at 0.8 scale.
            StarViewer.showStar(ref mStarViewer, mItemData!=null && mItemData.getLevel()>0? mItemData.getStar(): 0, starViewerPrefab, base.transform, 0.8f);
        }

        /// <summary>
        /// Raised by the current item when it is upgraded; recomputes the dot from the new rank-up
        /// state.
        /// </summary>
        private void onUpgraded()
        {
            showNotification();
        }
    }
}
