using System;

namespace SelreVel.Core.API.TSC
{
    /// <summary>Counts and offsets bars between dates (the BaseBDC calculators play it).</summary>
    public interface IBarDateCalculator
    {
        int BarCount(DateTime startDate, DateTime endDate);
        int BarsPerDay(DayOfWeek dow);
        DateTime BarOffset(DateTime refTime, int offset);
    }
}
