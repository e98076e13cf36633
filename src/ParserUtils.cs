/*
 * Reads a text resource, unloading the asset once its text is copied and decrypting it by default
 * through GameData.assetEncryption, and splits delimited strings into int or float arrays.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
    public class ParserUtils
    {
        public static string getTextContent(string pFilePath, bool pDecrypt = true)
        {
            // A missing resource yields null here, and the next line throws.
            TextAsset textAsset = Resources.Load<TextAsset>(pFilePath);
            string text = textAsset.text;
            Resources.UnloadAsset(textAsset);
            if (pDecrypt)
            {
                return GameData.assetEncryption.decryptValue(text);
            }
            return text;
        }

        public static int[] toIntArray(string pValue, char pSeparator)
        {
            string[] splits = pValue.Split(pSeparator);
            int[] result = new int[splits.Length];
            for (int i = 0; i < splits.Length; i++)
            {
                // Every piece must parse: "1,,2" throws a FormatException on the empty middle
                // piece.
                result[i] = Int32.Parse(splits[i]);
            }
            return result;
        }

        public static float[] toFloatArray(string pStr, char pSplash)
        {
            string[] splits = pStr.Split(pSplash);
            float[] result = new float[splits.Length];
            for (int i = 0; i < splits.Length; i++)
            {
                // float.Parse follows the current culture's decimal separator.
                result[i] = float.Parse(splits[i]);
            }
            return result;
        }
    }
}
