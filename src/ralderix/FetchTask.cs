/*
 * Performs one GET request at a time with Unity's WWW class: the payload is optionally encrypted
 * and sent as an escaped data query parameter, the response is optionally decrypted, and the
 * result or null reaches the listener given to create. State moves to LOADING on send and to
 * SUCCESSED or NETWORK_ERROR on reply.
 */
using UnityEngine;
using System.Collections;

namespace ralderix
{
	public class FetchTask {
		
		public delegate void OnHandleResult(string result);

		public static int LOADING = 1;
		public static int SUCCESSED = 2;
		public static int NETWORK_ERROR = 3;

		private int mState;
		private string mAddress;
		private string mData;

		private RGame mRGame;

		private IDataEncryption mDataEncryption;

		private OnHandleResult mHandleResultListener;

		private FetchTask(RGame pRGame) {
			mRGame = pRGame;
		}

		public FetchTask setAddress(string mAddress)
		{
			this.mAddress = mAddress;
			return this;
		}
		private FetchTask setData(string mData)
		{
			this.mData = mData;
			return this;
		}

		public bool isLoading()
		{
			return mState == LOADING;
		}

		public int getState()
		{
			return mState;
		}

		public FetchTask setEncryptionMethod(IDataEncryption pEncryption)
		{
			mDataEncryption = pEncryption;
			return this;
		}

		/// <summary>
		/// Refuses while a request is running; empty or null data sends the bare address.
		/// </summary>
		public bool sendData(string data)
		{
			if (!isLoading())
			{
				setData(data);
				mState = LOADING;
				string finalAddress = mAddress;
				if (mData != null && mData.Length > 0)
				{
					finalAddress = mAddress + "?data=" + WWW.EscapeURL(mDataEncryption != null ? mDataEncryption.encryptValue(data) : data);
				}				
				WWW www = new WWW(finalAddress);
				// The coroutine runs on the RGame passed to create, since this class is not a
				// MonoBehaviour.
				mRGame.startCoroutine(waitForRequest(www));
				return true;
			}
			return false;
		}

		private IEnumerator waitForRequest (WWW www)
		{
			yield return www;
			string result = null;
			try
			{
				// A transport error or a failed decryption both become null, which handleResult
				// records as NETWORK_ERROR.
				result = www.error == null ? (mDataEncryption != null ? mDataEncryption.decryptValue(www.text) : www.text) : null;
			}
			catch (System.Exception)
			{
				result = null;
			}
			handleResult(result);
		}

		private void handleResult(string result)
		{
			mState = result != null ? SUCCESSED : NETWORK_ERROR;
			if (mHandleResultListener != null)
			{
				mHandleResultListener(result);
			}
		}

		public static FetchTask create(RGame pRGame, OnHandleResult pHandlerResult, IDataEncryption pEncryption = null)
		{
			FetchTask task = new FetchTask(pRGame).setEncryptionMethod(pEncryption);
			task.mHandleResultListener = pHandlerResult;
			return task;
		}
	}
}
