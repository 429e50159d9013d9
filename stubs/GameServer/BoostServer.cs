// Stand-in for the GameBoost game server (the host written in SOLVITIX.GameBoost: its remote config and its
// customer-service requests). A small HTTP server on 127.0.0.1 that answers on its own threads. The game reaches it as
// its http_proxy, so a request names the game's absolute URL (a plain path is read the same way):
//   config   .../?cfg=<game id>_<config id>  JSON: result 200 with this server's settings and banners, else 999;
//   banners  /banner<i>.png                  the banner images, PNGs made at start;
//   support  .../cs.php?q=<Base64 JSON {gid,csid}>  Base64 JSON: 999 another game; 100 and a new csid for an empty
//            csid (numbered on from the last handed out); 200 with [["gold",n],...] once for an id given rewards at start;
//            else 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	public sealed class BoostServer : IDisposable
	{
		/// <summary>What the server holds at start.</summary>
		public sealed class Options
		{
			public string GameId = "YOUR_GAME_ID";
			public string ConfigId = "YOUR_CONFIG_ID";
			public int AdShowPlayCount = 5;
			public int GoldBonusPercent = 10;
			public string[] Mediation = { "admob", "vungle", "applovin", "fban" };
			public string[] VideoMediation = { "applovin", "vungle", "adcolony" };
			/// <summary>The cross-promotion banners: the link each opens (each gets an image served here).</summary>
			public List<string> BannerLinks = new List<string> { "https://play.google.com/store/apps/details?id=com.example.promo" };
			/// <summary>Gold items waiting for a support id, given once.</summary>
			public Dictionary<string, List<int>> Rewards = new Dictionary<string, List<int>>();
		}

		readonly Options mOptions;
		readonly object mLock = new object();
		readonly List<byte[]> mBannerPngs = new List<byte[]>();
		TcpListener mListener;
		int mNextId = 1001;

		public BoostServer(Options _options = null) { mOptions = _options ?? new Options(); }

		public int Port { get; private set; }
		/// <summary>The address to give as http_proxy.</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>Listens on 127.0.0.1 (port 0 = any free port) and answers on background threads.</summary>
		public void Start(int _port = 0)
		{
			for (int i = 0; i < mOptions.BannerLinks.Count; i++)
				mBannerPngs.Add(MakeBanner(660, 172, i));
			mListener = new TcpListener(IPAddress.Loopback, _port);
			mListener.Start();
			Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true, Name = "BoostServer" }.Start();
			Console.WriteLine("[GameServer] listening on " + Url);
		}

		public void Dispose()
		{
			if (mListener != null) mListener.Stop();
			mListener = null;
		}

		void AcceptLoop()
		{
			TcpListener listener = mListener;
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					ThreadPool.QueueUserWorkItem(_ => Serve(client));
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		void Serve(TcpClient _client)
		{
			using (_client)
			{
				try
				{
					NetworkStream s = _client.GetStream();
					string target = ReadTarget(s);
					int code = 200;
					string type = "text/plain";
					byte[] body = Answer(target, ref code, ref type);
					string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
						code, code == 200 ? "OK" : code == 404 ? "Not Found" : "Bad Request", type, body.Length);
					byte[] h = Encoding.ASCII.GetBytes(head);
					s.Write(h, 0, h.Length);
					s.Write(body, 0, body.Length);
				}
				catch (Exception e) { Console.WriteLine("[GameServer] " + e.Message); }
			}
		}

		// The request line's target; the headers are read and ignored (GET only).
		static string ReadTarget(NetworkStream _s)
		{
			var head = new StringBuilder();
			while (!head.ToString().EndsWith("\r\n\r\n"))
			{
				int b = _s.ReadByte();
				if (b < 0) break;
				head.Append((char)b);
			}
			string[] line = head.ToString().Split("\r\n")[0].Split(' ');
			return line.Length >= 2 ? line[1] : "/";
		}

		byte[] Answer(string _target, ref int _code, ref string _type)
		{
			int scheme = _target.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0)
			{
				int slash = _target.IndexOf('/', scheme + 3);
				_target = slash < 0 ? "/" : _target.Substring(slash);
			}
			int q = _target.IndexOf('?');
			string path = q < 0 ? _target : _target.Substring(0, q);
			string query = q < 0 ? "" : _target.Substring(q + 1);

			string cfg = Param(query, "cfg"), cs = Param(query, "q");
			if (path.EndsWith("/cs.php") && cs != null)
			{
				string answer = Support(cs);
				if (answer == null) { _code = 400; return Encoding.UTF8.GetBytes("bad request"); }
				return Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(answer)));
			}
			if (cfg != null)
			{
				_type = "application/json";
				return Encoding.UTF8.GetBytes(Config(cfg));
			}
			int index;
			if (path.StartsWith("/banner") && path.EndsWith(".png") && int.TryParse(path.Substring(7, path.Length - 11), out index)
				&& index >= 0 && index < mBannerPngs.Count)
			{
				_type = "image/png";
				Console.WriteLine("[GameServer] banner image " + index);
				return mBannerPngs[index];
			}
			_code = 404;
			return Encoding.UTF8.GetBytes("not found");
		}

		static string Param(string _query, string _name)
		{
			foreach (string pair in _query.Split('&'))
				if (pair.StartsWith(_name + "="))
					return Uri.UnescapeDataString(pair.Substring(_name.Length + 1));
			return null;
		}

		string Config(string _cfg)
		{
			if (_cfg != mOptions.GameId + "_" + mOptions.ConfigId)
			{
				Console.WriteLine("[GameServer] config " + _cfg + ": unknown, 999");
				return "{\"result\":999,\"androbannerad\":[],\"iosbannerad\":[]}";
			}
			var andro = new List<object>();
			var ios = new List<object>();
			for (int i = 0; i < mOptions.BannerLinks.Count; i++)
			{
				string img = Url + "/banner" + i + ".png";
				andro.Add(new Dictionary<string, object> { { "adlink_andro", mOptions.BannerLinks[i] }, { "adimgurl", img } });
				ios.Add(new Dictionary<string, object> { { "adlink_ios", mOptions.BannerLinks[i] }, { "adimgurl", img } });
			}
			Console.WriteLine(string.Format("[GameServer] config {0}: 200, adshowplaycount {1}, {2} banner(s)", _cfg, mOptions.AdShowPlayCount, andro.Count));
			return JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "result", 200 }, { "cfgver", 1 }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
				{ "goldBonusPercent", mOptions.GoldBonusPercent }, { "adshowplaycount", mOptions.AdShowPlayCount },
				{ "mediationArray", mOptions.Mediation }, { "videomediArray", mOptions.VideoMediation },
				{ "androbannerad", andro }, { "iosbannerad", ios } });
		}

		// The answer's JSON for a support request, or null when the request cannot be read.
		string Support(string _q)
		{
			string gid, csid;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(_q.Replace(' ', '+')))))
				{
					JsonElement e;
					gid = doc.RootElement.TryGetProperty("gid", out e) ? e.GetString() : null;
					csid = doc.RootElement.TryGetProperty("csid", out e) ? e.GetString() : null;
				}
			}
			catch (Exception) { Console.WriteLine("[GameServer] support: unreadable request"); return null; }

			lock (mLock)
			{
				if (gid != mOptions.GameId)
				{
					Console.WriteLine("[GameServer] support " + gid + ": unknown game, 999");
					return "{\"result\":999}";
				}
				if (string.IsNullOrEmpty(csid))
				{
					string id = "CS" + mNextId++;
					Console.WriteLine("[GameServer] support: new id " + id + ", 100");
					return JsonSerializer.Serialize(new Dictionary<string, object> { { "result", 100 }, { "csid", id } });
				}
				List<int> gold;
				if (mOptions.Rewards.TryGetValue(csid, out gold) && gold.Count > 0)
				{
					var items = new List<object[]>();
					foreach (int n in gold) items.Add(new object[] { "gold", n });
					mOptions.Rewards.Remove(csid);
					Console.WriteLine("[GameServer] support " + csid + ": reward " + string.Join(",", gold) + " gold, 200");
					return JsonSerializer.Serialize(new Dictionary<string, object> { { "result", 200 }, { "items", items } });
				}
				Console.WriteLine("[GameServer] support " + csid + ": nothing to give, 404");
				return "{\"result\":404}";
			}
		}

		// A banner: a colour band per banner index over a light background.
		static byte[] MakeBanner(int _w, int _h, int _index)
		{
			byte[] rgba = new byte[_w * _h * 4];
			byte r = (byte)(80 + 60 * (_index % 3)), g = (byte)(160 - 40 * (_index % 4)), b = 220;
			for (int i = 0; i < _w * _h; i++)
			{
				bool band = (i / _w) > _h / 4 && (i / _w) < _h * 3 / 4;
				rgba[i * 4] = band ? r : (byte)240; rgba[i * 4 + 1] = band ? g : (byte)240; rgba[i * 4 + 2] = band ? b : (byte)240; rgba[i * 4 + 3] = 255;
			}
			return UnityEngine.PngCodec.Encode(_w, _h, rgba);
		}
	}
}
