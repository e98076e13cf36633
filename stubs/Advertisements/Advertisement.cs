// Stand-in for Unity Ads (namespace UnityEngine.Advertisements), an ad service, so a plain one: no ad
// is ever ready, and a Show call reports Failed to its callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static void Initialize(string pGameId)
		{
		}

		public static bool IsReady()
		{
			return false;
		}

		public static bool IsReady(string pPlacementId)
		{
			return false;
		}

		public static void Show(ShowOptions pOptions)
		{
			Show(null, pOptions);
		}

		public static void Show(string pPlacementId, ShowOptions pOptions)
		{
			pOptions?.resultCallback?.Invoke(ShowResult.Failed);
		}
	}
}
