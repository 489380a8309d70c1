namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>Discovery listener.</summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Called when an endpoint becomes discoverable. It may also be invoked repeatedly during a
        /// discovery session if an endpoint begins advertising after it has already been discovered.
        /// </summary>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Called when previously discovered endpoint atopped advertising and is no longer
        /// connectable.
        /// </summary>
        void OnEndpointLost(string lostEndpointId);
    }
}
