/*
 * Drives parallax for a set of background layers. Once a camera is supplied, each frame computes
 * the camera's horizontal view span and passes it, with the camera centre, to every layer's
 * update.
 */
using UnityEngine;
namespace IdleDefense
{
	public class BackgroundController : MonoBehaviour
	{

		private Camera mFollowCamera = null;
		public bool staticBackground = false;
		private int mIndex = 0;

		public BackgroundLayerController[] layers;

		private void OnEnable(){

		}

		void Update(){
			if (!staticBackground) {
				Vector2 cameraSize = ralderix.UIHelper.getCameraSize (mFollowCamera);
				Vector3 cameraCenter = mFollowCamera.transform.position;
				float minCamX = cameraCenter.x - cameraSize.x * 0.5f;
				float maxCamX = cameraCenter.x + cameraSize.x * 0.5f;

				int length = layers.Length;
				for (int i = 0; i < length; i++) {
					layers [i].update (cameraCenter, minCamX, maxCamX);
				}
			}
		}

		/// <summary>
		/// Must be called before the first Update when staticBackground is false, since Update
		/// reads mFollowCamera. Layers are initialised only if the flag is false at the time of
		/// this call.
		/// </summary>
		public void setFollowCamera(Camera pFollowCamera){
			this.mFollowCamera = pFollowCamera;

			if (!staticBackground) {
				int length = layers.Length;
				for (int i = 0; i < length; i++) {
					layers [i].init (this.mFollowCamera);
				}
			}
		}

		public void setIndex(int pIndex){
			this.mIndex = pIndex;
		}

		public int getIndex(){
			return this.mIndex;
		}
	}
}
