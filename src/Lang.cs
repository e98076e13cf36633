using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Texts of the language file by id. The file is a JSON object whose "data" array holds
    /// {"id", "text"} rows; texts may carry {0}-style format slots.
    /// </summary>
    public class Lang
    {
        private static Dictionary<int, string> mTexts = new Dictionary<int, string>();

        /// <summary>
        /// Replaces every text loaded before; a repeated id keeps its last row.
        /// </summary>
        public static void load(string pContent)
        {
            LangListHelper helper = JsonUtility.FromJson<LangListHelper>(pContent);
            mTexts = new Dictionary<int, string>();
            for (int i = 0; i < helper.data.Count; i++)
            {
                mTexts[helper.data[i].id] = helper.data[i].text;
            }
        }

        /// <summary>
        /// An id the file does not hold gives an empty string.
        /// </summary>
        public static string get(int pId)
        {
            string text;
            return mTexts.TryGetValue(pId, out text) ? text : string.Empty;
        }
    }

    [Serializable]
    internal class LangListHelper
    {
        public List<LangHelper> data;
    }

    [Serializable]
    internal class LangHelper
    {
        public int id;
        public string text;
    }
}
