/*
 * Shop card for one chest type, set by setData: 0 is the wooden chest with a free-open timer, 1
 * silver, 2 golden and 3 item, each with its own gem cost and icon. While enabled, the card shows
 * an OPEN state when chests are stored or the free timer has run out; otherwise it shows the gem
 * price, tinted by affordability. It refreshes when gems change, when the app pauses or resumes,
 * and after a purchase. For the wooden chest, a coroutine polls the free-chest timer every second.
 * Pressing the button opens the chest detail panel and listens once for the purchase.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BuyChestCard : MonoBehaviour
    {
        [SerializeField] private Text mTxtQuantity;
        [SerializeField] private Text mTxtChestName;
        [SerializeField] private Image mImgCurrency;
        [SerializeField] private Text mTxtGemCost;
        [SerializeField] private Text mTxtChestStatus;
        [SerializeField] private Image mImgChestIcon;
        [SerializeField] private Button mBtnBuy;
        [SerializeField] private Animator mAnimatorButton;
        private int mChestType;
        private ObservedValue<int> mTimer;
        private bool mIsTimeOut;
        private int mGemCost;
        private bool mInitialized;

        /// <summary>
        /// Looks up the RGame singleton on each access; callers skip event hookups when it is null.
        /// </summary>
        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        private void Start()
        {
            mBtnBuy.onClick.AddListener(btnOpenChest_Pressed);
        }

        /// <summary>
        /// Time passes while the app is paused, so availability is rechecked when pausing and
        /// resuming.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (mTimer != null)
                checkAvailableToOpen();
        }

        private void OnEnable()
        {
            // Does nothing until setData has run, since the chest type and cost come from it; a
            // card enabled before setData is filled in only on its next enable.
            if (!mInitialized) return;
            if (mTimer == null)
            {
                mTimer = new ObservedValue<int>(0);
            }
            // Pairs with the removal in OnDisable, so each enable adds one subscription.
            mTimer.onValueChange += onValueChange;
            this.updateInfo();
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }
            if (mChestType == 0)
            {
                // Only the wooden chest has a countdown to poll.
                StartCoroutine(iECustomUpdate());
            }

            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
            }
        }

        private void OnDisable()
        {
            if (mTimer != null)
            {
                mTimer.onValueChange -= onValueChange;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        private void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
                mRGame.getEventDispatcher().removeListener<PurchasedChestEvent>(onPurchasedChest);
            }
        }

        private IEnumerator iECustomUpdate()
        {
            WaitForSeconds delayUpudate = new WaitForSeconds(1f);
            // Skips one frame before the first poll.
            yield return null;
            while (true)
            {
                // Once the timer has run out, polling stops updating until updateInfo resets
                // mIsTimeOut.
                if (mChestType == 0 && !mIsTimeOut)
                {
                    float ch = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                    // onValueChange, subscribed to this timer, formats the status label as a
                    // countdown.
                    mTimer.Value = (int) ch;
                    if (ch <= 0)
                    {
                        mIsTimeOut = true;
                        mTxtGemCost.text = "OPEN";
                        mTxtChestStatus.text = "Free Now";
                        mAnimatorButton.enabled = true;
                    }
                }
                yield return delayUpudate;
            }
        }

        public void setData(int pRewardSetType)
        {
            mChestType = pRewardSetType;
            if (mChestType == 2)
            {
                mGemCost = GameConstants.CHEST_GOLDEN_COST;
                mImgChestIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconChestGolden");
                mTxtChestName.text = "Golden";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.SetActive(false);
            }
            else if (mChestType == 1)
            {
                mGemCost = GameConstants.CHEST_SILVER_COST;
                mImgChestIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconChestSilver");
                mTxtChestName.text = "Silver";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.SetActive(false);
            }
            else if (mChestType == 3)
            {
                mGemCost = GameConstants.CHEST_ITEM_COST;
                mImgChestIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconChestItem");
                mTxtChestName.text = "Item";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.SetActive(false);
                mImgChestIcon.GetComponent<RectTransform>().pivot = new Vector2(0.5f,0f);
                mImgChestIcon.transform.localScale = new Vector2(1.3f,1.3f);
            }
            else if (mChestType == 0)
            {
                mGemCost = GameConstants.CHEST_WOODEN_COST;
                mImgChestIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconChestWooden");
                mTxtChestName.text = "Wooden";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.SetActive(true);
            }
            // Marks the card ready for OnEnable; an unknown type leaves cost and labels unchanged.
            mInitialized = true;
        }

        public int getType()
        {
            return this.mChestType;
        }

        public Button getButton()
        {
            return this.mBtnBuy;
        }
        
        private void onValueChange()
        {
            mTxtChestStatus.text = ralderix.Utils.FormatTimeHHMMss(mTimer.Value, true);
        }

        private bool checkAvailableToOpen()
        {
            RewardGroup row = GameData.getInstance().getRewardGroup();
            // For the wooden chest, an elapsed free timer counts as one extra chest: 2 stored
            // chests plus a ready free one shows x3.
            if (mChestType == 0)
            {
                
                int Quantity = row.getChestQuantity(mChestType);
                var ch = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                mTimer.Value = (int) ch;
                mTxtGemCost.text = 100.ToString();
                mTxtChestStatus.SetActive(true);
                if (ch <= 0)
                {
                    Quantity += 1;
                    mIsTimeOut = true;
                    mAnimatorButton.enabled = true;
                }
                else
                {
                    // Rebind returns the button animator to its default pose before it is
                    // disabled.
                    mAnimatorButton.Rebind();
                    mAnimatorButton.enabled = false;
                    mIsTimeOut = false;
                }
                if (Quantity > 0)
                {
                    mTxtQuantity.enabled = true;
                    mTxtGemCost.text = "OPEN";
                    mTxtChestStatus.text = "Free Now";
                    mTxtQuantity.text = "x" + Quantity;
                }
                else
                {
                    mTxtQuantity.enabled = false;
                }
            }
            // The card is openable when chests are stored or the free timer is done; it then shows
            // OPEN on a green button without the currency icon, and the same condition is
            // returned.
            if (row.getChestQuantity(mChestType) > 0 || this.mIsTimeOut)
            {
                mTxtGemCost.text = "OPEN";
                mImgCurrency.SetActive(false);
                mBtnBuy.SwitchGreenButtonColor_M(true);
            }
            return row.getChestQuantity(mChestType) > 0 || this.mIsTimeOut;
        }

        private void btnOpenChest_Pressed()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<PurchasedChestEvent>(onPurchasedChest);
            }
            // A ready free wooden chest is offered at cost 0; every other case uses the chest's
            // gem cost.
            if (mChestType == 0 && mIsTimeOut)
            {
                MenuScene.instance.showChestDetailPanel(mChestType, 0);
            }
            else
            {
                MenuScene.instance.showChestDetailPanel(mChestType, mGemCost);
            }
        }

        /// <summary>
        /// Gem changes can alter affordability, so the state is re-evaluated; the price tint
        /// applies only when nothing is openable.
        /// </summary>
        private void onGemChanged(GemChangeEvent e)
        {
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }
        }

        private void onPurchasedChest(PurchasedChestEvent e)
        {
            if (mRGame != null)
            {
                // The purchase listener is one-shot: it is added on each button press and removed
                // here.
                mRGame.getEventDispatcher().removeListener<PurchasedChestEvent>(onPurchasedChest);
            }
            updateInfo();
            if (!checkAvailableToOpen())
            {
                checkPrice();                
            }
        }

        private void updateInfo()
        {
            // Resets the timeout before recomputing it, so a free chest that was just claimed
            // returns to the countdown.
            mIsTimeOut = false;
            if (mChestType == 0)
            {
                var ch = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                mTimer.Value = (int) ch;
                mIsTimeOut = false;
                if (ch <= 0)
                {
                    mIsTimeOut = true;
                    mTxtGemCost.text = "OPEN";
                    mTxtChestStatus.text = "Free Now";
                }
                
            }
            RewardGroup row = GameData.getInstance().getRewardGroup();
            int Quantity = row.getChestQuantity(mChestType);
            // Stored chests show OPEN with their count; otherwise the count is blanked and the gem
            // price restored, unless the free timer is done.
            if (Quantity > 0)
            {
                mTxtQuantity.enabled = true;
                mTxtGemCost.text = "OPEN";
                mTxtQuantity.text = "x" + Quantity;
            }
            else
            {
                mTxtQuantity.enabled = true;
                mTxtQuantity.text = string.Empty;
                if (!mIsTimeOut)
                {
                    mTxtGemCost.text = mGemCost.ToString();
                }
            }
        }

        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            // Affordability changes only the purple tint; the currency icon is shown in both
            // cases.
            if (currencyGroup.canPayGem(BigNumberAlpha.Create(mGemCost)))
            {
                mImgCurrency.SetActive(true);
                mBtnBuy.SwitchPurpleButtonColor_M(true);
            }
            else
            {
                mImgCurrency.SetActive(true);
                mBtnBuy.SwitchPurpleButtonColor_M(false);
                mBtnBuy.enabled = true;
            }
        }
    }
}
