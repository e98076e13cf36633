/*
 * Drives the item detail popup with two tabs, level up and rank up. show, setCurrentTab and
 * setData all end in updateInfo, which rebuilds the whole panel from mSlot: tab visuals, the three
 * slot icons of the owning character, prices, headers, piece requirement, button states and
 * attribute rows. The slot buttons switch mSlot among the owner's weapon, armor and accessory.
 * levelUp and rankUp pay crystals, change the item data, then refresh and play effects. The tab
 * toggles are listened to while enabled, and takeControl/releaseControl let outside code detach
 * and reattach those listeners.
 */
using System;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ItemInfoBoard : MonoBehaviour
    {
        /// <summary>
        /// mCurrentTab is compared only with TAB_LEVELUP, so any other value is treated as the
        /// rank-up tab.
        /// </summary>
        public const int TAB_LEVELUP = 0;
        public const int TAB_RANKUP = 1;

        public StarViewer starView;
        public Transform itemSlot;
        public Text tItemName;
        public Text tRankUpRequirement;

        public Text tLevelUpPrice;
        public Text tRankUpPrice;

        public Transform tInfoHub;
        public Image iBloom;

        public Button bLevelUp;
        public Button bRankUp;

        public Toggle bLevelUpTab;
        public Toggle bRankUpTab;

        public PopUpHeader popUpHeader;
        public Text tCurrentHeader;
        public Text tNextHeader;

        /// <summary>
        /// When null, the slot buttons do nothing and updateInfo leaves the three slot icons
        /// untouched.
        /// </summary>
        [NonSerialized]
        public CharacterCard characterCard; //owner of current item. It might be null;

        [Header("*Setting*")]
        public Sprite spriteItemWeapon;
        public Sprite spriteItemArmor;
        public Sprite spriteItemAccessory;
        private ItemSlot mSlot;
        /// <summary>
        /// Child of itemSlot at the current item's type index; showFx uses it as the star effect
        /// position.
        /// </summary>
        private Transform mCurrentSelectSlot;//selected slot

        private int mCurrentTab = -1;
        /// <summary>
        /// Ids of the highlight tweens started by showFx, cancelled on the next OnEnable.
        /// </summary>
        protected List<int> mLeanIds = new List<int>();

        public ItemSlot getSlot()
        {
            return this.mSlot;
        }

        public void setCurrentTab(int pTab)
        {
            this.mCurrentTab = pTab;

            // With listeners attached, changing isOn re-enters through the tab handlers with the
            // same tab. The nested call sets no new value, so it stops there after refreshing.
            bLevelUpTab.isOn = this.mCurrentTab == ItemInfoBoard.TAB_LEVELUP;
            bRankUpTab.isOn = this.mCurrentTab == ItemInfoBoard.TAB_RANKUP;
            this.updateInfo();
        }

        protected void Start()
        {
            this.setCurrentTab(0);

            var slotCount = itemSlot.childCount;
            // Children 0, 1 and 2 of itemSlot map to the weapon, armor and accessory slots;
            // buttons at other indexes do nothing.
            for (int i = 0; i < slotCount; i++)
            {
                Button lB = itemSlot.GetChild(i).GetComponent<Button>();
                int index = i;//for closure
                lB.onClick.AddListener(
                    ()=> {
                        if(characterCard != null)
                        {
                            ItemSlot s = null;
                            if(index == 0)
                            {
                                s = characterCard.weaponSlot;
                            }
                            else if (index ==1)
                            {
                                s = characterCard.armorSlot;
                            }
                            else if(index == 2)
                            {
                                s = characterCard.accessorySlot;
                            }

                            if(s != null)
                            {
                                var data = s.getData();
                                // Switches only to a collected item that differs from the one
                                // already shown.
                                if (data != null && data.isCollected() && s != mSlot)
                                {
                                    this.setData(s);
                                }
                            }
                        }
                    }
                );
            }

            this.popUpHeader.buttonClose.onClick.AddListener(hideBoard);
        }

        private void onRankUpTabChanged(bool selected)
        {
            if (selected)
            {
                this.setCurrentTab(ItemInfoBoard.TAB_RANKUP);
            }

        }
        private void onLevelUpTabChanged(bool selected)
        {
            if (selected)
            {
                this.setCurrentTab(ItemInfoBoard.TAB_LEVELUP);
            }
        }

        protected void OnEnable()
        {
            // Cancels highlights left running from the previous time the board was open.
            foreach (int id in mLeanIds)
            {
                LeanTween.cancel(id);
            }
            mLeanIds.Clear();

            this.bLevelUpTab.onValueChanged.AddListener(this.onLevelUpTabChanged);
            this.bRankUpTab.onValueChanged.AddListener(this.onRankUpTabChanged);
        }

        private void OnDisable()
        {
            this.bLevelUpTab.onValueChanged.RemoveListener(this.onLevelUpTabChanged);
            this.bRankUpTab.onValueChanged.RemoveListener(this.onRankUpTabChanged);
        }

        public void show(ItemSlot pSlot)
        {
            // The board is made visible before setCurrentTab, because updateInfo returns early on
            // an inactive object.
            this.setVisible(true);
            this.mSlot = pSlot;
            this.setCurrentTab(0); //ALWAYS 0 when open item info board first
        }

        /// <summary>
        /// Removes the tab toggle listeners so outside code can set toggles without tab changes.
        /// releaseControl adds them back, so the two calls belong together.
        /// </summary>
        public void takeControl()
        {
            this.bLevelUpTab.onValueChanged.RemoveListener(this.onLevelUpTabChanged);
            this.bRankUpTab.onValueChanged.RemoveListener(this.onRankUpTabChanged);
        }

        public void releaseControl()
        {
            this.bLevelUpTab.onValueChanged.AddListener(this.onLevelUpTabChanged);
            this.bRankUpTab.onValueChanged.AddListener(this.onRankUpTabChanged);
        }

        /// <summary>
        /// Update current board with new currentSlot information
        /// </summary>
        /// <param name="pSlot"></param>
        private void setData(ItemSlot pSlot)
        {

            this.mSlot = pSlot;

            this.updateInfo();
        }

        public void updateInfo()
        {
            // activeSelf checks only this object's own flag, not its parents.
            if (!this.gameObject.activeSelf)
                return;

            if (mCurrentTab == TAB_LEVELUP)
            {
                bLevelUp.setVisible(true);
                tRankUpRequirement.setVisible(false);
                bRankUp.setVisible(false);

                // Child 0 of each toggle is shown on the inactive tab, and child 0 of child 1 on
                // the active tab.
                bLevelUpTab.transform.GetChild(0).setVisible(false);
                bRankUpTab.transform.GetChild(0).setVisible(true);

                bLevelUpTab.transform.GetChild(1).GetChild(0).setVisible(true);
                bRankUpTab.transform.GetChild(1).GetChild(0).setVisible(false);
            }
            else
            {
                bLevelUp.setVisible(false);
                tRankUpRequirement.setVisible(true);
                bRankUp.setVisible(true);

                bLevelUpTab.transform.GetChild(0).setVisible(true);
                bRankUpTab.transform.GetChild(0).setVisible(false);

                bLevelUpTab.transform.GetChild(1).GetChild(0).setVisible(false);
                bRankUpTab.transform.GetChild(1).GetChild(0).setVisible(true);
            }

            //update icon
            if (characterCard != null)
            {
                ItemCraftInfo data = this.characterCard.weaponSlot.getData();
                itemSlot.GetChild(0).GetComponent<Image>().sprite = data.isCollected() ? GameData.getInstance().getItemInfo(data.getOwer(), data.getItemType()).getIcon() : this.spriteItemWeapon;
            }

            // The item type doubles as the itemSlot child index: 0 weapon, 1 armor, 2 accessory.
            this.mCurrentSelectSlot = itemSlot.GetChild(this.mSlot.getItemType());

            if (characterCard != null)
            {
                this.updateSlotIcon(this.characterCard.weaponSlot, this.mSlot.getItemType() == 0);
                this.updateSlotIcon(this.characterCard.armorSlot, this.mSlot.getItemType() == 1);
                this.updateSlotIcon(this.characterCard.accessorySlot, this.mSlot.getItemType() == 2);
            }

            //update description & information
            ItemCraftInfo data2 = this.mSlot.getData();

            this.starView.showStar(data2.getStar());

            UIHelper.setText(this.tLevelUpPrice, LogicGeneral.formatUnit(data2.getCostToLevelUp().ToString(), 3));
            UIHelper.setText(this.tRankUpPrice, LogicGeneral.formatUnit(data2.getCostToRankUp().ToString(), 3));

            UIHelper.setText(this.tItemName, GameData.getInstance().getItemInfo(data2.getOwer(), data2.getItemType()).getName());            
            UIHelper.setText(this.tCurrentHeader, mCurrentTab == ItemInfoBoard.TAB_LEVELUP ? "Lv. " + data2.getLevel() : "RANK " + data2.getStar());
            UIHelper.setText(this.tNextHeader, mCurrentTab == ItemInfoBoard.TAB_LEVELUP ? "Lv. " + (data2.getLevel() + 1) : "RANK " + (data2.getStar() + 1));

            long requiredQuantityToRankUp = data2.getPiecesToRankUp();
            // Pieces still missing. Example: 10 needed and 7 held shows "NEED 3 ITEM PIECES"; with
            // 12 held the value is -2 and the text is hidden, even on the rank tab.
            long in4StackToRankUp = data2.getPiecesToRankUp() - data2.getQuantity();
            if (in4StackToRankUp > 0)
            {
                UIHelper.setText(this.tRankUpRequirement, Utils.formatString("NEED {0} ITEM PIECES", in4StackToRankUp));
            }
            else
            {
                this.tRankUpRequirement.setVisible(false);
            }

            this.getSlot().updateStar();

            var currency = GameData.getInstance().getCurrencyGroup();
            bLevelUp.interactable = currency.canPayCrystal(new BigNumberAlpha(data2.getCostToLevelUp()));
            // Rank up needs both enough pieces and enough crystals; level up needs only crystals.
            bRankUp.interactable = mSlot.getData().getQuantity() >= requiredQuantityToRankUp && currency.canPayCrystal(new BigNumberAlpha(data2.getCostToRankUp()));

            //get all description of current
            List<ItemAttDescription> lInfos = data2.getNextInfo(mCurrentTab == TAB_LEVELUP);
            // Every row is hidden first; only rows for shown attributes are turned back on below.
            for (int i = 0; i < tInfoHub.childCount; i++)
            {
                tInfoHub.GetChild(i).setVisible(false);
            }

            int lIndex = 0;
            for (int i = 0; i < lInfos.Count; i++)
            {
                ItemAttDescription lDescs = lInfos[i];

                // Entries with an empty current value are skipped without using up a row, so the
                // shown rows stay contiguous.
                bool lShowInfo = lDescs.current.Length > 0;

                if (lShowInfo)
                {
                    Transform lItemInfoTransform;
                    if (lIndex < tInfoHub.childCount)
                    {
                        lItemInfoTransform = tInfoHub.GetChild(lIndex);
                    }
                    else
                    {
                        // Child 0 is the template for extra rows, so tInfoHub needs at least one
                        // child.
                        lItemInfoTransform = UIHelper.instantiate(tInfoHub.GetChild(0), tInfoHub);
                    }

                    if (lIndex > 0)
                    {
                        // Rows stack 60 units apart from the first. Example: the third shown row
                        // (lIndex 2) sits 120 units below child 0.
                        lItemInfoTransform.localPosition = tInfoHub.GetChild(0).localPosition + new Vector3(0, -lIndex * 60, 0);
                    }

                    lItemInfoTransform.setVisible(true);
                    UIHelper.setText(lItemInfoTransform.GetChild(0).GetComponent<Text>(), lDescs.name);
                    UIHelper.setText(lItemInfoTransform.GetChild(1).GetComponent<Text>(), lDescs.current);
                    // The next-value column is hidden when there is nothing to compare against.
                    if (lDescs.next.Length > 0)
                    {
                        UIHelper.setText(lItemInfoTransform.GetChild(2).GetComponent<Text>(), lDescs.next);
                        lItemInfoTransform.GetChild(2).setVisible(true);
                    }
                    else
                    {
                        lItemInfoTransform.GetChild(2).setVisible(false);
                    }
                    lIndex++;
                }

            }


        }

        public void hideBoard()
        {
            this.setVisible(false);
        }

        public void init()
        {
            this.bLevelUp.onClick.AddListener(this.levelUp);
            this.bRankUp.onClick.AddListener(this.rankUp);
            this.popUpHeader.addCrystalHub();
            this.popUpHeader.buttonClose.onClick.AddListener(hideBoard);
        }

        private void levelUp()
        {
            ItemCraftInfo item = this.mSlot.getData();
            long cost = item.getCostToLevelUp();
            CurrencyGroup lCurrencyHome = GameData.getInstance().getCurrencyGroup();
            // payCrystal returns whether the payment went through; the item changes only on
            // success.
            if (lCurrencyHome.payCrystal(new BigNumberAlpha(cost)))
            {
                this.mSlot.getData().levelUp();
                this.updateInfo();
                this.showFx();
            }
        }

        private void rankUp()
        {
            ItemCraftInfo item = this.mSlot.getData();
            // Rank up is refused below level 1.
            if (item.getLevel() >= 1)
            {
                long cost = item.getCostToRankUp();
                CurrencyGroup lCurrencyHome = GameData.getInstance().getCurrencyGroup();
                // The piece check comes first, so the && stops before payCrystal and no crystals
                // are charged when pieces are short.
                if (this.mSlot.getData().getQuantity() >= item.getPiecesToRankUp() && lCurrencyHome.payCrystal(new BigNumberAlpha(cost)))
                {
                    this.mSlot.getData().rankUp();
                    this.updateInfo();
                    this.showFx();
                }
            }

        }

        public int getCurrentTab()
        {
            return this.mCurrentTab;
        }

        private void showFx()
        {

            CanvasFX.playStarFX(mCurrentSelectSlot.position);

            // The highlight id is kept so OnEnable can cancel it if the board reopens before it
            // ends.
            int id = FXController.SingleHightLight(this.iBloom, 0.5f);
            mLeanIds.Add(id);
        }

        private void setTabVisible(Button pTab, bool pVisible)
        {
            pTab.interactable = pVisible;
        }

        /// <summary>
        /// The rank-up button is returned as the enhance button, and the level-up button as the
        /// upgrade button below.
        /// </summary>
        public Button getEnhanceButton()
        {
            return this.bRankUp;
        }

        public Button getUpgradeButton()
        {
            return this.bLevelUp;
        }

        private void updateSlotIcon(ItemSlot pSlot, bool pFocus)
        {
            ItemCraftInfo data = pSlot.getData();
            int lIndex = data.getItemType();
            // Picks the placeholder by item type: 1 armor, 2 accessory, anything else weapon.
            Sprite lSpriteIcon = this.spriteItemWeapon;
            if (lIndex == 1)
            {
                lSpriteIcon = this.spriteItemArmor;
            }
            else if (lIndex == 2)
            {
                lSpriteIcon = this.spriteItemAccessory;
            }

            Image itemImage = itemSlot.GetChild(lIndex).GetComponent<Image>();
            // A collected item shows its real icon; otherwise the placeholder is used.
            itemImage.sprite = data.isCollected() ? GameData.getInstance().getItemInfo(data.getOwer(), lIndex).getIcon() : lSpriteIcon;

            // The focused slot is opaque and the others are drawn at half alpha.
            itemImage.color = pFocus ? Color.white : new Color(1, 1, 1, 0.5f);

            Transform transformCount = itemSlot.GetChild(lIndex).GetChild(0);
            transformCount.setVisible(pFocus);
            if (pFocus)
            {
                // Shows held versus needed pieces, for example "7/10", only on the focused slot.
                UIHelper.setText(transformCount.GetComponent<Text>(), Utils.formatString("{0}/{1}", data.getQuantity(), data.getPiecesToRankUp()));
            }
        }
    }
}
