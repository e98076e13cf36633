/*
 * Loads a decrypted JSON resource, deserializes it with JsonUtility and groups each ItemAtt under
 * its itemType in the caller's dictionary, appending to lists that already exist. ItemAtt then
 * supplies a localized name, an icon resource string and a cached sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class ItemAttributesParser
    {
        public static void parser(string pFilePath, Dictionary<int, List<ItemAtt>> pDic)
        {
            string text = ParserUtils.getTextContent(pFilePath);
            ItemAttListHelper datas = JsonUtility.FromJson<ItemAttListHelper>(text);
            for (int i = 0; i < datas.data.Count; i++)
            {
                ItemAtt data = datas.data[i];
                List<ItemAtt> listData = null;
                if (!pDic.TryGetValue(data.itemType, out listData))
                {
                    listData = new List<ItemAtt>();
                    pDic.Add(data.itemType, listData);
                }
                listData.Add(data);
                // mainAtt is always overwritten from itemType: 4 for type 1, 1 for type 2 and 0
                // otherwise. The item already added to the list sees the change because it is the
                // same object.
                int mainAtt = 0;
                if (data.itemType == 1)
                {
                    mainAtt = 4;
                }
                else if (data.itemType == 2)
                {
                    mainAtt = 1;
                }
                data.mainAtt = mainAtt;
            }
            // Clearing the helper's list leaves the items themselves in the dictionary.
            datas.data.Clear();
            datas = null;
        }
    }

    [Serializable]
    internal class ItemAttListHelper
    {
        public List<ItemAtt> data;
    }

    [Serializable]
    public class ItemAtt
    {
        public int itemType;
        public int id;
        public int textID;
        public int mainAtt;
        public int subAtt1;
        public int subAtt2;
        public int heroID;

        private int mIconIndex = -1;

        public string getName()
        {
            return Lang.get(textID);
        }

        public string getItemIconStr()
        {
            // Subtracting itemType * 1000 leaves the local id: itemType 2 and id 2005 give
            // i_item_2_5.
            return ralderix.Utils.formatString("i_item_{0}_{1}", itemType, id - itemType * 1000);
        }

        public Sprite getIcon()
        {
            // The first call resolves the sprite and stores its index; later calls read
            // SpritesCollection directly.
            if (mIconIndex == -1)
            {
                Sprite s = Utils.getItemIcon(this);
                mIconIndex = Utils.getItemIconIndex(s);
                return s;
            }
            else
            {
                return SpritesCollection.instance.itemIcons[mIconIndex];
            }
        }
    }
}
