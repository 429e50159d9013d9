using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Represents the client for an AdLoader during ad loading.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Raised when an ad fails to load.
        /// </summary>
        event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Raised when a custom native template ad has loaded.
        /// </summary>
        event EventHandler<GoogleMobileAds.Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Calls out to load a native custom template ad.
        /// </summary>
        /// <param name="request">GADU ad request.</param>
        void LoadAd(GoogleMobileAds.Api.AdRequest request);
    }
}
