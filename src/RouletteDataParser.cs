/*
 * Builds roulette entries from a decrypted JSON array: each parsed row's id, name, reward type,
 * reward id, amount and rate are passed to a new RouletteStaticData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class RouletteDataParser
    {
        [System.Serializable]
        public class RouletteDataParse
        {
            public int id;
            public string name;
            public int rewardType;
            public int rewardId;
            public int rewardAmount;
            public int rate;
        }
        public static void syncDatabase(string pFilePath, ref List<RouletteStaticData> outputList)
        {
            // The caller's variable is pointed at a fresh list, so any list it held before is left
            // unchanged rather than cleared.
            outputList = new List<RouletteStaticData>();
            string text = ParserUtils.getTextContent(pFilePath);
            RouletteDataParse[] list = JsonHelper.getJsonArray<RouletteDataParse>(text);
            foreach(RouletteDataParse roulette in list)
            {
                RouletteStaticData data = new RouletteStaticData();
                data.init(roulette.id, roulette.name, roulette.rewardType, roulette.rewardId, roulette.rewardAmount, roulette.rate);
                outputList.Add(data);
            }           
        }
    }
}
