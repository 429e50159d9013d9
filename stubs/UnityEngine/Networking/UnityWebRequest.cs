// Stand-in for UnityEngine.Networking.UnityWebRequest, DownloadHandler and UnityWebRequestAsyncOperation (Unity
// engine): real requests over one shared HttpClient that honours the http_proxy setting; file:// URLs read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>The outcome of one request: HTTP status (0 if none), body, and the error text (null on success).</summary>
	internal sealed class WebResult
	{
		public long code;
		public byte[] data = new byte[0];
		public string error;
		public string reason;
	}

	/// <summary>One request in flight; `done` turns true only at a frame start (WebShared.Settle).</summary>
	internal sealed class WebJob
	{
		public Task<WebResult> task;
		public WebResult result;
		public bool done;
	}

	internal static class WebShared
	{
		static readonly object sLock = new object();
		static HttpClient sClient;
		static string sProxyKey;

		static string ProxySetting()
		{
			string p = Environment.GetEnvironmentVariable("http_proxy");
			return string.IsNullOrEmpty(p) ? Environment.GetEnvironmentVariable("HTTP_PROXY") : p;
		}

		/// <summary>One client, made again only when the proxy setting changes. A set http_proxy is used for every host, loopback included.</summary>
		static HttpClient Client
		{
			get
			{
				lock (sLock)
				{
					string proxy = ProxySetting() ?? "";
					if (sClient == null || proxy != sProxyKey)
					{
						var handler = new HttpClientHandler { UseProxy = true };
						if (proxy.Length > 0)
						{
							Uri uri = new Uri(proxy.Contains("://") ? proxy : "http://" + proxy);
							handler.Proxy = new WebProxy(uri) { BypassProxyOnLocal = false };
						}
						sClient = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
						sProxyKey = proxy;
					}
					return sClient;
				}
			}
		}

		static readonly List<WebJob> sPending = new List<WebJob>();

		/// <summary>
		/// Called at the start of every frame (from Input.OnFrameStart): waits for the requests started so far and
		/// marks them done. So a request is done on the frame after it was sent, whatever the network's speed: runs repeat.
		/// </summary>
		internal static void Settle()
		{
			if (sPending.Count == 0) return;
			foreach (WebJob job in sPending.ToArray())
			{
				job.result = job.task.GetAwaiter().GetResult();
				job.done = true;
			}
			sPending.Clear();
		}

		/// <summary>Drops the requests in flight (a player reset); they finish unseen.</summary>
		internal static void Forget() { sPending.Clear(); }

		/// <summary>Starts the request in the background; it never faults (a failure is in WebResult.error).</summary>
		internal static WebJob Start(string url, string method, int timeoutSeconds, CancellationToken cancel)
		{
			var job = new WebJob { task = Task.Run(() => Fetch(url, method, timeoutSeconds, cancel)) };
			sPending.Add(job);
			return job;
		}

		static async Task<WebResult> Fetch(string url, string method, int timeoutSeconds, CancellationToken cancel)
		{
			var r = new WebResult();
			try
			{
				if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring(7));
					while (path.StartsWith("//")) path = path.Substring(1);
					if (!File.Exists(path)) { r.error = "Cannot open file: " + path; return r; }
					r.data = File.ReadAllBytes(path);
					r.code = 200;
					return r;
				}
				using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel);
				cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 30));
				using var req = new HttpRequestMessage(new HttpMethod(method), url);
				using HttpResponseMessage resp = await Client.SendAsync(req, cts.Token).ConfigureAwait(false);
				r.code = (long)resp.StatusCode;
				r.reason = resp.ReasonPhrase;
				r.data = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
				if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
			}
			catch (OperationCanceledException) { r.error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"; }
			catch (Exception e) { r.error = e.Message; }
			return r;
		}

		internal static string Text(byte[] data)
		{
			if (data == null || data.Length == 0) return "";
			string s = Encoding.UTF8.GetString(data);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}
	}

	public class DownloadHandler : IDisposable
	{
		internal UnityWebRequest mOwner;

		public string text { get { return mOwner != null && mOwner.isDone ? WebShared.Text(mOwner.Result.data) : ""; } }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
		public UnityWebRequest webRequest { get; private set; }
		public override bool isDone { get { return webRequest.isDone; } }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";

		WebJob mJob;
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		DownloadHandler mDownloadHandler;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() }; }

		public string url { get; set; }
		public string method { get; set; }
		/// <summary>Seconds before the request is abandoned; 0 = the default (30 s here).</summary>
		public int timeout { get; set; }

		public DownloadHandler downloadHandler
		{
			get { return mDownloadHandler; }
			set { mDownloadHandler = value; if (value != null) value.mOwner = this; }
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (mJob == null) mJob = WebShared.Start(url, method, timeout, mCancel.Token);
			return new UnityWebRequestAsyncOperation(this);
		}

		/// <summary>The older name of SendWebRequest.</summary>
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		internal WebResult Result { get { return mJob.result; } }

		/// <summary>True from the frame after the request was sent (see WebShared.Settle).</summary>
		public bool isDone { get { return mJob != null && mJob.done; } }
		/// <summary>Null until done and on success; else "HTTP/1.1 404 Not Found" or the failure's message.</summary>
		public string error { get { return isDone ? Result.error : null; } }

		public void Dispose() { if (mJob != null && !mJob.done) mCancel.Cancel(); }
	}
}
