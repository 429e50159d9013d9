using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Headless;

namespace Host
{
	/// <summary>
	/// The start: loads scene 0 and runs frames, obeying one typed command per line
	/// (wait N, click PATH, touch X Y, drag X1 Y1 X2 Y2, release, key NAME, screen, quit).
	/// Options: --language NAME (the system language, English by default), --data DIR (persistentDataPath),
	/// --server PORT (the port of the game-server stand-in on 127.0.0.1, which is the http_proxy of the game's requests; 0, the default, is any free port),
	/// --reward ID=GOLD (gold the server gives support id ID, repeatable).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "marble");
			SystemLanguage lang = SystemLanguage.English;
			GameServer.BoostServer.Options server = new GameServer.BoostServer.Options();
			int port = 0;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") data = args[i + 1];
				else if (args[i] == "--language") lang = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[i + 1], true);
				else if (args[i] == "--server") port = int.Parse(args[i + 1]);
				else if (args[i] == "--reward")
				{
					string[] r = args[i + 1].Split('=');
					if (!server.Rewards.ContainsKey(r[0])) server.Rewards[r[0]] = new System.Collections.Generic.List<int>();
					server.Rewards[r[0]].Add(int.Parse(r[1]));
				}
			}
			// The game's requests go to the stand-in server, never to the address written in GameBoost.
			GameServer.BoostServer boost = new GameServer.BoostServer(server);
			boost.Start(port);
			Environment.SetEnvironmentVariable("http_proxy", boost.Url);
			Directory.CreateDirectory(data);
			Player.Reset(data);
			Player.SystemLanguage = lang;
			Scenes.Register();
			Player.LoadScene(0);
			Player.RunFrames(1);

			string line;
			while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#"))
					continue;
				switch (w[0])
				{
					case "wait": Player.RunFrames(int.Parse(w[1])); break;
					case "click":
						GameObject go = Player.Find(w[1]);
						if (go == null) Console.WriteLine("no object " + w[1]);
						else PlayerInput.Click(go);
						Player.RunFrames(1);
						break;
					case "touch": PlayerInput.Touch(F(w[1]), F(w[2])); Player.RunFrames(1); break;
					case "drag": PlayerInput.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); Player.RunFrames(6); break;
					case "release": PlayerInput.Release(); Player.RunFrames(1); break;
					case "key": PlayerInput.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Player.RunFrames(2); break;
					case "screen": Console.Write(ScreenDump.Dump()); break;
					case "quit": return 0;
					default: Console.WriteLine("unknown command " + w[0]); break;
				}
			}
			return 0;
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	}
}
