// Stand-in for UnityEngine.RectTransformUtility (Unity's engine, headless): with no camera between, a screen
// point is a world point; the test is made against the rectangle at the transform's position (scale and rotation left out).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			Vector2 lLocal = screenPoint - (Vector2)rect.position;
			return rect.rect.Contains(lLocal);
		}
	}
}
