/*
 * Encodes strings as base64 of UTF-8 bytes XORed with a repeating key, and reverses it; the same
 * xor routine serves both directions because it is its own inverse.
 */
using System;
using System.Text;

namespace ralderix
{
	public class GameEncryption : IDataEncryption
	{
		private byte[] mEncrypKey;

		public GameEncryption(byte[] pEncryptKey)
		{
			mEncrypKey = pEncryptKey;
		}

		public string encryptValue(string pValue)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(pValue);         
			byte[] encry = xor(bytes, mEncrypKey);         
			return Convert.ToBase64String(encry);
		}

		public string decryptValue(string pValue)
		{
			byte[] bytes = Convert.FromBase64String(pValue);         
			byte[] decry = xor(bytes, mEncrypKey);         
			return Encoding.UTF8.GetString(decry);
		}

		/// <summary>
		/// Each byte is XORed with the cycling key byte and an offset that is 0 on the first pass
		/// and becomes the next key byte after each full pass, e.g. key {5, 9} gives offsets 0, 0,
		/// 9, 9, 5, 5; a null or empty key returns the input as is.
		/// </summary>
		private static byte[] xor(byte[] input, byte[] key)     
		{         
			if (key == null || key.Length == 0)
			{
				return input;
			}
			byte[] result = new byte[input.Length];         
			int keyPos = 0;
			int posOffset = 0;
			int inputOffset = 0;             
			for (int i = 0, lenInput = input.Length; i < lenInput; ++i)             
			{                 
				result[i] = (byte)((input[i] ^ key[keyPos]) ^ inputOffset);                 
				keyPos++;                 
				if (keyPos >= key.Length)
				{                     
					keyPos = 0;                     
					posOffset = (posOffset + 1) % key.Length;                     
					inputOffset = key[posOffset];                 
				}             
			}             
			return result;         
		}

		public static GameEncryption create(byte[] pKey)
		{
			return new GameEncryption(pKey);
		}
	}
}
