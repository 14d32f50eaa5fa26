/*
 * Four seasonal period lengths, from Daily (zero) up to Yearly.
 */
namespace SelreVel.Charts
{
  public enum SeasonalType 
  {
    Daily,
    Weekly,
    Monthly,
    Yearly
  }
}
