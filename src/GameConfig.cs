/*
 * Build switches read through static methods, where release mode overrides each debug flag.
 */
using UnityEngine;

namespace IdleDefense
{
	public class GameConfig
	{
		/// <summary>
		/// release.
		/// RGame also related release ==> for android/ios release this value to true.
		/// </summary>
		private const bool RELEASE = true;
			
		private const bool LOG_ENABLE = true;

		private const bool CHARACTER_DEBUG_ENABLE = true;

		private const bool TUTORIAL_SKIP = true;

		public GameConfig ()
		{
		}

		public static bool isRelease()
		{
			// The expression is always true, so isLogEnable, isCharacterDebugEnable and
			// isTutorialSkip each return false whatever their constants hold.
			return RELEASE || true;
		}

		public static bool isLogEnable()
		{
			return isRelease() ? false : LOG_ENABLE;
		}

		public static bool isCharacterDebugEnable()
		{
			return isRelease() ? false : CHARACTER_DEBUG_ENABLE;
		}

		public static bool isTutorialSkip()
		{
			return isRelease() ? false : TUTORIAL_SKIP;
		}
	}
}
