/*
 * Draws classic floor-trader pivot levels as seven stair-step lines (R3, R2, R1, pivot, S1, S2,
 * S3) over the chart. Each level comes from an earlier period's high, low and last close and is
 * held constant across the following period. In Settle mode the prior-day values come from a
 * separately watched daily time-series cache, matched to chart bars by calendar date. Every other
 * mode groups the chart's own bars into periods by a day number from PivotDay. Calculate picks the
 * path, keeps the daily cache's rules, bar window and watched instrument in step with the chart
 * cache, and disposes that cache when leaving Settle mode. On both paths the first Delay outputs
 * are NaN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Logging;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [Overlay(true)]
    [DataContract]
    public class PivotPoints : StudyMultipleTSC
    {
        /// <summary>
        /// Fields the daily cache is asked to watch for the instrument in Settle mode.
        /// </summary>
        private static TSCDescriptor[] Descriptors = {
            TSCDescriptor.HIGH,
            TSCDescriptor.LOW,
            TSCDescriptor.LAST
        };

        /// <summary>
        /// Day value PivotDay returns for Sunday bars in NoSunday mode; it never equals a
        /// DayOfYear, which runs from 1 to 366.
        /// </summary>
        private const int NoSundayPivot = -1;

        /// <summary>
        /// Cache from the last Calculate call. It supplies the prior ActualBarBacks and is where
        /// change flags are cleared; OnDataChanged notifies it, and Dispose stops watching its
        /// instrument.
        /// </summary>
        private StudyCache previousCache;

        public PivotPoints()
        {
            Parameters = new PivotParameters();

            // This order fixes the indices the line properties below read: 0 is R3, 3 is the pivot
            // and 6 is S3.
            Lines.AddRange(new[]
            {
                new StudyLine(Resources.R3, 1, ThemeColor.PivotR3, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.R2, 1, ThemeColor.PivotR2, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.R1, 1, ThemeColor.PivotR1, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.Pivot, 1, ThemeColor.Pivot, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.S1, 1, ThemeColor.PivotS1, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.S2, 1, ThemeColor.PivotS2, PlotType.Line, LineType.StairStep),
                new StudyLine(Resources.S3, 1, ThemeColor.PivotS3, PlotType.Line, LineType.StairStep)
            });
            previousCache = null;
        }

        [Browsable(false)]
        public StudyLine ResistanceLine1
        {
            get { return Lines[2]; }
        }

        [Browsable(false)]
        public StudyLine ResistanceLine2
        {
            get { return Lines[1]; }
        }

        [Browsable(false)]
        public StudyLine ResistanceLine3
        {
            get { return Lines[0]; }
        }

        [Browsable(false)]
        public StudyLine PivotLine
        {
            get { return Lines[3]; }
        }

        [Browsable(false)]
        public StudyLine SupportLine1
        {
            get { return Lines[4]; }
        }

        [Browsable(false)]
        public StudyLine SupportLine2
        {
            get { return Lines[5]; }
        }

        [Browsable(false)]
        public StudyLine SupportLine3
        {
            get { return Lines[6]; }
        }

        public override void Calculate(StudyCache cache)
        {
            var parms = (PivotParameters)Parameters;
            // Read before previousCache is replaced, so extraBarBacksChanged below compares
            // against the previous call.
            int previousBarBacks = previousCache != null ? previousCache.ActualBarBacks : 0;
            previousCache = cache;
            // Feeds PivotParameters.Delay, whose result depends on the bar width.
            parms.BarWidth = cache.BarWidth;

            #region settle

            if (parms.PivotType == PivotType.Settle)
            {
                #region cerate TSC

                // The daily cache is created on the first Settle calculation, and again after
                // leaving and re-entering Settle mode, because the else branch disposes it.
                if (FirstTSC == null)
                {
                    CreateInternalTSC(cache, BarWidthVal.DailyBarWidth);
                }

                // Clearing the flag afterwards keeps the same rules from being pushed again on the
                // next call.
                if (cache.DataRulesChanged)
                {
                    FirstTSC.TSCDataRules = cache.DataRules;
                    //cache's variable is readonly, so set previous cache's varialbe because actually they are ref to the same cache.
                    previousCache.DataRulesChanged = false;
                    if (previousCache.MasterCache != null)
                    {
                        //TSS, cache is cache.MasterCache.Parent
                        previousCache.MasterCache.DataRulesChanged = false;
                    }
                }

                bool extraBarBacksChanged = false;

                // A change in bar backs only counts when the previous call had a positive count
                // and this call has a different positive count; 0 on either side leaves nothing to
                // compare.
                if (cache.EnableTSE && previousBarBacks > 0)
                {
                    extraBarBacksChanged = cache.ActualBarBacks > 0 && cache.ActualBarBacks != previousBarBacks;
                }
                // A moved bar window, or with TSE a new bar-back count, resizes the daily cache's
                // window; a new count also re-requests the extra symbol first.
                if (cache.BarWindowChanged || (cache.EnableTSE && extraBarBacksChanged))
                {
                    if (cache.EnableTSE && extraBarBacksChanged)
                    {
                        RequetTSSExtraSymbolOnPropertyChanged(cache, cache.Instrument.Symbol, FirstTSC.BarWidth);
                    }

                    SetBarWindow(FirstTSC, cache);

                    previousCache.BarWindowChanged = false;
                    if (previousCache.MasterCache != null)
                    {
                        //TSS, cache is cache.MasterCache.Parent
                        previousCache.MasterCache.BarWindowChanged = false;
                    }
                }

                #endregion

                #region startwatch

                // On an instrument switch the old instrument is unwatched and its database cache
                // removed before the new one is watched, so the daily cache follows one instrument
                // at a time. A null chart instrument only stops the old watch.
                if (FirstInst != cache.Instrument)
                {
                    if (FirstInst != null)
                    {
                        FirstTSC.EndWatching(FirstInstUpdate.Instrument);
                        RemoveDbCache(FirstInstUpdate.Instrument.Symbol);
                    }
                    if (cache.Instrument != null)
                    {
                        FirstTSC.StartWatching(new[] { cache.Instrument }, Descriptors);

                        if (cache.EnableTSE)
                        {
                            InitialAddDBCacheExtraSymbol(cache.Instrument.Symbol);
                            RequetTSSExtraSymbolOnPropertyChanged(cache, cache.Instrument.Symbol, FirstTSC.BarWidth);
                        }
                    }
                }

                #endregion

                // Settle levels are drawn only when the update belongs to the chart's current
                // instrument and its data is ready. Otherwise all seven lines are cleared and
                // CurBar is reset to 0.
                if (FirstInstUpdate != null && FirstInstUpdate.Instrument == cache.Instrument && DataReady(FirstInstUpdate.Instrument.Symbol))
                {
                    CalculateSettlePivots(cache);
                    cache.CurBar = FirstInstUpdate.CurBar;
                }
                else
                {
                    ResistanceLine1.DataArray = null;
                    ResistanceLine2.DataArray = null;
                    PivotLine.DataArray = null;
                    SupportLine1.DataArray = null;
                    SupportLine2.DataArray = null;
                    ResistanceLine3.DataArray = null;
                    SupportLine3.DataArray = null;
                    cache.CurBar = 0;
                }

                // Recorded last, so the next call detects an instrument change against this one.
                FirstInst = cache.Instrument;
            }
            else
            {
                // Leaving Settle mode releases the daily cache; switching back later creates a new
                // one.
                if (FirstTSC != null)
                {
                    if (cache.Instrument != null)
                    {
                        FirstTSC.EndWatching(cache.Instrument);
                    }
                    FirstTSC.Dispose();
                    FirstTSC = null;
                }
                // Non-settle modes read only the chart's own series, so nothing is watched.
                CalculatePivotPoints(cache, parms.PivotType);
            }

            #endregion
        }

        /// <summary>
        /// Groups bars into periods by the day number from PivotDay and, at each period change,
        /// computes levels from the finished period's high, low and last close. All lines are
        /// cleared when any series or the open/close list is missing. They are also cleared when
        /// that list is empty for a mode that reads oca[0]. With no instrument the list is null, so
        /// even Midnight clears.
        /// </summary>
        public void CalculatePivotPoints(StudyCache cache, PivotType method)
        {
            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            IList<double> closes = cache.CloseSeries;
            IList<DateTime> dateTimes = cache.TimeSeries;
            // ReSharper disable PossibleNullReferenceException
            List<OpenCloseTime> ocaList = cache.Instrument != null ? cache.Instrument.InstData.OpenCloseTimes : null;
            // ReSharper restore PossibleNullReferenceException

            if (highs == null || lows == null || closes == null || dateTimes == null || ocaList == null ||
                (ocaList.Count == 0 && (method == PivotType.Exchange || method == PivotType.TradeDay || method == PivotType.NoSunday)))
            {
                ResistanceLine1.DataArray = null;
                ResistanceLine2.DataArray = null;
                PivotLine.DataArray = null;
                SupportLine1.DataArray = null;
                SupportLine2.DataArray = null;
                ResistanceLine3.DataArray = null;
                SupportLine3.DataArray = null;
                return;
            }

            int pivDay;
            int prevPivDay = 0;
            double lastClose = double.NaN;
            double high = double.NaN;
            double low = double.NaN;
            double p = double.NaN;
            double r1 = double.NaN;
            double r2 = double.NaN;
            double r3 = double.NaN;
            double s1 = double.NaN;
            double s2 = double.NaN;
            double s3 = double.NaN;
            int numPiv = 0;

            // Bars beyond the shortest series are ignored.
            int minBars = MathEx.Min(highs.Count, lows.Count, closes.Count, dateTimes.Count);


            int delay = Delay;
            var resis1Buf = new List<double>(minBars);
            var resis2Buf = new List<double>(minBars);
            var resis3Buf = new List<double>(minBars);
            var pivLBuff = new List<double>(minBars);
            var sup1Buf = new List<double>(minBars);
            var sup2Buf = new List<double>(minBars);
            var sup3Buf = new List<double>(minBars);

            for (int i = 0; i < minBars; i++)
            {
                var currHigh = highs[i];
                var currLow = lows[i];
                var currClose = closes[i];
                var dt = dateTimes[i];

                pivDay = PivotDay(dt, method, ocaList);

                #region calculate pivot based on pivot day change

                // prevPivDay starts at 0, which no DayOfYear equals, so the first bar always opens
                // period 1. Period 1 is never accumulated, so its end yields NaN levels. High, low
                // and close are seeded from period 2's first bar, and levels first appear when
                // period 3 begins. A Sunday bar in NoSunday mode never starts a period and falls
                // through to accumulation, joining the period before it.
                if (pivDay != prevPivDay && pivDay != NoSundayPivot)
                {
                    numPiv++;

                    if (numPiv > 1 && !double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(lastClose))
                    {
                        // Example: high 110, low 100, close 105 give P 105, R1 110, S1 100, R2
                        // 115, S2 95, R3 120, S3 90; R1 minus S1 always equals high minus low.
                        p = (high + low + lastClose) / 3;
                        r1 = p * 2 - low;
                        s1 = p * 2 - high;
                        r2 = p + (r1 - s1);
                        s2 = p - (r1 - s1);
                        r3 = high + 2 * (p - low);
                        s3 = low - 2 * (high - p);
                    }
                    else
                    {
                        s3 = s2 = s1 = r1 = r2 = r3 = p = double.NaN;
                    }

                    // Seeds the new period from its first bar even if that bar holds NaN; later
                    // bars then replace a NaN seed or widen the range.
                    if (numPiv > 1)
                    {
                        high = currHigh;
                        low = currLow;
                        lastClose = currClose;
                    }
                }
                else if (numPiv > 1)
                {
                    // NaN bars are skipped: the running high and low take the extreme non-NaN
                    // values, and lastClose keeps the latest non-NaN close.
                    if (!double.IsNaN(currHigh))
                    {
                        if (double.IsNaN(high) || currHigh > high)
                        {
                            high = currHigh;
                        }
                    }

                    if (!double.IsNaN(currLow))
                    {
                        if (double.IsNaN(low) || currLow < low)
                        {
                            low = currLow;
                        }
                    }

                    if (!double.IsNaN(currClose))
                    {
                        lastClose = currClose;
                    }
                }

                #endregion

                // Storing -1 for a Sunday makes the following non-Sunday bar always start a new
                // period.
                prevPivDay = pivDay;

                // The first Delay bars get NaN on every line whatever the computed levels; one
                // value is added per bar, so each buffer holds minBars entries.
                if (delay > 0)
                {
                    resis1Buf.Add(double.NaN);
                    resis2Buf.Add(double.NaN);
                    resis3Buf.Add(double.NaN);
                    pivLBuff.Add(double.NaN);
                    sup3Buf.Add(double.NaN);
                    sup2Buf.Add(double.NaN);
                    sup1Buf.Add(double.NaN);

                    delay--;
                }
                else
                {
                    resis1Buf.Add(r1);
                    resis2Buf.Add(r2);
                    resis3Buf.Add(r3);
                    pivLBuff.Add(p);
                    sup3Buf.Add(s3);
                    sup2Buf.Add(s2);
                    sup1Buf.Add(s1);
                }
            }

            ResistanceLine1.DataArray = resis1Buf;
            ResistanceLine2.DataArray = resis2Buf;
            PivotLine.DataArray = pivLBuff;
            SupportLine1.DataArray = sup1Buf;
            SupportLine2.DataArray = sup2Buf;
            ResistanceLine3.DataArray = resis3Buf;
            SupportLine3.DataArray = sup3Buf;
        }

        /// <summary>
        /// Settle variant: for each chart bar's calendar date, the daily bars dated before it
        /// supply the previous day's high, low and close for the levels. With TSE the daily series
        /// come from the symbol's database cache; otherwise they come from FirstInstUpdate plus the
        /// symbol's time array. If any series is missing, all lines are cleared.
        /// </summary>
        public void CalculateSettlePivots(StudyCache cache)
        {
            //tss, cache=ref cache.master.parent
            //cache.parent==null: Database Cache
            //cache.parent!=null: tss

            var dbCache = cache.EnableTSE ? GetStudyCacheBySymbol(cache.Instrument.Symbol) : null;
            IList<double> highs = cache.EnableTSE ? dbCache.HighSeries : FirstInstUpdate.HighSeries;
            IList<double> lows = cache.EnableTSE ? dbCache.LowSeries : FirstInstUpdate.LowSeries;
            IList<double> closes = cache.EnableTSE ? dbCache.CloseSeries : FirstInstUpdate.CloseSeries;
            IList<DateTime> dbTimes = cache.EnableTSE ? dbCache.TimeSeries : GetTimeArrayBySymbol(cache.Instrument.Symbol);
            IList<DateTime> ssTimes = cache.TimeSeries;

            if (highs == null || lows == null || closes == null || dbTimes == null || ssTimes == null)
            {
                ResistanceLine1.DataArray = null;
                ResistanceLine2.DataArray = null;
                PivotLine.DataArray = null;
                SupportLine1.DataArray = null;
                SupportLine2.DataArray = null;
                ResistanceLine3.DataArray = null;
                SupportLine3.DataArray = null;
                return;
            }
            var prevDate = DateTime.MinValue;

            double lastClose = double.NaN;
            double high = double.NaN;
            double low = double.NaN;

            double p = double.NaN;
            double r1 = double.NaN;
            double r2 = double.NaN;
            double r3 = double.NaN;
            double s1 = double.NaN;
            double s2 = double.NaN;
            double s3 = double.NaN;

            int dataLen = ssTimes.Count;
            int delay = Delay;

            var resis1Buf = new List<double>(dataLen);
            var resis2Buf = new List<double>(dataLen);
            var resis3Buf = new List<double>(dataLen);
            var pivLBuff = new List<double>(dataLen);
            var sup1Buf = new List<double>(dataLen);
            var sup2Buf = new List<double>(dataLen);
            var sup3Buf = new List<double>(dataLen);

            int curBar = 0;
            int totalBars = dbTimes.Count;

            for (int i = 0; i < dataLen; i++)
            {
                DateTime curTime = ssTimes[i];
                // Intraday times are converted from UTC to the display zone before the date is
                // taken; daily bar times are used as they are.
                if (!cache.BarWidth.isDaily)
                {
                    curTime = AspenTimeZoneInfo.ConvertFromUTCToDisplay(curTime);
                }
                curTime = curTime.Date;

                #region calculate

                // The daily series is scanned only when the chart date changes, and each scan
                // resumes at curBar, the last matched daily bar, rather than at 0.
                if (curTime != prevDate)
                {
                    double curHigh = double.NaN;
                    double curLow = double.NaN;
                    double curClose = double.NaN;

                    // Daily bars dated before the chart date overwrite high, low and lastClose, so
                    // the latest earlier bar wins. A bar on the chart date becomes the current day
                    // and its index is kept, and a later bar ends the scan with no current day.
                    // Example: daily Monday 110/100/105, then Tuesday; the first Tuesday chart bar
                    // takes Monday's values, giving P 105, and remembers Tuesday's index.
                    for (int j = curBar; j < totalBars; j++)
                    {
                        DateTime temDbTime = dbTimes[j].Date;
                        if (curTime == temDbTime)
                        {
                            // The Count checks cover price series shorter than the time array; a
                            // missing value becomes NaN.
                            curHigh = highs.Count > j ? highs[j] : double.NaN;
                            curLow = lows.Count > j ? lows[j] : double.NaN;
                            curClose = closes.Count > j ? closes[j] : double.NaN;
                            curBar = j;
                            break;
                        }
                        else if (curTime < temDbTime)
                        {
                            curHigh = double.NaN;
                            curLow = double.NaN;
                            curClose = double.NaN;

                            break;
                        }
                        else if (curTime > temDbTime)
                        {
                            if (highs.Count > j)
                            {
                                high = highs[j];
                            }
                            if (lows.Count > j)
                            {
                                low = lows[j];
                            }
                            if (closes.Count > j)
                            {
                                lastClose = closes[j];
                            }
                        }
                    }
                    if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(lastClose))
                    {
                        p = (high + low + lastClose) / 3;
                        r1 = p * 2 - low;
                        s1 = p * 2 - high;
                        r2 = p + (r1 - s1);
                        s2 = p - (r1 - s1);
                        r3 = high + 2 * (p - low);
                        s3 = low - 2 * (high - p);
                    }
                    else
                    {
                        s3 = s2 = s1 = r1 = r2 = r3 = p = double.NaN;
                    }
                    // The running values are reset to today's daily bar, or to NaN when none
                    // matched, before the next date's scan updates them.
                    high = curHigh;
                    low = curLow;
                    lastClose = curClose;
                }
                #endregion

                prevDate = curTime;

                // As in CalculatePivotPoints, the first Delay chart bars stay NaN; every chart bar
                // adds exactly one value, so the buffers match ssTimes in length.
                if (delay > 0)
                {
                    resis1Buf.Add(double.NaN);
                    resis2Buf.Add(double.NaN);
                    resis3Buf.Add(double.NaN);
                    pivLBuff.Add(double.NaN);
                    sup3Buf.Add(double.NaN);
                    sup2Buf.Add(double.NaN);
                    sup1Buf.Add(double.NaN);

                    delay--;
                }
                else
                {
                    resis1Buf.Add(r1);
                    resis2Buf.Add(r2);
                    resis3Buf.Add(r3);
                    pivLBuff.Add(p);
                    sup3Buf.Add(s3);
                    sup2Buf.Add(s2);
                    sup1Buf.Add(s1);
                }
            }
            ResistanceLine1.DataArray = resis1Buf;
            ResistanceLine2.DataArray = resis2Buf;
            PivotLine.DataArray = pivLBuff;
            SupportLine1.DataArray = sup1Buf;
            SupportLine2.DataArray = sup2Buf;
            ResistanceLine3.DataArray = resis3Buf;
            SupportLine3.DataArray = sup3Buf;
        }

        /// <summary>
        /// Returns the day of year after moving the UTC time into the zone the method uses, and
        /// callers only look for changes in that number. NoSunday returns NoSundayPivot for
        /// Sundays. Exchange, TradeDay and NoSunday read oca[0], so they need a non-empty list,
        /// which CalculatePivotPoints checks first.
        /// </summary>
        public int PivotDay(DateTime time, PivotType method, List<OpenCloseTime> oca)
        {
            switch (method)
            {
                case PivotType.Exchange:
                    time = AspenTimeZoneInfo.ConvertFromUTC(oca[0].TZInfo, time);
                    break;
                case PivotType.Midnight:
                    time = AspenTimeZoneInfo.ConvertFromUTC(AspenTimeZoneInfo.GetAspenTimeZone(31), time);
                    break;
                case PivotType.TradeDay:
                    time = AspenTimeZoneInfo.ConvertFromUTC(oca[0].TZInfo, time);
                    // TradeDay shifts the time back by the smallest OpenTimeMSM across all
                    // entries, taken as minutes, so the day number changes at that open rather
                    // than at midnight. Example: a smallest value of 570 puts a 09:29 bar on the
                    // previous day and a 09:30 bar on a new one.
                    int tod = oca[0].OpenTimeMSM;
                    for (int i = 0; i < oca.Count; i++)
                    {
                        if (oca[i].OpenTimeMSM < tod)
                        {
                            tod = oca[i].OpenTimeMSM;
                        }
                    }
                    time = time.AddMinutes(-tod);
                    break;
                case PivotType.NoSunday:
                    time = AspenTimeZoneInfo.ConvertFromUTC(oca[0].TZInfo, time);
                    if (time.DayOfWeek == DayOfWeek.Sunday)
                    {
                        return NoSundayPivot;
                    }
                    break;
                case PivotType.Settle:
                    time = AspenTimeZoneInfo.ConvertFromUTCToDisplay(time);
                    break;
            }
            return time.DayOfYear;
        }

        /// <summary>
        /// When the watched data for FirstInst is ready, notifies the cache from the last Calculate
        /// call through OnCacheInsideStudyChg.
        /// </summary>
        protected override void OnDataChanged(object sender, DataEventArgs dataEventArgs)
        {
            if (FirstInst != null && DataReady(FirstInst.Symbol))
            {
                previousCache.OnCacheInsideStudyChg(this);
            }
        }
        /// <summary>
        /// Translates the chart's bar window into day counts for the daily cache. Bars back and
        /// forward become whole days between the reference bar and the bar that far away, clamped
        /// to the first and last chart bars. Example: a bar 3 days 5 hours before the reference
        /// gives 3. When refBar is 0 or outside the series the counts pass through unconverted, and
        /// with no window nothing is set.
        /// </summary>
        protected override void SetBarWindow(TimeSeriesCache tsc, StudyCache cache)
        {
            var bws = cache.BarWindow;
            if (bws == null)
            {
                return;
            }
            var refBarTime = bws.RefBarTime;
            // With TSE the actual bar-back count replaces the window's own.
            var barsBack = cache.EnableTSE ? cache.ActualBarBacks : bws.BarsBack;
            var barFwd = bws.BarsForward;
            var refBar = cache.RefBar;
            var timeSeries = cache.TimeSeries;

            if (timeSeries != null && timeSeries.Count > 0 && refBar > 0 && refBar < timeSeries.Count)
            {
                var refTime = timeSeries[refBar];
                int start = refBar - barsBack;
                if (start >= 0 && start < timeSeries.Count)
                {
                    barsBack = (refTime - timeSeries[start]).Days;
                }
                else if (start < 0)
                {
                    barsBack = (refTime - timeSeries[0]).Days;
                }
                int fwd = refBar + barFwd;
                if (fwd >= 0 && fwd < timeSeries.Count)
                {
                    barFwd = (timeSeries[fwd] - refTime).Days;
                }
                else if (fwd >= timeSeries.Count)
                {
                    barFwd = (timeSeries[timeSeries.Count - 1] - refTime).Days;
                }
            }
            tsc.SetBarWindow(refBarTime, barsBack, barFwd);
        }

        /// <summary>
        /// Stops watching the last cache's instrument and releases the daily cache; a second call
        /// does nothing because FirstTSC is then null.
        /// </summary>
        public override void Dispose()
        {
            if (FirstTSC != null)
            {
                if (previousCache != null && previousCache.Instrument != null)
                {
                    FirstTSC.EndWatching(previousCache.Instrument);
                }
                FirstTSC.Dispose();
                FirstTSC = null;
            }
        }
    }

    /// <summary>
    /// Only the pivot type is serialized; the bar width is pushed in by Calculate on every run.
    /// </summary>
    [DataContract]
    public class PivotParameters : StudyMultipleTSCParameters
    {
        private PivotType pivotType;

        [DataMember]
        public PivotType PivotType
        {
            get { return pivotType; }
            set { pivotType = value; }
        }

        /// <summary>
        /// Number of leading bars left blank. Outside Settle on intraday bars it is 2880 divided by
        /// the bar width with integer division, plus 1, so a BarWidth of 60 gives 49 and 7 gives
        /// 412; every other case gives 2.
        /// </summary>
        public override int Delay
        {
            get
            {
                // barWidth is not a data member and can be null after data-contract
                // deserialization, which skips field initializers; daily is then assumed.
                if(barWidth == null)
                {
                    barWidth = BarWidthVal.DailyBarWidth;
                }
                if (pivotType != PivotType.Settle && barWidth.IsIntraDay)
                {
                    return 2880 / barWidth.BarWidth + 1;
                }
                return 2;
            }
        }
        private BarWidthVal barWidth = BarWidthVal.DailyBarWidth;

        [IgnoreDataMember]
        public BarWidthVal BarWidth
        {
            // Write-only, and null is ignored, so the last non-null width stays in effect.
            set
            {
                if (value != null)
                {
                    barWidth = value;
                }
            }
        }

        public override string GetParamValueLabel()
        {
            return "";
        }
    }
}
