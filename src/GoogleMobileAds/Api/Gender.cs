namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Possible genders for an ad request.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, so an unassigned Gender field or default(Gender) reads as Unknown.
        /// </summary>
        Unknown = 0,
        Male    = 1,
        Female  = 2
    };
}
