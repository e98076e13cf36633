// Stand-in for UnityEngine.Events (Unity's engine, headless): UnityAction delegates and UnityEvent, whose
// Invoke runs the listeners added from code, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> mListeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			mListeners.Clear();
		}

		protected void add(Delegate pListener)
		{
			mListeners.Add(pListener);
		}

		protected void remove(Delegate pListener)
		{
			mListeners.Remove(pListener);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { add(call); }
		public void RemoveListener(UnityAction call) { remove(call); }

		public void Invoke()
		{
			foreach (UnityAction lCall in mListeners.ToArray())
			{
				lCall();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { add(call); }
		public void RemoveListener(UnityAction<T0> call) { remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> lCall in mListeners.ToArray())
			{
				lCall(arg0);
			}
		}
	}
}
