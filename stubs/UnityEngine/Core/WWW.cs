// Stand-in for the engine's WWW and WWWForm: real HTTP GET and POST (fields as a form, binary data as multipart) on a background
// task, to this machine only: a request to any other host fails at once, as it would without a network.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add((fieldName, contents ?? new byte[0], fileName, mimeType)); }

		internal HttpContent ToContent()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var multipart = new MultipartFormDataContent();
			foreach (var f in fields) multipart.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (var f in files)
			{
				var part = new ByteArrayContent(f.data);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mimeType);
				multipart.Add(part, f.name, f.fileName);
			}
			return multipart;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static int pending;
		internal static int Pending { get { return pending; } }

		volatile bool done;
		byte[] body = new byte[0];
		string errorText;
		Texture2D textureValue;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? errorText : null; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		/// <summary>
		/// Stays zero until the whole body has arrived. Unity's count grows while the download
		/// runs.
		/// </summary>
		public int bytesDownloaded { get { return done ? body.Length : 0; } }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public Texture2D texture
		{
			get
			{
				if (textureValue == null)
				{
					textureValue = new Texture2D(2, 2);
					if (done && errorText == null) textureValue.LoadImage(body);
				}
				return textureValue;
			}
		}

		public WWW(string url) { Start(url, () => new HttpRequestMessage(HttpMethod.Get, url)); }
		public WWW(string url, WWWForm form)
		{
			Start(url, () => new HttpRequestMessage(HttpMethod.Post, url) { Content = form.ToContent() });
		}

		void Start(string address, Func<HttpRequestMessage> makeRequest)
		{
			url = address;
			bool thisMachine = Uri.TryCreate(address, UriKind.Absolute, out Uri uri)
				&& (uri.IsLoopback || string.Equals(uri.Host, System.Net.Dns.GetHostName(), StringComparison.OrdinalIgnoreCase));
			if (!thisMachine)
			{
				errorText = "Cannot resolve destination host";
				done = true;
				return;
			}
			Interlocked.Increment(ref pending);
			Task.Run(async () =>
			{
				try
				{
					using (HttpRequestMessage req = makeRequest())
					using (HttpResponseMessage res = await client.SendAsync(req))
					{
						body = await res.Content.ReadAsByteArrayAsync();
						foreach (var h in res.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						foreach (var h in res.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						if (!res.IsSuccessStatusCode) errorText = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception ex)
				{
					errorText = ex is TaskCanceledException ? "Request timeout" : (ex.InnerException ?? ex).Message;
				}
				finally
				{
					done = true;
					Interlocked.Decrement(ref pending);
				}
			});
		}

		/// <summary>
		/// Empty in this stub, so an unfinished request keeps running in the background. Unity's
		/// Dispose aborts a download that is still in progress.
		/// </summary>
		public void Dispose() { }
	}
}
