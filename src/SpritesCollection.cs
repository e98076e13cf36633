/*
 * Keeps the game's UI sprites in one ScriptableObject, loaded lazily from Resources and found by
 * sprite name within category lists. It also holds sprite-name constants for common icons and
 * buttons. The Get…Icon name lookups all funnel into one linear search that logs and returns null
 * on a miss. Star ranks use a separate list indexed by star value, and the populateStars15
 * overloads lay out star Images or SpriteRenderers from the segments that StarViewer.formatStar
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

[CreateAssetMenu(menuName = "Idle Defense/Create Sprites Collection")]
public class SpritesCollection : ScriptableObject {
    #region image name

    /// <summary>
    /// These constants are sprite asset names, not paths, and must match a sprite's name in the
    /// searched list for GetImage to find it. ICON_RUNE and ICON_RUNE_BIG hold the same name, so
    /// they resolve to the same sprite.
    /// </summary>
    public const string ICON_GOLD = "iconGold";
    public const string ICON_GEM = "iconGem";
    public const string ICON_RUNE = "iconFood";

    public const string ICON_GOLD_SMALL = "iconGoldSmall";
    public const string ICON_GEM_SMALL = "iconGemSmall";
    public const string ICON_RUNE_SMALL = "iconFoodSmall";

    public const string ICON_GEM_BIG = "iconGemBig";
    public const string ICON_RUNE_BIG = "iconFood";
    public const string ICON_GOLD_BIG = "iconGoldBig";

    public const string BTN_PURPLE_MEDIUM = "btnPurpleMedium2";
    public const string BTN_GREEN_MEDIUM = "btnGreenMedium2";
    public const string BTN_GREY_MEDIUM = "btnPurpleMedium2Disable";

    public const string BTN_GREEN_SMALL = "btnGreenSmall";
    public const string BTN_GREY_SMALL = "btnGreenSmallDisable";

    public const string BTN_GREEN_BIG = "btnGreenBig";
    public const string BTN_GREY_BIG = "btnGreenBigDisable";

    public const string ICON_CHEST_GOLDEN = "iconChestGolden";
    public const string ICON_CHEST_SILVER = "iconChestSilver";
    public const string ICON_CHEST_WOODEN = "iconChestWooden";

    public const string ICON_RARE_CARD = "reward_rare_card";
    public const string ICON_EPIC_CARD = "reward_epic_card";
    public const string ICON_NORMAL_CARD = "reward_normal_card";
    public const string ICON_ITEM = "reward_item";

    public const string ICON_BLANK_SQUARE = "square32";

    public const string ICON_LUCKY_SPIN = "iconLuckySpin";

    public const string ICON_POWER_UP_DMG = "strength";
    public const string ICON_POWER_UP_SPEED = "speed_up";
    public const string ICON_POWER_UP_GOLD = "offline_gold";
    public const string ICON_POWER_UP_AUTO_SKILL = "auto_skill";

    public const string ICON_LOCKED_CARD = "BgLock";

    public const string BTN_GREEN_SQUARE = "btnGreenSquare";
    public const string BTN_GREY_SQUARE = "btnGreenSquareDisable";

    /// <summary>
    /// A string.Format pattern with one {0} slot; formatting it with 3 gives the same name as
    /// ICON_ACHIE_3.
    /// </summary>
    public const string ICON_ACHIE_ = "iconAchievement{0}";
    public const string ICON_ACHIE_0 = "iconAchievement0";
    public const string ICON_ACHIE_1 = "iconAchievement1";
    public const string ICON_ACHIE_2 = "iconAchievement2";
    public const string ICON_ACHIE_3 = "iconAchievement3";
    public const string ICON_ACHIE_4 = "iconAchievement4";
    public const string ICON_ACHIE_5 = "iconAchievement5";

    public const string ICON_DAILY_QUEST_0 = "iconDailyquest0";
    public const string ICON_DAILY_QUEST_1 = "iconDailyquest1";

    public const string ICON_MILESTONE_0 = "iconMilestone0";
    public const string ICON_MILESTONE_1 = "iconMilestone1";

    public const string BTN_PINK_SMALL = "btnPinkSmall";

    public const string ICON_PIGGY_BANK = "iconPiggyBank";
    public const string ICON_BOSS_MODE = "iconUnlockBossMode";

    public const string ICON_LOCK = "iconLockReward";
    public const string ICON_ARTIFACT_SLOT = "iconPlusSlot";

    public const string ICON_TICKET = "iconTicket";
    public const string ICON_CRYSTAL = "iconEmerald";
    public const string ICON_CRYSTAL_SMALL = "iconEmeraldSmall";
    public const string ICON_CHEST_ITEM = "iconChestItem";
    #endregion end of image names

    private static SpritesCollection mInstance;
    public List<Sprite> starRanksSprite; //star start at 1, but the index start at 0	
    public List<Sprite> alliesBW = new List<Sprite>(), alliesColor = new List<Sprite>(),
        artifactIcons = new List<Sprite>(),
        itemIcons = new List<Sprite>(),
        skillIcons = new List<Sprite>(),
        powerupIcons = new List<Sprite>(),
        otherSprites = new List<Sprite>();

    /// <summary>
    /// Loads the asset from Collections/SpritesCollection in a Resources folder on first use and
    /// caches it. If the asset is missing, this returns null and the load is retried on the next
    /// access.
    /// </summary>
    public static SpritesCollection instance
    {
        get
        {
            if (mInstance == null) {
                mInstance = Resources.Load<SpritesCollection>("Collections/SpritesCollection");
            }
            return mInstance;
        }
    }

    /// <summary>
    /// pIsBW picks alliesBW instead of alliesColor. Both overloads follow this rule: the string one
    /// searches by name, and the int one indexes directly and throws on an out-of-range index.
    /// </summary>
    public Sprite GetAllyIcon(string pName, bool pIsBW = false) {
        if (pIsBW) {
            return GetImage(alliesBW, pName);
        }
        return GetImage(alliesColor, pName);
    }

    public Sprite GetAllyIcon(int pIndex, bool pIsBW = false) {
        if (pIsBW) {
            return alliesBW[pIndex];
        }
        return alliesColor[pIndex];
    }

    public Sprite GetArtifactIcon(string pName) {
        return GetImage(artifactIcons, pName);
    }

    public Sprite GetItemIcon(string pName) {
        return GetImage(itemIcons, pName);
    }

    public Sprite GetSkillIcon(string pName) {
        return GetImage(skillIcons, pName);
    }

    public Sprite GetPowerUpIcon(string pName) {
        return GetImage(powerupIcons, pName);
    }

    public Sprite GetOtherIcon(string pName) {
        return GetImage(otherSprites, pName);
    }

    /// <summary>
    /// Skips null slots and compares names with case-sensitive string equality, so the first sprite
    /// with a matching name wins when there are duplicates. A miss writes a log line and returns
    /// null.
    /// </summary>
    private Sprite GetImage(List<Sprite> pList, string pName) {
        for (int i = 0; i < pList.Count; i++) {
            if (pList[i] != null && pName == pList[i].name) {
                return pList[i];
            }
        }

        Debug.Log("Lost image " + pName);
        return null;
    }

    public Sprite getStarSprite(int pValue) {
        // Clamps into the list: a value of 0 or below gives the first sprite, and with 5 sprites a
        // value of 9 gives index 4. An empty starRanksSprite still throws, because the index
        // becomes -1.
        int index = pValue - 1;
        if (index < 0) index = 0;
        if (index >= starRanksSprite.Count) index = starRanksSprite.Count - 1;
        return starRanksSprite[index];
    }

    public static void populateStars15(List<Image> stars, int pNumberStar, HorizontalLayoutGroup starsGrid) {
        // Each non-zero segment produces one star whose sprite is chosen by the segment's value
        // through getStarSprite; zero segments add nothing.
        byte[] segments = StarViewer.formatStar(pNumberStar);
        stars.free();
        
        for (int i = 0; i < segments.Length; i++) {
            int value = segments[i];
            if (value > 0) {
                // stars must still have a first entry after free(), because its GameObject is what
                // obtain receives; on an empty list the indexer throws
                // ArgumentOutOfRangeException.
                Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);
                star.sprite = instance.getStarSprite(value);
                star.SetActive( true);
            }
        }
    }

    /// <summary>
    /// Same layout as the Image overload but for SpriteRenderers, and each star obtained here is
    /// also scaled uniformly by scale.
    /// </summary>
    public static void populateStars15(List<SpriteRenderer> stars, int pNumberStar, Transform starsGrid, float scale) {
        byte[] segments = StarViewer.formatStar(pNumberStar);
        stars.free();

        for (int i = 0; i < segments.Length; i++) {
            int value = segments[i];
            if (value > 0) {
                SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);
                star.sprite = instance.getStarSprite(value);
                star.SetActive(true);
                star.transform.localScale = Vector3.one * scale;
            }
        }
    }
}
