namespace IdleDefense
{
    /// <summary>
    /// Unit types, item slots, daily offers, and the tutorial and achievement ids launched from
    /// CharacterData.
    /// </summary>
    public class Constants
    {
        public const int UNIT_TYPE_MINI_BOSS = ID.MINI_BOSS;
        public const int UNIT_TYPE_BOSS = ID.BOSS;

        public const int ALLY_ITEMS_SLOTS = 3;
        public const int ITEM_ENABLED_LEVEL = 1;

        /// <summary>
        /// One offer per rarity, the most calcDailyOffers returns.
        /// </summary>
        public const int DAILY_OFFER_COUNT_NORMAL = 3;

        public const int TUTORIAL_EQUIPMENT_SPARE_ITEM_FOUND = TutGroup.TUT_RECIEVE_ITEM;
        public const int TUTORIAL_EQUIPMNENT_RANK_UP = TutGroup.TUT_RANK_UP_ITEM;
        public const int TUTORIAL_EQUIPMNENT_LEVEL_UP = TutGroup.TUT_LEVEL_UP_ITEM;

        public const int ACHIEVE_COMMANDER_LEVEL = ID.ID_ACHI_REACH_CARD_LVL;
        public const int ACHIEVE_COMMANDER_RANK = ID.ID_ACHI_REACH_CARD_RANK;
        public const int ACHIEVE_ITEM_COLLECTED = ID.ID_ACHI_GET_ITEMS;
    }
}
