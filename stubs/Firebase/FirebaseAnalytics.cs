// Stand-in for Firebase Analytics (namespace Firebase.Analytics), an analytics service: each event is
// recorded in loggedEvents and written to the log; user properties are not kept.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public readonly string name;
		public readonly object value;

		public Parameter(string pName, string pValue) { name = pName; value = pValue; }
		public Parameter(string pName, long pValue) { name = pName; value = pValue; }
		public Parameter(string pName, double pValue) { name = pName; value = pValue; }

		public override string ToString()
		{
			return name + "=" + value;
		}
	}

	public static class FirebaseAnalytics
	{
		public const string EventLogin = "login";

		public static readonly List<(string name, Parameter[] parameters)> loggedEvents = new List<(string, Parameter[])>();

		public static void LogEvent(string pName, params Parameter[] pParameters)
		{
			lock (loggedEvents)
			{
				loggedEvents.Add((pName, pParameters));
			}
			Debug.Log("FirebaseAnalytics: " + pName + " " + string.Join<Parameter>(", ", pParameters));
		}

		public static void LogEvent(string pName, string pParameterName, string pValue) { LogEvent(pName, new Parameter(pParameterName, pValue)); }
		public static void LogEvent(string pName, string pParameterName, double pValue) { LogEvent(pName, new Parameter(pParameterName, pValue)); }
		public static void LogEvent(string pName, string pParameterName, long pValue) { LogEvent(pName, new Parameter(pParameterName, pValue)); }
		public static void LogEvent(string pName, string pParameterName, int pValue) { LogEvent(pName, new Parameter(pParameterName, pValue)); }

		public static void SetUserProperty(string pName, string pValue)
		{
		}

		/// <summary>
		/// Ignored in this stub, so LogEvent keeps recording and logging events. In Firebase,
		/// passing false stops events from being collected.
		/// </summary>
		public static void SetAnalyticsCollectionEnabled(bool pEnabled)
		{
		}
	}
}
