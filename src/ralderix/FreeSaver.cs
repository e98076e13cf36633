using System.Globalization;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Settings and counters outside the game data, each under its own PlayerPrefs key; save()
    /// writes them to disk. The instance exists from the start, because settings are read before
    /// NewInstance is called.
    /// </summary>
    public class FreeSaver
    {
        public static FreeSaver instance { get; private set; } = new FreeSaver();

        public static FreeSaver NewInstance()
        {
            instance = new FreeSaver();
            return instance;
        }

        public void save()
        {
            PlayerPrefs.Save();
        }

        public string load(string pKey, string pDefaultValue)
        {
            return PlayerPrefs.GetString(pKey, pDefaultValue);
        }

        public int loadInt(string pKey, int pDefaultValue)
        {
            return int.Parse(load(pKey, pDefaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        public bool loadBool(string pKey, bool pDefaultValue)
        {
            return PrimitiveSaver.loadBool(pKey, pDefaultValue);
        }

        public void save(string pKey, string pValue)
        {
            PlayerPrefs.SetString(pKey, pValue);
        }

        public void save(string pKey, int pValue)
        {
            save(pKey, pValue.ToString(CultureInfo.InvariantCulture));
        }

        public void save(string pKey, bool pValue)
        {
            save(pKey, pValue ? "true" : "false");
        }
    }
}
