namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Adapter test status. Returned by IAdapterStatus.GetInitializationState method
    /// in initialization status callback.
    /// </summary>
    public enum AdapterState
    {
        /// <summary>
        /// Test has been started, but hasn't completed yet.
        /// </summary>
        NotReady = 0,

        /// <summary>
        /// Test has completed.
        /// </summary>
        Ready = 1
    }
}
