/*
 * Wraps the AppLovin plugin. The load and show calls store a callback, and
 * onAppLovinEventReceived, which receives the plugin's event strings, runs and clears the matching
 * one. Rewarded video is loaded in PlayAd, shown by a coroutine once ready, and reported as
 * successful unless the user closed it early.
 */
namespace SOLVITIX
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class ApplovinMgr : Singleton<ApplovinMgr>
    {
        private Action<bool> mOnInterstitialLoaded = null;
        private Action mOnInterstitialFinish = null;
        private Action<bool> mOnRewardVideoFinish = null;
        /// <summary>
        /// Set by a USERCLOSEDEARLY event and reset by each PlayAd. HIDDENREWARDED reports the
        /// inverse of this flag as the reward result.
        /// </summary>
        private bool IsUserCancel = false;

        public void Init(string _sdkKey)
        {
            AppLovin.InitializeSdk();
            // The GameObject's name is handed to the plugin as the listener for its events.
            AppLovin.SetUnityAdListener(name);
        }

        /// <summary>
        /// Only one load callback is kept, so a second request made before a result replaces the
        /// first.
        /// </summary>
        public void RequestInterstitial(Action<bool> _onLoaded)
        {
            mOnInterstitialLoaded = _onLoaded;
            AppLovin.PreloadInterstitial(null);
        }
        /// <summary>
        /// A false return means _onFinish has already been called synchronously.
        /// </summary>
        public bool ShowInterstitial(Action _onFinish)
        {
            if (AppLovin.HasPreloadedInterstitial(null))
            {
                mOnInterstitialFinish = _onFinish;
                AppLovin.ShowInterstitial();
                return true;
            }
            else
            {
                if (_onFinish != null) _onFinish();
                mOnInterstitialFinish = null;
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as loading starts. The reward result arrives later through the
        /// LOADEDREWARDED, LOADREWARDEDFAILED and HIDDENREWARDED events.
        /// </summary>
        public bool PlayAd(Action<bool> _onFinish)
        {
            IsUserCancel = false;
            mOnRewardVideoFinish = _onFinish;
            AppLovin.LoadRewardedInterstitial(null);
            return true;
        }
        /// <summary>
        /// Polls once per frame until the plugin reports the rewarded ad ready, then shows it.
        /// </summary>
        private IEnumerator WaitForShowRewardedInterstitial()
        {
            while (!AppLovin.IsIncentInterstitialReady(null)) yield return null;
            AppLovin.ShowRewardedInterstitial();
        }

        /// <summary>
        /// Each callback is cleared after use, so a repeated event does not run it twice.
        /// LOADINTERFAILED is matched exactly and the other events by substring.
        /// </summary>
        public void onAppLovinEventReceived(string _ev)
        {
            if (_ev.Contains("DISPLAYEDINTER"))
            {
            }
            else if (_ev.Contains("HIDDENINTER"))
            {
                if (mOnInterstitialFinish != null) mOnInterstitialFinish();
                mOnInterstitialFinish = null;
            }
            else if (_ev.Contains("LOADEDINTER"))
            {
                if (mOnInterstitialLoaded != null) mOnInterstitialLoaded(true);
                mOnInterstitialLoaded = null;
            }
            else if (string.Equals(_ev, "LOADINTERFAILED"))
            {
                if (mOnInterstitialLoaded != null) mOnInterstitialLoaded(false);
                mOnInterstitialLoaded = null;
            }
            else if (_ev.Contains("LOADEDREWARDED"))
            {
                StartCoroutine(WaitForShowRewardedInterstitial());
            }
            else if (_ev.Contains("LOADREWARDEDFAILED"))
            {
                if (mOnRewardVideoFinish != null) mOnRewardVideoFinish(false);
                mOnRewardVideoFinish = null;
            }
            else if (_ev.Contains("USERCLOSEDEARLY"))
            {
                IsUserCancel = true;
            }
            else if (_ev.Contains("HIDDENREWARDED"))
            {
                if (mOnRewardVideoFinish != null) mOnRewardVideoFinish(!IsUserCancel);
                mOnRewardVideoFinish = null;
            }
        }
    }
}
