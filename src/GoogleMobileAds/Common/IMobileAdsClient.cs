namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Represents the client that talks to the MobileAds component.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initializes the Google mobile ads plugin.
        /// </summary>
        /// <param name="appId">App identifier.</param>
        void Initialize(string appId);

        /// <summary>
        /// Sets the application volume to be a value between 0.0 (silent) and
        /// 1.0 (full volume).
        /// </summary>
        /// <param name="volume">The application volume level.</param>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets the application as muted.
        /// </summary>
        /// <param name="muted">
        /// If set to <c>true</c> application is muted.
        /// </param>
        void SetApplicationMuted(bool muted);
    }
}
