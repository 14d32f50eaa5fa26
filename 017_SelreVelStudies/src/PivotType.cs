/*
 * Choice of the session or time basis used to compute pivots.
 */
namespace SelreVel.Studies
{
    public enum PivotType
    {
        Exchange,
        Midnight,
        Gmt,
        TradeDay,
        NoSunday,
        Settle,
    }
}
