/*
 * Holds the allied characters twice: as the flat unit list inherited from UnitGroup, and as
 * mAlliesList, which groups the same characters by card type as insertData receives them during
 * parsing in the constructor. Queries filter on the unlocked and collectable flags, pick random
 * candidates by rarity, resolve equipped team ids from the game-play group, and compute rank and
 * level maxima. getUnlockedCharacters and getCollectableCharacters fill one shared list, so each
 * call replaces what the previous one returned. Methods built on them see only the latest filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class AlliesGroup : UnitGroup
    {
        /// <summary>
        /// One inner list per card type, in first-seen order; no inner list is empty, because each
        /// is created holding the character that introduced its type.
        /// </summary>
        List<List<CharacterData>> mAlliesList;
        /// <summary>
        /// Reused result buffer for getUnlockedCharacters and getCollectableCharacters; a caller
        /// that holds the returned list across another of those calls sees its contents change.
        /// </summary>
        List<CharacterData> mUnlockedList;

        public AlliesGroup(int pId) : base(pId)
        {
            mUnlockedList = new List<CharacterData>();
            mAlliesList = new List<List<CharacterData>>();
            // Parsing calls back into insertData for each character, which is why both lists must
            // exist before this line.
            CharacterDataParser.parser("Data/Allies", this, true);
        }

        /// <summary>
        /// Counts card types (the inner lists), not characters; getTotalUnit gives the character
        /// count.
        /// </summary>
        public int getTotalAlliesType()
        {
            return mAlliesList.Count;
        }

        public List<CharacterData> getListByIndex(int pIndex)
        {
            return mAlliesList[pIndex];
        }

        public List<CharacterData> getAllCharacters()
        {
            // A fresh list each call, so callers may change it without touching the group.
            List<CharacterData> pList = new List<CharacterData>();
            for (int i = 0; i < getTotalUnit(); i++)
            {
                pList.Add(getUnitByIndex(i));
            }
            return pList;
        }

        public List<CharacterData> getUnlockedCharacters()
        {
            // Clearing the shared buffer drops whatever the previous filter left in it.
            mUnlockedList.Clear();
            for (int i = 0; i < getTotalUnit(); i++)
            {
                CharacterData pData = getUnitByIndex(i);
                if (pData.isUnlocked())
                {
                    mUnlockedList.Add(pData);
                }
            }
            return mUnlockedList;
        }

        public List<CharacterData> getCollectableCharacters()
        {
            mUnlockedList.Clear();
            for (int i = 0; i < getTotalUnit(); i++)
            {
                CharacterData pData = getUnitByIndex(i);
                if (pData.isCollectable())
                {
                    mUnlockedList.Add(pData);
                }
            }
            return mUnlockedList;
        }

        /// <summary>
        /// Linear scan over every card-type list; returns the first character with this id, or null
        /// when none has it.
        /// </summary>
        public CharacterData getCharacterById(int id)
        {
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> datas = mAlliesList[i];
                for (int j = 0; j < datas.Count; j++)
                {
                    if (id == datas[j].getId())
                        return datas[j];
                }
            }
            return null;
        }

        /// <summary>
        /// A rarity of -1 matches every rarity, and characters that are not collectable are
        /// skipped. For example, with rarity 2 only collectable characters whose getRarity is 2 are
        /// kept.
        /// </summary>
        private List<CharacterData> getCharactersByRarity(int pRarity)
        {
            List<CharacterData> pList = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> datas = mAlliesList[i];
                for (int j = 0, size = datas.Count; j < size; j++)
                {
                    CharacterData pData = datas[j];
                    if (!pData.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == pData.getRarity())
                    {
                        pList.Add(pData);
                    }
                }
            }
            return pList;
        }

        public CharacterData getRandomCharacter(int pRarity)
        {
            var pList = getCharactersByRarity(pRarity);
            if (pList.Count > 0)
            {
                // Range with int arguments excludes the upper bound, so the index stays within 0
                // to Count - 1.
                return pList[UnityEngine.Random.Range(0, pList.Count)];
            }
            return null;
        }

        /// <summary>
        /// Candidates are collectable but still locked, with the same -1 rarity rule as
        /// getCharactersByRarity; returns null when none qualify.
        /// </summary>
        public CharacterData getRandomLockCharacter(int pRarity)
        {
            List<CharacterData> pList = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> datas = mAlliesList[i];
                for (int j = 0, size = datas.Count; j < size; j++)
                {
                    CharacterData pData = datas[j];
                    if (pData.isUnlocked() || !pData.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == pData.getRarity())
                    {
                        pList.Add(pData);
                    }
                }
            }
            if (pList.Count > 0)
            {
                return pList[UnityEngine.Random.Range(0, pList.Count)];
            }
            return null;
        }

        /// <summary>
        /// Candidates here are the characters that are not collectable, the reverse of
        /// getRandomCharacter(int).
        /// </summary>
        public CharacterData getRandomInactiveCharacter(int pRarity)
        {
            List<CharacterData> pList = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> datas = mAlliesList[i];
                for (int j = 0, size = datas.Count; j < size; j++)
                {
                    CharacterData pData = datas[j];
                    if (pData.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == pData.getRarity())
                    {
                        pList.Add(pData);
                    }
                }
            }
            if (pList.Count > 0)
            {
                return pList[UnityEngine.Random.Range(0, pList.Count)];
            }
            return null;
        }

        /// <summary>
        /// Removes the excluded characters directly from the shared buffer returned by
        /// getCollectableCharacters, so afterwards that buffer holds the collectable set minus the
        /// exclusions. Returns null when nothing is left.
        /// </summary>
        public CharacterData getRandomCharacter(List<CharacterData> execpts)
        {
            List<CharacterData> unlocks = getCollectableCharacters();
            for (int i = 0, size = execpts.Count; i < size; i++)
            {
                unlocks.Remove(execpts[i]);
            }
            if (unlocks.Count > 0)
            {
                return unlocks[UnityEngine.Random.Range(0, unlocks.Count)];
            }
            return null;
        }

        internal List<CharacterData> getTeamMambers()
        {
            var pGamePlayGroup = GameData.getInstance().getGamePlayGroup();
            List<int> list = new List<int>();
            // Equipped slots holding a negative value count as empty and are skipped; the other
            // values are character ids.
            for (int i = 0; i < pGamePlayGroup.getEquippedAllies().getTotalValues(); ++i)
            {
                if (pGamePlayGroup.getEquippedAllies().getValueAt(i) >= 0)
                    list.Add(pGamePlayGroup.getEquippedAllies().getValueAt(i));
            }
            List<CharacterData> pDatas = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; ++i)
            {
                List<CharacterData> datas = mAlliesList[i];
                for (int j = 0; j < datas.Count; j++)
                {
                    // The result follows mAlliesList order, not the order of the equipped slots.
                    if (list.Contains(datas[j].getId()))
                    {
                        pDatas.Add(datas[j]);
                    }
                }
            }
            return pDatas;
        }
        /// <summary>
        /// Sums equipped items over collectable characters only.
        /// </summary>
        public int countTotalItem()
        {
            int count = 0;
            List<CharacterData> pList = this.getCollectableCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                count += pList[i].getTotalEquippedItems();
            }
            return count;
        }

        public void collectableAll()
        {
            List<CharacterData> pList = this.getAllCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var pData = pList[i];
                pData.setCollectable(true);
            }
        }

        public void unlockAll()
        {
            List<CharacterData> pList = this.getAllCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var pData = pList[i];
                pData.unlock();
            }
        }

        /// <summary>
        /// Unlike unlockAll and collectableAll, this method also persists the change by calling
        /// save.
        /// </summary>
        public void lockAll()
        {
            List<CharacterData> pList = this.getAllCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var pData = pList[i];
                pData.lockCharacter();
            }
            save();
        }

        public int getHighestRank()
        {
            // Starting at 0 means an empty unlocked set yields 0.
            int pRank = 0;
            List<CharacterData> pList = getUnlockedCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var data = pList[i];
                if (data.getCurrentRank() > pRank)
                {
                    pRank = data.getCurrentRank();
                }
            }
            return pRank;
        }

        public int getHighestLevel()
        {
            int pLevel = 0;
            List<CharacterData> pList = getUnlockedCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var data = pList[i];
                if (data.getLevel() > pLevel)
                {
                    pLevel = data.getLevel();
                }
            }
            return pLevel;
        }

        public int countUnlocked()
        {
            return getUnlockedCharacters().Count;
        }
        /// <summary>
        /// Counts unlocked characters of exactly this rarity whose current rank is at least
        /// minRank; for example, minRank 3 counts ranks 3 and above.
        /// </summary>
        public int countCharactersHigherRank(int rarity, int minRank)
        {
            int unlockPerRank = 0;
            List<CharacterData> pList = getUnlockedCharacters();
            for (int i = 0, size = pList.Count; i < size; i++)
            {
                var data = pList[i];
                if (data.getRarity() == rarity && data.getCurrentRank() >= minRank)
                {
                    unlockPerRank++;
                }
            }
            return unlockPerRank;
        }

        /// <summary>
        /// The base insertion runs first. Its result is cast to CharacterData and added to the list
        /// whose first entry shares its card type, or to a new list when none does. For example,
        /// inserting types A, B, A gives two lists, [A, A] and [B].
        /// </summary>
        public override T insertData<T>(int pIndex, T pData)
        {
            T result = base.insertData<T>(pIndex, pData);
            bool pFind = false;
            CharacterData pChar = result as CharacterData;
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> group = mAlliesList[i];
                if (group[0].getCardType() == pChar.getCardType())
                {
                    group.Add(pChar);
                    pFind = true;
                    break;
                }
            }
            if (!pFind)
            {
                List<CharacterData> group = new List<CharacterData>();
                group.Add(pChar);
                mAlliesList.Add(group);
            }
            return result;
        }
    }
}
