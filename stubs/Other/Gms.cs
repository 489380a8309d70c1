// Plain stand-ins for the Play Games plugin's Android GMS wrapper types (Com.Google.Android.Gms.*)
// that src's partial copy names but does not hold.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats { }
    public class Stats_LoadPlayerStatsResultObject { }
}
