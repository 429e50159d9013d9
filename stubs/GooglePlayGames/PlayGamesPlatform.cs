// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform and its BasicApi types).
// No Play services here: sign-in succeeds at once, and achievements, scores and saved games are kept
// in memory for the life of the process; the UI calls only log.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;
		internal static readonly Dictionary<string, double> sProgress = new Dictionary<string, double>();
		internal static readonly Dictionary<string, long> sScores = new Dictionary<string, long>();
		internal static readonly Dictionary<string, byte[]> sSaves = new Dictionary<string, byte[]>();

		bool mAuthenticated;
		readonly SavedGameClient mSavedGame;

		PlayGamesPlatform()
		{
			mSavedGame = new SavedGameClient(this);
		}

		public static PlayGamesPlatform Instance
		{
			get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
		}

		// Makes Play Games the social platform; here it only makes sure the instance exists.
		public static PlayGamesPlatform Activate()
		{
			Debug.Log("[Play Games] Activated");
			return Instance;
		}

		public void Authenticate(Action<bool> _callback)
		{
			mAuthenticated = true;
			Debug.Log("[Play Games] Signed in");
			if (_callback != null) _callback(true);
		}

		public bool IsAuthenticated()
		{
			return mAuthenticated;
		}

		public void SignOut()
		{
			mAuthenticated = false;
			Debug.Log("[Play Games] Signed out");
		}

		public ISavedGameClient SavedGame
		{
			get { return mSavedGame; }
		}

		// progress is a percentage; 100 unlocks. Progress never goes down.
		public void ReportProgress(string _achievementId, double _progress, Action<bool> _callback)
		{
			bool ok = mAuthenticated && !string.IsNullOrEmpty(_achievementId);
			if (ok)
			{
				double old;
				sProgress.TryGetValue(_achievementId, out old);
				sProgress[_achievementId] = Math.Max(old, _progress);
				Debug.Log(string.Format("[Play Games] Achievement {0}: {1}%", _achievementId, sProgress[_achievementId]));
			}
			if (_callback != null) _callback(ok);
		}

		public void LoadAchievements(Action<Achievement[]> _callback)
		{
			var list = new List<Achievement>();
			if (mAuthenticated)
			{
				foreach (var pair in sProgress)
					list.Add(new Achievement(pair.Key, pair.Value >= 100.0));
			}
			if (_callback != null) _callback(list.ToArray());
		}

		// The board keeps the best score reported.
		public void ReportScore(long _score, string _leaderboardId, Action<bool> _callback)
		{
			bool ok = mAuthenticated && !string.IsNullOrEmpty(_leaderboardId);
			if (ok)
			{
				long old;
				if (!sScores.TryGetValue(_leaderboardId, out old) || _score > old)
					sScores[_leaderboardId] = _score;
				Debug.Log(string.Format("[Play Games] Score {0} on {1} (best {2})", _score, _leaderboardId, sScores[_leaderboardId]));
			}
			if (_callback != null) _callback(ok);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("[Play Games] Show leaderboards UI");
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[Play Games] Show achievements UI");
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public Achievement(string _id, bool _isUnlocked)
		{
			Id = _id;
			IsUnlocked = _isUnlocked;
		}

		public string Id { get; private set; }
		public bool IsUnlocked { get; private set; }
	}

	public enum DataSource
	{
		ReadCacheOrNetwork,
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		AuthenticationError = -3,
		BadInputError = -4,
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime,
	}

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		// The description shows only in Play Games' own saved-game UI, which is not here.
		public class Builder
		{
			public Builder WithUpdatedDescription(string _description)
			{
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate();
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string _filename, DataSource _source, ConflictResolutionStrategy _resolution, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback);
		void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _callback);
		void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _update, byte[] _data, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback);
	}

	class SavedGameMetadata : ISavedGameMetadata
	{
		public bool IsOpen { get; set; }
		public string Filename { get; set; }
	}

	// Opening a missing file makes an empty one, as the service does; a commit closes the metadata.
	class SavedGameClient : ISavedGameClient
	{
		readonly PlayGamesPlatform mPlatform;

		internal SavedGameClient(PlayGamesPlatform _platform)
		{
			mPlatform = _platform;
		}

		public void OpenWithAutomaticConflictResolution(string _filename, DataSource _source, ConflictResolutionStrategy _resolution, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback)
		{
			if (!mPlatform.IsAuthenticated()) { _callback(SavedGameRequestStatus.AuthenticationError, null); return; }
			if (string.IsNullOrEmpty(_filename)) { _callback(SavedGameRequestStatus.BadInputError, null); return; }
			if (!PlayGamesPlatform.sSaves.ContainsKey(_filename))
				PlayGamesPlatform.sSaves[_filename] = new byte[0];
			_callback(SavedGameRequestStatus.Success, new SavedGameMetadata { IsOpen = true, Filename = _filename });
		}

		public void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _callback)
		{
			if (!mPlatform.IsAuthenticated()) { _callback(SavedGameRequestStatus.AuthenticationError, null); return; }
			if (_metadata == null || !_metadata.IsOpen) { _callback(SavedGameRequestStatus.BadInputError, null); return; }
			_callback(SavedGameRequestStatus.Success, (byte[])PlayGamesPlatform.sSaves[_metadata.Filename].Clone());
		}

		public void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _update, byte[] _data, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback)
		{
			if (!mPlatform.IsAuthenticated()) { _callback(SavedGameRequestStatus.AuthenticationError, null); return; }
			if (_metadata == null || !_metadata.IsOpen || _data == null) { _callback(SavedGameRequestStatus.BadInputError, null); return; }
			PlayGamesPlatform.sSaves[_metadata.Filename] = (byte[])_data.Clone();
			((SavedGameMetadata)_metadata).IsOpen = false;
			Debug.Log(string.Format("[Play Games] Saved game '{0}' committed ({1} bytes)", _metadata.Filename, _data.Length));
			_callback(SavedGameRequestStatus.Success, new SavedGameMetadata { IsOpen = false, Filename = _metadata.Filename });
		}
	}
}
