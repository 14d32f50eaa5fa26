namespace AM.SelreVel.Core.API.TimeServices
{
    /// <summary>Day arithmetic of the bar widths (BarCache).</summary>
    internal static class AspenTimeUtil
    {
        internal const int MINUTES_PER_DAY = 24 * 60;
    }
}
