/*
 * Builds and runs a hero-equip screen with three parts: a scrolling list of cards for every ally
 * unit, five equip slots that hold pooled clone cards plus a pooled skeleton animation, and a
 * detail panel for the selected hero. create must run once before the component is enabled,
 * because it builds the pools, slots and list cards and sets mInitialized. refresh loads the saved
 * equip ids into the slots. A slot change, from a nav button or a drag drop, fires the itemChange
 * callback, which swaps the animation under that slot. Closing the popup runs refreshEquip, which
 * writes the slot contents back to saved data. Nav buttons and drops both place a card by setting
 * the shared static MyDragHandeler<CharacterCard>.itemBeingDragged and then calling a slot's
 * OnDrop.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{

    public class EquipCharacterView : MonoBehaviour
    {
        /// <summary>
        /// Because this is false, list cards are created with pMove false, and the ternary in
        /// refresh always picks sibling index 0.
        /// </summary>
        public const bool DRAG = false;

        public Transform equipSlotsRoot;
        public Transform characterListRoot;
        public CharacterCard currentCharacterView;

        public Button buttonSortByDmg;
        public Button buttonSortByHP;
        public Button buttonSortByLevel;
        public Text unlockedStatus;
        public SkillInfoBoard skillInfoBoard;
        public Transform equippBoard;
        public Transform itemHub;
        public Transform itemHubHeader;
        public Text lockedNote;
        public ScrollRect characterListScrollView;

        [Header("Prefabs")]
        public CharacterCard characterCard;
        public EquipSlot equipSlotPrefab;
        public PrefabCollection prefabCollection;
        public Button btnNav;
        public ItemInfoBoard itemInfoBoard;
        /// <summary>
        /// as its name, this list is for all the heros in the game
        /// </summary>		
        private List<CharacterCard> mTotalCharactersViews;
        /// <summary>
        /// Logical equip slots in creation order. Index i matches index i of the saved
        /// equipped-allies array used by refresh and refreshEquip, not the child order under
        /// equipSlotsRoot.
        /// </summary>
        private List<CharacterCardSlot> mEquipSlots;
        /// <summary>
        /// Parallel to mEquipSlots: button i targets slot i.
        /// </summary>
        private List<Button> mSlotNavButtons;
        private GameManager mGameManager;

        /// <summary>
        /// Given to every drag handler and used by handleNavButton; it copies the original card's
        /// data onto a pooled clone.
        /// </summary>
        private Action<CharacterCard, CharacterCard> mCloneCharacterCardCreated;
        /// <summary>
        /// Pool for the clone cards that sit in equip slots. List cards are created directly and
        /// are not pooled.
        /// </summary>
        private ralderix.Pool<CharacterCard> mCardPool;

        private EventDispatcher eventDistpatcher
        {
            get { return RGame.getInstance().getEventDispatcher(); }
        }

        /// <summary>
        /// One pool per avatar prefab index. obtainCharacterAnimation indexes this list by
        /// character id, so ids must line up with the prefab order.
        /// </summary>
        private List<ralderix.Pool<Transform>> mCharacterAnimationPools;
        /// <summary>
        /// Hero shown in the detail panel. It stays null until refresh runs or a card is clicked.
        /// </summary>
        private CharacterData mCurrentCharacterData;

        private Camera mRenderCamera;


        /// <summary>
        /// Added at runtime by create. Drag handlers read its isEntered flag to detect a drop onto
        /// the board.
        /// </summary>
        private BigEquippBoard mBigEquippBoard;

        public EquipCharacterView setGameManager(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            return this;
        }
        internal void showCharacter(CharacterData pData)
        {
            showCharacterInfo(pData);
        }

        /// <summary>
        /// Order matters here: mBigEquippBoard and mRenderCamera must be set before any card is
        /// created, because createEquipCard passes both to each drag handler.
        /// </summary>
        public void create(BigPopUpScene pPopUpScene, Camera pRenderCamera)
        {
            mBigEquippBoard = equippBoard.gameObject.AddComponent<BigEquippBoard>();
            this.mRenderCamera = pRenderCamera;
            pPopUpScene.OnClosePopUp += refreshEquip;

            // Copies the original card's data onto the clone, with this view as owner.
            mCloneCharacterCardCreated = (pCloneGo, pOrignGO) =>
            {
                pCloneGo.setData(pOrignGO.getData(), this);
            };
            // Runs whenever a card leaves the pool. It reactivates the card and shows child 0
            // again, which itemChange hides once a card is equipped.
            Action<Pool<CharacterCard>, CharacterCard> action = delegate (Pool<CharacterCard> pPool, CharacterCard pBullet)
            {
                pBullet.gameObject.SetActive(true);
                UIHelper.setVisible(pBullet.transform.GetChild(0), true);
            };

            mCardPool = ralderix.Pool<CharacterCard>.create((Pool<CharacterCard> pPool) =>
            {
                // Pool factory: clone cards are parented to this view, can move (pMove true) and
                // hide the equip flag by default.
                return createEquipCard("alt", transform, true).setHideEquipFlagAsDefault(true);
            });
            mCardPool.setOnObtainListener(action);

            //release all UI character prefab at start
            mCharacterAnimationPools = new List<ralderix.Pool<Transform>>();
            // Builds every avatar pool up front, one per UI prefab in the collection.
            int totalAnimations = prefabCollection.getTotalAlliesAvatarUIPrefab();
            for (int i = 0; i < totalAnimations; i++)
            {
                Pool<Transform> pool = PoolsManager.createTransformPoolHelper(prefabCollection.getAlliesAvatarUIPrefab(i), null);
                mCharacterAnimationPools.Add(pool);
            }

            // Fired by a slot when a card is equipped into it or removed from it. It refreshes the
            // matching list card, hides the moved card's child 0, frees every animation under the
            // slot's animation parent and, on equip, obtains a fresh animation for the hero and
            // records the card.
            Action<Slot<CharacterCard>, CharacterCard, bool> itemChange = delegate (Slot<CharacterCard> pSlot, CharacterCard pItem, bool equipped)
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.pop_up);
                CharacterData pData = pItem.getData();
                foreach (CharacterCard item in mTotalCharactersViews)
                {
                    if (item.getData() == pData)
                    {
                        item.refresh();
                        break;
                    }
                }
                UIHelper.setVisible(pItem.transform.GetChild(0), false);

                // The animation parent is the second child of the slot's parent, a sibling of the
                // slot's own transform.
                Transform animationParent = pSlot.transform.parent.GetChild(1);
                for (int i = 0, imax = animationParent.childCount; i < imax; i++)
                {
                    Transform anim = animationParent.GetChild(i);
                    freeCharacterAnimation(anim);
                }

                if (equipped)
                {
                    obtainCharacterAnimation(pData, animationParent);
                    mJustEquippedCard = pItem;
                }
            };

            mSlotNavButtons = new List<Button>();
            mEquipSlots = new List<CharacterCardSlot>();
            // Logical slot i is placed under child hroleSlotIndices[i]. For example, slot 0 goes
            // under child 2 and slot 1 under child 0, so on-screen order differs from save order.
            int[] hroleSlotIndices = new int[5] { 2, 0, 3, 1, 4 };
            for (int i = 0; i < 5; i++)
            {
                Transform slot = equipSlotsRoot.GetChild(hroleSlotIndices[i]);
                EquipSlot equipSlot = UIHelper.instantiate(this.equipSlotPrefab, string.Format("{0}_{1}", this.equipSlotPrefab.name, i), slot);
                CharacterCardSlot itemSlot = equipSlot.slot.gameObject.AddComponent<CharacterCardSlot>();
                itemSlot.mySlot = equipSlot;
                itemSlot.equipCharacterView = this;
                equipSlot.setLock(false);
                itemSlot.setOnSlotItemChanged(itemChange);

                mEquipSlots.Add(itemSlot);

                Button navBtn = UIHelper.instantiate(btnNav, slot);
                navBtn.GetComponent<RectTransform>().localPosition = new Vector3(0, 20, 0);
                // This copies the loop variable so each listener keeps its own index rather than
                // the shared i.
                int btnIndex = i;
                navBtn.onClick.AddListener(delegate ()
                {
                    handleNavButton(btnIndex);
                });
                mSlotNavButtons.Add(navBtn);
            }

            // Turns drag off on a list card whenever its equip state changes, so list cards stay
            // non-draggable.
            Action<DragableItem, bool> dragableItemAction = delegate (DragableItem pItem, bool pEquipped)
            {
                pItem.setDragEnabled(false);
            };
            mTotalCharactersViews = new List<CharacterCard>();
            AlliesGroup _alliesGroup = GameData.getInstance().getAlliesGroup();
            // j advances in step with i, so both always index the same unit.
            for (int i = 0, imax = _alliesGroup.getTotalUnit(), j = 0; i < imax; i++, j++)
            {
                GameObject slotGO = UIHelper.createGameObject("slot_" + i, characterListRoot);
                Image image = slotGO.AddComponent<Image>();
                // A fully transparent Image, which by default still takes part in UI raycasts,
                // gives the slot a hit area.
                image.color = new Color(0, 0, 0, 0);
                LayoutElement layout = slotGO.AddComponent<LayoutElement>();
                // Fixed 200×200 size read by the list's layout group.
                layout.preferredWidth = 200;
                layout.preferredHeight = 200;
                UIHelper.resetTransform(slotGO.transform);

                // this.characterCard.name is passed as pName; the card is created with pMove equal
                // to DRAG (false).
                CharacterCard card = createEquipCard(this.characterCard.name, slotGO.transform, DRAG);
                CharacterData data = _alliesGroup.getUnitByIndex(j);
                card.setCardInfoVisible(true).setData(data, this);
                mTotalCharactersViews.Add(card);
                card.setOnEquipStateChange(dragableItemAction);
            }

            // Replaces the prefab reference with an instance under the popup scene. From here on,
            // itemInfoBoard means that instance.
            itemInfoBoard = UIHelper.instantiate(itemInfoBoard, pPopUpScene.transform, false);
            itemInfoBoard.characterCard = currentCharacterView;
            itemInfoBoard.init();
            // binding events
            currentCharacterView.weaponSlot.itemInfoBoard = itemInfoBoard;
            currentCharacterView.armorSlot.itemInfoBoard = itemInfoBoard;
            currentCharacterView.accessorySlot.itemInfoBoard = itemInfoBoard;
            // Lets OnEnable run its logic only after setup.
            mInitialized = true;
        }
        /// <summary>
        /// Finds the pooled clone showing pData in any equip slot, comparing data by reference. It
        /// returns null if the hero is not equipped.
        /// </summary>
        private CharacterCard getCardOnEquipSlot(CharacterData pData)
        {
            foreach (CharacterCardSlot slot in mEquipSlots)
            {
                if (slot.getCurrentItem() != null && slot.getCurrentItem().getData() == pData)
                {
                    return slot.getCurrentItem();
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the list card for pData by reference. It returns null if none matches.
        /// </summary>
        private CharacterCard getCardOnDisplaySlot(CharacterData pData)
        {
            foreach (CharacterCard card in mTotalCharactersViews)
            {
                if (card.getData() == pData)
                {
                    return card;
                }
            }
            return null;
        }


        private bool mInitialized;
        /// <summary>
        /// -1 means no pending scroll. setTargetId sets it, and iEScrollTo resets it.
        /// </summary>
        private int mTargetId = -1;
        /// <summary>
        /// On enable after setup, it starts any pending scroll and hides the hero notification on
        /// the game UI.
        /// </summary>
        void OnEnable()
        {
            if (!mInitialized) return;
            if (mTargetId != -1)
            {
                scrollTo(mTargetId);
            }
            mGameManager.getGameScene().gameUI.showHeroNotification(false);
        }
        private void OnDisable()
        {
            if (itemInfoBoard != null)
            {
                itemInfoBoard.hideBoard();
            }
        }
        /// <summary>
        /// On a left press, the mouse position is converted through the UI camera at z 10. Open
        /// info boards are then hidden when the point falls outside them, and nav buttons are
        /// dismissed when the point is on none of them.
        /// </summary>
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
                screenPos.z = 10;
                Vector3 worldPos = CameraRenderer.instance.getUICamera().ScreenToWorldPoint(screenPos);
                if (itemInfoBoard
                    && itemInfoBoard.gameObject.activeSelf)
                {
                    bool dialogIsClicked = RectTransformUtility.RectangleContainsScreenPoint(itemInfoBoard.GetComponent<RectTransform>(), worldPos);
                    if (!dialogIsClicked)
                    {
                        itemInfoBoard.hideBoard();
                    }
                }
                if (skillInfoBoard
                    && skillInfoBoard.gameObject.activeSelf)
                {
                    bool dialogIsClicked = RectTransformUtility.RectangleContainsScreenPoint(skillInfoBoard.GetComponent<RectTransform>(), worldPos);
                    if (!dialogIsClicked)
                    {
                        skillInfoBoard.hideBoard();
                    }
                }

                // Once the first visible button triggers hiding, later iterations find no visible
                // button, so the body runs at most once per click.
                for (int i = 0; i < mSlotNavButtons.Count; i++)
                {
                    if (UIHelper.isVisible(mSlotNavButtons[i]))
                    {
                        for (int j = 0; j < mSlotNavButtons.Count; j++)
                        {
                            Button button = mSlotNavButtons[j];
                            bool isOnButton = RectTransformUtility.RectangleContainsScreenPoint(button.GetComponent<RectTransform>(), worldPos);
                            if (isOnButton)
                            {
                                // A click on any nav button ends Update here, so the button's own
                                // onClick handles it.
                                return;
                            }
                        }
                        for (int j = 0; j < mSlotNavButtons.Count; j++)
                        {
                            UIHelper.setVisible(mSlotNavButtons[j], false);
                        }

                        foreach (CharacterCardSlot item in mEquipSlots)
                        {
                            if (item.getCurrentItem() != null)
                            {
                                // Restores full alpha on equipped skeletons, undoing the 0.5
                                // dimming set by showCharacterInfo. The skeleton is at
                                // characterRoot child 0, child 0.
                                item.mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates a card and attaches a CanvasGroup and a drag handler wired to the render
        /// camera, scroll view, clone pool and clone callback. Drag starts disabled.
        /// </summary>
        private CharacterCard createEquipCard(string pName, Transform pParent, bool pMove)
        {
            CharacterCard card = (CharacterCard)UIHelper.instantiate(characterCard, pParent);
            card.setHideInfoIfLocked(true);
            card.setShowInfoOnclick(showCharacterInfo);
            card.setCanvasGroup(card.gameObject.AddComponent<CanvasGroup>());
            CharacterCardDragHandeler dragHandeler = card.gameObject.AddComponent<CharacterCardDragHandeler>();
            dragHandeler.equipCharacterView = this;
            dragHandeler.bigEquippBoard = mBigEquippBoard;
            dragHandeler.setUp(mRenderCamera, card, pMove, characterListScrollView, transform, mCardPool, mCloneCharacterCardCreated);
            card.setDragEnabled(false);
            return card;
        }
        /// <summary>
        /// Runs when the popup closes. It writes each slot's hero id, or -1 when empty, into the
        /// equipped-allies array by logical index, then checks, saves, prints and asks the game
        /// manager to refresh the equipment.
        /// </summary>
        private void refreshEquip()
        {
            GamePlayGroup groupPlay = GameData.getInstance().getGamePlayGroup();
            IntArrayString tEquipData = groupPlay.getEquippedAllies();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                CharacterCardSlot slot = mEquipSlots[i];
                CharacterCard card = slot.getCurrentItem();
                if (card != null)
                {
                    CharacterData data = card.getData();
                    // Example: if slot 2 holds the hero with id 7, index 2 of the saved array
                    // becomes 7.
                    tEquipData.setValueAt(i, data.getId());
                }
                else
                {
                    tEquipData.setValueAt(i, -1);
                }
            }
            groupPlay.safeCheckEquipInfo();
            tEquipData.save();
            GameData.getInstance().getGamePlayGroup().printEquipInfo();
            mGameManager.refreshEquip(false);
        }

        /// <summary>
        /// Brings the screen in line with saved data: it fills or clears the equip slots, reorders
        /// the list, picks the hero to show and resets the scroll.
        /// </summary>
        public void refresh()
        {
            CharacterData firstUnlockedCharacter = null;
            GameData _game = GameData.getInstance();
            AlliesGroup groupAlies = _game.getAlliesGroup();
            IntArrayString tEquipData = _game.getGamePlayGroup().getEquippedAllies();
            // Refresh equipped heroes
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                CharacterCardSlot slot = mEquipSlots[i];
                CharacterData pCharacterData = groupAlies.getUnitById(tEquipData.getValueAt(i));
                // A null lookup empties the slot and returns its card to the pool.
                if (pCharacterData != null)
                {
                    CharacterCard card = slot.getCurrentItem();
                    if (card == null)
                    {
                        // An empty slot gets a pooled clone filled with this hero; an occupied
                        // slot just has its card re-bound to the saved hero.
                        card = mCardPool.obtain().setData(pCharacterData, this);
                        slot.equipItem(card);
                    }
                    else
                    {
                        card.setData(pCharacterData, this);
                    }
                    // Sets the slot animation's skin to the hero's rank. This expects an animation
                    // under characterRoot child 0, child 0.
                    matchSkin(slot.mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>(), pCharacterData);
                    // Keeps the first hero found in slot order; the unlock state is not checked
                    // here.
                    if (firstUnlockedCharacter == null)
                    {
                        firstUnlockedCharacter = pCharacterData;
                    }
                }
                else
                {
                    CharacterCard card = slot.getCurrentItem();
                    if (card != null)
                    {
                        slot.unEquipItem();
                        ralderix.MyDragHandeler<CharacterCard>.freeItem(card);
                    }
                }
            }
            // Sort locked hero to the end of list
            for (int i = mTotalCharactersViews.Count - 1; i >= 0; i--)
            {
                CharacterCard card = mTotalCharactersViews[i];
                card.refresh();
                CharacterData pData = card.getData();
                card.setDragEnabled(false);
                if (pData.isUnlocked())
                {
                    card.transform.parent.transform.SetSiblingIndex(DRAG == false ? 0 : i);
                }
            }

            // Show info
            if (mCurrentCharacterData == null)
            {
                if (firstUnlockedCharacter == null)
                {
                    for (int i = 0; i < mTotalCharactersViews.Count; i++)
                    {
                        if (mTotalCharactersViews[i].getData().isUnlocked())
                        {
                            firstUnlockedCharacter = mTotalCharactersViews[i].getData();
                            break;
                        }
                    }
                }
                mCurrentCharacterData = firstUnlockedCharacter == null ? mTotalCharactersViews[0].getData() : firstUnlockedCharacter;
            }
            // Passing true keeps the nav buttons hidden after a refresh.
            showCharacterInfo(mCurrentCharacterData, true);
            ///set character display list to it's first scroll position
            characterListScrollView.horizontalNormalizedPosition = 0;
        }

        /// <summary>
        /// Click handler given to every card: it shows the hero with nav buttons allowed.
        /// </summary>
        private void showCharacterInfo(CharacterData pData)
        {
            showCharacterInfo(pData, false);
        }

        /// <summary>
        /// Shows pData in the detail panel and enlarges its list card to 1.2. When pIgnoreButton is
        /// false and the hero is unlocked, it also shows a nav button on every slot and dims the
        /// other occupied slots to 0.5 alpha.
        /// </summary>
        private void showCharacterInfo(CharacterData pData, bool pIgnoreButton)
        {
            mCurrentCharacterData = pData;
            currentCharacterView.setData(pData, this);
            foreach (CharacterCard card in mTotalCharactersViews)
            {
                if (card.getData() == pData)
                {
                    card.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                }
                else
                {
                    card.transform.localScale = Vector3.one;
                }
            }
            bool buttonVisible = !pIgnoreButton && mCurrentCharacterData != null && mCurrentCharacterData.isUnlocked();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                bool hideLocked = true;
                UIHelper.setVisible(mSlotNavButtons[i], buttonVisible);
                if (buttonVisible)
                {
                    // The filled-slot sprite goes on occupied slots and the other sprite on empty
                    // ones.
                    mSlotNavButtons[i].GetComponent<Image>().sprite = mEquipSlots[i].getCurrentItem() != null ? SpritesCollection.instance.GetOtherIcon("btnEquipt1") : SpritesCollection.instance.GetOtherIcon("btnEquipt2");
                    mSlotNavButtons[i].GetComponent<Image>().SetNativeSize();
                    // The slot already holding this hero hides its button and keeps full alpha,
                    // since placing the same hero there does nothing.
                    if (mEquipSlots[i].getCurrentItem() != null && mEquipSlots[i].getCurrentItem().getData() == mCurrentCharacterData)
                    {
                        UIHelper.setVisible(mSlotNavButtons[i], false);
                        hideLocked = false;
                    }
                }
                CharacterCard charviewonslot = mEquipSlots[i].getCurrentItem();
                if (charviewonslot != null)
                {
                    mEquipSlots[i].mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, buttonVisible && hideLocked ? 0.5f : 1);
                }
            }

            // pData must not be null, because isUnlocked is called on it directly.
            bool unlocked = mCurrentCharacterData.isUnlocked();
            UIHelper.setVisible(itemHub, unlocked);
            UIHelper.setVisible(lockedNote, !unlocked);
            // The locked-note text depends on whether the hero can be collected; the note is
            // visible only when the hero is locked.
            if (mCurrentCharacterData.isCollectable())
            {
                UIHelper.setText(lockedNote, "Collect some cards to use this hero.");
            }
            else
            {
                UIHelper.setText(lockedNote, "Will meet at the milestone");
            }
        }

        /// <summary>
        /// Places the selected hero in slot pBtnIndex by simulating a drop. If the hero is already
        /// in another slot, that clone is moved; otherwise a pooled clone is filled from the list
        /// card. The method then restores alpha and hides all nav buttons. It returns early for a
        /// locked hero or the same hero.
        /// </summary>
        private void handleNavButton(int pBtnIndex)
        {
            if (this.mCurrentCharacterData == null || !mCurrentCharacterData.isUnlocked())
            {
                return;
            }
            var currentSlot = this.mEquipSlots[pBtnIndex];
            CharacterCard card = currentSlot.getCurrentItem();

            if (card != null)
            {
                CharacterData pData = card.getData();
                if (this.mCurrentCharacterData == pData)
                {
                    return;
                }
                else
                {
                    CharacterCard charviewonslot = this.getCardOnEquipSlot(this.mCurrentCharacterData);
                    bool g = charviewonslot == null;
                    // g is true when the hero is not in any slot yet, so a new clone comes from
                    // the pool.
                    MyDragHandeler<CharacterCard>.itemBeingDragged = g ? this.mCardPool.obtain() : charviewonslot;
                    if (g)
                    {
                        CharacterCard charviewondisplayslot = this.getCardOnDisplaySlot(this.mCurrentCharacterData);
                        // A Unity object's bool conversion is false for null or destroyed objects,
                        // so the clone stays unfilled if no list card matches.
                        if (charviewondisplayslot)
                        {
                            this.mCloneCharacterCardCreated(MyDragHandeler<CharacterCard>.itemBeingDragged, charviewondisplayslot);
                        }
                    }
                    // OnDrop reads the static itemBeingDragged, which is why that field is set
                    // just before this call.
                    currentSlot.OnDrop();
                }
            }
            else
            {
                // Empty target slot: same placement as above, without the same-hero check.
                CharacterCard charviewonslot = this.getCardOnEquipSlot(this.mCurrentCharacterData);
                bool g = charviewonslot == null;
                MyDragHandeler<CharacterCard>.itemBeingDragged = g ? this.mCardPool.obtain() : charviewonslot;
                if (g)
                {
                    CharacterCard charviewondisplayslot = this.getCardOnDisplaySlot(this.mCurrentCharacterData);
                    if (charviewondisplayslot)
                    {
                        this.mCloneCharacterCardCreated(MyDragHandeler<CharacterCard>.itemBeingDragged, charviewondisplayslot);
                    }
                }
                currentSlot.OnDrop();
            }
            foreach (CharacterCardSlot item in mEquipSlots)
            {
                if (item.getCurrentItem() != null)
                {
                    item.mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, 1);
                }
            }
            foreach (Button item in mSlotNavButtons)
            {
                UIHelper.setVisible(item, false);
            }
        }



        /// <summary>
        /// Tells list cards apart from pooled clones, since only list cards are held in this list.
        /// </summary>
        public bool isInViewList(CharacterCard card)
        {
            if (mTotalCharactersViews.Contains(card))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first empty slot in logical order, or null when all five are filled. The
        /// drag handler uses it for drops on the big board.
        /// </summary>
        public CharacterCardSlot getEmptySlot()
        {
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                if (mEquipSlots[i].getCurrentItem() == null)
                {
                    return mEquipSlots[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a new list of every empty slot in logical order; the list is empty when all
        /// slots are filled.
        /// </summary>
        public List<CharacterCardSlot> getEmptySlots()
        {
            List<CharacterCardSlot> list = new List<CharacterCardSlot>();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                if (mEquipSlots[i].getCurrentItem() == null)
                {
                    list.Add(mEquipSlots[i]);
                }
            }
            return list;
        }
        /// <summary>
        /// Takes an animation from the pool at the hero's id and parents it first under pParent, so
        /// later siblings draw over it. It then resets the transform, clears any dimming to white
        /// and applies the rank skin.
        /// </summary>
        public Transform obtainCharacterAnimation(CharacterData pData, Transform pParent)
        {
            Transform item = mCharacterAnimationPools[pData.getId()].obtain();

            item.transform.SetParent(pParent);
            item.transform.SetAsFirstSibling();
            UIHelper.resetTransform(item);
            SkeletonGraphic ske = item.GetComponentInChildren<SkeletonGraphic>();
            ske.color = Color.white;
            matchSkin(ske, pData);
            return item;
        }
        /// <summary>
        /// Offers the transform to each pool in turn and stops at the first that accepts it.
        /// </summary>
        public void freeCharacterAnimation(Transform pAnim)
        {
            foreach (Pool<Transform> pool in mCharacterAnimationPools)
            {
                if (pool.free(pAnim))
                {
                    break;
                }
            }
        }
        private void matchSkin(SkeletonGraphic pSke, CharacterData pData)
        {
            setSkin(pSke, pData.getCurrentRank());
        }

        /// <summary>
        /// Skins are named by integers. The rank is clamped into the range of those names; for
        /// example, with skins 1 to 3, rank 5 becomes 3 and rank 0 becomes 1. At least one
        /// numerically named skin is needed, or Max throws.
        /// </summary>
        private void setSkin(SkeletonGraphic pAnimation, int pRank)
        {
            if (pAnimation != null && pAnimation.Skeleton == null)
            {
                pAnimation.Initialize(true);
            }

            List<int> ranks = new List<int>();
            foreach (Skin skin in pAnimation.Skeleton.Data.Skins)
            {
                int rank = 0;
                if (int.TryParse(skin.name, out rank))
                {
                    ranks.Add(rank);
                }
            }
            int max = ranks.Max();
            int min = ranks.Min();
            if (pRank >= max)
            {
                pRank = max;
            }
            else if (pRank <= min)
            {
                pRank = min;
            }
            // A rank inside the range is passed as is, so a skin with that exact number must
            // exist.
            pAnimation.Skeleton.SetSkin("" + pRank);
        }

        /// <summary>
        /// True stops horizontal scrolling of the hero list.
        /// </summary>
        public void lockScrollView(bool pValue)
        {
            characterListScrollView.horizontal = !pValue;
        }
        /// <summary>
        /// Returns the third list card, so it needs at least three ally units.
        /// </summary>
        public CharacterCard getNewCharacterCard()
        {
            return mTotalCharactersViews[2];
        }

        /// <summary>
        /// Set by itemChange each time a card is equipped.
        /// </summary>
        private CharacterCard mJustEquippedCard;
        public CharacterCard getLastestEquippedCard()
        {
            return mJustEquippedCard;
        }

        /// <summary>
        /// Returns the first list card, in list order, that reports a new item, or null.
        /// </summary>
        public CharacterCard getCharacterRecievedNewItem()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasNewItem())
                {
                    return mTotalCharactersViews[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first list card with an item that can rank up, or null.
        /// </summary>
        internal CharacterCard GetCharacterHasItemCanRankUp()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasItemCanRankUp())
                {
                    return mTotalCharactersViews[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first list card with an item that can level up, or null.
        /// </summary>
        internal CharacterCard getCharacterHasEnhanceableItem()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasItemCanLevelUp())
                {
                    return mTotalCharactersViews[i];
                }
            }
            return null;
        }

        public CharacterCard getCurrentCharacterView()
        {
            return currentCharacterView;
        }



        /// <summary>
        /// Checks the current hero's equipment in the order armor, weapon, accessory and returns
        /// the panel slot for the first one found. mCurrentCharacterData must be set.
        /// </summary>
        public ItemSlot getSlotHasItem()
        {
            if (mCurrentCharacterData.getEquippedItemAtSlot((int)ItemCategory.Slot.ARMOR) != null)
            {
                return currentCharacterView.armorSlot;
            }
            else if (mCurrentCharacterData.getEquippedItemAtSlot((int)ItemCategory.Slot.WEAPON) != null)
            {
                return currentCharacterView.weaponSlot;
            }
            else if (mCurrentCharacterData.getEquippedItemAtSlot((int)ItemCategory.Slot.ACCESSORY) != null)
            {
                return currentCharacterView.accessorySlot;
            }
            return null;
        }

        /// <summary>
        /// The loop body does not depend on i, so the checks run once when the list is non-empty,
        /// in armor, weapon, accessory priority. An empty list gives null.
        /// </summary>
        internal ItemSlot getSlotHasItemCanRankUp()
        {
            List<int> ss = mCurrentCharacterData.checkItemsCanRankUp();
            for (int i = 0; i < ss.Count; i++)
            {
                if (ss.Contains((int)ItemCategory.Slot.ARMOR))
                {
                    return currentCharacterView.armorSlot;
                }
                else if (ss.Contains((int)ItemCategory.Slot.WEAPON))
                {
                    return currentCharacterView.weaponSlot;
                }
                else if (ss.Contains((int)ItemCategory.Slot.ACCESSORY))
                {
                    return currentCharacterView.accessorySlot;
                }
            }
            return null;
        }

        /// <summary>
        /// Same pattern as above for items that can level up.
        /// </summary>
        internal ItemSlot getSlotHasItemCanLevelUp()
        {
            List<int> ss = mCurrentCharacterData.checkItemsCanLevelUp();
            for (int i = 0; i < ss.Count; i++)
            {
                if (ss.Contains((int)ItemCategory.Slot.ARMOR))
                {
                    return currentCharacterView.armorSlot;
                }
                else if (ss.Contains((int)ItemCategory.Slot.WEAPON))
                {
                    return currentCharacterView.weaponSlot;
                }
                else if (ss.Contains((int)ItemCategory.Slot.ACCESSORY))
                {
                    return currentCharacterView.accessorySlot;
                }
            }
            return null;
        }

        private void scrollTo(int pId)
        {
            StartCoroutine(iEScrollTo(pId));
        }

        /// <summary>
        /// Waits one frame before reading RectTransform sizes, then shifts the list root so the
        /// target card's left edge is near the view's left, clamped to the scroll end.
        /// </summary>
        IEnumerator iEScrollTo(int pId)
        {
            yield return null;
            CharacterData pData = GameData.getInstance().getAlliesGroup().getCharacterById(pId);
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                CharacterCard card = mTotalCharactersViews[i];
                if (card.getData() == pData)
                {
                    RectTransform _scrollView = characterListScrollView.GetComponent<RectTransform>();
                    RectTransform _rootViewList = characterListRoot.GetComponent<RectTransform>();
                    RectTransform _item = card.transform.parent.GetComponent<RectTransform>();

                    // Example: root width 2000 and view width 800 give a maximum of 1200. A card
                    // at x 1500 with width 200 and pivot 0.5 has its left edge at 1400, which is
                    // clamped to 1200, so the root is moved to -1200.
                    float _maxPosX = _rootViewList.rect.width - _scrollView.rect.width;
                    float _posX = _item.anchoredPosition.x - (_item.rect.size.x * _item.pivot.x);
                    if (_posX > _maxPosX)
                    {
                        _posX = _maxPosX;
                    }
                    _rootViewList.SetX(-_posX);
                    // Cancels scroll inertia so the view stays at the new position.
                    characterListScrollView.StopMovement();
                    break;
                }
            }
            // Cleared even when no card matches, so the scroll is tried only once.
            mTargetId = -1;
        }
        public void setTargetId(int pTargetId)
        {
            mTargetId = pTargetId;
        }

        public Button getNavButton(int pIndex)
        {
            return mSlotNavButtons[pIndex];
        }
    }




    /// <summary>
    /// Adds board-drop handling to the scroll-aware drag: when a card not yet in a slot is released
    /// over the big equip board, it goes into the first empty slot.
    /// </summary>
    public class CharacterCardDragHandeler : DragHandelerInScroll<CharacterCard>
    {
        public BigEquippBoard bigEquippBoard;
        public EquipCharacterView equipCharacterView;
        public override void OnBeginDrag()
        {
            base.OnBeginDrag();
            if (MyDragHandeler<CharacterCard>.itemBeingDragged)
            {
                // Shows child 0 of the dragged card, which itemChange hides once a card is
                // equipped.
                UIHelper.setVisible(MyDragHandeler<CharacterCard>.itemBeingDragged.transform.GetChild(0), true);
            }
        }
        public override void OnEndDrag()
        {
            if (MyDragHandeler<CharacterCard>.itemBeingDragged)
            {
                UIHelper.setVisible(MyDragHandeler<CharacterCard>.itemBeingDragged.transform.GetChild(0), false);
            }
            // The board drop needs a dragged card, an alternate item from the base class and a
            // card not already equipped to a slot.
            if (MyDragHandeler<CharacterCard>.itemBeingDragged && mAltItem != null && !MyDragHandeler<CharacterCard>.itemBeingDragged.isEquippToASlot())
            {
                bool isOntoBigFrame = bigEquippBoard.isEntered;
                if (isOntoBigFrame)
                {
                    var emptyslot = equipCharacterView.getEmptySlot();
                    if (emptyslot != null)
                    {
                        emptyslot.OnDrop();
                        // Both paths call base.OnEndDrag exactly once; the board path calls it
                        // after the drop.
                        base.OnEndDrag();
                        return;
                    }
                }
            }
            base.OnEndDrag();
        }
    }
    /// <summary>
    /// Equip slot that links to its visual EquipSlot and to the owning view, and clears hover
    /// previews when the pointer leaves or a drop lands.
    /// </summary>
    public class CharacterCardSlot : Slot<CharacterCard>
    {
        public EquipSlot mySlot;
        public EquipCharacterView equipCharacterView;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            hideHoverCharacter();
        }

        public override void OnDrop()
        {
            hideHoverCharacter();
            base.OnDrop();
        }

        /// <summary>
        /// While a drag is active, this shows the slot's own character again if it has one and
        /// returns any hover-preview animations under hoverRoot to their pools.
        /// </summary>
        private void hideHoverCharacter()
        {
            if (MyDragHandeler<CharacterCard>.itemBeingDragged != null)
            {
                //If this slot has a character on it, showing it
                if (getCurrentItem() != null)
                {
                    UIHelper.setVisible(mySlot.characterRoot.GetChild(0), true);
                }
                // Remove other slots, which are hoving
                for (int i = 0; i < mySlot.hoverRoot.childCount; i++)
                {
                    equipCharacterView.freeCharacterAnimation(mySlot.hoverRoot.GetChild(i));
                }
            }
        }

        /// <summary>
        /// Applies the hero's current rank as the slot's skin; null data is ignored.
        /// </summary>
        public void refreshSkin(CharacterData pData)
        {
            if (pData != null)
            {
                mySlot.setSkin(pData.getCurrentRank());
            }
        }
    }


    /// <summary>
    /// Tracks whether the pointer is over the big equip board during a drag. The flag is set on
    /// pointer enter and cleared on pointer exit or on mouse release.
    /// </summary>
    public class BigEquippBoard : MonoBehaviour, IPointerEnterHandler
    {
        public bool isEntered;
        public void OnPointerEnter(PointerEventData eventData)
        {
            isEntered = true;
        }
        /// <summary>
        /// Clearing on release in LateUpdate, which runs after all Update calls including the
        /// EventSystem's, lets an end-drag handled in that frame still read true.
        /// </summary>
        void LateUpdate()
        {
            if (Input.GetMouseButtonUp(0))
            {
                OnPointerExit(null);
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            isEntered = false;
        }
    }
}
