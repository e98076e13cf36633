/*
 * Shows one daily character offer as an icon with a gem cost, and opens the purchase panel when
 * pressed. setData stores the hero and offer index, computes the cost from the hero's rarity and
 * today's purchase count, and recolours the button by whether the player can pay that many gems.
 * While the card is enabled, the price is re-checked on every gem change. Status and price are
 * both refreshed when the purchase popup hides, but that handler is only subscribed on enables
 * that come after setData.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class CharacterOfferCard : MonoBehaviour
    {
        [SerializeField]
        private Image           mImgIcon;

        [SerializeField]
        private Button          mBtnOffer;

        [SerializeField]
        private Text            mTxtCost;

        private CharacterData   mData;
        private int             mBaseCost;
        private int             mBonusCost;
        private int 			mTotalCost;
        private int             mOfferIndex;

        private bool            mInitialized;

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        private void Start()
        {
            mBtnOffer.onClick.AddListener(btnOffer_Pressed);
        }

        private void OnEnable()
        {
            if(mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
            }

            // Before setData has run there is no hero, so the popup subscription and the refresh
            // are skipped.
            if(!mInitialized)
            {
                return;
            }

            MenuScene.instance.purchaseCharacterPopup.onDidHideEvent += onPurchaseCharacterPopupHide;

            checkStatus();
            checkPrice();
        }

        private void OnDisable()
		{
			if (mRGame != null)
			{
				mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
			}

            // Removing a handler that was never added, as happens when the card is disabled before
            // setData, leaves the event unchanged.
            MenuScene.instance.purchaseCharacterPopup.onDidHideEvent -= onPurchaseCharacterPopupHide;
		}

        private void onPurchaseCharacterPopupHide()
        {
            checkStatus();
            checkPrice();
        }

        private void OnDestroy()
        {
            if(mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        public void setData(CharacterData pData, int pIndex)
        {
            mData = pData;
            mOfferIndex = pIndex;

            mImgIcon.sprite = pData.getUnlockedIcon();

            checkStatus();
            checkPrice();

            mInitialized = true;
        }

        private void btnOffer_Pressed()
        {
            MenuScene.instance.showPurchaseCharacterPanel(mData, mOfferIndex);
        }

        private void checkStatus()
        {
            // A missing hero or a negative index leaves the previous cost in place.
            if(mData == null || mOfferIndex < 0)
            {
                return;
            }

            GameData _gameData = GameData.getInstance();
            DailyOfferData _dailyOfferData = _gameData.getDailyOfferData();

            int count = _dailyOfferData.getToDayBuyCount(mOfferIndex);
			getCost(mData.getRarity(), count);
			mTxtCost.text = mTotalCost.ToString();
        }

		private void getCost(int rarity, int count)
		{
			// The cost is a base per rarity plus a step for each copy bought today; for example,
			// rarity 1 with 3 bought today gives 100 + 10 * 3 = 130. Any other rarity keeps the
			// base and bonus from the last call.
			switch (rarity)
			{
				case 0:
					mBaseCost = 25;
					mBonusCost = 5 * count;
					break;
				case 1:
					mBaseCost = 100;
					mBonusCost = 10 * count;
					break;
				case 2:
					mBaseCost = 200;
					mBonusCost = 25 * count;
					break;
			}
			mTotalCost = mBaseCost + mBonusCost;

		}

		private void onGemChanged(GemChangeEvent e)
		{
			checkPrice();
		}

		private void checkPrice()
		{
			CurrencyGroup _currencyGroup = GameData.getInstance().getCurrencyGroup();
			if (_currencyGroup.canPayGem(BigNumberAlpha.Create(mTotalCost)))
			{
				mBtnOffer.SwitchPurpleButtonColor_M(true);
			}
			else
			{
				mBtnOffer.SwitchPurpleButtonColor_M(false);
				// When the player cannot pay, the button is recoloured but left enabled, so
				// pressing it still opens the purchase panel.
				mBtnOffer.enabled = true;
			}
		}
    }
}
