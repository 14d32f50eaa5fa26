/*
 * Whether traded volume counts as accumulation or distribution.
 */
namespace SelreVel.Studies
{
    public enum TradeVolumeDirection
    {
        Accumulate,
        Distribute
    }
}
