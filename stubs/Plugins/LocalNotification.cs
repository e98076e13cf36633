// Stand-in for the local notification device plugin: this machine shows no notifications, so a
// scheduled one is kept in scheduled (and logged) until ClearNotifications.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public static readonly List<(int id, long delayMs, string title, string message)> scheduled = new List<(int, long, string, string)>();

	public static void SendNotification(int pId, long pDelayMs, string pTitle, string pMessage, Color pBgColor, bool pSound, bool pVibrate, bool pLights, string pBigIcon, string pSoundName, string pChannel)
	{
		scheduled.Add((pId, pDelayMs, pTitle, pMessage));
		Debug.Log("LocalNotification: #" + pId + " in " + pDelayMs + " ms: " + pTitle + " - " + pMessage);
	}

	public static void ClearNotifications()
	{
		scheduled.Clear();
	}
}
