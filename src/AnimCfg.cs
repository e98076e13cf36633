/*
 * Table of animation and event names looked up by fixed integer indexes. Each instance stores the
 * names in constructor order, so each constant is a position in that list. BASE_CONFIG fills all
 * nine slots, while the two tower configs set only die, get-hit and idle. isConfig answers whether
 * a slot has a name and every given string equals it.
 */
using System;

using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class AnimCfg
    {
		public const int ANIM_NONE = -1;
		public const int ANIM_ATTACK_MELEE = 0;
		public const int ANIM_ATTACK_RANGE = 1;
		public const int ANIM_DIE = 2;
		public const int ANIM_GET_HIT = 3;
		public const int ANIM_IDLE = 4;
		public const int ANIM_RUN = 5;
		public const int EVENT_ATTACK = 6;
		public const int TRIGGER_BONE = 7;
		public const int ANIM_SKILL = 8;
		/// <summary>
		/// COLLAPSE and POINT_ATK_2 are aliases for the die and skill slots.
		/// </summary>
		public const int COLLAPSE = ANIM_DIE;
		public const int POINT_ATK_2 = ANIM_SKILL;

		public class TYPE
		{
			public const int SKILL_TRIGGER = ANIM_SKILL;
		}

        /// <summary>
        /// Argument order must match the index constants: attackMelee is slot 0 and skill is slot
        /// 8.
        /// </summary>
        public static AnimCfg BASE_CONFIG = new AnimCfg("attackMelee", "attackRange", "die",
									"getHit", "idle", "run", "attack",
									"Gpoint",
									"skill");
        public static AnimCfg ALLIES_TOWER = new AnimCfg(null, null,
									"1turn2", "getHit1", "idle1", null, null,
									null,
									null);
        public static AnimCfg ENEMY_TOWER = new AnimCfg(null, null,
									"2turn1","getHit2","idle2", null, null,
									null,
									null);

		private String[] mConfigs;

		public AnimCfg(params String[] pConfigs)
        {
            mConfigs = pConfigs;
		}

        public String get(int pConfigIndex)
        {
			// Out-of-range indexes, including ANIM_NONE, return null instead of throwing.
			if (pConfigIndex >= 0 && pConfigIndex < mConfigs.Length)
            {
				return mConfigs[pConfigIndex];
            }
			return null;
		}

		/// <summary>
		/// Every value must match, so a call with an animation name and an event name succeeds only
		/// when both equal the slot's name. Example: on BASE_CONFIG, isConfig(ANIM_SKILL, "skill",
		/// "skill") is true, while ("skill", "attack") is false. With no values, it is true for any
		/// non-null slot.
		/// </summary>
		public bool isConfig(int pConfigIndex, params String[] pValues) {
			bool result = true;
			String value = get(pConfigIndex);
			if (value != null)
            {
				for (int i = 0; i < pValues.Length; i++)
                {
					if (value != pValues[i])
                    {
						return false;
                    }
                }
            }
            else
            {
				// A null or missing slot never matches.
				return false;
			}
			return result;
		}
    }
}
