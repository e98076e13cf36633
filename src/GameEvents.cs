/*
 * Event payload types, all deriving from GameEvent, for milestones, objectives, power-ups,
 * purchases, tutorials and character hits, deaths, spawns and upgrades. Most expose public fields
 * that whoever raises the event fills in. The character and upgrade events take their values
 * through constructors instead. Several carry no fields at all, so the event type alone is the
 * message.
 */
using System.Collections.Generic;

using UnityEngine;

using ralderix;
namespace IdleDefense
{
    public class FinishedMilestonesEvent : GameEvent
    {
        public List<MilestoneData> milestonesData;
    }

    public class FinishedObjectiveEvent : GameEvent
    {
        public int objectiveType;
    }

    /// <summary>
    /// Carries no data; subscribers react to the event type alone.
    /// </summary>
    public class WorldChangedEvent : GameEvent
    {
    }

    public class UsedPowerUpEvent : GameEvent
    {
        public int powerUpType;
        public Transform source;
    }

    public class ResetToBeginEvent : GameEvent
    {

    }

    public class PrestigeEvent : GameEvent
    {

    }

    public class LostTreeEvent : GameEvent
    {

    }

    public class UpdateDailyOffersEvent : GameEvent
    {
    }

    public class PurchasedChestEvent : GameEvent
    {
        public int chestType;
        public bool isFree;
    }

    public class ChangedIAPPackShowEvent : GameEvent
    {
    }

    public class PurchasedShopItemEvent : GameEvent
    {
        public ShopItemData itemData;
    }

    /// <summary>
    /// Hit, death and spawn events each wrap the affected controller, set once through the
    /// constructor.
    /// </summary>
    public class GameCharacterGetHit : GameEvent
    {
        public GameCharacterController character;

        public GameCharacterGetHit(GameCharacterController pCharacter)
        {
            character = pCharacter;
        }
    }

    public class GameCharacterDeath : GameEvent
    {
        public GameCharacterController character;

        public GameCharacterDeath(GameCharacterController pCharacter)
        {
            character = pCharacter;
        }
    }

    public class GameCharacterSpawn : GameEvent
    {
        public GameCharacterController character;

        public GameCharacterSpawn(GameCharacterController pCharacter)
        {
            character = pCharacter;
        }
    }

    /// <summary>
    /// Carries the character's data object rather than a live controller.
    /// </summary>
    public class CharacterRankedUpEvent : GameEvent
    {
        public CharacterData characterData;

        public CharacterRankedUpEvent(CharacterData pCharacterData)
        {
            characterData = pCharacterData;
        }
    }

    public class UnlockNewCharactersEvent : GameEvent
    {
        public CharacterData newCharacter;
    }

    public class HpUpgradeEvent : GameEvent
    {
        public CharacterData character;
        /// <summary>
        /// The added hp is held in the game's big-number type rather than a built-in numeric type.
        /// </summary>
        public BigNumberAlpha additionHp;

        public HpUpgradeEvent(CharacterData pCharacter, BigNumberAlpha pAdditionHp)
        {
            character = pCharacter;
            additionHp = pAdditionHp;
        }
    }

    public class ItemNotificationEvent : GameEvent
    {

    }


    public class StartTutorialEvent : GameEvent
    {

        public int tutorialId;
    }

    public class FinishedTutorialEvent : GameEvent
    {
        public int tutorialId;
    }
}
