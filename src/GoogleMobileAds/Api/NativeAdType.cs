namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The enum to specify the available native ad types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// This is the only member, so default(NativeAdType) is always CustomTemplate.
        /// </summary>
        CustomTemplate = 0,
    }
}
