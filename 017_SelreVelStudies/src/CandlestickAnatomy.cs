using System.Xml.Serialization;
using Color=SelreVel.Windows.Media.ThemeColor;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    /// <summary>
	/// Defines the bullish &amp; bearish candle stick chart pricing structure
    /// </summary>
    public static class CandlestickAnatomy
    {
        /// <summary>
        /// Identifies the candle stick chart has black body 
        /// thus is bullish
        /// </summary>
        public static bool IsBlackBody(double open, double close)
        {
            bool result = false;

            // The real body length is open minus close, so this is true when close is above open.
            // Example: open 10, close 12 gives -2, which is true.
            if (GetRealBodyLength(open, close) < 0)
            {
                result = true;
            }

            return result;
        }


        /// <summary>
        /// Returns the candle stick chart body length
        /// </summary>
        public static double GetBodyLength(double high, double low)
        {
            // High minus low, which is the full range including the wicks.
            return high - low;
        }


        /// <summary>
        /// Returns the candle stick chart real body length
        /// </summary>
        public static double GetRealBodyLength(double open, double close)
        {
            // Positive when close is below open, and zero for a doji, which makes neither body
            // check true.
            return open - close;
        }


        /// <summary>
        /// Identifies the candle stick chart has white body 
        /// thus is bearish
        /// </summary>
        public static bool IsWhiteBody(double open, double close)
        {
            bool result = false;

            // True when open is above close, for example open 12, close 10 gives 2.
            if (GetRealBodyLength(open, close) > 0)
            {
                result = true;
            }

            return result;
        }
    }
}
