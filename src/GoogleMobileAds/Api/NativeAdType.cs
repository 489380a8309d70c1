/*
 * Lists native ad formats; CustomTemplate is the only member and so the default.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum describing which format you want the native ad to be in.
    /// </summary>
    public enum NativeAdType
    {
       CustomTemplate
    }
}
