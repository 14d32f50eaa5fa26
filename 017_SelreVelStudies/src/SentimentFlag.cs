/*
 * Market sentiment, with Undefined as the default before a value is assigned.
 */
namespace SelreVel.Studies
{
    public enum SentimentFlag
    {
        Undefined,
        Bearish,
        Neutral,
        Bullish,
    }
}
