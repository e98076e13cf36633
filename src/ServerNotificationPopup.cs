/*
 * Shows a message set through setMessage, and shows or hides by calling the BasePanel callbacks
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class ServerNotificationPopup : BasePanel
	{

		[SerializeField] Text mTxtMessage;


		public override void hidePanel ()
		{
			onDidHide();
		}


		protected override void showPanel()
		{
			onDidShow();
		}


		internal void setMessage (string pMessage)
		{
			mTxtMessage.text = pMessage;
		}

	}
}
