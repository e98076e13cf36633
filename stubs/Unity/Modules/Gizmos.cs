// Stand-in for UnityEngine.Gizmos (Unity's editor drawing, headless): draws nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
