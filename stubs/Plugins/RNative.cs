// Stand-in for RNative, the game's native device bridge: a toast is written to the log, the time since
// boot is this machine's, and the build's version code is 1.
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

		public static long getMillisSinceBoot()
		{
			return Environment.TickCount64;
		}

		public static int getVersionCode()
		{
			return 1;
		}
	}
}
