using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{

    /// <summary>
    /// Delegate for invitation received events. Call
    /// <see cref="IRealTimeMultiplayerClient.AcceptFromInbox"/> to accept the invitation, or
    /// <see cref="IRealTimeMultiplayerClient.AcceptInvitation"/> to accept the invitation via an id.
    /// </summary>
    /// <param name="invitation">The invitation received.</param>
    /// <param name="shouldAutoAccept">If set to <c>true</c>, the invitation was received as a
    /// result of auto-matching (e.g. another player was trying to auto-match with you, and you
    /// were selected). Your game should immediately accept this invitation, because either a
    /// room has been automatically created for you, or the other player is actively waiting
    /// for you to join the room you two are going to be in. If set to <c>false</c>,
    /// then this invitation was received because another player specifically invited you
    /// to play.</param>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
