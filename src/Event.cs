/*
 * Event payload types derived from ralderix.GameEvent, each carrying the data one game
 * notification needs: offline gold collection, end of day, gold, gem and crystal amounts, a
 * data-less rune change and the current stage.
 */
using UnityEngine;

namespace IdleDefense
{
    public class CollectOfflineGoldEvent : ralderix.GameEvent
    {
        public bool afterSleep = false;
        /// <summary>
        /// Starts as a new BigNumberAlpha, so the field is non-null before a handler fills it in.
        /// </summary>
        public ralderix.BigNumberAlpha offlineGold = new ralderix.BigNumberAlpha();
        public bool bonusWithAds = false;
    }

    public class EndOfDayEvent : ralderix.GameEvent
    {
        public bool skipDay = false;
    }

    public class GoldChangeEvent : ralderix.GameEvent
    {
        public ralderix.BigNumberAlpha additionalGold;

        public GoldChangeEvent(ralderix.BigNumberAlpha pAdditionalGold)
        {
            additionalGold = pAdditionalGold;
        }
    }

    public class GemChangeEvent : ralderix.GameEvent
    {
        public ralderix.BigNumberAlpha additionalGem;

        public GemChangeEvent(ralderix.BigNumberAlpha pAdditionalGem)
        {
            additionalGem = pAdditionalGem;
        }
    }

    public class CrystalChangeEvent : ralderix.GameEvent
    {
        /// <summary>
        /// The crystal amount is stored in a field named additionalGem.
        /// </summary>
        public ralderix.BigNumberAlpha additionalGem;

        public CrystalChangeEvent(ralderix.BigNumberAlpha pAdditionalGem)
        {
            additionalGem = pAdditionalGem;
        }
    }

    public class RuneChangeEvent : ralderix.GameEvent
    {
    }

    public class StageChangeEvent : ralderix.GameEvent
    {
        public int currentStage;
    }
}
