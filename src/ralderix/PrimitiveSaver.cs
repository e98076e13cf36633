using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Single flags and strings straight in PlayerPrefs, each under its own key.
    /// </summary>
    public static class PrimitiveSaver
    {
        /// <summary>
        /// Reads the text "true" or "false"; a missing key gives the default.
        /// </summary>
        public static bool loadBool(string pKey, bool pDefaultValue)
        {
            return PlayerPrefs.GetString(pKey, pDefaultValue ? "true" : "false") == "true";
        }

        public static void save(string pKey, string pValue)
        {
            PlayerPrefs.SetString(pKey, pValue);
        }

        public static bool hasKey(string pKey)
        {
            return PlayerPrefs.HasKey(pKey);
        }
    }
}
