// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest) and the legacy WWW / WWWForm.
// Requests hand on to one shared HttpClient and run synchronously inside SendWebRequest (or the WWW constructor),
// so the returned operation is already done. No connection (or timeout, 10 s unless `timeout` is set) → ConnectionError
// with responseCode 0; HTTP status >= 400 → ProtocolError, with responseCode and the body still available.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
		public void Dispose() { }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public void Dispose() { }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler = null, UploadHandler uploadHandler = null)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public long responseCode { get; private set; }
		public Result result { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer()); }

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			foreach (KeyValuePair<string, string> header in formData.headers) request.SetRequestHeader(header.Key, header.Value);
			return request;
		}

		public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			Send();
			return new UnityWebRequestAsyncOperation { webRequest = this, isDone = true };
		}

		void Send()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
			if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (message.Headers.TryAddWithoutValidation(header.Key, header.Value) || message.Content == null) continue;
				message.Content.Headers.Remove(header.Key);
				message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			try
			{
				// Unity treats a timeout of 0 as no limit; here a timeout of 0 or less waits at
				// most 10 seconds.
				using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 10)))
				using (HttpResponseMessage response = client.Send(message, cancel.Token))
				{
					MemoryStream body = new MemoryStream();
					response.Content.ReadAsStream(cancel.Token).CopyTo(body);
					responseCode = (long)response.StatusCode;
					if (downloadHandler != null) downloadHandler.data = body.ToArray();
					result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
					if (result == Result.ProtocolError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
			{
				result = Result.ConnectionError;
				error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
			}
			isDone = true;
		}

		/// <summary>
		/// Unity's Dispose frees the request and by default disposes its download and upload
		/// handlers; this stub does nothing.
		/// </summary>
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		/// <summary>The fields as application/x-www-form-urlencoded UTF-8 bytes.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}
	}

	/// <summary>Legacy download: the constructor performs the request (GET, or POST with a form) synchronously.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest request;

		public WWW(string url) : this(UnityWebRequest.Get(url)) { }

		WWW(UnityWebRequest request)
		{
			this.request = request;
			request.SendWebRequest();
		}

		public override bool keepWaiting { get { return false; } }
		public byte[] bytes { get { return request.downloadHandler.data ?? new byte[0]; } }
		public string error { get { return request.result == UnityWebRequest.Result.Success ? null : request.error; } }

		/// <summary>A Texture2D sized from the PNG header of the bytes; null when they are not a PNG.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D texture = new Texture2D(2, 2);
				return texture.LoadImage(bytes) ? texture : null;
			}
		}

		public void Dispose() { request.Dispose(); }
	}
}
