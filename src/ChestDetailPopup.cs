/*
 * Shows a chest's name, reward list and open cost, and opens the chest when the buy button is
 * pressed. setInfo must be called first: it stores the chest type and cost, reads how many of that
 * chest are in stock, and sets the button to "OPEN" or to the gem price. openChest then opens the
 * chest for free, from stock or for gems, and hands off to the menu's chest reward panel.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace IdleDefense
{
    public class ChestDetailPopup : BasePanel
    {
        private MenuScene mMenuScene
        {
            get
            {
                return MenuScene.instance;
            }
        }

        public Text chestName;
        public Text chestDescription;
        public Text txtChestCost;
        public Image imgCurrencyIcon;
        [SerializeField]
        private ChestAnimation mChestAnimation;

        public Button buttonBuy;

        private int mChestType;
        private int mChestCost;
        private bool mIsFree;

        private int mQuantity;

        /// <summary>
        /// Uses mChestType as it stands when Start runs, which is 0 unless setInfo has already been
        /// called.
        /// </summary>
        protected void Start()
        {
            mType = PanelType.Popup;
            mChestAnimation.setType(mChestType);
        }

        public void setInfo(int pChestType, int pChestCost)
        {
            this.mChestType = pChestType;
            this.mChestCost = pChestCost;

            // The stocked count decides whether the chest can be opened without paying.
            mQuantity = GameData.getInstance().getRewardGroup().getChestQuantity(mChestType);

            if (!checkAvailableToOpen()) { checkPrice(); }

            List<ChestRewardData> rewards = GameData.getInstance().getRewardGroup().getRewardOfChest(mChestType);
            // Joins all reward descriptions with newlines. With no rewards, the description text
            // keeps its earlier value.
            for (int i = 0; i < rewards.Count; i++)
            {
                if (i == 0)
                {
                    chestDescription.text = rewards[i].description;
                }
                else
                {
                    chestDescription.text += "\n" + rewards[i].description;
                }
            }

            // Types outside 0 to 3 leave the name text unchanged.
            switch (mChestType)
            {
                case 0:
                    chestName.text = "WODDEN CHEST";
                    break;

                case 1:
                    chestName.text = "SILVER CHEST";
                    break;

                case 2:
                    chestName.text = "GOLDEN CHEST";
                    break;

                case 3:
                    chestName.text = "ITEM CHEST";
                    break;
            }
            mChestAnimation.setType(mChestType);
        }

        public override void initialize()
        {
            base.initialize();
            buttonBuy.onClick.AddListener(openChest);
        }

        /// <summary>
        /// A chest is free when its cost is 0, and can be opened without paying when it is free or
        /// in stock. In those cases it shows "OPEN" in green and returns true; otherwise it shows
        /// the gem cost and returns false, and the caller then colours the button by whether the
        /// player can afford it.
        /// </summary>
        private bool checkAvailableToOpen()
        {
            if (mQuantity > 0 || mChestCost == 0)
            {
                this.imgCurrencyIcon.gameObject.SetActive(false);
                txtChestCost.text = "OPEN";
                buttonBuy.SwitchGreenButtonColor_M(true);
            }
            else
            {
                this.imgCurrencyIcon.gameObject.SetActive(true);
                txtChestCost.text = mChestCost.ToString();
            }

            if (mChestCost == 0)
            {
                mIsFree = true;
            }
            else
            {
                mIsFree = false;
            }

            if (mQuantity > 0 || mChestCost == 0)
            {
                return true;
            }

            return false;
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            mChestAnimation.close();
        }

        /// <summary>
        /// Ignores presses while the panel is not active. It tries, in order: a free chest, a chest
        /// from stock (taking one from stock), then paying the gem cost. Each successful path hides
        /// this popup and opens the reward panel from the chest animation's position. A failed gem
        /// payment does nothing.
        /// </summary>
        private void openChest()
        {
            if (!active) return;

            RewardGroup rewardGroup = GameData.getInstance().getRewardGroup();
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();

            if (mIsFree)
            {
                this.onDidHide();
                mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);
                if (RFirebaseManager.analytics != null)
                {
                    RFirebaseManager.analytics.LogEvent("open_chest_free");
                }
            }
            else
            {
                if (mQuantity > 0)
                {
                    rewardGroup.addChestToStock(mChestType, -1);
                    this.onDidHide();
                    mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);
                }
                else
                {
                    if (currencyGroup.payGem(BigNumberAlpha.Create(mChestCost)))
                    {
                        this.onDidHide();
                        mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);

                        if (RFirebaseManager.analytics != null)
                        {
                            // Maps the chest type to the name sent with the purchase analytics
                            // event; unknown types send an empty name.
                            string chestName = string.Empty;
                            if (mChestType == (int)eChestType.WOODEN)
                            {
                                chestName = "Wooden";
                            }
                            else if (mChestType == (int)eChestType.SILVER)
                            {
                                chestName = "Silver";
                            }
                            else if (mChestType == (int)eChestType.GOLDEN)
                            {
                                chestName = "Golden";
                            }
                            else if (mChestType == (int)eChestType.ITEM)
                            {
                                chestName = "Item";
                            }

                            RFirebaseManager.analytics.LogEvent("buy_chest", new Firebase.Analytics.Parameter("chest_name", chestName));
                            RFirebaseManager.analytics.LogEvent("total_gem_spent_to_chests", "total_gem", mChestCost);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the purple buy colour as enabled or disabled depending on whether the player can
        /// pay the chest's gem cost.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();

            if (currencyGroup.canPayGem(BigNumberAlpha.Create(mChestCost)))
            {
                buttonBuy.SwitchPurpleButtonColor_M(true);
            }
            else
            {
                buttonBuy.SwitchPurpleButtonColor_M(false);
            }
        }
    }
}
