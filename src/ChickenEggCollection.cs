/*
 * Loads weighted egg rewards from a JSON text resource. It can then pick one egg at random by
 * weight or look one up by id. setUp must run before the other methods see any data, and each call
 * replaces the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    [System.Serializable]
    public class ChickenEggStaticData
    {
        public int id;
        public int rewardType;
        public float rewardAmount;
        public int rewardId;
        public float rate;
        public bool video;

        public ChickenEggStaticData(int pId, int pType, int pRewardId, float pAmount, float pRate, bool pVideo)
        {
            this.id = pId;
            this.rewardType = pType;
            this.rewardAmount = pAmount;
            this.rewardId = pRewardId;
            this.rate = pRate;
            this.video = pVideo;
        }
    }

    [SerializeField]
    public class ChickenEggCollection
    {
        private string PATH = "Data/ChickenEggCollection";
        private List<ChickenEggStaticData> eggs = new List<ChickenEggStaticData>();

        public ChickenEggCollection()
        { }

        public void setUp()
        {
            eggs = new List<ChickenEggStaticData>();
            string json = ParserUtils.getTextContent(PATH, true);

            foreach (var e in JsonHelper.getJsonArray<ChickenEggStaticData>(json))
            {
                var eggData = new ChickenEggStaticData(e.id, e.rewardType, e.rewardId, e.rewardAmount, e.rate, e.video);
                this.eggs.Add(eggData);
            }
        }

        /// <summary>
        /// Sums the rates and truncates the sum to an int. It then draws an integer in [0, total)
        /// and walks the cumulative rates. With rates 50, 30 and 20, a draw of 65 passes 50 and
        /// stops at 80, which selects the second egg. An empty list returns null.
        /// </summary>
        public ChickenEggStaticData getRandomEgg()
        {
            float total = 0;
            for (int i = 0; i < this.eggs.Count; i++)
            {
                total += this.eggs[i].rate;
            }

            int randomNumber = Random.Range(0, (int)total);
            float validRate = 0;
            for (int i = 0; i < this.eggs.Count; i++)
            {
                validRate += this.eggs[i].rate;
                if (validRate > randomNumber)
                {
                    return this.eggs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search that returns the first egg with that id, or null if none matches.
        /// </summary>
        public ChickenEggStaticData get(int id)
        {
            foreach (var e in this.eggs)
            {
                if (e.id == id)
                {
                    return e;
                }
            }

            return null;
        }
    }
}
