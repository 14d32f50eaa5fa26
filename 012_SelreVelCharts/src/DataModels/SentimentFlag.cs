/*
 * Four sentiment states, with Undefined as the default zero value.
 */
namespace SelreVel.Charts.DataModels
{
  public enum SentimentFlag
  {
    Undefined,
    Bearish,
    Neutral,
    Bullish
  }
}
