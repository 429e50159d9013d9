using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace SOLVITIX
{
	/// <summary>
	/// Google Play Games wrapper: sign-in, achievements, leaderboards and the cloud save. The callers
	/// sign in first; the plugin answers false when not signed in.
	/// </summary>
	public static class CGPGS
	{
		// Unlock states as last loaded or reported, so IsUnlockAchievement needs no round trip.
		static Dictionary<string, bool> mAchievements = new Dictionary<string, bool>();

		public static bool Authenticated
		{
			get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
		}

		#region Account
		public static void Login(Action<bool> _callback)
		{
			PlayGamesPlatform.Activate();
			PlayGamesPlatform.Instance.Authenticate(_callback);
		}

		public static void Logout()
		{
			PlayGamesPlatform.Instance.SignOut();
			// Achievement states belong to the signed-in player.
			mAchievements.Clear();
		}
		#endregion

		#region Achievement
		/// <summary>
		/// Replaces the cached unlock states with the service's.
		/// </summary>
		public static void LoadAchievement(Action _callback)
		{
			PlayGamesPlatform.Instance.LoadAchievements((_achievements) =>
			{
				mAchievements.Clear();
				foreach (Achievement a in _achievements)
					mAchievements[a.Id] = a.IsUnlocked;
				_callback();
			});
		}

		public static bool IsUnlockAchievement(string _id)
		{
			bool unlocked;
			return mAchievements.TryGetValue(_id, out unlocked) && unlocked;
		}

		public static void UnlockAchievement(string _id, Action<bool> _callback)
		{
			PlayGamesPlatform.Instance.ReportProgress(_id, 100.0, (_success) =>
			{
				if (_success) mAchievements[_id] = true;
				_callback(_success);
			});
		}

		public static void ShowAchievements()
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		#endregion

		#region Leaderboard
		public static void ReportLeaderboard(string _id, long _score, Action<bool> _callback)
		{
			PlayGamesPlatform.Instance.ReportScore(_score, _id, _callback);
		}

		public static void ShowLeaderboardUI()
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
		#endregion

		#region SavedGame
		/// <summary>
		/// Uploads PlayerData's bytes under the given name.
		/// </summary>
		public static void SaveGame(string _name, Action<bool> _callback)
		{
			OpenSavedGame(_name, (_meta) =>
			{
				if (_meta == null)
				{
					_callback(false);
					return;
				}

				SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
					.WithUpdatedDescription("Saved at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
					.Build();
				PlayGamesPlatform.Instance.SavedGame.CommitUpdate(_meta, update, PlayerData.GetBytes(), (_status, _saved) =>
				{
					_callback(_status == SavedGameRequestStatus.Success);
				});
			});
		}

		/// <summary>
		/// Merges the saved bytes into PlayerData; an empty cloud save counts as a failure and leaves
		/// the local data alone.
		/// </summary>
		public static void LoadGame(string _name, Action<bool> _callback)
		{
			OpenSavedGame(_name, (_meta) =>
			{
				if (_meta == null)
				{
					_callback(false);
					return;
				}

				PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(_meta, (_status, _data) =>
				{
					bool success = _status == SavedGameRequestStatus.Success && _data.Length > 0;
					if (success) PlayerData.SetBytes(_data);
					_callback(success);
				});
			});
		}

		// Hands over the opened metadata, or null when the open failed.
		static void OpenSavedGame(string _name, Action<ISavedGameMetadata> _onOpen)
		{
			PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(_name, DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, (_status, _meta) =>
			{
				if (_status != SavedGameRequestStatus.Success)
					Debug.Log("CGPGS: open saved game failed: " + _status);
				_onOpen(_status == SavedGameRequestStatus.Success ? _meta : null);
			});
		}
		#endregion
	}
}
