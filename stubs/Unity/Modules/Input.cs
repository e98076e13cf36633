// Stand-in for UnityEngine.Input (Unity's engine, headless): a machine with no touch screen, mouse or keyboard,
// so no touch, button or key is ever down, except the tap a test asks for (Input.tapForTest).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount => Time.frameCount == sTapFrame ? 1 : 0;
		public static Touch GetTouch(int index) => new Touch { phase = TouchPhase.Began };
		public static Vector3 mousePosition => Vector3.zero;
		private static int sTapFrame = -1;

		/// Test hook (only a test calls it): a touch begins during the next frame, as a tap, and the
		/// left button goes down with it, as Unity reports a touch as a mouse click too.
		public static void tapForTest()
		{
			sTapFrame = Time.frameCount + 1;
		}

		public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == sTapFrame;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKeyDown(KeyCode key) => false;
	}
}
