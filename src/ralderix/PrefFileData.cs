using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// A whole text content kept under one key in PlayerPrefs; the store behind OneKeyDataSaver.
    /// </summary>
    public class PrefFileData
    {
        /// <summary>
        /// Empty when nothing is stored.
        /// </summary>
        public string load(string pKey)
        {
            return PlayerPrefs.GetString(pKey, string.Empty);
        }

        public void save(string pKey, string pContent)
        {
            PlayerPrefs.SetString(pKey, pContent);
            PlayerPrefs.Save();
        }

        public void delete(string pKey)
        {
            PlayerPrefs.DeleteKey(pKey);
            PlayerPrefs.Save();
        }

        public static PrefFileData create()
        {
            return new PrefFileData();
        }
    }
}
