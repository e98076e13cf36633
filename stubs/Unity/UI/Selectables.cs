// Stand-in for UnityEngine.UI's controls (Unity's UI, headless): Selectable, Button, Toggle, Scrollbar and
// InputField. Plain holders of their values; nothing is clicked or typed on this machine, and a control's
// event runs its listeners when invoked (Button.onClick.Invoke()) or when its value is set.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool mInteractable = true;

		public bool interactable { get => mInteractable; set => mInteractable = value; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => mOnClick; set => mOnClick = value; }
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool mIsOn = true;

		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a new value tells the listeners, as a click would.
		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value)
				{
					return;
				}
				mIsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		public ScrollEvent onValueChanged = new ScrollEvent();
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[SerializeField] private string mText = "";

		public OnValidateInput onValidateInput { get; set; }

		public string text { get => mText; set => mText = value ?? ""; }
	}
}
