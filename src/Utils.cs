/*
 * Static helpers for the game's UI and support features. They build sprite names from game data
 * and fetch the sprites from SpritesCollection, find a sprite's position in that collection's
 * lists, build the subject and body of a crash email, and force garbage collection. The class
 * derives from ralderix.Utils, so the base helpers can also be reached through it.
 */
using UnityEngine;

namespace IdleDefense
{
    public class Utils : ralderix.Utils
    {
        public static Sprite getAlliesIconBW(CharacterData pCharacterData)
        {
            // The black-and-white icon name is the colored name with "D" appended, and the second
            // GetAllyIcon argument is true. getAlliesIcon passes false.
            string icon = (ralderix.Utils.formatString("i_allies_{0}D", pCharacterData.getId()));
            return SpritesCollection.instance.GetAllyIcon(icon, true);
        }

        /// <summary>
        /// This and the other index helpers scan their list in order and return the first position
        /// where Unity's sprite equality holds. They return -1 when the sprite is not in the list,
        /// including for null when the list holds no null entries.
        /// </summary>
        public static int getAlliesIconBWIndex(Sprite sprite)
        {
            for (int i = 0; i < SpritesCollection.instance.alliesBW.Count; i++)
            {
                if (sprite == SpritesCollection.instance.alliesBW[i])
                {
                    return i;
                }
            }
            return -1;
        }


        public static Sprite getAlliesIcon(CharacterData pCharacterData)
        {
            // Example: a character id of 5 gives the name "i_allies_5".
            string icon = "i_allies_" + pCharacterData.getId();
            return SpritesCollection.instance.GetAllyIcon(icon, false);
        }

        public static int getAlliesIconColorIndex(Sprite sprite)
        {
            for (int i = 0; i < SpritesCollection.instance.alliesColor.Count; i++)
            {
                if (sprite == SpritesCollection.instance.alliesColor[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public static Sprite getItemIcon(ItemAtt pItemAtt)
        {
            string icon = pItemAtt.getItemIconStr();
            return SpritesCollection.instance.GetItemIcon(icon);
        }

        public static int getItemIconIndex(Sprite pSprite)
        {
            for (int i = 0; i < SpritesCollection.instance.itemIcons.Count; i++)
            {
                if (pSprite == SpritesCollection.instance.itemIcons[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public static Sprite getSkillIcon(CharacterData pCharacterData)
        {
            string icon = "i_skill_" + pCharacterData.getSkillId();
            return SpritesCollection.instance.GetSkillIcon(icon);
        }

        public static int getSkillIconIndex(Sprite pSprite)
        {
            for (int i = 0; i < SpritesCollection.instance.skillIcons.Count; i++)
            {
                if (pSprite == SpritesCollection.instance.skillIcons[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public static Sprite getArtifactIcon(int pIndex, bool isSymbol = false)
        {
            // Example: index 3 gives "i_artifact_3", or "i_artifact_3S" when isSymbol is true.
            string icon = string.Format("i_artifact_{0}{1}", pIndex, isSymbol ? "S" : string.Empty);
            return SpritesCollection.instance.GetArtifactIcon(icon);
        }

        public static int getArtifactIconIndex(Sprite pSprite)
        {
            for (int i = 0; i < SpritesCollection.instance.artifactIcons.Count; i++)
            {
                if (pSprite == SpritesCollection.instance.artifactIcons[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public static string createEmailSubject()
        {
            System.DateTime localDate = System.DateTime.Now;
            // Uses local time in month_day_year_hour_minute_second.milliseconds order, so each
            // subject differs down to the millisecond.
            string subject = "IDLE_DEFENSE_CRASH_" + localDate.ToString("MM'_'dd'_'yyyy_HH'_'mm'_'ss.fff");

            return subject;
        }

        public static string createEmailContent(string pMessage)
        {
            // The leading blank lines leave room above the marked block for the user's own text.
            // The block lists device model, OS, and app version joined to the native version code,
            // followed by pMessage.
            string content = "\n\n\n-------- PLEASE DO NOT MODIFY THIS ----------\n";
            content += "Model: " + SystemInfo.deviceModel + "\n";
            content += "OS: " + SystemInfo.operatingSystem + "\n";
            content += "Version: " + Application.version + "_" + ralderix.RNative.getVersionCode() + "\n";
            content += "---------------------------------------\n";
            content += pMessage;
            content += "\n\n";
            return content;
        }

        public static void collectGC()
        {
            // Forces a full, blocking collection of all generations.
            System.GC.Collect();
        }
    }
}
