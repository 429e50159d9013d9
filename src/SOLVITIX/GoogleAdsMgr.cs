namespace SOLVITIX
{
	using System;
	using UnityEngine;
	using GoogleMobileAds.Api;

	/// <summary>
	/// AdMob banners (a bottom banner and a centred medium rectangle) and one interstitial.
	/// </summary>
	public class GoogleAdsMgr : Singleton<GoogleAdsMgr>
	{
		public enum eTYPE
		{
			Banner = 0,
			MediumRectangle = 1,
		}

		private string[] mBannerUnitIDs = new string[2];
		private string mInterstitialUnitID = null;
		private BannerView[] mBanners = new BannerView[2];
		// Whether the banner should show once its ad arrives; Hide before the load keeps it hidden.
		private bool[] mIsShowBanners = new bool[2];
		private InterstitialAd mInterstitial = null;
		private Action mOnInterstitialFinish = null;

		public void Init(string _appID, string _bannerUnitID, string _rectUnitID, string _interstitialUnitID)
		{
			MobileAds.Initialize(_appID);
			mBannerUnitIDs[(int)eTYPE.Banner] = _bannerUnitID;
			mBannerUnitIDs[(int)eTYPE.MediumRectangle] = _rectUnitID;
			mInterstitialUnitID = _interstitialUnitID;
		}

		/// <summary>
		/// A banner already loaded is only shown or hidden; otherwise a new one is requested.
		/// </summary>
		public void RequestBanner(eTYPE _type, bool _isShow)
		{
			int idx = (int)_type;
			mIsShowBanners[idx] = _isShow;
			if (mBanners[idx] != null)
			{
				if (_isShow) mBanners[idx].Show();
				else mBanners[idx].Hide();
				return;
			}

			BannerView banner = (_type == eTYPE.Banner)
				? new BannerView(mBannerUnitIDs[idx], AdSize.Banner, AdPosition.Bottom)
				: new BannerView(mBannerUnitIDs[idx], AdSize.MediumRectangle, AdPosition.Center);
			mBanners[idx] = banner;
			banner.OnAdLoaded += (_sender, _args) =>
			{
				if (mIsShowBanners[idx]) banner.Show();
				else banner.Hide();
			};
			banner.OnAdFailedToLoad += (_sender, _args) =>
			{
				// A failed banner is dropped so the next request tries again.
				banner.Destroy();
				mBanners[idx] = null;
			};
			banner.LoadAd(new AdRequest.Builder().Build());
		}

		public void HideBanner(eTYPE _type)
		{
			int idx = (int)_type;
			mIsShowBanners[idx] = false;
			if (mBanners[idx] != null) mBanners[idx].Hide();
		}

		public void DestroyBanner(eTYPE _type)
		{
			int idx = (int)_type;
			mIsShowBanners[idx] = false;
			if (mBanners[idx] != null) mBanners[idx].Destroy();
			mBanners[idx] = null;
		}

		public void RequestInterstitial(Action<bool> _onLoaded)
		{
			DestroyInterstitial();
			mInterstitial = new InterstitialAd(mInterstitialUnitID);
			mInterstitial.OnAdLoaded += (_sender, _args) => _onLoaded(true);
			mInterstitial.OnAdFailedToLoad += (_sender, _args) => _onLoaded(false);
			mInterstitial.OnAdClosed += (_sender, _args) => mOnInterstitialFinish();
			mInterstitial.LoadAd(new AdRequest.Builder().Build());
		}

		/// <summary>
		/// Without a loaded ad the finish callback runs at once and false is returned.
		/// </summary>
		public bool ShowInterstitial(Action _onFinish)
		{
			if (mInterstitial != null && mInterstitial.IsLoaded())
			{
				mOnInterstitialFinish = _onFinish;
				mInterstitial.Show();
				return true;
			}
			_onFinish();
			return false;
		}

		public void DestroyInterstitial()
		{
			if (mInterstitial != null) mInterstitial.Destroy();
			mInterstitial = null;
		}
	}
}
