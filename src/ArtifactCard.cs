/*
 * Renders one cell of the artifact grid and its buy button. create must run before setSlot.
 * setSlot compares the slot index with the artifact group's slot total, unlocked count and maximum
 * to pick a display. The card can show an owned artifact with stars, an open slot that buys an
 * artifact with rune, an extra slot sold for gems, a locked slot, or nothing at all. The buy
 * button acts on the chosen state, and every purchase path ends in ArtifactView.refresh.
 */
using System;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using HOFTHero_GameCore;

namespace IdleDefense
{
    public class ArtifactCard: MonoBehaviour
    {
        /// <summary>
        /// States chosen by setSlot. buyArtifactOrSlot and upateCostView both split only on
        /// STATE_AVAIBLE_TO_PURCHASE; every other state is handled as buying a new artifact with
        /// rune.
        /// </summary>
        private const int STATE_DATA = 0;
        private const int STATE_OPEN = STATE_DATA + 1;
        private const int STATE_AVAIBLE_TO_PURCHASE = STATE_OPEN + 1;
        private const int STATE_DISABLE = STATE_AVAIBLE_TO_PURCHASE + 1;

        public Image iconImage;
        public Transform buyNewHub;
        public Button buttonBuy;
        public Text costText;
        public Button button;
        public RectTransform selfTransform;

        private ArtifactData mArtifactData;
        private ArtifactView mArtifactView;
        private ArtifactRowList mRowParent;

        public HorizontalLayoutGroup starsGrid;
        public List<Image> stars;
        public Image currencyIcon;

        public Outline costTextOutline;
        public Image buttonImage;
        public Image background;
        public Image lockBg;

        [Header("*settings*")]
        public Sprite runeIcon;
        public Sprite gemIcon;
        public Sprite unlockArtifactIcon;
        public Sprite purchaseSlotIcon;
        public Sprite lockArtifactIcon;

        int mCurrentState;

