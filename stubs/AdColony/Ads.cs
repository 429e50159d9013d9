// Stand-in for the AdColony Unity SDK (AdColony.Ads and its ad types; the SDK's enums are in
// src/AdColony). No ad network here: configuration succeeds, every request fails (no fill), a shown
// ad closes at once and no reward is granted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony
{
	public class AppOptions { }
	public class AdOptions { }

	public class Zone
	{
		public bool Enabled;
	}

	public class InterstitialAd { }

	public static class Ads
	{
		public static event Action<List<Zone>> OnConfigurationCompleted;
		public static event Action<InterstitialAd> OnRequestInterstitial;
		public static event Action<string> OnRequestInterstitialFailedWithZone;
		public static event Action<InterstitialAd> OnClosed;
		public static event Action<string, bool, string, int> OnRewardGranted;

		public static void Configure(string _appId, AppOptions _appOptions, params string[] _zoneIds)
		{
			Debug.Log("[AdColony] Configure " + _appId);
			var zones = new List<Zone>();
			foreach (string id in _zoneIds ?? new string[0])
				zones.Add(new Zone { Enabled = true });
			if (OnConfigurationCompleted != null) OnConfigurationCompleted(zones);
		}

		public static void RequestInterstitialAd(string _zoneId, AdOptions _adOptions)
		{
			Debug.Log("[AdColony] no fill for zone " + _zoneId);
			if (OnRequestInterstitialFailedWithZone != null) OnRequestInterstitialFailedWithZone(_zoneId);
		}

		public static void ShowAd(InterstitialAd _ad)
		{
			if (OnClosed != null) OnClosed(_ad);
		}
	}
}
