/*
 * Plain data record for one character definition: integer stats with per-level increments, cost,
 * unlock and category codes, several string fields, and float speed, range, attack-rate and
 * projectile values. The type has no behaviour; [Serializable] lets Unity's serializer fill its
 * public fields by name.
 */
using System;

namespace IdleDefense
{
    [Serializable]
    internal class CharacterDataHelper
    {
        public int ID;
        public int Name;
        public int BaseHP;
        public int HpPerLevel;
        public int MeleeAtk;
        public int MeleeAtkPerLevel;
        public int RangedAtk;
        public int RangedAtkPerLevel;
        public int BaseBounty;
        public int BountyPerlevel;
        public int Slot;
        public int CardType;
        public int WaveToUnlock;
        public int BaseCost;
        public int Size;
        public int Rarity;
        public int Type;
        public int DefaultState;
        public int Race;
        public int BaseCritChance;
        public string sfxSkill;
        public string sfxAtkRange;
        /// <summary>
        /// Serialized fields are matched by exact name, so spellings here such as stxAtkMelee and
        /// BountyPerlevel must stay identical to the keys in the source data.
        /// </summary>
        public string stxAtkMelee;
        public string sfxDie;
        public string S1HP;
        public string S1Atk;
        public int GrowFactor;


        public float Speed;
        public float MeleeRange;
        public float MeleeSight;
        public float MeleeDistance;
        public float MAtkSpd;
        public float MinRange;
        public float MaxRange;
        public float RAtkSpeed;
        public float RespawnTime;
        public float BulletSpeed;
        public float BulletGravity;
        public float SkillBulletSpeed;
        public float SkillBulletGravity;
        public float RangeReduction;
    }
}
