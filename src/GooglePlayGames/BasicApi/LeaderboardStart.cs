namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible start options for leaderboards.
    /// </summary>
    public enum LeaderboardStart
    {
        ///
        /// The start position in the leaderboard is the top scores.
        ///
        TopScores = 1,

        ///
        /// The start position in the leaderboard is based on the player's rank.
        ///
        PlayerCentered = 2,
    }
}
