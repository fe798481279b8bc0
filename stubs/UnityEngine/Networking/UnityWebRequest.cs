// Stand-in for UnityEngine.Networking: UnityWebRequest and its handlers. Requests really go out through HttpClient (or read the file, for a local path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		protected byte[] m_data;
		public bool isDone { get; internal set; }
		public string text => m_data == null ? null : Encoding.UTF8.GetString(m_data);
		internal virtual void Receive(byte[] bytes) { m_data = bytes; }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string m_path;
		public DownloadHandlerFile(string path) { m_path = path; }
		internal override void Receive(byte[] bytes) { Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_path))); File.WriteAllBytes(m_path, bytes); }
	}
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D m_texture;
		/// <summary>
		/// The readable argument is ignored here, so the texture comes out the same whatever is
		/// passed; in Unity it decides whether the texture keeps a copy that scripts can read.
		/// </summary>
		public DownloadHandlerTexture(bool readable = true) { }
		// The image bytes are kept in the texture, not decoded.
		public Texture2D texture { get { if (m_texture == null && m_data != null) { m_texture = new Texture2D(2, 2); m_texture.LoadImage(m_data); } return m_texture; } }
	}

	public class UploadHandler : IDisposable
	{
		protected byte[] m_data;
		public byte[] data => m_data;
		public string contentType;
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_data = data; } }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task m_task;
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone { get { if (!m_IsDone && m_task != null && m_task.IsCompleted) Finish(); return m_IsDone; } }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
		static readonly HttpClient s_client = new HttpClient();

		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		public string url, method = kHttpVerbGET;
		public DownloadHandler downloadHandler;
		public UploadHandler uploadHandler;
		public int timeout;
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;

		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		// A string body goes out form-encoded, as the engine sends it.
		public static UnityWebRequest Post(string uri, string postData)
			=> new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" });

		public void SetRequestHeader(string name, string value) => m_headers[name] = value;

		/// <summary>
		/// Nothing stops a second call in this stub: each call starts one more request on the same
		/// object and overwrites its result fields, while Unity throws when a request that was
		/// already sent is sent again.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			return new UnityWebRequestAsyncOperation { webRequest = this, m_task = Task.Run(Send) };
		}

		async Task Send()
		{
			try
			{
				bool web = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https");
				if (!web)
				{
					string path = uri != null && uri.IsFile ? uri.LocalPath : url;
					if (!File.Exists(path)) { result = Result.ConnectionError; error = "Cannot connect to destination host"; return; }
					downloadHandler?.Receive(File.ReadAllBytes(path));
					responseCode = 200; result = Result.Success;
					return;
				}
				using var req = new HttpRequestMessage(new HttpMethod(method), uri);
				if (uploadHandler?.data != null)
				{
					req.Content = new ByteArrayContent(uploadHandler.data);
					if (uploadHandler.contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
				}
				foreach (var h in m_headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
				using var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan);
				using var resp = await s_client.SendAsync(req, cts.Token).ConfigureAwait(false);
				responseCode = (long)resp.StatusCode;
				downloadHandler?.Receive(await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
				else result = Result.Success;
			}
			catch (Exception e)
			{
				result = Result.ConnectionError; error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
			finally
			{
				isDone = true;
				if (downloadHandler != null) downloadHandler.isDone = true;
			}
		}

		public void Dispose() { downloadHandler?.Dispose(); uploadHandler?.Dispose(); }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
	}
}
