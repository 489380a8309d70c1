/*
 * Declares the Stats interface, whose loadPlayerStats takes a GoogleApiClient and a flag and
 * returns a pending result holding the load outcome object.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    /// <a href=" https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats ">https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats</a>
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}
