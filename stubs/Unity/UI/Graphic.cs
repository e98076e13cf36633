// Stand-in for UnityEngine.UI's graphics (Unity's UI, headless): Graphic, MaskableGraphic, Text and Image.
// Plain holders of their values (serialized, so Instantiate copies them); nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] private Color mColor = Color.white;
		[SerializeField] private Material mMaterial;

		public virtual Color color { get => mColor; set => mColor = value; }
		public virtual Material material { get => mMaterial; set => mMaterial = value; }
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string mText = "";

		public virtual string text { get => mText; set => mText = value ?? ""; }
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		[SerializeField] private Sprite mSprite;
		[SerializeField] private Type mType;
		[SerializeField] private float mFillAmount = 1f;

		public Sprite sprite { get => mSprite; set => mSprite = value; }
		public Type type { get => mType; set => mType = value; }
		public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }

		// The rectangle takes the sprite's size in pixels.
		public void SetNativeSize()
		{
			if (mSprite != null)
			{
				rectTransform.sizeDelta = mSprite.rect.size;
			}
		}
	}
}
