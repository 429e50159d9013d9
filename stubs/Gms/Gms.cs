// Stand-in for the Google Play services Java binding types (Com.Google.Android.Gms...) that the
// binding fragments in src/Com name but don't hold. Plain types; nothing here calls Play services.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class GoogleApiClient
	{
	}

	public class PendingResult<R>
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
