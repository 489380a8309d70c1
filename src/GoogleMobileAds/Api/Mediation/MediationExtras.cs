/*
 * Base for ad-network mediation settings: each subclass names its Android and iOS builder classes,
 * and the constructor starts Extras as an empty string map for subclasses to fill.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation {
    public abstract class MediationExtras {
        public Dictionary<string, string> Extras { get; protected set; }
        public abstract string AndroidMediationExtraBuilderClassName { get; }
        public abstract string IOSMediationExtraBuilderClassName { get; }

        public MediationExtras() {
            Extras = new Dictionary<string, string>();
        }
    }
}
