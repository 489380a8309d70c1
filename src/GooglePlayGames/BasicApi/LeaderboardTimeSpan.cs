/*
 * Lists leaderboard time spans numbered 1 to 3, so a zero value names no member.
 */
namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible timespans for leaderboards. This should match the Leaderboard.TimeSpan
    /// constants in the Play Games SDK.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }
}
