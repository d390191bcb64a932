// Stand-in for the Google Play services types that src/GooglePlayGames and src/Com name: they only
// need to compile, as nothing calls them.
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes { }
	public class PlayerStats { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}

namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
	public class GoogleApiClient { }
	public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject { }
}
