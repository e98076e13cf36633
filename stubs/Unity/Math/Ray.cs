// Stand-in for UnityEngine.Ray (Unity's engine, headless): an origin and a direction.
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 mOrigin;
		private Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			mOrigin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin { get => mOrigin; set => mOrigin = value; }
		public Vector3 direction { get => mDirection; set => mDirection = value.normalized; }
	}
}
