// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity's engine, headless): a real HTTP request made with
// HttpClient. Send() gives an AsyncOperation that a coroutine yields; it is done when the request has finished.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text { get; internal set; }
	}

	public class UnityWebRequest
	{
		private readonly string mUrl;
		private readonly WWWForm mForm;
		private AsyncOperation mOperation;

		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public string error { get; private set; }

		// A network error (no answer); an HTTP error status is not one.
		public bool isError { get; private set; }

		private UnityWebRequest(string pUrl, WWWForm pForm)
		{
			mUrl = pUrl;
			mForm = pForm;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, formData);
		}

		public AsyncOperation Send()
		{
			if (mOperation == null)
			{
				mOperation = new AsyncOperation();
				Task.Run(send);
			}
			return mOperation;
		}

		private async Task send()
		{
			try
			{
				using (HttpResponseMessage lResponse = mForm == null ? await WWW.sClient.GetAsync(mUrl) : await WWW.sClient.PostAsync(mUrl, mForm.toContent()))
				{
					downloadHandler.text = await lResponse.Content.ReadAsStringAsync();
					if (!lResponse.IsSuccessStatusCode)
					{
						error = "HTTP/1.1 " + (int)lResponse.StatusCode + " " + lResponse.ReasonPhrase;
					}
				}
			}
			catch (System.Exception e)
			{
				isError = true;
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			mOperation.complete();
		}
	}
}
