// Plain stand-ins for the Google Mobile Ads plugin types (GoogleMobileAds.Api) that src's partial
// copy names but does not hold.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}
