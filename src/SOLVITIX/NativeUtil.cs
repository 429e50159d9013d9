namespace SOLVITIX
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Device services: local notifications, sharing, the storage path and the network state. The
	/// Android plugin is not part of this build; this is the editor path, which logs what the plugin
	/// would be asked to do.
	/// </summary>
	public class NativeUtil : Singleton<NativeUtil>
	{
		public void ClearLocalNotifications()
		{
			Debug.Log("NativeUtil: clear local notifications");
		}

		public void RegisterForNotifications()
		{
			Debug.Log("NativeUtil: register for notifications");
		}

		/// <summary>
		/// The app's private writable folder.
		/// </summary>
		public string GetInternalPath()
		{
			return Application.persistentDataPath;
		}

		public void ShareView(string _text)
		{
			Debug.Log("NativeUtil: share \"" + _text + "\"");
		}

		/// <summary>
		/// Schedules notification _id for the next _hour:_min, today if that time is still ahead
		/// and today is not ignored, otherwise tomorrow; the same id replaces an earlier one.
		/// </summary>
		public void ScheduleLocalNotification1Day(int _id, string _icon, string _title, string _msg, int _hour, int _min, bool _option, bool _ignoreToday)
		{
			DateTime now = DateTime.Now;
			DateTime time = now.Date.AddHours(_hour).AddMinutes(_min);
			if (_ignoreToday || time <= now)
				time = time.AddDays(1);

			Debug.Log(string.Format("NativeUtil: notification {0} at {1:yyyy-MM-dd HH:mm} ({2}, {3}): {4} - {5}",
				_id, time, _icon, _option, _title, _msg));
		}

		public bool IsInternetConnected()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
