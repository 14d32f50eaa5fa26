using SelreVel.Core.API.TSC;

namespace SelreVel.Core.API.Price
{
    /// <summary>The price series of zero-minute bars, by series id.</summary>
    public static class PriceType
    {
        public enum ID
        {
            OPEN = TSCDescriptor.OPEN_ID,
            HIGH = TSCDescriptor.HIGH_ID,
            LOW = TSCDescriptor.LOW_ID,
            CLOSE = TSCDescriptor.LAST_ID,
            AVGPRICE = TSCDescriptor.AVG_ID,
            // No built-in series descriptor carries these; they take ids just below the custom ids.
            PE = 1990,
            FH,
            AH,
            FA,
            AB,
            BA,
            BB
        }
    }
}
