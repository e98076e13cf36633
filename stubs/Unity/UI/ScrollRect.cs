// Stand-in for UnityEngine.UI.ScrollRect (Unity's UI, headless): holds its content, scrollbar and settings;
// nothing is scrolled by a pointer, so velocity only changes when it is set or stopped.
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public Scrollbar verticalScrollbar;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 velocity;
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition;

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}
	}
}
