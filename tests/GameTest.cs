using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Headless;
using SOLVITIX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test plays the game through the same stand-in player as the host, from a fresh save in its own folder.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "marble-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Directory.CreateDirectory(DataPath);
			// No request leaves this machine: by default the game-server is a closed loopback port.
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
			Player.Reset(DataPath);
			Host.Scenes.Register();
			// The save is read once per process; point it at this test's folder.
			CFile.DATA_PATH = DataPath;
			PlayerData.Load();
			TextData.Load(PlayerData.LANGUAGE);
		}

		/// <summary>Starts the game at scene 0 as the host does.</summary>
		protected void Boot(SystemLanguage _lang = SystemLanguage.English)
		{
			Player.SystemLanguage = _lang;
			Player.LoadScene(0);
			Player.RunFrames(1);
		}

		protected string Screen()
		{
			return Host.ScreenDump.Dump();
		}

		public void Dispose()
		{
			// The game keeps effect pools and tables in statics that its objects free on destroy: end as quitting the app does.
			foreach (GameObject root in new List<GameObject>(Player.Roots))
				UnityEngine.Object.DestroyImmediate(root);
			Player.Reset(DataPath);
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
