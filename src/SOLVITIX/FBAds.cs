/*
 * Loads and shows one Audience Network interstitial at a time. IsLoaded and two stored callbacks
 * connect the SDK's load, fail and close events to the caller. A failure or a close disposes the
 * ad, so each show needs a fresh LoadInterstitial.
 */
namespace SOLVITIX
{
    using System;
    using UnityEngine;

    public class FBAds : Singleton<FBAds>
    {
        private AudienceNetwork.InterstitialAd mInterstitialAd = null;

        private Action mOnInterstitialFinish = null;
        private Action<bool> mOnInterstitialLoad = null;

        public bool IsLoaded { get; private set; }

        public void LoadInterstitial(string _adUnitID, Action<bool> _onLoaded)
        {
            // The old ad is freed first, so a show call cannot use it while the new one loads.
            DestroyInterstitial();
            mOnInterstitialLoad = _onLoaded;
            mInterstitialAd = new AudienceNetwork.InterstitialAd(_adUnitID);
            mInterstitialAd.Register(gameObject);
            mInterstitialAd.InterstitialAdDidLoad = () =>
            {
                IsLoaded = true;
                if (mOnInterstitialLoad != null) mOnInterstitialLoad(true);
                mOnInterstitialLoad = null;
            };
            mInterstitialAd.InterstitialAdDidFailWithError = (string error) =>
            {
                IsLoaded = false;
                // A failed load disposes the ad before reporting false.
                DestroyInterstitial();
                if (mOnInterstitialLoad != null) mOnInterstitialLoad(false);
                mOnInterstitialLoad = null;
            };
            mInterstitialAd.InterstitialAdDidClose = () =>
            {
                IsLoaded = false;
                // Closing disposes the ad and clears IsLoaded before the finish callback runs.
                DestroyInterstitial();
                if (mOnInterstitialFinish != null) mOnInterstitialFinish();
                mOnInterstitialFinish = null;
            };
            mInterstitialAd.LoadAd();
        }
        public bool ShowInterstitial(Action _onFinish)
        {
            if (IsLoaded)
            {
                mOnInterstitialFinish = _onFinish;
                // IsLoaded is cleared before Show, so a second ShowInterstitial call during
                // display takes the else branch and finishes at once.
                IsLoaded = false;
                mInterstitialAd.Show();
                return true;
            }
            else
            {
                // With nothing loaded, the callback runs synchronously and the false return tells
                // the caller that no ad is on screen.
                if (_onFinish != null) _onFinish();
                mOnInterstitialFinish = null;
                return false;
            }
        }
        /// <summary>
        /// Works with no ad loaded: the null check skips Dispose, and the flag and field are
        /// cleared either way.
        /// </summary>
        public void DestroyInterstitial()
        {
            IsLoaded = false;
            if (mInterstitialAd != null) mInterstitialAd.Dispose();
            mInterstitialAd = null;
            GC.Collect();
        }
    }
}