        /// <summary>
        /// Always starts from showEmptyCard, then branches on whether the index falls inside the
        /// owned slot total.
        /// </summary>
        public void setSlot(int pSlotIndex, ArtifactGroup pArtifactGroup)
        {
            showEmptyCard();
            int lArtifactCount = pArtifactGroup.getTotalSlots();
            if (pSlotIndex < lArtifactCount)
            {
                ArtifactData lArtifactData = pArtifactGroup.getArtifactByIndex(pSlotIndex);
                if (lArtifactData != null)
                {
                    mCurrentState = STATE_DATA;
                    mArtifactData = lArtifactData;
                    UIHelper.setSprite(iconImage, mArtifactData.getIcon());
                    UIHelper.setVisible(iconImage, true);
                    displayStars2(mArtifactData.getStars());
                }
                else
                {
                    // Empty owned slots up to the unlocked count can buy an artifact, and later
                    // ones are locked. Example: with 3 unlocked, an empty slot 3 is open and slot
                    // 4 is disabled.
                    if (pSlotIndex > pArtifactGroup.getTotalArtifactUnlocked()) 
                    {
                        mCurrentState = STATE_DISABLE;
                        UIHelper.setVisible(lockBg, false);
                        UIHelper.setVisible(buyNewHub, true);
                        UIHelper.setVisible(buttonBuy, false);
                        background.sprite = unlockArtifactIcon;
                    }
                    else
                    {
                        mCurrentState = STATE_OPEN;
                        var lNewArtifactCost = pArtifactGroup.getNextArtifactCost();
                        mArtifactData = null;
                        UIHelper.setVisible(iconImage, false);
                        UIHelper.setVisible(buyNewHub, true);
                        // The "#" format rounds away decimals and yields an empty string for 0
                        // before formatUnit is applied.
                        UIHelper.setText(costText, LogicGeneral.formatUnit(lNewArtifactCost.ToString("#"), 3));
                        background.sprite = unlockArtifactIcon;
                        upateCostView(lNewArtifactCost);

                        displayStars2(0);
                    }
                }
            }
            else
            {

                // Past the owned slots, only the slot whose index equals the slot total is shown,
                // and only while index + 1 is below the maximum; all the others are hidden.
                if(pSlotIndex + 1 < pArtifactGroup.getMaxArtifactSlot()) 
                {
                    if(pSlotIndex == lArtifactCount) 
                    {
                        int lRemainArtifactFormFree = GameData.getInstance().getObjectiveGroup().getRemainArtifactFromMilestone();
                        // Slots still owed from milestones are locked rather than sold. Example:
                        // with a maximum of 10, 6 owned slots and 2 remaining, slot 6 is below 8
                        // and is sold for gems; with 4 remaining, slot 6 reaches 6 and is locked.
                        if (pSlotIndex >= pArtifactGroup.getMaxArtifactSlot() - lRemainArtifactFormFree)
                        {
                            mCurrentState = STATE_DISABLE;
                            mArtifactData = null;
                            UIHelper.setVisible(iconImage, false);
                            UIHelper.setVisible(buyNewHub, true);
                            UIHelper.setVisible(lockBg, false);
                            UIHelper.setVisible(buttonBuy, false);
                            background.sprite = lockArtifactIcon;
                            // Alpha 0 hides this card's own background image; showEmptyCard
                            // restores it to opaque.
                            GetComponent<Image>().color = new Color(1, 1, 1, 0);
                            displayStars2(0);
                        } 
                        else
                        {
                            mCurrentState = STATE_AVAIBLE_TO_PURCHASE;
                            float lcost = pArtifactGroup.getSlotGemCost();
                            mArtifactData = null;
                            UIHelper.setVisible(iconImage, false);
                            UIHelper.setVisible(buyNewHub, true);
                            UIHelper.setText(costText, LogicGeneral.formatUnit(lcost.ToString("#"), 3));
                            UIHelper.setVisible(lockBg, false);
                            background.sprite = purchaseSlotIcon;
                            GetComponent<Image>().color = new Color(1, 1, 1, 0);
                            upateCostView(lcost);
                            displayStars2(0);
                        }
                    } 
                    else
                    {
                        mCurrentState = STATE_DISABLE;
                        UIHelper.setVisible(this, false);
                    }
                } 
                else
                {
                    mCurrentState = STATE_DISABLE;
                    UIHelper.setVisible(this, false);
                }
            }
        }

        public ArtifactData getData()
        {
            return mArtifactData;
        }

