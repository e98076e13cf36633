// Stand-in for RNative, the game's native device bridge: a toast is written to the log, the time since
// boot is this machine's (a test may move it on), and the build's version code is 1.
using System;
using UnityEngine;

namespace ralderix
{
	public static class RNative
	{
		public static void showToast(string pMessage)
		{
			Debug.Log("Toast: " + pMessage);
		}

		private static long sMillisPassedForTest;

		public static long getMillisSinceBoot()
		{
			return Environment.TickCount64 + sMillisPassedForTest;
		}

		/// A test's own call: the device's clock moves on by pMillis, as while the game is closed.
		public static void passTimeForTest(long pMillis)
		{
			sMillisPassedForTest += pMillis;
		}

		public static int getVersionCode()
		{
			return 1;
		}
	}
}
