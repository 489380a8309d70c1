namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>Message listener.</summary>
    public interface IMessageListener
    {
        /// <summary>
        /// Called when a message has been received from a remote endpoint.
        /// </summary>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// <summary>
        /// Called when the remote endpoint has disconnected from this endpoint.
        /// </summary>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
