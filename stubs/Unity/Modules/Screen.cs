// Stand-in for UnityEngine.Screen and SystemInfo (Unity's engine, headless): a fixed 1920x1080 landscape screen,
// and this machine's description.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}

	public static class SystemInfo
	{
		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}
}
