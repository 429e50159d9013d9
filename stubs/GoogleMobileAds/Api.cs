// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api). No ad network here: every
// load ends in OnAdFailedToLoad (no fill) and a shown interstitial closes at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string _appId)
		{
			Debug.Log("[Mobile Ads] Initialize " + _appId);
		}
	}

	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize MediumRectangle = new AdSize();
	}

	public enum AdPosition
	{
		Bottom,
		Center,
	}

	static class NoFill
	{
		internal static void Report(object _ad, EventHandler<AdFailedToLoadEventArgs> _handler)
		{
			Debug.Log("[Mobile Ads] " + _ad.GetType().Name + " failed to load: No fill");
			if (_handler != null) _handler(_ad, new AdFailedToLoadEventArgs());
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string _adUnitId, AdSize _size, AdPosition _position) { }

		public void LoadAd(AdRequest _request) { NoFill.Report(this, OnAdFailedToLoad); }
		public void Show() { }
		public void Hide() { }
		public void Destroy() { }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string _adUnitId) { }

		public void LoadAd(AdRequest _request) { NoFill.Report(this, OnAdFailedToLoad); }
		/// <summary>
		/// Always false in this stub, unlike the plugin, where it is true once an ad has loaded.
		/// </summary>
		public bool IsLoaded() { return false; }
		/// <summary>
		/// Raises OnAdClosed at once without showing anything, unlike the plugin, which raises it
		/// when the user closes the ad.
		/// </summary>
		public void Show() { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); }
		public void Destroy() { }
	}
}
