namespace GooglePlayGames.BasicApi.Multiplayer
{

    /// <summary>
    /// Delegate for match events, that is, events related to turn-based matches.
    /// Call <see cref="ITurnBasedMultiplayerClient.AcceptFromInbox"/> to accept the match
    /// invitation, or <see cref="ITurnBasedMultiplayerClient.AcceptInvitation"/> to accept the
    /// invitation via an id.
    /// </summary>
    /// <param name="match">The match event received.</param>
    /// <param name="shouldAutoLaunch">If true, the game should auto-launch this match without
    /// waiting for the user to accept it (this can happen, for example, if the user tapped on a
    /// push notification about it). If false, we are being notified about a match, but the
    /// user has not signalled an intent to play the match yet.</param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
