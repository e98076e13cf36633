// Stand-in for TextMeshPro (namespace TMPro), a text renderer: a component holding its text.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
	}
}
