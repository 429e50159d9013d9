using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
			PlayerData.IsReview = false;	// the one field Init leaves as it was: a new process starts with it false
			TextData.Load(PlayerData.LANGUAGE);
		}

		/// <summary>Starts the game at scene 0 as the host does.</summary>
		protected void Boot(SystemLanguage _lang = SystemLanguage.English)
		{
			Player.SystemLanguage = _lang;
			Player.LoadScene(0);
			Player.RunFrames(1);
		}

		/// <summary>A returning player (mode chosen; today's gift taken unless _giftTaken is false) boots to the menu.</summary>
		protected void BootToMenu(bool _giftTaken = true)
		{
			PlayerData.IsGameModeSelect = true;
			if (_giftTaken)
			{
				KeepClearOfMidnight(30);	// the gift is taken today and the menu checks it today
				PlayerData.LOGIN_TIME = DateTime.Now.Ticks;
			}
			Boot();
			Assert.True(Player.RunUntil(() => Host.ScreenDump.Windows().FirstOrDefault() == "Menu", 600));
			Player.RunFrames(60);
		}

		/// <summary>Presses the button at _path (Player.Find) and lets the press take effect.</summary>
		protected static void Click(string _path)
		{
			Assert.True(PlayerInput.Click(Player.Find(_path)), "no button " + _path);
			Player.RunFrames(5);
		}

		/// <summary>A test that reads the calendar day twice sleeps past a midnight due within _seconds, so both reads see one day.</summary>
		protected static void KeepClearOfMidnight(int _seconds)
		{
			TimeSpan left = DateTime.Today.AddDays(1) - DateTime.Now;
			if (left < TimeSpan.FromSeconds(_seconds))
				Thread.Sleep(left + TimeSpan.FromSeconds(1));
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
