/*
 * Deserializes a decrypted JSON list of spells and passes each row's ID, Name, Dmg, ManaCost and
 * WaveToUnlock to SpellData.create, adding the result to the given SpellGroup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class SpellParser : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is called without any SpellParser component instance.
        /// </summary>
        public static void parser(string pFilePath, SpellGroup pGroup)
        {
            string text = ParserUtils.getTextContent(pFilePath);
            SpellDataListHelper datas = JsonUtility.FromJson<SpellDataListHelper>(text);
            for (int i = 0; i < datas.data.Count; i++)
            {
                SpellDataHelper obj = datas.data[i];
                // Rows are added in file order.
                SpellData sData = SpellData.create(obj.ID, obj.Name, obj.Dmg, obj.ManaCost, obj.WaveToUnlock);
                pGroup.addData(sData);
            }
        }
    }

    [System.Serializable]
    internal class SpellDataListHelper
    {
        public List<SpellDataHelper> data;
    }

    [System.Serializable]
    internal class SpellDataHelper
    {
        public int ID;
        public int Name;
        public int Dmg;
        public int ManaCost;
        public int WaveToUnlock;
        public string CardNextStar;
    }
}
