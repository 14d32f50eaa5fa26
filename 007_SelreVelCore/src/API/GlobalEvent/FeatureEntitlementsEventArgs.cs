using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.GlobalEvent
{
    /// <summary>
    ///  A class handling GlobalEventManager's FeatureEntitlements event 
    /// </summary>
    public class FeatureEntitlementsEventArgs
    {
        private FeatureEntitlements featureEntitlements;

        /// <summary>
        /// Instantiate FeatureEntitlementsEventArgs
        /// </summary>
        /// <param name="featureEntitlements">FeatureEntitlements</param>
        public FeatureEntitlementsEventArgs(FeatureEntitlements featureEntitlements): base()
        {
            // Stored as given; no copy is made.
            this.featureEntitlements = featureEntitlements;
        }

        /// <summary>
        /// Gets feature entitlements for the given user
        /// </summary>
        public FeatureEntitlements FeatureEntitlements
        {
            get { return featureEntitlements; }
        }
    }
}
