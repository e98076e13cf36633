/*
 * Loads buff definitions from a JSON text file and turns each record into either an ArtifactBonus
 * or an ItemBonus, which it appends to a list the caller supplies. Both public methods share the
 * private parser step. That step reads the text through ParserUtils.getTextContent and
 * deserializes it with Unity's JsonUtility into a BuffListHelper whose data list holds one
 * BuffHelper per record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class BuffDataParser
	{
		public static void parserArtifactBonus(string pFilePath, List<ArtifactBonus> pList)
		{
			BuffListHelper buffListHelper = parser(pFilePath);
			for (int i = 0; i < buffListHelper.data.Count; i++)
			{
				BuffHelper buffHelper = buffListHelper.data[i];
				// Primary is stored as an int and becomes true for any nonzero value, e.g. 2 gives
				// true and 0 gives false.
				ArtifactBonus item = ArtifactBonus.create(buffHelper.ID, buffHelper.ImageID, buffHelper.Start, buffHelper.Step, buffHelper.ValuePerStep, buffHelper.Maximum, buffHelper.Primary != 0, buffHelper.TextID, buffHelper.ArtifactName, buffHelper.Visible);
				pList.Add(item);
			}
		}

		public static void parserItemBonus(string pFilePath, List<ItemBonus> pList)
		{
			BuffListHelper buffListHelper = parser(pFilePath);
			for (int i = 0; i < buffListHelper.data.Count; i++)
			{
				BuffHelper buffHelper = buffListHelper.data[i];
				// Item bonuses take only a subset of the record; ImageID, Primary, ArtifactName
				// and Visible are not passed here.
				ItemBonus item = ItemBonus.create(buffHelper.ID, buffHelper.Start, buffHelper.Step, buffHelper.ValuePerStep, buffHelper.Maximum, buffHelper.Increase, buffHelper.TextID, buffHelper.GainPerStar);
				pList.Add(item);
			}
		}

		private static BuffListHelper parser(string pFilePath)
		{
			string textContent = ParserUtils.getTextContent(pFilePath, true);
			// JsonUtility cannot deserialize a bare top-level array, so the records must sit in a
			// "data" array inside an object that matches BuffListHelper.
			return JsonUtility.FromJson<BuffListHelper>(textContent);
		}
	}

	[Serializable]
	internal class BuffListHelper
	{
		public List<BuffHelper> data;
	}

	[Serializable]
	internal class BuffHelper
	{
		/// <summary>
		/// JsonUtility fills these fields by exact name, so they must match the JSON keys; a key
		/// missing from a record leaves the default 0, null or false.
		/// </summary>
		public int ID;

		public int ImageID;

		public string Bonus;

		public int Start;

		public float Step;

		public int ValuePerStep;

		public int CostPerStep;

		public int Maximum;

		public int Type;

		public int Slot;

		public string Increase;

		public int Primary;

		public int TextID;

		public int ArtifactName;

		public float GainPerStar;

		public bool Visible;
	}
}
