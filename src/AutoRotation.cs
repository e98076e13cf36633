using UnityEngine;

namespace IdleDefense
{
    public class AutoRotation : MonoBehaviour
    {
        [SerializeField] float mRotationSpeed;

		// Update is called once per frame
		void Update()
        {
            // Degrees per second around the local Z axis; scaling by frame time keeps the speed
            // independent of frame rate.
            transform.Rotate (new Vector3 (0, 0, mRotationSpeed) * Time.deltaTime);
		}
    }
}
