// Stand-in for Fabric Crashlytics (crash reporting): reports are written to the log.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void RecordCustomException(string pName, string pReason, string pStackTrace)
		{
			Debug.Log("Crashlytics: " + pName + " " + pReason + "\n" + pStackTrace);
		}
	}
}
