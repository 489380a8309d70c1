/*
 * Lists leaderboard collections numbered from 1, so the zero default names no member.
 */
namespace GooglePlayGames.BasicApi
{
    ///
    /// Possible collections for leaderboards. This should match the Leaderboard.Collection
    /// constants in the Play Games SDK.
    ///
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2,
    }
}
