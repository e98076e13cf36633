/*
 * Disables the listed components and renderers when Unity reports that the object is no longer
 * visible to any camera, also in edit mode. It re-enables them when the object becomes visible
 * again, and runs onBeCameInVisible only on the hide transition.
 */
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
	[ExecuteInEditMode]
	public class CheckVisible : MonoBehaviour
	{
		public UnityAction onBeCameInVisible;

		public MonoBehaviour[] components;

		public Renderer[] renderers;

		private void OnBecameInvisible ()
		{
			for (int i = 0; i < this.components.Length; i++) {
				this.components [i].enabled = false;
			}
			for (int j = 0; j < this.renderers.Length; j++) {
				this.renderers [j].enabled = false;
			}
			if (this.onBeCameInVisible != null) {
				this.onBeCameInVisible ();
			}
		}

		private void OnBecameVisible ()
		{
			for (int i = 0; i < this.components.Length; i++) {
				this.components [i].enabled = true;
			}
			for (int j = 0; j < this.renderers.Length; j++) {
				this.renderers [j].enabled = true;
			}
		}
	}
}
