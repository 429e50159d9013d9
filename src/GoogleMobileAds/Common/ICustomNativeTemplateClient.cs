using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Represents the client that performs actions on the native custom
    /// template ad.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Returns the native custom ad's templateId.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Returns the native custom ad's image as a byte array.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets the available asset names of assets with a string value or
        /// an image.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Returns the native custom ad's string asset value by key.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Clicks the native custom asset with asset name.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records the impression manually.
        /// </summary>
        void RecordImpression();
    }
}
