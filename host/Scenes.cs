using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using SOLVITIX;

namespace Host
{
	/// <summary>
	/// The game's two scenes, built as Unity would load them: scene 0 holds AppStart,
	/// scene 1 the Main Camera, an EventSystem and WNDMgr with its serialized field set.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Player.RegisterScene(0, () => new GameObject("AppStart").AddComponent<AppStart>());
			Player.RegisterScene(1, () =>
			{
				GameObject cam = new GameObject("Main Camera");
				cam.tag = "MainCamera";
				cam.transform.position = new Vector3(0, 0, -10);
				Camera c = cam.AddComponent<Camera>();
				c.orthographic = true;
				c.orthographicSize = 6.4f;

				GameObject es = new GameObject("EventSystem");
				es.AddComponent<EventSystem>();

				// Inactive while its field is set, so that Awake sees the scene's value.
				GameObject mgr = new GameObject("WNDMgr");
				mgr.SetActive(false);
				WNDMgr wnd = mgr.AddComponent<WNDMgr>();
				typeof(WNDMgr).GetField("mGroupEventSystem", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wnd, es);
				mgr.SetActive(true);
			});
		}
	}
}
