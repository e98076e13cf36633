/*
 * Reads a decrypted JSON list of wave rows and flattens each into an eleven-int array for
 * WaveData.create, appending the results to the caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class WaveDataParser
    {
        public static void parser(string pFilePath, List<WaveData> pList)
        {
            string text = ParserUtils.getTextContent(pFilePath);
            WaveDataListHelper datas = JsonUtility.FromJson<WaveDataListHelper>(text);
            for (int i = 0; i < datas.data.Count; i++)
            {
                WaveDataHelper data = datas.data[i];
                // The array holds the wave number followed by five type-id and count pairs, e.g.
                // {3, 101, 5, 102, 2, 0, 0, ...}; keys missing from a row keep JsonUtility's
                // default of 0.
                pList.Add(WaveData.create(new int[] { data.Wave, data.TypeID1, data.Number1, data.TypeID2, data.Number2, data.TypeID3, data.Number3, data.TypeID4, data.Number4, data.TypeID5, data.Number5 }));
            }
            datas.data.Clear();
            datas = null;
        }
    }

    [System.Serializable]
    internal class WaveDataListHelper
    {
        public List<WaveDataHelper> data;
    }

    [System.Serializable]
    public class WaveDataHelper
    {
        public int Wave;
        public int TypeID1;
        public int Number1;
        public int TypeID2;
        public int Number2;
        public int TypeID3;
        public int Number3;
        public int TypeID4;
        public int Number4;
        public int TypeID5;
        public int Number5;
    }
}
