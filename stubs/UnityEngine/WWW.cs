// Stand-in for the Unity engine (UnityEngine): WWW, an HTTP GET or form POST done at once, inside the constructor,
// so a coroutine's "yield return www" finds it done and runs repeat frame for frame.
// Only this machine (loopback hosts) and file:// are reached; any other address answers with an error.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string address;
		byte[] data = new byte[0];
		string errorText;

		public WWW(string url)
		{
			address = url;
			Perform(null);
		}

		public WWW(string url, WWWForm form)
		{
			address = url;
			Perform(form);
		}

		void Perform(WWWForm form)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				if (!uri.IsLoopback)
				{
					errorText = "Couldn't resolve host '" + uri.Host + "' (the stand-in reaches loopback addresses only)";
					return;
				}
				HttpResponseMessage response;
				if (form == null)
				{
					response = client.GetAsync(uri).GetAwaiter().GetResult();
				}
				else
				{
					response = client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
				}
				using (response)
				{
					data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				errorText = e.GetBaseException().Message;
			}
		}

		public string error
		{
			get { return errorText; }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return TextAsset.Decode(data); }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(data);
		}
	}
}
