/*
 * Holds the game's audio clips in a ScriptableObject asset and names each one with a KEY, whose
 * numeric value is that clip's index in soundsList.
 */
using System.Collections.Generic;
using UnityEngine;


namespace IdleDefense {

    [CreateAssetMenu(menuName = "Idle Defense/Create Sounds Collection")]
    public class SoundsCollection : ScriptableObject {
        /// <summary>
        /// Values are explicit list indexes, so soundsList must keep this order and hold at least
        /// 79 entries for every key to resolve. Numbers inside names are not indexes:
        /// skill_cast_enemy_5 reads entry 62.
        /// </summary>
        public enum KEY {
            attack_arrow = 0,
            attack_biting = 1,
            attack_explode = 2,
            attack_flame = 3,
            attack_gun = 4,
            attack_hammer = 5,
            attack_harp = 6,
            attack_kicking = 7,
            attack_kiss_explode = 8,
            attack_spear = 9,
            attack_sword = 10,
            attack_thunder = 11,
            attack_wood = 12,
            background_music = 13,
            boss_music = 14,
            button_click = 15,
            card_offer_bought = 16,
            card_rank_up = 17,
            casino_spin_slash = 18,
            die_bandit = 19,
            die_cat = 20,
            die_dog = 21,
            die_kid = 22,
            die_man = 23,
            die_old_man = 24,
            die_old_woman = 25,
            die_orge = 26,
            die_pig = 27,
            die_seafood = 28,
            die_skeleton = 29,
            die_woman = 30,
            egg_explode = 31,
            gem_drop = 32,
            gem_gain = 33,
            get_item = 34,
            get_new_artifact = 35,
            get_reward = 36,
            go_home = 37,
            gold_drop = 38,
            gold_gain = 39,
            lose = 40,
            milestone_reach = 41,
            open_chest = 42,
            Opening_intro = 43,
            pop_up = 44,
            power_up = 45,
            skill_cast_0 = 46,
            skill_cast_1 = 47,
            skill_cast_2 = 48,
            skill_cast_3 = 49,
            skill_cast_4 = 50,
            skill_cast_5 = 51,
            skill_cast_6 = 52,
            skill_cast_7 = 53,

            skill_cast_8 = 54,
            skill_cast_9 = 55,
            skill_cast_10 = 56,
            skill_cast_11 = 57,
            skill_cast_12 = 58,
            skill_cast_13 = 59,
            skill_cast_14 = 60,

            skill_cast_enemy_0 = 61,
            skill_cast_enemy_5 = 62,
            skill_cast_enemy_10 = 63,
            skill_cast_enemy_15 = 64,
            skill_cast_enemy_20 = 65,

            skill_cast_voice_1 = 66,
            skill_cast_world_boss_1 = 67,
            skill_cast_world_boss_2 = 68,

            splash_screen = 69,
            tap_chicken = 70,
            tree_turn_evil = 71,
            tree_turn_good = 72,
            upgrade = 73,
            upgrade_bar_run = 74,
            victory = 75,
            water_drop = 76,
            world_boss_growl = 77,
            world_boss_idle_2 = 78,
            /// <summary>
            /// boss_win shares value 75 with victory, and boss_lose shares value 40 with lose, so
            /// each pair plays the same clip. Turning either value back into a name may give either
            /// alias.
            /// </summary>
            boss_win = victory,
            boss_lose = lose
        }

        public List<AudioClip> soundsList;

        public AudioClip getSound(KEY pSoundKey) {
            // Indexes directly with no check of its own: a key past the list's end throws
            // ArgumentOutOfRangeException, and an empty slot returns null.
            return soundsList[(int)pSoundKey];
        }
    }
}
