/*
 * Contracts for loading custom native ads and reading their content. LoadAd takes an AdRequest,
 * and the outcome is reported later through one of the two events, so handlers should be attached
 * before the call. A loaded template lists its asset names, and each name serves as the key for
 * GetText or GetImageByteArray.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        // Event fired when an Ad fails to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Event fired when the Custom Native Ad loads successfully.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Starts an asynchronous load. Success or failure arrives only through the events above.
        /// </summary>
        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        String GetText(string key);

        /// <summary>
        /// Performs a click on the element in the native ad's view that is
        /// associated with the passed in asset name.
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        void PerformClick(String assetName);

        /// <summary>
        /// Records the native ad impression. Call this when your native ad is displayed on-screen
        /// and you're ready to start tracking how many times impressions are recorded.
        /// </summary>
        void RecordImpression();
    }
}
