// The headless player (no Unity counterpart): what the Unity player does around the scripts, driven by the host and
// the tests. Scenes are registered as code that builds their objects; each frame (RunFrames) is 1/50 s.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Headless
{
	public static class Player
	{
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>Starts over: forgets every object, coroutine and Invoke (no messages are sent), time 0, timeScale 1,
		/// Screen 720x1280, language English, PlayerPrefs read from the new folder. Registered scenes are kept.</summary>
		public static void Reset(string persistentDataPath)
		{
			Engine.Reset();
			Input.ResetState();
			Directory.CreateDirectory(persistentDataPath);
			Application.sPersistentDataPath = persistentDataPath;
			Application.sLanguage = SystemLanguage.English;
			Application.sReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Screen.sWidth = 720; Screen.sHeight = 1280;
			PlayerPrefs.Reload();
			Resources.ClearCache();
			QuitRequested = false;
		}

		/// <summary>The code that builds scene `index` (new GameObjects, AddComponent, fields set); Awake/OnEnable run once it returns.</summary>
		public static void RegisterScene(int index, Action build) { Engine.RegisterScene(index, build); }
		/// <summary>Loads a scene now (destroying the roots not kept by DontDestroyOnLoad).</summary>
		public static void LoadScene(int index) { Engine.LoadSceneNow(index); }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
		/// <summary>Runs frames until the condition holds (checked before each frame); false if it still fails after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Engine.Frame();
			}
			return condition();
		}

		public static SystemLanguage SystemLanguage { get { return Application.sLanguage; } set { Application.sLanguage = value; } }
		public static NetworkReachability InternetReachability { get { return Application.sReachability; } set { Application.sReachability = value; } }
		public static int ScreenWidth { get { return Screen.sWidth; } set { Screen.sWidth = value; } }
		public static int ScreenHeight { get { return Screen.sHeight; } set { Screen.sHeight = value; } }

		/// <summary>The active GameObject at a "Root/Child/Grandchild" path, else the first active one (depth first, scene
		/// order) with that name whose parents match the leading parts; null if none.</summary>
		public static GameObject Find(string path) { return Engine.FindByPath(path); }
		/// <summary>The scene's root GameObjects (active or not) in order.</summary>
		public static IReadOnlyList<GameObject> Roots { get { return Engine.Roots; } }

		public static void SendApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
		public static void SendApplicationQuit() { Engine.Broadcast("OnApplicationQuit", null); }
	}
}
