/*
 * Builds a popup's header bar. create sets the close action, icon and title. Each add...Hub method
 * instantiates a CurrencyHub under currencyHubParent and returns this, so calls can be chained,
 * e.g. addGoldHub().addGemHub(). refresh then updates every hub added so far.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class PopUpHeader : MonoBehaviour
    {
        public Image headerIcon;
        public Text headerTitle;
        public Transform currencyHubParent;
        public Button buttonClose;

        [Header("Prefabs")]
        public CurrencyHub currencyHubPrefab;

        private List<CurrencyHub> mCurrencyHubList;

        public void create(BigPopUpScene pScene, Sprite pHeaderIcon, string pHeaderTitle)
        {
            // create starts a fresh list, so hubs added before it are no longer refreshed by
            // refresh; create should run first.
            mCurrencyHubList = new List<CurrencyHub>();

            // AddListener does not remove earlier handlers, so each create call adds another
            // handler that invokes the scene's OnClosePopUp.
            buttonClose.onClick.AddListener(() =>
            {
                pScene.OnClosePopUp.Invoke();
            });

            // A null icon or null title leaves the current one in place.
            if (pHeaderIcon)
            {
                headerIcon.setSprite(pHeaderIcon);
                headerIcon.SetNativeSize();
            }


            if(pHeaderTitle != null)
            {
                headerTitle.setText(pHeaderTitle);
            }
        }

        public PopUpHeader addGoldHub()
        {
            addCurrencyHub().createGold();
            return this;
        }

        public PopUpHeader addGemHub()
        {
            addCurrencyHub().createGem();
            return this;
        }

        public PopUpHeader addRuneHub()
        {
            addCurrencyHub().createRune();
            return this;
        }

        public PopUpHeader addCrystalHub()
        {
            addCurrencyHub().createCrystal();
            return this;
        }

        private CurrencyHub addCurrencyHub()
        {
            CurrencyHub currencyHub = currencyHubPrefab.instantiate<CurrencyHub>(currencyHubParent);
            // Creating the list lazily lets hubs be added even if create has not run yet.
            if (mCurrencyHubList == null)
            {
                mCurrencyHubList = new List<CurrencyHub>();
            }
            mCurrencyHubList.Add(currencyHub);
            return currencyHub;
        }

        public void refresh()
        {
            // Needs create or an add call to have run first, since the list starts out null.
            for(int i = mCurrencyHubList.Count, m =0; m < i; m ++)
            {
                mCurrencyHubList[m].refresh();
            }
        }
    }
}
