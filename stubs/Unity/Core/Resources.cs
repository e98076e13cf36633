// Stand-in for Unity's engine (headless): Resources, read from the Resources folder beside the
// program. A TextAsset is Resources/<path>.txt; a ScriptableObject is Resources/<path>.json read as
// JsonUtility does; any other asset (GameObject, Sprite...) is a blank one named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        private static string filePath(string pPath, string pExtension)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", pPath + pExtension);
        }

        public static T Load<T>(string pPath) where T : Object
        {
            return (T)Load(pPath, typeof(T));
        }

        public static Object Load(string pPath, Type pType)
        {
            string lKey = pType.FullName + ":" + pPath;
            if (sLoaded.TryGetValue(lKey, out Object lCached) && lCached != null)
            {
                return lCached;
            }
            Object lAsset;
            if (pType == typeof(TextAsset))
            {
                string lFile = filePath(pPath, ".txt");
                lAsset = File.Exists(lFile) ? new TextAsset(File.ReadAllText(lFile)) : null;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(pType))
            {
                string lFile = filePath(pPath, ".json");
                lAsset = File.Exists(lFile) ? (Object)JsonUtility.FromJson(File.ReadAllText(lFile), pType) : null;
            }
            else
            {
                lAsset = Placeholders.asset(pType, Path.GetFileName(pPath));
            }
            if (lAsset != null)
            {
                lAsset.name = Path.GetFileName(pPath);
                sLoaded[lKey] = lAsset;
            }
            return lAsset;
        }

        internal static Object loaded(Type pType)
        {
            foreach (Object lAsset in sLoaded.Values)
            {
                if (pType.IsInstanceOfType(lAsset) && lAsset is ScriptableObject)
                {
                    return lAsset;
                }
            }
            return null;
        }

        internal static void clear()
        {
            // Gone with the engine, so what the game keeps of them compares equal to null.
            foreach (Object lAsset in sLoaded.Values)
            {
                lAsset.mDestroyed = true;
            }
            sLoaded.Clear();
        }

        /// Drops the asset from memory; the next Load reads it again.
        public static void UnloadAsset(Object pAsset)
        {
            foreach (KeyValuePair<string, Object> lPair in sLoaded)
            {
                if (ReferenceEquals(lPair.Value, pAsset))
                {
                    sLoaded.Remove(lPair.Key);
                    break;
                }
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly string mText;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string pText)
        {
            mText = pText;
        }

        public string text
        {
            get { return mText; }
        }
    }
}
