/*
 * Keeps a fixed set of ally slots, each holding one equipped ally type and the live characters
 * spawned for it. AlliesEquipManager builds the slots once and finds slots by their own index when
 * equipping. It forwards per-frame updates, full respawns and quantity changes to the slots. Each
 * AlliesEquipSlot tracks how much of its capacity is used and spawns through
 * GameManager.spawnAllies on a respawn timer while room remains. It frees capacity when one of its
 * characters is reported removed. A slot spawns nothing until equipAllies gives it ally data.
 */
using System.Collections.Generic;
using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// This class is for managing allies that has spawned into the gameplay
	/// </summary>
	public class AlliesEquipManager
	{
		/// <summary>
		/// Built once in the constructor with slot indices 0 to pMaxEquip-1 in list order; the list
		/// is never resized afterwards.
		/// </summary>
		private List<AlliesEquipSlot> mSlots;

		public AlliesEquipManager(GameManager pGameManager, int pMaxEquip)
		{
			mSlots = new List<AlliesEquipSlot>();
			for (int i = 0; i < pMaxEquip; i++)
			{
				mSlots.Add(new AlliesEquipSlot(i, pGameManager));
			}
		}

		public int getMaxAlliesType()
		{
			return mSlots.Count;
		}


		/// <summary>
		/// Linear search returning the first slot whose equipped data has this id, or null when no
		/// slot matches or the slots are empty.
		/// </summary>
		public AlliesEquipSlot getSlotForId(int pAlliesId)
		{
			for (int i = mSlots.Count, j = 0; j < i; j++)
			{
				AlliesEquipSlot slot = mSlots[j];
				if (slot.getData() != null && slot.getData().getId() == pAlliesId)
				{
					return slot;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on the slot's stored index rather than list position; an index with no matching
		/// slot is ignored.
		/// </summary>
		public void equipAllies(int pIndex, CharacterData pAllies, bool pNewGame, int pMax = -1)
		{
			for (int i = mSlots.Count, j = 0; j < i; j++)
			{
				AlliesEquipSlot slot = mSlots[j];
				if (slot.getSlotIndex() == pIndex)
				{
					slot.equipAllies(pAllies, pNewGame, pMax);
					break;
				}
			}
		}

		public void update(float pSecondsElapsed)
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				mSlots[i].update(pSecondsElapsed);
			}
		}

		/// <summary>
		/// Stops at the first slot that actually removed the character; additions (pAdd true) are
		/// claimed by no slot and pass through every slot unchanged.
		/// </summary>
		public void onAlliesQuantityChanged(GameCharacterController pAllies, bool pAdd)
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				if (mSlots[i].onQuantityChanged(pAllies, pAdd))
				{
					break;
				}
			}
		}

		public void fullSpawn()
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				mSlots[i].fullSpawn();
			}
		}
	}

	/// <summary>
	/// One equip slot: the ally type placed in it, the characters spawned for it, and a capacity
	/// counted in the ally's slot-cost units.
	/// </summary>
	public class AlliesEquipSlot
	{
		private GameManager mGameManager;
		/// <summary>
		/// Characters spawned by this slot, in spawn order; entries leave only through
		/// onQuantityChanged or a new-game re-equip that clears the list.
		/// </summary>
		public List<GameCharacterController> mManageList;

		private CharacterData mAllies;
		private int mSlotIndex;
		/// <summary>
		/// Capacity units in use: each spawn adds the current ally's getSlot() cost and each
		/// removal subtracts the removed character's own cost.
		/// </summary>
		private int mCurrentSlotAlloc;
		private int mMaxSlotQuantity;
		private float mSecondsElapsed;
		/// <summary>
		/// Set when the ally type is swapped mid-game so the next spawn has zero delay; cleared by
		/// any spawn or a new-game equip.
		/// </summary>
		private bool mJustSwitch;

		public AlliesEquipSlot(int pSlotIndex, GameManager pGameManager)
		{
			mSlotIndex = pSlotIndex;
			mGameManager = pGameManager;
			mManageList = new List<GameCharacterController>();
		}

		public int getSlotIndex()
		{
			return mSlotIndex;
		}

		public CharacterData getData()
		{
			return mAllies;
		}


		public void equipAllies(CharacterData pAllies, bool pNewGame, int pMax = -1)
		{
			// Capacity is pMax copies of the ally's unit cost, e.g. pMax 3 with cost 2 gives 6;
			// the default pMax of -1 gives a negative value, which is forced to 1.
			mMaxSlotQuantity = pMax * (pAllies != null ? pAllies.getSlot() : 1);
			if (mMaxSlotQuantity < 0)
			{
				mMaxSlotQuantity = 1;
			}

			// A new game or a first equip resets timer, count and list, then fills the slot at
			// once.
			if (pNewGame || mAllies == null)
			{
				mJustSwitch = false;
				mAllies = pAllies;
				mSecondsElapsed = 0;
				mCurrentSlotAlloc = 0;
				mManageList.Clear();
				fullSpawn();
			}
			else if (mAllies != pAllies)
			{
				// A mid-game swap kills the current characters and moves them far off-screen but
				// keeps them listed and counted; room returns only as each one reports its
				// removal.
				mJustSwitch = true;
				for (int i = mManageList.Count, j = 0; j < i; j++)
				{
					GameCharacterController allies = mManageList[j];
					allies.onDeath(null);
					allies.transform.position = new Vector3(10000, 10000);
				}
				mSecondsElapsed = 0;
				mAllies = pAllies;
			}
		}

		public bool needSpawn()
		{
			// True while free capacity covers one more unit cost, e.g. capacity 6, used 4, cost 2
			// allows one more spawn.
			return mAllies != null && !(mMaxSlotQuantity - mCurrentSlotAlloc < mAllies.getSlot());
		}

		public void update(float pSecondsElapsed)
		{
			if (needSpawn())
			{
				mSecondsElapsed += pSecondsElapsed;
				float respawnTime = getRespawnTime();
				// Loops so one long frame can pay out several spawns, keeping leftover time;
				// needSpawn is rechecked because each spawn uses capacity.
				while (mSecondsElapsed >= respawnTime && needSpawn())
				{
					mSecondsElapsed -= respawnTime;
					spawnAllies();
				}
			}
		}

		public bool onQuantityChanged(GameCharacterController pAllies, bool pAdd)
		{
			if (pAllies != null && !pAdd && mManageList.Remove(pAllies))
			{
				// Uses the removed character's own cost, which can differ from the current ally's
				// cost after a swap.
				mCurrentSlotAlloc -= pAllies.getData().getSlot();
				return true;
			}
			return false;
		}

		public void fullSpawn()
		{
			mSecondsElapsed = 0;
			// Fills every free unit immediately, with no timer.
			while (needSpawn())
			{
				spawnAllies();
			}
		}

		private void spawnAllies()
		{
			mManageList.Add(mGameManager.spawnAllies(this));
			mCurrentSlotAlloc += mAllies.getSlot();
			mJustSwitch = false;
		}

		private float getRespawnTime()
		{
			return mJustSwitch ? 0f : mAllies.getRespawnTime();
		}

		public float getCooldownProgress()
		{
			if (mAllies != null)
			{
				float time = this.getRespawnTime();
				// Fraction of the respawn timer elapsed; a zero respawn time, as right after a
				// swap, reports full progress.
				return time > 0 ? this.mSecondsElapsed / time : 1f;
			}
			return 0f;
		}
	}
}
