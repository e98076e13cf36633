// Stand-in for UnityEngine.WWW and WWWForm (Unity's engine, headless): real HTTP requests made with HttpClient.
// A WWW is yielded by a coroutine, which goes on once the request has finished.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			mFields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			AddField(fieldName, value);
		}

		// The fields url-encoded, as Unity sends a form without binary data.
		internal HttpContent toContent()
		{
			return new FormUrlEncodedContent(mFields);
		}
	}

	public class WWW : CustomYieldInstruction
	{
		internal static readonly HttpClient sClient = new HttpClient();

		private readonly Task mTask;
		private string mText;
		private string mError;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			mTask = send(url, form);
		}

		private async Task send(string pUrl, WWWForm pForm)
		{
			try
			{
				using (HttpResponseMessage lResponse = pForm == null ? await sClient.GetAsync(pUrl) : await sClient.PostAsync(pUrl, pForm.toContent()))
				{
					mText = await lResponse.Content.ReadAsStringAsync();
					if (!lResponse.IsSuccessStatusCode)
					{
						mError = (int)lResponse.StatusCode + " " + lResponse.ReasonPhrase;
					}
				}
			}
			catch (System.Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);

		public bool isDone => mTask.IsCompleted;
		public override bool keepWaiting => !mTask.IsCompleted;

		public string text => isDone ? mText ?? "" : "";
		public string error => isDone ? mError : null;
	}
}
