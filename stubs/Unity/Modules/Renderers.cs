// Stand-in for UnityEngine's renderers (Unity's engine, headless): Renderer, SpriteRenderer, MeshRenderer,
// LineRenderer, TrailRenderer, ParticleSystemRenderer and TextMesh. Plain holders of their values
// (serialized, so Instantiate copies them); nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Stores each renderer's values and reads them back; nothing is drawn.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] private bool mEnabled = true;
		[SerializeField] private int mSortingOrder;
		[SerializeField] private string mSortingLayerName = "Default";
		[SerializeField] private Material mMaterial;

		public bool enabled { get => mEnabled; set => mEnabled = value; }
		public int sortingOrder { get => mSortingOrder; set => mSortingOrder = value; }
		public string sortingLayerName { get => mSortingLayerName; set => mSortingLayerName = value; }
		/// <summary>
		/// Unity's getter hands back a copy of the shared material for this renderer, but this stub
		/// returns the stored reference itself, null if none was set.
		/// </summary>
		public Material material { get => mMaterial; set => mMaterial = value; }
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite mSprite;
		[SerializeField] private Color mColor = Color.white;

		public Sprite sprite { get => mSprite; set => mSprite = value; }
		public Color color { get => mColor; set => mColor = value; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] mPositions = new Vector3[0];
		[SerializeField] private float mStartWidth = 1f;
		[SerializeField] private float mEndWidth = 1f;
		[SerializeField] private Color mStartColor = Color.white;
		[SerializeField] private Color mEndColor = Color.white;

		public float startWidth { get => mStartWidth; set => mStartWidth = value; }
		public float endWidth { get => mEndWidth; set => mEndWidth = value; }
		public Color startColor { get => mStartColor; set => mStartColor = value; }
		public Color endColor { get => mEndColor; set => mEndColor = value; }

		public int positionCount
		{
			get { return mPositions.Length; }
			set { System.Array.Resize(ref mPositions, value); }
		}

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < mPositions.Length; i++)
			{
				mPositions[i] = positions[i];
			}
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		[SerializeField] private string mText = "";

		public string text { get => mText; set => mText = value; }
	}
}
