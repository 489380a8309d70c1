/*
 * Gender values with fixed numbers, where Unknown is zero and therefore the default.
 */
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum to represent the gender values defined by the Google Mobile Ads SDK.
    /// </summary>

    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
