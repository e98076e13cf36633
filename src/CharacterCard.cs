/*
 * Shows one hero as a draggable card with its name, level, type, damage, HP, speed, rarity, skill
 * icons and three item slots, plus an equipped flag and a notification marker. setData binds a
 * CharacterData, redraws it through updateInfoCard and subscribes to the hero's onInfoChanged and
 * onEquipped events, which later trigger redraws. OnDestroy and binding a different hero both drop
 * those subscriptions. Heroes that are neither unlocked nor collectable are drawn as hidden, with
 * blank stats. A redraw switches the notification on when the hero has new items, a pending
 * rank-up or an item ready to rank up; disabling, clicking or cloning the card switches it off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
namespace IdleDefense
{
	public class CharacterCard : DragableItem
	{
		private EquipCharacterView mCharacterView;
		private CharacterData mCharacterData;
		/// <summary>
		/// True once the card has passed its first-bind step for the current hero; setData clears
		/// it when a different hero is bound so the event subscriptions move to the new hero.
		/// </summary>
		private bool mInitialized;
		public Image characterAvatar;
		public CardInfoView cardInfoView;
		public Button button;
		public Transform equippedFlag;
		public Transform levelHub;
		public Text rarityText;
		[Header("BaseInfo")]
		public Text nameText;
		public Text levelText;
		public Text typeText;
		public Text dmgText;
		public Text hpText;
		public Text speedText;
		public SkillIconViewer activeSkillIcon;
		public SkillIconViewer firstPassiveSkillIcon;
		public SkillIconViewer secondPassiveSkillIcon;

		public ItemSlot weaponSlot;
		public ItemSlot armorSlot;
		public ItemSlot accessorySlot;

		public bool isNew = false;

		[Header("Notification")]
		public Transform notification;

		/// <summary>
		/// When true, the equipped flag stays hidden even for an equipped hero.
		/// </summary>
		private bool mHideEquipFlag;
		/// <summary>
		/// When true, heroes that are not unlocked get their level hub and progress frame hidden on
		/// each redraw.
		/// </summary>
		private bool mHideInfoIfLocked;

		private EventDispatcher mEventDispatcher
		{
			get
			{
				return RGame.getInstance().getEventDispatcher();
			}
		}

		private void OnDisable()
		{
			// Clearing justRankedUp here means a rank-up marker lasts only until the card is next
			// disabled, and later redraws will not turn it on again for that reason.
			notification.SetActive(false);

			if (mCharacterData != null)
			{
				mCharacterData.justRankedUp = false;
			}
		}

		private void OnDestroy()
		{
			if (mCharacterData != null)
			{
				// Unsubscribing stops the hero data from calling back into a destroyed card.
				mCharacterData.onInfoChanged -= onInfoChanged;
				mCharacterData.onEquipped -= onEquipped;
			}
		}

		/// <summary>
		/// Binds a hero to the card and redraws it. Events are subscribed once per hero; rebinding
		/// to another hero moves the subscriptions to the new one.
		/// </summary>
		public CharacterCard setData(CharacterData pData, EquipCharacterView pCharacterView)
		{
			// When a different hero is bound, this block detaches from the old one and clears the
			// flag so the block below subscribes to the new one. Rebinding the same hero, as
			// refresh does, skips this block, so handlers are not added twice.
			if (mInitialized && mCharacterData != pData)
			{
				if (mCharacterData != null)
				{
					mCharacterData.onInfoChanged -= onInfoChanged;
					mCharacterData.onEquipped -= onEquipped;
				}

				mInitialized = false;
			}

			mCharacterView = pCharacterView;
			mCharacterData = pData;

			updateInfoCard();

			// The object name is only set when a hero is bound.
			if (pData != null)
			{
				name = "Card_" + pData.getName();
			}

			// If pData is null, the flag is still set without subscribing. A later bind to a real
			// hero differs from null, so the first block resets the flag.
			if (!mInitialized)
			{
				mInitialized = true;

				if (mCharacterData != null)
				{
					mCharacterData.onInfoChanged += onInfoChanged;
					mCharacterData.onEquipped += onEquipped;
				}
			}

			if (mCharacterData != null)
			{
				checkEquipped();
			}

			return this;
		}

		public override void setEquipped(bool pEquipped)
		{
			base.setEquipped(pEquipped);

			// The flag shows only for an equipped card when default hiding was not requested.
			equippedFlag.SetActive(pEquipped && !mHideEquipFlag);

			if (mCharacterData != null)
			{
				mCharacterData.setEquipped(pEquipped);
			}
		}

		public CharacterData getData()
		{
			return mCharacterData;
		}

		public CharacterCard setCardInfoVisible(bool pVisible)
		{
			if (cardInfoView != null)
			{
				cardInfoView.setVisible(pVisible);
			}

			return this;
		}

		//Show character info view
		public void setShowInfoOnclick(System.Action<CharacterData> pClickAtion)
		{
			//Remove listener
			button.onClick.RemoveAllListeners();

			// Each call replaces earlier listeners. A click hands the hero to the caller, then
			// hides the notification and clears justRankedUp so a rank-up no longer lights it.
			button.onClick.AddListener(() =>
			{
				//Show info to character view
				pClickAtion(getData());

				notification.SetActive(false);
				mCharacterData.justRankedUp = false;
				SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
			});
		}

		public CharacterCard setHideEquipFlagAsDefault(bool pHide)
		{
			mHideEquipFlag = pHide;

			return this;
		}

		public void refresh()
		{
			// Passes the current hero back in, so only a redraw happens and the subscriptions stay
			// as they are.
			setData(mCharacterData, mCharacterView);
		}

		public override void onCloned()
		{
			notification.SetActive(false);
			mCharacterData.justRankedUp = false;
		}

		public void setHideInfoIfLocked(bool pHide)
		{
			mHideInfoIfLocked = pHide;
		}

		private void updateInfoCard()
		{
			// With no hero, the level hub and avatar are hidden and nothing else is touched, so
			// the texts keep their previous values.
			bool _showInfo = mCharacterData != null;

			levelHub.SetActive(_showInfo);
			characterAvatar.SetActive(_showInfo);

			if (!_showInfo)
			{
				return;
			}

			// A hero counts as locked only when it is neither unlocked nor collectable, so a
			// collectable hero that is not yet unlocked still shows its stats.
			bool _isLocked = !mCharacterData.isUnlocked() && !mCharacterData.isCollectable();
			string _infoNull = string.Empty;
			nameText.setText(!_isLocked ? mCharacterData.getName() : "Hidden Hero");
			levelText.setText(!_isLocked ? string.Format("{0}", mCharacterData.getLevel()): _infoNull);
			typeText.setText(!_isLocked ? (mCharacterData.hasRangeAttack() ? "RANGE" : "MELEE") : _infoNull);

			AttackData _biggestAttack = mCharacterData.getBiggestAttackData();

			speedText.setText(!_isLocked ? _biggestAttack.getAttackSpeedDescription() : _infoNull);
			// Shows current damage with the level-one value in brackets, both in the KKK short
			// format; HP on the next line follows the same pattern.
			dmgText.setText(!_isLocked ? string.Format("{0} ({1})", _biggestAttack.getDamage(false).GetKKKString(), _biggestAttack.getDmgLevelOne().GetKKKString()) : _infoNull);
			hpText.setText(!_isLocked ? string.Format("{0} ({1})", mCharacterData.getHp().GetKKKString(), mCharacterData.getHpLevelOne().GetKKKString()) : _infoNull);
			rarityText.setText(!_isLocked ? LogicGeneral.getRarityName(mCharacterData.getRarity()) : _infoNull);

			if (rarityText)
			{
				// Locked heroes are coloured as rarity 0.
				int _rarity = !_isLocked ? mCharacterData.getRarity() : 0;

				rarityText.color = LogicGeneral.getRarityColor(_rarity);

				Outline _textOutline = rarityText.GetComponent<Outline>();
				if(_textOutline)
				{
					_textOutline.effectColor = LogicGeneral.getRarityColorOutline(_rarity);
				}
			}

			if (cardInfoView != null)
			{
				cardInfoView.setData(mCharacterData);
			}
			//Set card avatar
			if (characterAvatar != null)
			{
				characterAvatar.sprite = mCharacterData.getIcon();
			}

			// Writes the data's equipped state back through setEquipped, which stores it on the
			// data again.
			setEquipped(mCharacterData.isEquipped());

			//Check skill state & set skill icons
			SkillData _activeSkill = mCharacterData.getSkillData().getActiveSkill();
			// Skill icons are updated only when an active skill exists. Index 0 is the active
			// slot, 1 and 2 are the passives, and locked heroes get null.
			if (_activeSkill != null)
			{
				HeroSkill _heroSkill = mCharacterData.getSkillData();

				if (activeSkillIcon){
					activeSkillIcon.setData(!_isLocked ? _heroSkill.getSkillByIndex(0) : null, 0);
                }

				if (firstPassiveSkillIcon){
					firstPassiveSkillIcon.setData(!_isLocked ? _heroSkill.getSkillByIndex(1) : null, 1);
                }					

				if (secondPassiveSkillIcon){
					secondPassiveSkillIcon.setData(!_isLocked ? _heroSkill.getSkillByIndex(2) : null, 2);
                }					
			}

			// This only ever switches the marker on; OnDisable, a click and onCloned switch it
			// off.
			if (hasNewItem() || mCharacterData.justRankedUp || hasItemCanRankUp())
			{
				notification.SetActive(true);
			}

			// Slot item types 0, 1 and 2 go to the weapon, armor and accessory slots.
			updateSlotInfo(weaponSlot, 0);
			updateSlotInfo(armorSlot, 1);
			updateSlotInfo(accessorySlot, 2);

			if (mHideInfoIfLocked)
			{
				levelHub.setVisible(mCharacterData.isUnlocked() ? true : false);

				if (cardInfoView)
				{
					cardInfoView.cardProgressFrame.setVisible(mCharacterData.isUnlocked() ? true : false);
				}
			}

			if (button == null)
			{
				// Runs last so that, on cards without a button, it overwrites the bare number set
				// earlier with a "Lv. " prefix.
				levelText.setText(!_isLocked ? string.Format("Lv. {0}", mCharacterData.getLevel()) : _infoNull);
			}
		}

		private void updateSlotInfo(ItemSlot slot, int itemType)
		{
			if (slot == null)
				return;

			slot.create();
			slot.setData(mCharacterData, itemType);
		}

		private bool isOnSlotsSurface()
		{
			return transform.parent.GetComponent<CharacterCardSlot>() != null;
		}

		private void checkEquipped()
		{
		}

		private void onInfoChanged()
		{
			// Unity's overloaded equality makes a destroyed card compare equal to null, so a late
			// event from the data is ignored.
			if (this == null)
			{
				return;
			}

			// Inactive cards skip the redraw, but dragging is disabled either way.
			if (gameObject.activeSelf)
			{
				updateInfoCard();
			}

			setDragEnabled(false);
		}

		private void onEquipped()
		{
			checkEquipped();
		}

		public bool isEquiped()
		{
			// Checks the saved list of equipped ally ids rather than the card's own equipped
			// state, scanning it linearly for this hero's id.
			GamePlayGroup _gamePlayGroup = GameData.getInstance().getGamePlayGroup();
			IntArrayString _equippedAllies = _gamePlayGroup.getEquippedAllies();

			for (int i = 0; i < _equippedAllies.getTotalValues(); i++)
			{
				if (_equippedAllies.getValueAt(i) == getData().getId())
				{
					return true;
				}
			}
			return false;
		}

		public bool hasNewItem()
		{
			// Locked heroes never report new items, and the rank-up and level-up checks below
			// follow the same rule.
			if (!getData().isUnlocked())
				return false;

			if (getData().slotsHasNewItem.Count > 0)
				return true;

			return false;
		}

		public bool hasItemCanRankUp()
		{
			if (!getData().isUnlocked())
				return false;

			List<int> _itemsCanRankUp = getData().checkItemsCanRankUp();
			if (_itemsCanRankUp.Count > 0)
			{
				return true;
			}
			return false;
		}

		public bool hasItemCanLevelUp()
		{
			if (!getData().isUnlocked())
				return false;

			List<int> _itemsCanLevelUp = getData().checkItemsCanLevelUp();
			if (_itemsCanLevelUp.Count > 0)
			{
				return true;
			}
			return false;
		}
	}
}
