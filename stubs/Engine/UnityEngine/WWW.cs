// Stand-in for UnityEngine (the Unity engine is not here): WWW, an HTTP request made with HttpClient in the
// background. GET without post data, POST with it. isDone turns true when the answer (or the failure) is
// in, from the frame after the request at the earliest, as in Unity. error is null on success, else a
// string like Unity's: "couldn't connect to host" (the spelling the scripts match), "Couldn't resolve host
// '...'", "404 Not Found". bytes is the body as received (not un-gzipped), responseHeaders has upper-case
// names as Unity gives them, plus "STATUS".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Sends each request on a background task through one static HttpClient that sets no cookies
	/// and does not decompress bodies. s_inFlight is raised when a request is constructed and
	/// lowered in Finish, which also stores the error and sets m_isDone. A bad URL finishes the
	/// request at once without sending. Until isDone, the getters hide the stored results.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient s_client = CreateClient();
		internal static int s_inFlight;

		private readonly string m_url;
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private volatile bool m_isDone;
		private readonly int m_startFrame = Time.frameCount;
		private string m_error;
		private byte[] m_bytes = new byte[0];
		private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, (Hashtable)null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_url = url;
			Interlocked.Increment(ref s_inFlight);
			HttpRequestMessage request;
			try
			{
				request = BuildRequest(url, postData, headers);
			}
			catch (Exception e)
			{
				Finish(e is UriFormatException || e is ArgumentException ? "<url> malformed" : e.Message);
				return;
			}
			Task.Run(() => Send(request));
		}

		public string url { get { return m_url; } }
		// As in Unity, an answer shows from the frame after the request at the earliest.
		public bool isDone { get { return m_isDone && Time.frameCount > m_startFrame; } }
		/// <summary>
		/// In this stub, progress jumps from 0 to 1 when the answer shows, unlike Unity, where it
		/// rises while the body downloads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

		// A new texture sized from the image in the body (see Texture2D.LoadImage).
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (isDone) t.LoadImage(m_bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (isDone) tex.LoadImage(m_bytes);
		}

		public void Dispose()
		{
			if (!m_isDone) m_cancel.Cancel();
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

		#region Request

		private static HttpClient CreateClient()
		{
			SocketsHttpHandler handler = new SocketsHttpHandler();
			handler.AutomaticDecompression = DecompressionMethods.None;
			handler.UseCookies = false;
			HttpClient client = new HttpClient(handler);
			client.Timeout = TimeSpan.FromSeconds(100);
			return client;
		}

		private static HttpRequestMessage BuildRequest(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, new Uri(url));
			string contentType = null;
			if (headers != null)
			{
				foreach (DictionaryEntry h in headers)
				{
					string name = h.Key.ToString();
					string value = h.Value == null ? "" : h.Value.ToString();
					if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
					else request.Headers.TryAddWithoutValidation(name, value);
				}
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
			}
			return request;
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync(m_cancel.Token).ConfigureAwait(false);
					Dictionary<string, string> headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_bytes = body;
					m_responseHeaders = headers;
					int code = (int)response.StatusCode;
					Finish(code >= 400 ? code + " " + (response.ReasonPhrase ?? response.StatusCode.ToString()) : null);
				}
			}
			catch (OperationCanceledException)
			{
				Finish(m_cancel.IsCancellationRequested ? "aborted" : "Operation timed out");
			}
			catch (HttpRequestException e)
			{
				Finish(Describe(e));
			}
			catch (Exception e)
			{
				Finish(e.Message);
			}
		}

		private string Describe(HttpRequestException e)
		{
			SocketException socket = null;
			for (Exception inner = e; inner != null; inner = inner.InnerException)
			{
				socket = inner as SocketException;
				if (socket != null) break;
			}
			if (socket != null)
			{
				switch (socket.SocketErrorCode)
				{
					case SocketError.HostNotFound:
					case SocketError.NoData:
					case SocketError.TryAgain:
						return "Couldn't resolve host '" + SafeHost() + "'";
					case SocketError.TimedOut:
						return "Operation timed out";
					default:
						return "couldn't connect to host";
				}
			}
			if (e.HttpRequestError == HttpRequestError.NameResolutionError) return "Couldn't resolve host '" + SafeHost() + "'";
			if (e.HttpRequestError == HttpRequestError.ConnectionError) return "couldn't connect to host";
			return e.Message;
		}

		private string SafeHost()
		{
			try { return new Uri(m_url).Host; }
			catch (UriFormatException) { return m_url; }
		}

		private void Finish(string error)
		{
			m_error = error;
			m_isDone = true;
			Interlocked.Decrement(ref s_inFlight);
		}

		#endregion
	}
}
