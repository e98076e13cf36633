using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Reads tables written as a top-level JSON array, which JsonUtility cannot read alone.
    /// </summary>
    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string pJson)
        {
            // The array is wrapped in an object with one field so JsonUtility can fill it.
            string wrapped = "{\"items\":" + pJson + "}";
            return JsonUtility.FromJson<JsonArrayWrapper<T>>(wrapped).items;
        }

        [Serializable]
        private class JsonArrayWrapper<T>
        {
            public T[] items;
        }
    }
}
