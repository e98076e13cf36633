/*
 * Holds the scene references the boss controller reads when it creates its piggy effect.
 */
using UnityEngine;

namespace IdleDefense
{
	public class BigBossInfo : MonoBehaviour
	{
		public Transform gPointObject;

		public Transform piggyEffect;
	}
}
