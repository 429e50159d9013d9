namespace SOLVITIX
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using AdColony;

	/// <summary>
	/// AdColony rewarded video: RequestAd loads an ad and shows it as soon as it arrives. Usable only
	/// after the SDK reports its configuration with at least one enabled zone.
	/// </summary>
	public class AdcolonyMgr : Singleton<AdcolonyMgr>
	{
		public static bool IsUseable { get; private set; }

		private Action<bool> mOnFinish = null;
		private bool mIsRewarded = false;

		public void Init(string _appID, string[] _zones)
		{
			Ads.OnConfigurationCompleted += OnConfigured;
			Ads.OnRequestInterstitial += OnLoaded;
			Ads.OnRequestInterstitialFailedWithZone += OnLoadFailed;
			Ads.OnRewardGranted += OnReward;
			Ads.OnClosed += OnClosed;
			Ads.Configure(_appID, new AppOptions(), _zones);
		}

		/// <summary>
		/// Returns whether the ad is still on its way; when it already failed, the callback has run
		/// with false.
		/// </summary>
		public bool RequestAd(string _zone, Action<bool> _onFinish)
		{
			mOnFinish = _onFinish;
			mIsRewarded = false;
			Ads.RequestInterstitialAd(_zone, new AdOptions());
			return mOnFinish != null;
		}

		private void OnConfigured(List<Zone> _zones)
		{
			IsUseable = _zones.Exists(z => z.Enabled);
		}

		private void OnLoaded(AdColony.InterstitialAd _ad)
		{
			if (mOnFinish != null) Ads.ShowAd(_ad);
		}

		private void OnLoadFailed(string _zone)
		{
			Finish(false);
		}

		private void OnReward(string _zone, bool _success, string _name, int _amount)
		{
			mIsRewarded = _success;
		}

		private void OnClosed(AdColony.InterstitialAd _ad)
		{
			Finish(mIsRewarded);
		}

		private void Finish(bool _rewarded)
		{
			Action<bool> onFinish = mOnFinish;
			mOnFinish = null;
			if (onFinish != null) onFinish(_rewarded);
		}
	}
}
