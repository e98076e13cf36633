// Stand-in for UnityEngine.UI's layout components and effects (Unity's UI, headless): LayoutElement, the
// layout groups, CanvasScaler, Shadow and Outline. Plain holders of their values; nothing is laid out or drawn.
namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}
}

namespace UnityEngine.UI
{
	public class LayoutElement : MonoBehaviour
	{
		public bool ignoreLayout;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float matchWidthOrHeight;
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow
	{
	}
}
