// Stand-in for UnityEngine.Random (Unity's engine, headless): a shared pseudo-random source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random sRandom = new System.Random();

		// Upper bound excluded; returns min when max <= min.
		public static int Range(int min, int max) => max <= min ? min : sRandom.Next(min, max);

		// Both bounds included.
		public static float Range(float min, float max) => min + (max - min) * value;

		public static float value => (float)(sRandom.Next(0, 16777217) / 16777216.0);

		// A uniformly random rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = sRandom.NextDouble(), u2 = sRandom.NextDouble() * Math.PI * 2.0, u3 = sRandom.NextDouble() * Math.PI * 2.0;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
