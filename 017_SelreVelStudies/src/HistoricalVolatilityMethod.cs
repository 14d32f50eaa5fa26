/*
 * Chooses between percent-change and natural-log price changes for historical volatility.
 */
namespace SelreVel.Studies
{
    public enum HistoricalVolatilityMethod
    {
        PercentChange,
        NaturalLog,
    }
}
