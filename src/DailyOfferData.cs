/*
 * Stores a day stamp and a fixed number of daily offer slots, each holding a card id and a buy
 * count. The slots are rerolled when the day changes. checkDailyOffer compares the saved stamp
 * with today's date, fills the slots from the offers LogicGeneral computes and raises an update
 * event. postLoad recounts the filled slots after loading.
 */
using UnityEngine;

namespace IdleDefense
{
    using Fabric.Crashlytics;
    using ralderix;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DailyOfferData : DataGroup
    {
        private const int OFFER_ID_TODAY = 0;
        private StringData mToDay;

        public DailyOfferData(int pId) : base(pId)
        {
            mToDay = (StringData)addData(StringData.create(OFFER_ID_TODAY));
            // Ids are interleaved after the day stamp: slot i stores its card id under 2i+1 and
            // its buy count under 2i+2, so slot 0 uses ids 1 and 2.
            int addId = OFFER_ID_TODAY + 1;
            for (var i = 0; i < Constants.DAILY_OFFER_COUNT_NORMAL; ++i)
            {
                // A card id of -1 marks an empty slot.
                var data = (IntegerData)addData(IntegerData.create(addId++, -1));
                mNormalCardIds.Add(data);
                data = (IntegerData)addData(IntegerData.create(addId++, 0));
                mBuyCount.Add(data);
            }
        }

        public void setToDay(string pValue)
        {
            mToDay.setValue(pValue);
        }

        public string getToDay()
        {
            return mToDay.getValue();
        }

        /// <summary>
        /// Dates are compared as ddMMyyyy strings, so a missing stamp or any different calendar day
        /// counts as a new day.
        /// </summary>
        public bool isNewDay()
        {
            var today = System.DateTime.Today.ToString("ddMMyyyy");
            var dataToDay = getToDay();
            if (dataToDay == null || today != dataToDay)
            {
                return true;
            }
            return false;
        }
        List<IntegerData> mNormalCardIds = new List<IntegerData>();
        List<IntegerData> mBuyCount = new List<IntegerData>();

        public void addBuyCount(int index, int quantity = 1)
        {
            mBuyCount[index].addValue(quantity);
        }

        public int getToDayBuyCount(int index)
        {
            return mBuyCount[index].getValue();
        }

        /// <summary>
        /// Out-of-range indices and exceptions both yield -1; exceptions are also reported to
        /// Crashlytics.
        /// </summary>
        public int getCardId(int index)
        {
            try
            {
                if (index >= 0 && index < mNormalCardIds.Count)
                    return mNormalCardIds[index].getValue();

                return -1;
            }
            catch(Exception e)
            {
                Crashlytics.RecordCustomException("My Custom Exception", string.Empty, e.StackTrace.ToString());

                return -1;
            }
        }
        int mOffersCount = 0;
        public int countOffers() { return mOffersCount; }
        /// <summary>
        /// Counts the slots whose card id is not -1.
        /// </summary>
        public override void postLoad()
        {
            mOffersCount = 0;
            foreach (var i in mNormalCardIds)
            {
                if (i.getValue() != -1)
                {
                    ++mOffersCount;
                }
            }
        }
        /// <summary>
        /// Slots beyond the number of returned cards keep their earlier values, while mOffersCount
        /// is set to the returned count.
        /// </summary>
        public void checkDailyOffer(bool pResetOffers)
        {
            if (pResetOffers || isNewDay())
            {
                var dateString = System.DateTime.Today.Date;

                setToDay(dateString.ToString("ddMMyyyy"));

                List<CharacterData> cards = LogicGeneral.calcDailyOffers();
                for (int i = 0; i < cards.Count; ++i)
                {
                    mNormalCardIds[i].setValue(cards[i].getId());
                    mBuyCount[i].setValue(0);
                }
                mOffersCount = cards.Count;
                RGame.getInstance().getEventDispatcher().raise(new UpdateDailyOffersEvent());
            }
        }
    }
}
