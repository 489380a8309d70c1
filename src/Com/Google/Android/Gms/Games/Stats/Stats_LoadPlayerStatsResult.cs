/*
 * Load result that extends Result, so callers can check getStatus before reading the PlayerStats
 * it carries.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    /// <a href=" https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats ">https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats</a>
    public interface Stats_LoadPlayerStatsResult : Result
    {
        PlayerStats getPlayerStats();
    }
}
