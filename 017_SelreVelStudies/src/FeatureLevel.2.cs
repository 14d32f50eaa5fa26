/*
 * Two tiers of feature availability, with Basic as the default value.
 */
namespace SelreVel.Studies
{
    public enum FeatureLevel
    {
        Basic,
        Advanced,
    }
}
