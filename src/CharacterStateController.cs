/*
 * Holds a character's state as one of the CHARACTER_STATE integer codes and notifies a single
 * listener only when the value actually changes.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
	public class CHARACTER_STATE
	{
		public const int IDLE = 0;

		public const int MOVE = 1;

		public const int ATTACK = 2;

		public const int DIE = 3;

		public const int BLOCK = 4;

		public const int STORE = 5;

		public const int SKILL = 6;
	}

	public class CharacterStateController : MonoBehaviour
	{
		public delegate void CharacterStateChangeDelegate (int pState);

		private int mCurrentState;

		/// <summary>
		/// Declared as a multicast event, but addStateChangeHandler keeps it to at most one
		/// handler.
		/// </summary>
		private event CharacterStateController.CharacterStateChangeDelegate mStateChange;

		public int getCurrentState ()
		{
			return this.mCurrentState;
		}

		/// <summary>
		/// Setting the current state again fires no notification.
		/// </summary>
		public void setCurrentState (int pState)
		{
			if (this.mCurrentState != pState) {
				this.mCurrentState = pState;
				if (this.mStateChange != null) {
					this.mStateChange (this.mCurrentState);
				}
			}
		}

		public bool isDead ()
		{
			return this.isState (3);
		}

		public bool isState (int pState)
		{
			return this.getCurrentState () == pState;
		}

		public bool notState (int pState)
		{
			return !this.isState (pState);
		}

		/// <summary>
		/// Removes every handler already subscribed before adding pHandler, so the newest handler
		/// replaces earlier ones instead of joining them.
		/// </summary>
		public void addStateChangeHandler (CharacterStateController.CharacterStateChangeDelegate pHandler)
		{
			if (this.mStateChange != null) {
				Delegate[] invocationList = this.mStateChange.GetInvocationList ();
				Delegate[] array = invocationList;
				for (int i = 0; i < array.Length; i++) {
					this.mStateChange -= (CharacterStateController.CharacterStateChangeDelegate)array [i];
				}
			}
			this.mStateChange += pHandler;
		}
	}
}
