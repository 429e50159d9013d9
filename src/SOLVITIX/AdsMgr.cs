/*
 * Passes ad requests to per-network managers for banners, interstitials and rewarded videos, and
 * keeps in static fields which interstitial network last reported a load. Init resets that state
 * and, outside the Unity editor, starts the Google, Vungle, AdColony and AppLovin managers. The
 * private coroutines wait for the end of a frame, pick a network by enum value and hand it a
 * completion lambda. For interstitials that lambda ends in OnRequestResultInterstitialAd or
 * WaitForFinishInterstitialAd; for rewarded video it ends in WaitForFinishRewardVideo. Background
 * music is paused when a show call returns true, and the rewarded-video finish steps resume it.
 */
namespace SOLVITIX
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class AdsMgr : Singleton<AdsMgr>
    {
        /// <summary>
        /// Only banner maps to the Google Banner size; any other value, including none and max, is
        /// treated as MediumRectangle by the request, hide and destroy methods.
        /// </summary>
        public enum eBANNER_TYPE : byte
        {
            none = 0,
            banner = 1,
            middle = 2,
            max = 3,
        }
        /// <summary>
        /// In WaitForRequestInterstitial a none or max value matches no branch, so nothing is
        /// requested; in WaitForShowInterstitial both fall to the branch that finishes at once.
        /// </summary>
        public enum eINTERSTITIAL_TYPE : byte
        {
            none = 0,
            vungle = 1,
            admob = 2,
            applovin = 3,
            fban = 4,
            max = 5,
        }

        /// <summary>
        /// Names the network whose interstitial reported a load. It is written only through
        /// OnRequestResultInterstitialAd and read by WaitForShowInterstitial to choose the show
        /// call.
        /// </summary>
        static private eINTERSTITIAL_TYPE mInterstitialType = eINTERSTITIAL_TYPE.none;
        static private int mInterstitialCount = 0;
        /// <summary>
        /// While true, WaitForShowInterstitial polls every 0.1 seconds of real time before showing
        /// anything; OnRequestResultInterstitialAd clears it.
        /// </summary>
        static private bool mIsRequestInterstitialAd = false;
        static private bool mIsLoadedInterstitialAd = false;
        static public bool IsLoadedInterstitialAd
        {
            get
            {
                return false;
            }
            private set
            {
                mIsLoadedInterstitialAd = value;
            }
        }
        public enum eVIDEO_TYPE : byte
        {
            none = 0,
            vungle = 1,
            applovin = 2,
            adcolony = 3,
            max = 4,
        }
        static private int mVideoCount = 0;

        public bool IsEnableVideoAds
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The static state is reset before any SDK manager starts, so a second call begins again
        /// from no loaded interstitial. In the editor no network manager is initialised.
        /// </summary>
        public void Init()
        {
            mInterstitialType = eINTERSTITIAL_TYPE.none;
            mInterstitialCount = 0;
            mIsRequestInterstitialAd = false;
            IsLoadedInterstitialAd = false;
            mVideoCount = 0;

            if (!Application.isEditor)
            {
                Singleton<GoogleAdsMgr>.Instance.Init("YOUR_ADMOB_APP_ID", "YOUR_ADMOB_AD_UNIT_ID_1", "YOUR_ADMOB_AD_UNIT_ID_2", "YOUR_ADMOB_AD_UNIT_ID_3");
                Singleton<VungleMgr>.Instance.Init("YOUR_VUNGLE_APP_ID", new string[] { "YOUR_VUNGLE_INTERSTITIAL_PLACEMENT_ID", "YOUR_VUNGLE_REWARDED_PLACEMENT_ID" });
                Singleton<AdcolonyMgr>.Instance.Init("YOUR_ADCOLONY_APP_ID", new string[] { "YOUR_ADCOLONY_ZONE_ID" });
                Singleton<ApplovinMgr>.Instance.Init("YOUR_APPLOVIN_SDK_KEY");
            }
        }

        public void RequestBanner(eBANNER_TYPE _type, bool _isShow, float _delay = 0f)
        {
        }
        /// <summary>
        /// The optional delay uses real time, so it still runs out when Time.timeScale is 0; a
        /// delay of 0 or less skips it and only the end-of-frame wait remains.
        /// </summary>
        private IEnumerator WaitForRequestBanner(eBANNER_TYPE _type, bool _isShow, float _delay)
        {
            if (_delay > 0f)
            {
                yield return new WaitForSecondsRealtime(_delay);
            }
            yield return new WaitForEndOfFrame();

            if (_type == eBANNER_TYPE.banner)
            {
                Singleton<GoogleAdsMgr>.Instance.RequestBanner(GoogleAdsMgr.eTYPE.Banner, _isShow);
            }
            else
            {
                Singleton<GoogleAdsMgr>.Instance.RequestBanner(GoogleAdsMgr.eTYPE.MediumRectangle, _isShow);
            }
        }

        public void HideBanner(eBANNER_TYPE _type)
        {
            if (_type == eBANNER_TYPE.banner)
            {
                Singleton<GoogleAdsMgr>.Instance.HideBanner(GoogleAdsMgr.eTYPE.Banner);
            }
            else
            {
                Singleton<GoogleAdsMgr>.Instance.HideBanner(GoogleAdsMgr.eTYPE.MediumRectangle);
            }
        }

        public void DestroyBanner(eBANNER_TYPE _type)
        {
            if (_type == eBANNER_TYPE.banner)
            {
                Singleton<GoogleAdsMgr>.Instance.DestroyBanner(GoogleAdsMgr.eTYPE.Banner);
            }
            else
            {
                Singleton<GoogleAdsMgr>.Instance.DestroyBanner(GoogleAdsMgr.eTYPE.MediumRectangle);
            }
        }

        public void RequestInterstitial()
        {
            OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
        }
        /// <summary>
        /// The load is started only after the end of the frame. Each success callback stores its
        /// own network, and each failure stores none, so the result always passes through
        /// OnRequestResultInterstitialAd.
        /// </summary>
        private IEnumerator WaitForRequestInterstitial(eINTERSTITIAL_TYPE _type)
        {
            yield return new WaitForEndOfFrame();

            if (_type == eINTERSTITIAL_TYPE.admob)
            {
                Singleton<GoogleAdsMgr>.Instance.RequestInterstitial((bool _success) =>
                {
                    if (_success) OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.admob);
                    else OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
                });
            }
            else if (_type == eINTERSTITIAL_TYPE.applovin)
            {
                Singleton<ApplovinMgr>.Instance.RequestInterstitial((bool _success) =>
                {
                    if (_success) OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.applovin);
                    else OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
                });
            }
            else if (_type == eINTERSTITIAL_TYPE.vungle)
            {
                // When VungleMgr reports it cannot be used, none is recorded at once instead of
                // waiting for a callback.
                if (VungleMgr.IsUseable)
                {
                    Singleton<VungleMgr>.Instance.RequestInterstitial("YOUR_VUNGLE_INTERSTITIAL_PLACEMENT_ID", (bool _success) =>
                    {
                        if (_success) OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.vungle);
                        else OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
                    });
                }
                else
                {
                    OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
                }
            }
            else if (_type == eINTERSTITIAL_TYPE.fban)
            {
                Singleton<FBAds>.Instance.LoadInterstitial("YOUR_FB_INTERSTITIAL_PLACEMENT_ID", (bool _success) =>
                {
                    if (_success) OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.fban);
                    else OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
                });
            }
        }
        /// <summary>
        /// This is the single place that records a load result. It stores the network, ends the
        /// pending-request wait and sets the loaded flag for any value except none.
        /// </summary>
        private void OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE _type)
        {
            mInterstitialType = _type;
            mIsRequestInterstitialAd = false;
            IsLoadedInterstitialAd = _type != eINTERSTITIAL_TYPE.none;
        }

        public void ShowInterstitial(Action _onFinish)
        {
            if (_onFinish != null) _onFinish();
        }
        /// <summary>
        /// Waits while a request is pending, clears the loaded flag, then calls the show method of
        /// the stored network. Each network's finish lambda starts WaitForFinishInterstitialAd.
        /// </summary>
        private IEnumerator WaitForShowInterstitial(Action _onFinish)
        {
            yield return new WaitForEndOfFrame();
            while (mIsRequestInterstitialAd)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }
            IsLoadedInterstitialAd = false;

            if (mInterstitialType == eINTERSTITIAL_TYPE.vungle)
            {
                bool showing = Singleton<VungleMgr>.Instance.ShowInterstitial(() =>
                {
                    StartCoroutine(WaitForFinishInterstitialAd(_onFinish));
                });
                // Background music is paused only when the show call returns true.
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else if (mInterstitialType == eINTERSTITIAL_TYPE.admob)
            {
                bool showing = Singleton<GoogleAdsMgr>.Instance.ShowInterstitial(() =>
                {
                    StartCoroutine(WaitForFinishInterstitialAd(_onFinish));
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else if (mInterstitialType == eINTERSTITIAL_TYPE.applovin)
            {
                bool showing = Singleton<ApplovinMgr>.Instance.ShowInterstitial(() =>
                {
                    StartCoroutine(WaitForFinishInterstitialAd(_onFinish));
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else if (mInterstitialType == eINTERSTITIAL_TYPE.fban)
            {
                bool showing = Singleton<FBAds>.Instance.ShowInterstitial(() =>
                {
                    StartCoroutine(WaitForFinishInterstitialAd(_onFinish));
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else
            {
                // With no network stored, the finish steps run directly, so _onFinish is still
                // called.
                StartCoroutine(WaitForFinishInterstitialAd(_onFinish));
            }
        }
        /// <summary>
        /// Frees the Google and Audience Network interstitials, records none, collects garbage and
        /// calls RequestInterstitial, all before waiting a frame. The caller's _onFinish therefore
        /// runs after the next request has already been started.
        /// </summary>
        private IEnumerator WaitForFinishInterstitialAd(Action _onFinish)
        {
            Singleton<GoogleAdsMgr>.Instance.DestroyInterstitial();
            Singleton<FBAds>.Instance.DestroyInterstitial();
            OnRequestResultInterstitialAd(eINTERSTITIAL_TYPE.none);
            GC.Collect();
            RequestInterstitial();
            yield return new WaitForEndOfFrame();

            if (_onFinish != null) _onFinish();
        }

        public void ShowRewardVideo(Action<bool> _onFinish)
        {
            if (_onFinish != null) _onFinish(false);
        }
        /// <summary>
        /// Each branch pauses music when its show call returns true and routes the network's reward
        /// flag to _onFinish. An unusable Vungle or AdColony, or a none or max value, reports false
        /// immediately.
        /// </summary>
        private IEnumerator ShowRewardVideo(eVIDEO_TYPE _type, Action<bool> _onFinish)
        {
            yield return new WaitForEndOfFrame();

            if (_type == eVIDEO_TYPE.vungle && VungleMgr.IsUseable)
            {
                bool showing = Singleton<VungleMgr>.Instance.PlayAd("YOUR_VUNGLE_REWARDED_PLACEMENT_ID", (bool _b) =>
                {
                    StartCoroutine(WaitForFinishRewardVideo(_b, _onFinish));
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else if (_type == eVIDEO_TYPE.applovin)
            {
                bool showing = Singleton<ApplovinMgr>.Instance.PlayAd((bool _b) =>
                {
                    StartCoroutine(WaitForFinishRewardVideo(_b, _onFinish));
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else if (_type == eVIDEO_TYPE.adcolony && AdcolonyMgr.IsUseable)
            {
                // The AdColony callback finishes inline instead of through
                // WaitForFinishRewardVideo, so here _onFinish runs before the music resumes and
                // without the frame wait.
                bool showing = Singleton<AdcolonyMgr>.Instance.RequestAd("YOUR_ADCOLONY_ZONE_ID", (bool _b) =>
                {
                    GC.Collect();
                    if (_onFinish != null) _onFinish(_b);
                    SndMgr.ResumeBgm(SndMgr.CURR_BGM);
                });
                if (showing) SndMgr.PauseBgm(SndMgr.CURR_BGM);
            }
            else
            {
                if (_onFinish != null) _onFinish(false);
            }
        }
        /// <summary>
        /// Collects garbage and waits one frame before resuming music, then passes the network's
        /// reward flag _b on to _onFinish.
        /// </summary>
        private IEnumerator WaitForFinishRewardVideo(bool _b, Action<bool> _onFinish)
        {
            GC.Collect();
            yield return new WaitForEndOfFrame();
            SndMgr.ResumeBgm(SndMgr.CURR_BGM);

            if (_onFinish != null) _onFinish(_b);
        }
    }
}
