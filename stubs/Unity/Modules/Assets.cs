// Stand-in for UnityEngine's assets (Unity's engine, headless): Sprite, Material, Shader and AudioClip.
// A blank asset carries its name and the values set on it; no image or sound data is loaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; set; } = new Rect(0f, 0f, 100f, 100f);
		public float pixelsPerUnit { get; set; } = 100f;
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

		public Material() { }

		public Material(Shader shader)
		{
			name = shader != null ? shader.name : "";
		}

		public void SetFloat(string name, float value) { mFloats[name] = value; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}
}
