// Stand-in for UnityEngine.Time, Application, Debug, Screen, SleepTimeout and the platform enums, and for
// UnityEngine.SceneManagement.SceneManager (Unity engine). Time follows the frames (1/50 s each), not the wall clock.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Chinese, English, French, German, Indonesian, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Thai, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.sTime; } }
		public static float deltaTime { get { return (float)Engine.FrameTime * Engine.sTimeScale; } }
		public static float unscaledDeltaTime { get { return (float)Engine.FrameTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.sRealTime; } }
		public static int frameCount { get { return Engine.sFrame; } }
		public static float timeScale { get { return Engine.sTimeScale; } set { Engine.sTimeScale = Math.Max(0f, value); } }
	}

	public static class Application
	{
		internal static string sPersistentDataPath;
		internal static SystemLanguage sLanguage = SystemLanguage.English;
		internal static NetworkReachability sReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isEditor { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get { return sLanguage; } }
		public static NetworkReachability internetReachability { get { return sReachability; } }
		/// <summary>The folder the host (or a test) gave UnityEngine.Headless.Player.Reset; a temporary folder until then.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					sPersistentDataPath = Path.Combine(Path.GetTempPath(), "headless-player-" + Environment.ProcessId);
					Directory.CreateDirectory(sPersistentDataPath);
				}
				return sPersistentDataPath;
			}
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Headless.Player.QuitRequested = true; }
	}

	public static class Debug
	{
		static void Write(string prefix, object message) { Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}

	public static class Screen
	{
		internal static int sWidth = 720, sHeight = 1280;
		public static int width { get { return sWidth; } }
		public static int height { get { return sHeight; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static void SetResolution(int width, int height, bool fullscreen) { sWidth = width; sHeight = height; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads the registered scene at the end of the current frame.</summary>
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
	}
}
