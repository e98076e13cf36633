/*
 * Reads character definitions from a JSON file and adds one CharacterData per record to the given
 * DataGroup. For each record it builds optional melee and ranged AttackData, creates the character
 * through CharacterData.create and then applies chained setters. Boss settings are applied only to
 * records that carry S1HP. The pHero flag applies to every character in the same file, so heroes
 * and non-heroes are loaded by separate calls.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class CharacterDataParser
    {
        public static void parser(string pFilePath, DataGroup pGroup, bool pHero)
        {
            string textContent = ParserUtils.getTextContent(pFilePath, true);
            CharacterDataListHelper characterDataListHelper = JsonUtility.FromJson<CharacterDataListHelper>(textContent);
            for (int i = 0; i < characterDataListHelper.data.Count; i++)
            {
                CharacterDataHelper characterDataHelper = characterDataListHelper.data[i];
                AttackData meleeAttackData = null;
                // A melee attack is created only when MeleeAtk is positive; for MeleeAtk 0, null
                // is passed to create.
                if (characterDataHelper.MeleeAtk > 0)
                {
                    meleeAttackData = AttackData.createMelee(characterDataHelper.MeleeAtk, characterDataHelper.MeleeAtkPerLevel, characterDataHelper.MAtkSpd, characterDataHelper.MeleeRange, characterDataHelper.MeleeSight);
                }
                AttackData rangedAttackData = null;
                // Ranged works the same way: a RangedAtk of 0 or below leaves rangedAttackData
                // null.
                if (characterDataHelper.RangedAtk > 0)
                {
                    rangedAttackData = AttackData.createRange(characterDataHelper.RangedAtk, characterDataHelper.RangedAtkPerLevel, characterDataHelper.RAtkSpeed, characterDataHelper.MinRange, characterDataHelper.MaxRange);
                }
                CharacterData characterData = CharacterData.create(characterDataHelper.ID, characterDataHelper.Name, characterDataHelper.BaseHP, characterDataHelper.HpPerLevel, characterDataHelper.Speed, characterDataHelper.MeleeDistance, characterDataHelper.Slot, characterDataHelper.RespawnTime, characterDataHelper.BaseBounty, characterDataHelper.BountyPerlevel, characterDataHelper.Rarity, characterDataHelper.Size, meleeAttackData, rangedAttackData, characterDataHelper.Type, characterDataHelper.BulletSpeed, characterDataHelper.BulletGravity, characterDataHelper.SkillBulletSpeed, characterDataHelper.SkillBulletGravity, characterDataHelper.DefaultState, pHero, characterDataHelper.Race, characterDataHelper.BaseCritChance);
                // Each setter returns the character, which is what allows card type, unlock wave
                // and base upgrade cost to be chained in one statement.
                characterData.setCardType(characterDataHelper.CardType).setWaveToUnlock(characterDataHelper.WaveToUnlock).setUpgradeCost(characterDataHelper.BaseCost);
                characterData.setSoundConfig(characterDataHelper.sfxSkill, characterDataHelper.sfxAtkRange, characterDataHelper.stxAtkMelee, characterDataHelper.sfxDie);
                // Only records with a non-null S1HP get setBossConfig, so RangeReduction, S1Atk
                // and GrowFactor are read only in that case.
                if (characterDataHelper.S1HP != null)
                {
                    characterData.setBossConfig(characterDataHelper.RangeReduction, characterDataHelper.S1HP, characterDataHelper.S1Atk, characterDataHelper.GrowFactor);
                }
                pGroup.addData(characterData);
            }
            // The CharacterData objects already live in pGroup, so the parsed helper records are
            // dropped here once every record has been added.
            characterDataListHelper.data.Clear();
            characterDataListHelper = null;
        }
    }

    [Serializable]
    internal class CharacterDataListHelper
    {
        public List<CharacterDataHelper> data;
    }
}
