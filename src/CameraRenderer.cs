/*
 * Have 2 camera: UICamera and MainCamera
 */

using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Holds the scene's main and UI cameras and maps positions between their views through
    /// fractions of the screen.
    /// </summary>
    public class CameraRenderer : MonoBehaviour
    {
        static CameraRenderer mInstance;
        [SerializeField]
        private Camera mMainCamera;

        [SerializeField]
        private Camera mUiCamera;

        public static CameraRenderer instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// The first instance to start becomes the shared one; any later instance destroys its own
        /// game object.
        /// </summary>
        private void Start()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                GameObject.Destroy(gameObject);
            }

            // Whatever their serialized state, both cameras end this step enabled.
            mMainCamera.enabled = false;
            mUiCamera.enabled = false;
            mMainCamera.enabled = true;
            mUiCamera.enabled = true;
        }

        internal Camera getUICamera()
        {
            return mUiCamera;
        }

        internal void setActiveUICamera(bool value) {
            mUiCamera.enabled = value;
        }

        public Camera getMainCamera()
        {
            return mMainCamera;
        }

        internal Vector3 getCorrespondingPositionInUICamera(Transform nonUIObj)
        {
            return getCorrespondingPositionInUICamera(nonUIObj.position);
        }

        /// <summary>
        /// Projects into main-camera screen space and turns that into 0..1 fractions of the screen.
        /// It then places the point at the same fractions across the UI camera's view, measured
        /// from its lower-left corner. A point at screen center maps to the UI camera's own x and
        /// y, and z always comes back 0 because the result is built from a Vector2.
        /// </summary>
        internal Vector3 getCorrespondingPositionInUICamera(Vector3 nonUIObjPosition)
        {
            Vector2 pos = mMainCamera.WorldToScreenPoint(nonUIObjPosition);
            float ratioX = pos.x / Screen.width;
            float ratioY = pos.y / Screen.height;

            Vector2 correspondingCamSize = UIHelper.getCameraSize(mUiCamera);
            Vector2 centerPoint = mUiCamera.transform.position;
            centerPoint.x -= correspondingCamSize.x / 2f;
            centerPoint.y -= correspondingCamSize.y / 2f;
            float addX = correspondingCamSize.x * ratioX;
            float addY = correspondingCamSize.y * ratioY;
            centerPoint.x += addX;
            centerPoint.y += addY;
            return centerPoint;
        }

        /// <summary>
        /// The same fraction mapping in the other direction, from the UI camera's view into the
        /// main camera's view.
        /// </summary>
        internal Vector3 getCorrespondingPositionInMainCamera(Transform uiObj)
        {
            Vector2 pos = mUiCamera.WorldToScreenPoint(uiObj.position);
            float ratioX = pos.x / Screen.width;
            float ratioY = pos.y / Screen.height;

            Vector2 correspondingCamSize = UIHelper.getCameraSize(mMainCamera);
            Vector2 centerPoint = mMainCamera.transform.position;
            centerPoint.x -= correspondingCamSize.x / 2f;
            centerPoint.y -= correspondingCamSize.y / 2f;
            float addX = correspondingCamSize.x * ratioX;
            float addY = correspondingCamSize.y * ratioY;
            centerPoint.x += addX;
            centerPoint.y += addY;
            return centerPoint;
        }

        internal float getCameraSizeRatio()
        {
            float uiSize = mUiCamera.orthographicSize;
            float mainSize = mMainCamera.orthographicSize;
            // Ratio of the orthographic half-heights, so 2 means the main camera shows twice the
            // world height of the UI camera.
            return Mathf.Abs(mainSize / uiSize);
        }

        /// <summary>
        /// Tests against the main camera's view rectangle. Positive offsets widen it on both sides
        /// and negative ones shrink it. A point exactly on an edge counts as inside.
        /// </summary>
        internal bool isInMainCamera(Vector3 position, float offsetX = 0f, float offsetY = 0f)
        {
            Vector2 correspondingCamSize = UIHelper.getCameraSize(mMainCamera);
            if (position.x > mMainCamera.transform.position.x + correspondingCamSize.x / 2f + offsetX ||
                position.x < mMainCamera.transform.position.x - correspondingCamSize.x / 2f - offsetX ||
                position.y > mMainCamera.transform.position.y + correspondingCamSize.y / 2f + offsetY  ||
                position.y < mMainCamera.transform.position.y - correspondingCamSize.y / 2f - offsetY )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Strict test that the object's x lies within pOffsetX of the main camera's center x; y is
        /// not checked.
        /// </summary>
        internal bool isInCenterMainCamarea(Transform pObj, float pOffsetX)
        {
            if (pObj.position.x > mMainCamera.transform.position.x - pOffsetX)
            {
                if (pObj.position.x < mMainCamera.transform.position.x + pOffsetX)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
