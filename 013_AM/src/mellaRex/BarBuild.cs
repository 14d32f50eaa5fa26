using System;
using System.Collections.Generic;

namespace mellaRex
{
    /// <summary>Bar widths the native bar builder makes from smaller bars or ticks.</summary>
    public class INumTypeOfTimeSeries
    {
        public enum BarWidth
        {
            Tick,
            OneMinute,
            IntraDay,
            Daily,
            Weekly,
            Monthly,
            Quarter,
            Year
        }
    }

    /// <summary>Bits of GetBarsResponse.Flag as the server and the page read them.</summary>
    public enum EMessageRespFlag
    {
        FirstResponse = 1,
        DataAvailabilityIssue = 2,
        RespondCompleted = 4,
        Barback = 8
    }

    /// <summary>
    /// What chkFirstAndLastResp hands the page in GetBarsResponse.Flag: the EMessageRespFlag bits
    /// of the answer (first answer, data issue, no more bars back).
    /// </summary>
    public enum EMessageRespErr
    {
        NoError = 0,
        FoundFirstBarData = EMessageRespFlag.FirstResponse,
        FoundFirstBarDataAndDataAvailabilityIssue = EMessageRespFlag.FirstResponse | EMessageRespFlag.DataAvailabilityIssue,
        GetToUseLimitDataErr = EMessageRespFlag.RespondCompleted,
        Barback_1 = EMessageRespFlag.Barback,
        Barback_2 = EMessageRespFlag.FirstResponse | EMessageRespFlag.Barback,
        BarBackIncompleteError = EMessageRespFlag.DataAvailabilityIssue | EMessageRespFlag.Barback
    }

    /// <summary>
    /// Builds one bar per time range from the bars (or ticks) whose time lies in it: open and time
    /// of the first, close of the last, the highest high and lowest low, summed volume and the last
    /// open interest. Series and ranges run oldest first.
    /// </summary>
    public static class BarBuild
    {
        /// <summary>Start and end of the range both count (ranges end on their last minute or day).</summary>
        public static bool IsTimeInRange(DateTime dt, TimeRange range)
        {
            return dt >= range.StartTime && dt <= range.EndTime;
        }

        /// <summary>
        /// With isFinal false, the range of the oldest entry is left out when that entry lies after
        /// the range start: older data may still complete it (the caller keeps it as a fragment).
        /// </summary>
        public static List<TimeSeries> Build(List<TimeSeries> lstOfTimeSeries, List<TimeRange> lstOfTimeRange, bool isFinal)
        {
            List<TimeSeries> bars = new List<TimeSeries>();
            foreach (TimeRange range in lstOfTimeRange)
            {
                range.BarState = new BarState();
                foreach (TimeSeries ts in lstOfTimeSeries)
                {
                    if (!IsTimeInRange(ts.dt, range))
                        continue;
                    BarState state = range.BarState;
                    if (state.FirstBar == null)
                    {
                        if (!isFinal && ts == lstOfTimeSeries[0] && ts.dt > range.StartTime)
                            break;
                        state.FirstBar = ts;
                        state.High = ts.High;
                        state.Low = ts.Low;
                    }
                    state.LastBar = ts;
                    state.High = Math.Max(state.High, ts.High);
                    state.Low = Math.Min(state.Low, ts.Low);
                    state.TicksOrVol += ts.TicksOrVol;
                    state.OpenInterest = ts.OpenInterest;
                }
                if (range.BarState.FirstBar != null)
                    bars.Add(range.BuildTimeSerie());
            }
            return bars;
        }
    }
}
