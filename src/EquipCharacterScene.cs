/*
 * Big popup whose content is an EquipCharacterView. Apart from building that view and marking
 * readiness after a refresh, its methods forward to the view, exposing the view's cards, slots and
 * items to callers.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class EquipCharacterScene : BigPopUpScene
    {
        public Camera renderCamera;
        public EquipCharacterView equipCharacterView;
        private GameScene mGameScene;
        /// <summary>
        /// Set only by refresh, so it stays false until the view has been refreshed at least once.
        /// </summary>
        internal bool isReady;

        /// <summary>
        /// Forwards the game manager to the view; called before initialize, it reaches the prefab
        /// reference rather than the spawned instance.
        /// </summary>
        public void setGameManager (GameManager pGameManager)
        {
            equipCharacterView.setGameManager (pGameManager);
        }

        void Start ()
        {
            mGameScene = UnityEngine.Object.FindObjectOfType<GameScene> ();
        }

        protected override Transform createContentView (Transform pContentHub, PopUpHeader pPopUpHeader)
        {
            // Overwrites the prefab reference with the new instance, so all later forwarding calls
            // reach the spawned view; a second call would clone that instance rather than the
            // prefab.
            equipCharacterView = equipCharacterView.instantiate (pContentHub);
            equipCharacterView.create (this, renderCamera);
            return  equipCharacterView.transform;
        }

        public void refresh ()
        {
            equipCharacterView.refresh ();
            isReady = true;
        }

        public CharacterCard getNewCharacterCard ()
        {
            return equipCharacterView.getNewCharacterCard ();
        }

        public CharacterCardSlot getEmpySlot ()
        {
            return equipCharacterView.getEmptySlot ();
        }

        public System.Collections.Generic.List<CharacterCardSlot> getEmpySlots ()
        {
            return equipCharacterView.getEmptySlots ();
        }

        internal CharacterCard getLastestEquippedCard ()
        {
            return equipCharacterView.getLastestEquippedCard ();
        }

        internal CharacterCard getCharacterRecievedNewItem ()
        {
            return equipCharacterView.getCharacterRecievedNewItem ();
        }

        internal CharacterCard getCharacterHasItemCanRankUp ()
        {
            return equipCharacterView.GetCharacterHasItemCanRankUp ();
        }

        internal CharacterCard getCharacterHasEnhanceableItem ()
        {
            return equipCharacterView.getCharacterHasEnhanceableItem ();
        }

        internal CharacterCard getCurrentCharacterView ()
        {
            return equipCharacterView.getCurrentCharacterView ();
        }


        internal ItemSlot getSlotHasItem ()
        {
            return equipCharacterView.getSlotHasItem ();
        }

        internal ItemSlot getSlotHasItemCanRankUp()
        {
            return equipCharacterView.getSlotHasItemCanRankUp ();
        }

        internal ItemSlot getSlotHasItemCanLevelUp ()
        {
            return equipCharacterView.getSlotHasItemCanLevelUp ();
        }
    }
}
