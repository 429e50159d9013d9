/*
 * Enumerations for AdColony ad settings: screen orientation, in-app purchase engagement, zone
 * type, and user metadata for gender, marital status and education level.
 */
namespace AdColony{
	public enum AdOrientationType{
		AdColonyOrientationPortrait,
		AdColonyOrientationLandscape,
		AdColonyOrientationAll,
	}
	public enum AdsIAPEngagementType{
		AdColonyIAPEngagementEndCard,
		AdColonyIAPEngagementOverlay
	}
    public enum AdZoneType
    {
        AdColonyZoneTypeInterstitial,
        AdColonyZoneTypeBanner,
        AdColonyZoneTypeNative
    }
    public enum AdMetadataGenderType
    {
        Unknown,
        Male,
        Female,
    }
    public enum AdMetadataMaritalStatusType
    {
        Unknown,
        Single,
        Married,
    }
    /// <summary>
    /// No member has an explicit value, so each member's number is its position counting from 0,
    /// and inserting or reordering members changes those numbers.
    /// </summary>
    public enum AdMetadataEducationLevelType
	{
        Unknown,
        GradeSchool,
        SomeHighSchool,
        HighSchool,
        SomeCollege,
        AssociateDegree,
        BachelorDegree,
        GraduateDegree,
    }
}
