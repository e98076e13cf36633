// Stand-in for UnityEngine.Camera (Unity's engine, headless): an orthographic camera over the whole Screen.
// Nothing is drawn; it converts between world and screen points from its transform and orthographicSize.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect => (float)Screen.width / Screen.height;

		// The camera tagged "MainCamera" in a scene. With no scene to tag one: the first enabled camera, else
		// the first camera at all (a scene's camera may be an inactive placeholder here).
		public static Camera main
		{
			get
			{
				Camera lFirst = null;
				foreach (Object lObj in EngineLoop.findObjects(typeof(Camera), true, false))
				{
					Camera lCamera = (Camera)lObj;
					if (lFirst == null || !lFirst.isActiveAndEnabled && lCamera.isActiveAndEnabled) lFirst = lCamera;
				}
				return lFirst;
			}
		}

		private float pixelsPerUnit => Screen.height / (2f * orthographicSize);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 lCam = transform.position;
			return new Vector3((position.x - lCam.x) * pixelsPerUnit + Screen.width * 0.5f,
				(position.y - lCam.y) * pixelsPerUnit + Screen.height * 0.5f, position.z - lCam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 lCam = transform.position;
			return new Vector3((position.x - Screen.width * 0.5f) / pixelsPerUnit + lCam.x,
				(position.y - Screen.height * 0.5f) / pixelsPerUnit + lCam.y, position.z + lCam.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 lOrigin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(lOrigin, Vector3.forward);
		}
	}
}