        /// <summary>
        /// Replaces any earlier click action, so repeated setup never stacks handlers.
        /// </summary>
        public void setShowInfoOnclick(Action<ArtifactCard> pClickAtion)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                pClickAtion(this);
            });
            
        }

        public ArtifactRowList getRowParent()
        {
            return mRowParent;
        }

        /// <summary>
        /// Stores the row and view used by the info board and by refresh, and wires the buy button.
        /// Calling it again would add a second buy listener.
        /// </summary>
        public ArtifactCard create(ArtifactRowList pRowParent, ArtifactView pArtifactView)
        {
            mRowParent = pRowParent;
            mArtifactView = pArtifactView;
            showEmptyCard();
            buttonBuy.onClick.AddListener(buyArtifactOrSlot);
            return this;
        }

        /// <summary>
        /// Resets to a visible, opaque, starless card with no data, so no state carries over
        /// between slot assignments.
        /// </summary>
        public void showEmptyCard()
        {
            mArtifactData = null;
            UIHelper.setVisible(this, true);
            UIHelper.setVisible(iconImage, false);
            UIHelper.setVisible(buyNewHub, false);
            UIHelper.setVisible(buttonBuy, true);
            UIHelper.setVisible(lockBg, true);
            GetComponent<Image>().color = new Color(1, 1, 1, 1);
            displayStars2(0);
        }

        /// <summary>
        /// Buying a gem slot refreshes the view at once. Buying an artifact opens the purchase
        /// popup, refreshes when the popup hides, and adds one to the artifact collection
        /// achievement. A failed purchase changes nothing.
        /// </summary>
        void buyArtifactOrSlot()
        {
            GameData lGameData = GameData.getInstance();
            var lArtifactGroup = lGameData.getArtifactGroup();
            if (mCurrentState == STATE_AVAIBLE_TO_PURCHASE)
            {
                bool lResult = lArtifactGroup.purchaseNewSlot(lGameData.getCurrencyGroup());
                if (lResult)
                {
                    refresh();
                }
            } 
            else
            {
                ArtifactData lNewArtifact = lArtifactGroup.unlockNewArtifact(lGameData.getCurrencyGroup());

                if (lNewArtifact != null) 
                {
                    MenuScene.instance.showPurchaseArtifactPanel(lNewArtifact, transform.position);
                    MenuScene.instance.purchaseArtifactPopup.onDidHideEvent += onPurchaseArtifatSceneDidHide;

                    lGameData.getObjectiveGroup().addAchievementCount(AchievementObjective.KEY.COLLECT_ARTIFACT_COUNT, 1);
                }
            }
        }

        void onPurchaseArtifatSceneDidHide()
        {
            // The handler removes itself, so each purchase refreshes the view only once.
            MenuScene.instance.purchaseArtifactPopup.onDidHideEvent -= onPurchaseArtifatSceneDidHide;
            mArtifactView.refresh();
        }

        public void refresh()
        {
            mArtifactView.refresh();
        }

        /// <summary>
        /// Styles the cost for the current state, so mCurrentState must be set first. In the gem
        /// state pCost is checked with canPayGem; in any other state it is compared with the
        /// current rune. When the cost can't be paid, the Button component is disabled and the
        /// disabled sprite is used.
        /// </summary>
        void upateCostView(float pCost)
        {
            CurrencyGroup lCurrencyGroup = GameData.getInstance().getCurrencyGroup();
            if(mCurrentState == STATE_AVAIBLE_TO_PURCHASE)
            {
                currencyIcon.sprite = gemIcon;
                currencyIcon.SetNativeSize();
                costText.color = Color.white;
                if (lCurrencyGroup.canPayGem(BigNumberAlpha.Create(pCost)))
                {
                    buttonBuy.enabled = true;
                    buttonImage.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2");
                    costTextOutline.effectColor = Utils.hexToColor("6A1370FF");
                }
                else
                {
                    buttonBuy.enabled = false;
                    buttonImage.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenSmallDisable");
                    costTextOutline.effectColor = Utils.hexToColor("363636FF");
                }
            }
            else
            //artifact
            {
                currencyIcon.sprite = runeIcon;
                currencyIcon.SetNativeSize();
                costText.color = Utils.hexToColor("67E8FBFF");
                if (lCurrencyGroup.getCurrentRune() >= pCost)
                {
                    buttonBuy.enabled = true;
                    buttonImage.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenSmall");
                    costTextOutline.effectColor = Utils.hexToColor("10581DFF");
                }
                else
                {
                    buttonBuy.enabled = false;
                    buttonImage.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenSmallDisable");
                    costTextOutline.effectColor = Utils.hexToColor("363636FF");
                }
            }
        }

        /// <summary>
        /// Waits one frame, then turns the layout group off and reverses both the star list and the
        /// stars' sibling order.
        /// </summary>
        IEnumerator iESortStars()
        {
            yield return null;
            starsGrid.enabled = false;
            stars.Reverse();
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Re-enables the grid first, since iESortStars leaves it disabled, then fills the star
        /// images for the given count.
        /// </summary>
        void displayStars2(int pNumberStar)
        {
            starsGrid.enabled = true;
            SpritesCollection.populateStars15(stars, pNumberStar, starsGrid);
        }

        public Button getBuyButton()
        {
            return buttonBuy;
        }
    }
}
