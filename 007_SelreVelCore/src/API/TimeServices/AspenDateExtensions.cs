using System;

namespace SelreVel.Core.API.TimeServices
{
    /// <summary>AspenDate's minute and tick helpers, called on a DateTime.</summary>
    internal static class AspenDateExtensions
    {
        internal static DateTime TruncateToMinute(this DateTime dt)
        {
            return AspenDate.TruncateToMinute(dt);
        }

        internal static long TicksSinceMinute(this DateTime dt)
        {
            return AspenDate.TicksSinceMinute(dt);
        }

        internal static DateTime SetTickCount(this DateTime dt, int tickCount)
        {
            return AspenDate.SetTickCount(dt, tickCount);
        }

        internal static DateTime SetTickCount(this DateTime dt, long tickCount)
        {
            return AspenDate.SetTickCount(dt, tickCount);
        }

        internal static int getWeekDaysSince1900NoTZ(this DateTime time)
        {
            return AspenDate.getWeekDaysSince1900NoTZ(time);
        }
    }
}
