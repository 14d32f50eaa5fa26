namespace SelreVel.Core.BaseCache.Instruments
{
    /// <summary>Day constants of the session arithmetic in BaseInst (minutes since midnight).</summary>
    internal static class values
    {
        internal const int MIN_PER_DAY = 24 * 60;
    }
}
