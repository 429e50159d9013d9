// Stand-in for UnityEngine.WWW (Unity engine, the older download class): a yieldable request over the same
// HttpClient as UnityWebRequest (file:// URLs read the file); done when the response or the failure is in.
using System;
using System.IO;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebJob mJob;
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		AudioClip mClip;

		public WWW(string url)
		{
			this.url = url;
			mJob = WebShared.Start(url, "GET", 0, mCancel.Token);
		}

		public string url { get; private set; }
		/// <summary>True from the frame after the request was made (see WebShared.Settle).</summary>
		public bool isDone { get { return mJob.done; } }
		public override bool keepWaiting { get { return !isDone; } }

		WebResult Result { get { return mJob.done ? mJob.result : null; } }

		/// <summary>Null until done and on success; "404 Not Found" for an HTTP error, else the failure's message.</summary>
		public string error
		{
			get
			{
				WebResult r = Result;
				if (r == null || r.error == null) return null;
				return r.code >= 400 ? r.code + " " + r.reason : r.error;
			}
		}

		public byte[] bytes { get { WebResult r = Result; return r != null ? r.data : new byte[0]; } }
		public string text { get { return WebShared.Text(bytes); } }

		/// <summary>A clip named after the file, once the download succeeded (no decoding: nothing plays sound here).</summary>
		public AudioClip GetAudioClip()
		{
			if (!isDone || error != null) return null;
			if (mClip == null)
			{
				mClip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
				mClip.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
			}
			return mClip;
		}

		public void Dispose() { if (!mJob.done) mCancel.Cancel(); }
	}
}
