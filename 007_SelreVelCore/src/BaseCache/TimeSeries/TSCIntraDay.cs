/*
 * Keeps minute-based (intraday) time series for a set of instruments. It builds a time axis from
 * each instrument's session windows (VOCVs), requests bar history in day-sized chunks, rebuilds
 * every series once all requests are answered, and pushes CLEAR, REPLACE and UPDATE data events to
 * the parent cache and its studies. RebuildAll picks an adjusted bar window, RebuildTime builds
 * timeMgr from the VOCVs, and RequestData records each request id in outstandingRqstIds.
 * OnBarCacheChanged removes ids as requests are satisfied and calls RebuildData once none remain,
 * which ends in SendDataReplaceUpdate. Under the NoGap or CacheBar rules the time array is pruned
 * or trimmed before sending, and CheckForDataReRequest may widen the window and request again;
 * live ticks go through dataMgr.AddTick.
 */
using SelreVel.Core.API;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Core.Util;
using System;
using System.Collections.Generic;
using VOCV = SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV;

namespace SelreVel.Core.BaseCache.TimeSeries
{
    /*
     * This class handles cases enableTSE = false and true with instruments with different timezones.
     * In this class timeMgr is the time manager for the global timezone. Instruments can have their
     * own offsets from the global timezone. This offset is kept in BarDateCalculator. So timeMgr are subject
     * BarDateCalculator or is the super set of BarDateCalculator.  Fluctuate between each other offten.
     * So subset is used as TimeArray and superset is kept in TimeManager.allTimeArray for locating.
     *
     * When Vellemex client time zone changes the program will not rebuild the timeMgr.TimeArray but recalculate
     * BarDateCalculator and raise datareplace event.
     */
    internal class TSCIntraDay : TSCBarTypeBase
    {
        #region Constants

        /// <summary>
        /// Max backwards or forwards bars to request
        /// used when TSCDataRule.NoGap = true, enlarges data request if x axis coverage too screen
        /// to prevent blank screen with data not covering charts
        /// </summary>
        private SelreVel.Core.API.TSC.BarWindowState gapBarWindowState;
        /// <summary>
        /// Bar counts before and after the ref bar seen at the previous CheckForDataReRequest, so
        /// the next check can tell whether the last widening added bars; RebuildAll resets both to
        /// 0.
        /// </summary>
        private int gapPriorBackBars;
        private int gapPriorForwardBars;
        /// <summary>
        /// Counter for asking more data as we pan or zoom to the edge of the x-axis
        /// </summary>
        private int gapDataRequestCount;
        /// <summary>
        /// Max times the above request will forward after the edge of the x-axis
        /// </summary>
        private const int MAX_GAP_DATA_RQST_COUNT = 6;
        /// <summary>
        /// Maximum bars that the NoGap request covering the back and forwards won't exceed
        /// </summary>
        private const int MAX_REQUESTED_BARS_FORWARD_BACK = 10000;

        #endregion

        #region Local Variables

        /// <summary>
        /// Session windows per instrument between minVocvDate and maxVocvDate; BuildVocvs clears
        /// and refills it, while AddVocvs adds an instrument only when it is watching and not yet
        /// present.
        /// </summary>
        internal IDictionary<BaseInst, System.Collections.Generic.List<VOCV>> instToVOCVs;
        /// <summary>
        /// Set from VocvRange in BuildVocvs; OnBarCacheChanged compares each live tick date with
        /// maxVocvDate to decide when the sessions no longer cover the data and a full rebuild is
        /// needed.
        /// </summary>
        internal System.DateTime             minVocvDate;
        internal System.DateTime             maxVocvDate;
        /// <summary>
        /// Ref bar index for which CheckNewBar last sent an UPDATE; a different timeMgr.RefBarIndex
        /// means a new bar has started.
        /// </summary>
        internal int                         curRefBarIndex; // handle the case when ntbar & instbar is always updating
        /// <summary>
        /// Nonzero ids returned by inst.RequestBars. RequestData and a reconnect clear it. While it
        /// is non-empty, live ticks, new-bar updates and rebuilds are held back, so the last
        /// REQUEST_SATISFIED triggers the rebuild.
        /// </summary>
        internal System.Collections.Generic.List<int> outstandingRqstIds;
        /// <summary>
        /// Null until RebuildTime finds at least one VOCV list, and set to null again at the start
        /// of each RebuildTime and by ClearTimeManager and Dispose; most paths return early when it
        /// is null.
        /// </summary>
        internal IntraDayTimeMgr timeMgr;

        private IntraDayDataMgr dataMgr;
        /// <summary>
        /// Set by PruneTimeAndUpdates to the last time index earlier than now after removals;
        /// CheckForNewBar recomputes that index and resends a replace when it differs.
        /// </summary>
        private int curBarIndex; // handle the case ntbar.refindex not change; reset to 0 if rebuildtime.
        #endregion


        /// <summary>
        /// Created only when TSE is enabled; every TSE path tests it for null first.
        /// </summary>
        internal TSEDataMgr tseDataMgr
        {
            get;
            private set;
        }

        /// <summary>
        /// Increments the static TSCIntradayCounter, which Dispose decrements once.
        /// </summary>
        internal TSCIntraDay(TimeSeriesCache tscParent, bool enableTSE)
            : base(tscParent)
        {
            this.enableTSE = enableTSE;
            if (enableTSE)
            {
                tseDataMgr = new TSEDataMgr(this);
            }
            instToVOCVs = new Dictionary<BaseInst, System.Collections.Generic.List<VOCV>>();
            outstandingRqstIds = new System.Collections.Generic.List<int>();
            dataMgr = new IntraDayDataMgr(this);
            TimeSeriesCache.TSCIntradayCounter++;
        }

        /// <summary>
        /// Save given tseBar out of band from a request response from 
        /// TSEDataManager and desired from TSECharts ChartStyle = LINE.
        /// </summary>
        /// <param name="tseBar">TSE tick to save and rebuild if data missing from request.</param>
        /// <returns>Returns true if no other outstanding requests are in progress and the rebuild
        /// has been made. Otherwise the subsequent backfill requests will trigger the Rebuild.</returns>
        internal override bool SaveExternalLastTSEBar(TSEExtendBar tseBar)
        {
            // Without a TSE data manager nothing is saved and false is returned.
            if (tseDataMgr != null)
            {
                bool res = tseDataMgr.SaveExternalLastTSEBar(tseBar);
                // The rebuild runs here only when the save succeeded and neither core nor TSE
                // requests are pending; otherwise the response that clears the last request
                // rebuilds and picks up the saved bar.
                if (res && outstandingRqstIds.Count == 0 &&
                    !tseDataMgr.HasOutstandingRequest())
                {
                    RebuildData();
                }
                return res;
            }
            return false;
        }

        #region Protected Methods
        /// <summary>
        /// Passing true lets timeMgr try to move the window over the existing time array before
        /// falling back to a full time rebuild.
        /// </summary>
        internal override void BarWindowChanged() // this needs to rebuild all
        {
            RebuildAll(true);
        }
        /// <summary>
        /// Data rules can change the window multiplier and the session, so the time array is always
        /// rebuilt here.
        /// </summary>
        internal override void DataRulesChanged()
        {
            RebuildAll(false);
        }

        protected override void ClearTimeManager()
        {
            timeMgr = null;
        }

        protected override void RebuildAll()
        {
            RebuildAll(false);
        }

        /// <summary>
        /// Rebuilds the values in the time series
        /// </summary>
        protected override void RebuildData()
        {
            try
            {
                if (log.IsDebugEnabled) log.Debug("RebuildData called");
                // With no instruments a CLEAR event is sent so listeners drop their data.
                if (instToSeries.Count == 0)
                {
                    DataEventArgs dargs = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                    tscParent.SendDataEventToStudiesAndParent(dargs);
                    return;
                }

                if (timeMgr == null) return;
                int refBarIndex = timeMgr.RefBarIndex;
                // Bars are built up to the ref bar plus the forward bars. Example: ref 99,
                // BarsForward 5 and 103 times give 104, which is past the end, so it is logged and
                // clamped to 102; an empty time array returns without any event.
                int maxTimeIndex = refBarIndex + timeMgr.BarsForward;
                if (maxTimeIndex >= timeMgr.TimeArray.Count && instToSeries.Count > 0)
                {
                    if (timeMgr.TimeArray.Count > 0)
                        log.Error("MaxTimeIndex:" + maxTimeIndex + " too big, refBarIndex:" +
                                refBarIndex + ", timeCnt:"+timeMgr.TimeArray.Count+
                                ", barsFwd:" + timeMgr.BarsForward + ", instCount:" + instToSeries.Count);
                    if (timeMgr.TimeArray.Count > 0)
                        maxTimeIndex = timeMgr.TimeArray.Count - 1;
                    else
                        return;
                }

                //see if any bars need to be added
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    System.Collections.Generic.List<TSCSeries> seriesList = instToSeries[inst];
                    for (int i = 0; i < seriesList.Count; i++)
                    {
                        // Each series is replaced by an empty one with the same descriptor, so old
                        // values are dropped; instruments that are not watching are left with
                        // empty series.
                        seriesList[i] = new TSCSeries(seriesList[i].Descriptor);
                    }
                    if (inst.IsWatching)
                    {
                        dataMgr.BuildBarsFromInstrument(inst, maxTimeIndex);
                        // The cache modification counters are recorded after building, for
                        // comparison when later requests are satisfied; intraday or one-minute is
                        // chosen by IsIntradayWidth, and zero-minute is recorded when that cache
                        // exists.
                        BarTypeCounters counters = getBarTypeCounters(inst);
                        if (IsIntradayWidth)
                            counters.IntraDayCounter = inst.IntradayCache.HistoricalModificationCounter;
                        else
                            counters.OneMinuteCounter = inst.OneMinuteCache.HistoricalModificationCounter;
                        if (inst.ZeroMinuteCache != null)
                            counters.ZeroMinuteCounter = inst.ZeroMinuteCache.HistoricalModificationCounter;
                    }
                }

                // The ref index read before building is the one sent; SendDataReplaceUpdate
                // re-reads it if it prunes or trims.
                SendDataReplaceUpdate(refBarIndex);
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and swallowed, so no replace event goes out for this
                // rebuild.
                log.Warn(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Sends a DataEventArgs with a DataEventType.REPLACE
        /// </summary>
        protected override void SendDataReplaceUpdate()
        {
            SendDataReplaceUpdate(timeMgr.RefBarIndex);
        }
        /// <summary>
        /// Sends one REPLACE event covering every series of every instrument, after applying NoGap
        /// pruning and CacheBar trimming to the time array and series.
        /// </summary>
        private void SendDataReplaceUpdate(int refBarIndex)
        {
            if (timeMgr == null || instToSeries.Count == 0)
            {
                return;
            }

            // Pruning removes bars before the ref bar, so the ref index is read again afterwards;
            // the same holds after CacheBar trimming.
            if (TSCDataRules.NoGap)
            {
                PruneTimeAndUpdates();
                refBarIndex = timeMgr.RefBarIndex;
            }
            
            if (TSCDataRules.CacheBar > 0)
            {
                LimitCacheBarTimeAndUpdates();
                refBarIndex = timeMgr.RefBarIndex;
            }

            // The time array is copied so later pruning of timeMgr.TimeArray does not change the
            // list held by this event.
            List<System.DateTime> timeArray = new List<System.DateTime>(timeMgr.TimeArray);
            InstUpdateCollection curUpdates = new InstUpdateCollection();
            foreach (BaseInst inst in instToSeries.Keys)
            {
                // All series of one instrument share the same InstEntries array and sit in one
                // InstUpdate.
                InstEntry[] instEntries = GetInstEntries(inst);
                InstUpdate iUpdate = new InstUpdate(inst, instEntries);
                foreach (TSCSeries series in instToSeries[inst])
                {
                    SeriesUpdate sUpdate = new SeriesUpdate(inst, series, -1, true, instEntries);
                    iUpdate.Add(sUpdate);
                }
                curUpdates.Add(iUpdate);
            }


            if (curUpdates.Count > 0)
            {
                DataEventArgs dargs = new DataEventArgs(timeArray, curUpdates, refBarIndex,
                    DataEventArgs.DataEventType.REPLACE);

                tscParent.SendDataEventToStudiesAndParent(dargs);
            }
            // After the event, the NoGap and CacheBar rules check whether enough bars were loaded
            // and may widen the window and request again.
            if (TSCDataRules.NoGap || TSCDataRules.CacheBar > 0)
            {
                CheckForDataReRequest(refBarIndex);
            }
        }

        /// <summary>
        /// Requests new minute bars from the server
        /// </summary>
        private void RequestData(DateTimePair dtp)
        {
            if (log.IsDebugEnabled) log.Debug("RequestData called " + dtp);
            if (instToSeries.Count > 0)
            {
                outstandingRqstIds.Clear();
                if (tseDataMgr != null)
                {
                    tseDataMgr.ClearPreviousRequest();
                }
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    inst.ClearPreviousBarRequests(this);
                }

                RequestCoreData(instToSeries.Keys, dtp);
                
                // isCleared is reset only when at least one request id was recorded.
                if (outstandingRqstIds.Count > 0)
                {
                    isCleared = false;
                }
            }
        }

        /// <summary>
        /// True when any series of the instrument uses the DOT_TICK descriptor, which needs
        /// zero-minute bars; false for an instrument with no series list.
        /// </summary>
        private bool NeedsDotTick(BaseInst inst)
        {
            System.Collections.Generic.List<TSCSeries> seriesList = null;
            instToSeries.TryGetValue(inst, out seriesList);
            if (seriesList != null)
            {
                foreach (TSCSeries tscSeries in seriesList)
                {
                    if (tscSeries.Descriptor == TSCDescriptor.DOT_TICK)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Breaks data requests into smaller request calls because large request
        /// size maxes out performance
        /// </summary>
        private void RequestCoreData(System.Collections.Generic.ICollection<BaseInst> insts, DateTimePair origDtp)
        {
            // INTRADAY bars are requested when the bar width is a multiple of the server intraday
            // width, otherwise ONE_MINUTE; inc is the chunk size in days for that width.
            BaseInst.PrimitiveBarWidth primWidth = BaseInst.PrimitiveBarWidth.ONE_MINUTE;
            if (IsIntradayWidth)
            {
                primWidth = BaseInst.PrimitiveBarWidth.INTRADAY;
            }
            int inc = BaseInst.RequestDaysBack(primWidth);
            foreach (BaseInst inst in insts)
            {
                // If any instrument needs dot ticks, the zero-minute chunk size applies to every
                // instrument's requests.
                if (NeedsDotTick(inst))
                {
                    inc = BaseInst.RequestDaysBack(BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                    break;
                }
            }
            
            //let's request the latest ticks first.
            //If we have the time array right up to the present day, 
            //only request the bits in between what we have and today.
            DateTime curDateTime = System.DateTime.Now;
            DateTimePair dtp2 = null;
            DateTimePair dtp = origDtp;
            if (timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0)
            {
                // The range is split at today only when now lies inside it and more than two days
                // after its start. The time searched for is today's midnight, or yesterday's for
                // intraday widths.
                if (curDateTime > origDtp.StartDate.AddDays(2) && curDateTime < origDtp.EndDate)
                {
                    int i = 0;
                    if (IsIntradayWidth)
                    {
                        i = timeMgr.TimeArray.BinarySearch(curDateTime.Date.AddDays(-1));
                    }
                    else
                    {
                        i = timeMgr.TimeArray.BinarySearch(curDateTime.Date);
                    }
                    // A failed BinarySearch returns the complement of the insertion point, so ~i -
                    // 1 is the last time before the searched date. Example: times [Mon 09:30, Mon
                    // 09:31, Tue 09:30] and Tue 00:00 give insertion point 2, so i = 1 (Mon
                    // 09:31).
                    if (i < 0)
                    {
                        i = ~i - 1;
                    }
                    // Index 0 is never used as a split point. The older part ends one second
                    // before times[i], and the recent part starts at times[i].
                    if (i > 0 && i < timeMgr.TimeArray.Count)
                    {
                        dtp = new DateTimePair(origDtp.StartDate, timeMgr.TimeArray[i].AddSeconds(-1));
                        dtp2 = new DateTimePair(timeMgr.TimeArray[i], origDtp.EndDate);
                    }
                }
            }
            // Only the older part is chunked by inc days; the recent part is put first in the list
            // so it is requested first.
            List<DateTimePair> dateTimes = SelreVel.Core.BaseCache.BarCacheHandler.DateTimePairCache.BreakIntoSmallerPieces(dtp, inc);
            
            if (dtp2 != null)
            {
                dateTimes.Insert(0,dtp2);
            }
            foreach (DateTimePair dtp1 in dateTimes)
            {
                foreach (BaseInst inst in insts)
                {
                    // Each chunk is requested for each instrument, chunk by chunk. A zero id is
                    // not tracked, dot-tick instruments also get a zero-minute request, and TSE
                    // one-minute requests are tracked by tseDataMgr, not outstandingRqstIds.
                    int reqid = inst.RequestBars(this, dtp1.StartDate, dtp1.EndDate, primWidth);
                    if (reqid != 0) outstandingRqstIds.Add(reqid);
                    if (NeedsDotTick(inst))
                    {
                        reqid = inst.RequestBars(this, dtp1.StartDate, dtp1.EndDate, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                        if (reqid != 0) outstandingRqstIds.Add(reqid);
                    }
                    if (tseDataMgr != null)
                    {
                        tseDataMgr.RequestOneMinuteBars(inst, dtp1.StartDate, dtp1.EndDate);
                    }
                }
            }
        }

        /// <summary>
        /// Method that gets called whenever the bar window, instrument list or market time chagned
        /// </summary>
        /// <param name="tryBarWindowReset">try reseting the bar window without rebuilding the entire
        ///                                        time array</param>
        private void RebuildAll(bool tryBarWindowReset)
        {
            //expansion variables for NoGap = true
            gapPriorBackBars = 0;
            // Resetting the gap counters makes CheckForDataReRequest start its widening count
            // again from zero.
            gapPriorForwardBars = 0;
            gapDataRequestCount = 0;
            if (log.IsDebugEnabled) log.Debug("RebuildAll called");
            SelreVel.Core.API.TSC.BarWindowState tmpBarWindowState = BarWindow;
            // The time array is rebuilt when there is no timeMgr, when no in-place reset was asked
            // for, or when ResetBarWindowState returns false.
            if (timeMgr == null || !tryBarWindowReset || !timeMgr.ResetBarWindowState(BarWindow))
            {
                //maintain study bar requirement
                int maxLookBack = 0;
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    // The study look-back is taken from the last comma-separated token of an
                    // instrument's description when it has the form D followed by a number.
                    // Example: "X,D300" gives 300; the largest value over all instruments is kept.
                    string[] toks = inst.Description == null ? new string[0] : inst.Description.Split(',');
                    if (toks.Length > 1)
                    {
                        string test = toks[toks.Length - 1].Trim();
                        int lookBackVal = 0;
                        if (test.Length > 1 && test[0] == 'D' && int.TryParse(test.Substring(1), out lookBackVal) && lookBackVal > maxLookBack)
                        {
                            maxLookBack = lookBackVal;
                        }
                    }
                }
                int minVal = 1;
                if (maxLookBack > 0)
                {
                    // The look-back raises the multiplier only for a live window (RefBarTime is
                    // MaxValue) on minute bars narrower than 15 minutes. Example: look-back 300 at
                    // 5-minute bars gives 300 / 5 + 1 = 61.
                    if (tmpBarWindowState.RefBarTime.Equals(System.DateTime.MaxValue) &&
                        BarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE &&
                        BarWidth.BarWidth < 15)
                    {
                        minVal = maxLookBack / BarWidth.BarWidth + 1;
                    }
                }

                // Under NoGap a live minute window gets extra back bars: times 2 for widths of 60
                // and up, times 3 for 15 to 59, else times the larger of minVal and 4. Example:
                // 200 bars at 5 minutes with minVal 61 gives 12200. Other widths keep the window.
                if (TSCDataRules.NoGap)
                {
                    if (tmpBarWindowState.RefBarTime.Equals(System.DateTime.MaxValue) &&
                        BarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE)
                    {
                        if (BarWidth.BarWidth >= 60)
                        {
                            tmpBarWindowState = new BarWindowState(tmpBarWindowState.RefBarTime,
                                tmpBarWindowState.BarsBack * 2, tmpBarWindowState.BarsForward);
                        }
                        else if (BarWidth.BarWidth >= 15)
                        {
                            tmpBarWindowState = new BarWindowState(tmpBarWindowState.RefBarTime,
                               tmpBarWindowState.BarsBack * 3, tmpBarWindowState.BarsForward);
                        }
                        else
                        {
                            tmpBarWindowState = new BarWindowState(tmpBarWindowState.RefBarTime,
                                tmpBarWindowState.BarsBack * (minVal > 4 ? minVal : 4), tmpBarWindowState.BarsForward);
                        }
                    }
                }
                else if (minVal > 1)
                {
                    tmpBarWindowState = new BarWindowState(tmpBarWindowState.RefBarTime,
                        tmpBarWindowState.BarsBack * minVal, tmpBarWindowState.BarsForward);
                }
                RebuildTime(tmpBarWindowState);
            }

            //set these numbers after RebuildTime so they don't get reset
            gapBarWindowState = tmpBarWindowState;
            // If no time array was built but instruments exist, no request is made and no event is
            // sent.
            if (timeMgr != null && timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0)
            {
                DateTimePair dtp = new DateTimePair(timeMgr.TimeArray[0],
                    timeMgr.TimeArray[timeMgr.TimeArray.Count - 1]);
                RequestData(dtp);
            }
            else if (instToSeries.Count == 0)
            {
                DataEventArgs dargs = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                tscParent.SendDataEventToStudiesAndParent(dargs);
            }
        }

        /// <summary>
        /// Returns the date span for session windows around the ref time, which is
        /// TimeKeeper.UtcNow for a live window. Each side covers (width × bars / 1440 + 1) × 8 days
        /// with integer division. Example: 5-minute bars, 1000 back and 10 forward give 32 days
        /// back and 8 days forward.
        /// </summary>
        private DateTimePair VocvRange(SelreVel.Core.API.TSC.BarWindowState barWindow)
        {
            DateTime refBarTime = barWindow.RefBarTime;
            if (refBarTime == System.DateTime.MaxValue)
            {
                refBarTime = TimeKeeper.UtcNow;
            }
            int extraWeeks;
            //request 1 extra week of vocv's due to BarDate.calcBarDate() technicalities
            extraWeeks = (BarWidth.BarWidth * barWindow.BarsBack / 1440) + 1;
            int numDaysBack = (int)extraWeeks * 8;
            extraWeeks = (BarWidth.BarWidth * barWindow.BarsForward / 1440) + 1;
            int numDaysForward = (int)extraWeeks * 8;
            return new DateTimePair(refBarTime.Date.AddDays(-1 * numDaysBack),
                refBarTime.Date.AddDays(numDaysForward));
        }

        /// <summary>
        /// Returns one VOCV list per instrument in key order. Instruments that are not watching add
        /// none, so the result can be shorter than the instrument count, and it is empty when none
        /// are watching.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<VOCV>> BuildVocvs(SelreVel.Core.API.TSC.BarWindowState barWindow)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<VOCV>> retval =
                new System.Collections.Generic.List<System.Collections.Generic.List<VOCV>>();
            instToVOCVs.Clear();
            DateTimePair dtp = VocvRange(barWindow);
            minVocvDate = dtp.StartDate;
            maxVocvDate = dtp.EndDate;
            foreach (BaseInst inst in instToSeries.Keys)
            {
                AddVocvs(inst);
                System.Collections.Generic.List<VOCV> instVocvs;
                if (instToVOCVs.TryGetValue(inst, out instVocvs))
                {
                    retval.Add(instVocvs);
                }
            }
            return retval;
        }

        private void AddVocvs(BaseInst inst)
        {
            if (inst != null && inst.IsWatching && !instToVOCVs.ContainsKey(inst))
            {
                VOCVBuilder vbuilder = inst.VOCVBuild;
                // A user session in the data rules replaces the instrument's own builder with one
                // session, keeping the instrument's holiday id and time zone.
                if (TSCDataRules.UserSession != null)
                    vbuilder = new VOCVBuilder(TimeKeeper,
                        new OpenCloseTime[] { TSCDataRules.UserSession },
                        inst.InstData.HolidayID,
                        inst.InstData.TimeZone1);
                System.Collections.Generic.List<VOCV> instVOCVs =
                    vbuilder.GetVOCVs(minVocvDate, maxVocvDate);
                instToVOCVs.Add(inst, instVOCVs);
            }
        }

        /// <summary>
        /// Rebuilds the time array
        /// </summary>
        private void RebuildTime(SelreVel.Core.API.TSC.BarWindowState barWindow)
        {
            try
            {
                if (log.IsDebugEnabled) log.Debug("RebuildTime called");
                // timeMgr is cleared and the counters are zeroed first, so an empty instrument
                // list, no VOCVs or an exception all leave timeMgr null.
                timeMgr = null;
                zeroBarTypeCounters();
                if (instToSeries.Count == 0)
                {
                    return;
                }
                System.Collections.Generic.List<System.Collections.Generic.List<VOCV>> vocvs =
                    BuildVocvs(barWindow);
                //make sure vocvs are in place
                if (vocvs.Count > 0)
                {
                    timeMgr = new IntraDayTimeMgr(barWindow,
                        BarWidth, TimeKeeper, vocvs, TSCDataRules);
                    timeMgr.Initialize();
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, ex);
            }
        }

        /// <summary>
        /// When both watching TSE and large gaps in data occur, the error code returned 
        /// from the last request is full instead of hole.  What this does is check if we 
        /// re-request the data it'll cause another rebuild
        /// </summary>
        private void CheckForDataReRequest(int refBarIndex)
        {
            // No checks are made while core requests are pending. The post-increment means the
            // limit is passed from the seventh check on: counts 0 to 5 give false, and 6 gives
            // true.
            if (outstandingRqstIds.Count > 0) return;
            bool reqCntPassedLimit = gapDataRequestCount++ >= MAX_GAP_DATA_RQST_COUNT;
            int bBack = gapBarWindowState.BarsBack;
            int bFwd = gapBarWindowState.BarsForward;
            bool bBackPastMaxRqst = bBack >= MAX_REQUESTED_BARS_FORWARD_BACK;
            bool bFwdPastMaxRqst = bFwd >= MAX_REQUESTED_BARS_FORWARD_BACK;
            // The back count includes the ref bar. Example: 500 times and ref 449 give 450 back
            // and 50 forward.
            int priorBackBars = refBarIndex + 1;
            int priorFwdBars = timeMgr.TimeArray.Count - refBarIndex - 1;
            // A side keeps widening while its count grew since the last check, or while the check
            // count and the 10000-bar cap have not both been reached.
            bool bBackMoreRqstd = priorBackBars > gapPriorBackBars ||
                !(reqCntPassedLimit && bBackPastMaxRqst);
            bool bFwdMoreRqstd = priorFwdBars > gapPriorForwardBars ||
                !(reqCntPassedLimit && bFwdPastMaxRqst);
            gapPriorBackBars = priorBackBars;
            gapPriorForwardBars = priorFwdBars;
            bool reset = false;
            // Back bars are widened when the displayed window or CacheBar wants more bars than are
            // loaded. The default multiplier is 3. When the requested count exceeds the loaded
            // count, the multiplier is the ceiling of 1.2 plus the shortfall ratio, capped at 4.
            // Example: 800 requested and 500 loaded give ceil(1.8) = 2.
            if ((BarWindow.BarsBack > priorBackBars || // zooming
                TSCDataRules.CacheBar > priorBackBars) && bBackMoreRqstd)
            {
                // if total amount of data is less than request, request more. 
                reset = true;
                int multiplyBy = 3;
                if (priorBackBars > 0 && bBack > 0 && bBack > priorBackBars)
                {
                    double ratio = 1.2 + ((float)bBack - priorBackBars) / priorBackBars;
                    if (ratio > 1)
                    {
                        multiplyBy = Math.Min(4, (int)Math.Ceiling(ratio));
                    }
                }
                bBack *= multiplyBy;
            }
            // Forward bars are widened only for a window fixed at a ref time. Example: 100
            // requested, 60 wanted and 20 loaded give 300; a result no larger than the current
            // value doubles it instead.
            if (BarWindow.BarsForward > priorFwdBars &&
                !BarWindow.RefBarTime.Equals(System.DateTime.MaxValue) && bFwdMoreRqstd)
            {
                reset = true;
                int needPerReqFwd = (int)(bFwd * (float)BarWindow.BarsForward / priorFwdBars);
                if (needPerReqFwd > bFwd)
                {
                    bFwd = needPerReqFwd;
                }
                else
                {
                    bFwd = bFwd * 2;
                }
            }
            if (reset)
            {
                // Each side is capped at MAX_REQUESTED_BARS_FORWARD_BACK before the new window is
                // applied.
                if (bBack > MAX_REQUESTED_BARS_FORWARD_BACK)
                {
                    bBack = MAX_REQUESTED_BARS_FORWARD_BACK;
                }
                if (bFwd > MAX_REQUESTED_BARS_FORWARD_BACK)
                {
                    bFwd = MAX_REQUESTED_BARS_FORWARD_BACK;
                }
                gapBarWindowState = new BarWindowState(gapBarWindowState.RefBarTime, bBack, bFwd);
                // The window is first reset in place and the time array rebuilt only if that
                // fails; the whole new range is then requested, and its completion leads to
                // another replace and another check.
                if (!timeMgr.ResetBarWindowState(gapBarWindowState))
                {
                    RebuildTime(gapBarWindowState);
                }
                if (timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0)
                {
                    DateTimePair dtp = new DateTimePair(timeMgr.TimeArray[0],
                        timeMgr.TimeArray[timeMgr.TimeArray.Count - 1]);
                    RequestData(dtp);
                }

            }
        }

        /// <summary>
        /// Removes runs of bars where no series has a value. Only bars after the first bar with
        /// data and before the last bar earlier than now are removed, so leading empty bars and
        /// future bars stay. Time array and series are cut in step, and curBarIndex is updated.
        /// </summary>
        internal void PruneTimeAndUpdates()
        {
            timeMgr.ClearRefBarCache();
            // lastGoodIndex ends as the last index whose time is earlier than now, or -1 if there
            // is none; the scan stops before it, so that bar itself is never removed.
            int lastGoodIndex = timeMgr.TimeArray.Count;
            while (--lastGoodIndex > -1)
            {
                if (timeMgr.TimeArray[lastGoodIndex] < TimeKeeper.UtcNow) break;
            }
            bool dataExists = false;
            int curIndex = 0;
            while (curIndex < timeMgr.TimeArray.Count)
            {
                if (curIndex >= lastGoodIndex)
                {
                    break;
                }
                // For minute widths the scan also stops at the first bar that has not ended yet
                // (start plus width after now).
                if (BarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE &&
                    BarWidth.BarWidth > 0)
                {
                    DateTime curTime = timeMgr.TimeArray[curIndex];
                    if (curTime.AddMinutes(BarWidth.BarWidth) > TimeKeeper.UtcNow)
                    {
                        break;
                    }
                }
                // Until the first bar with data is found, bars are skipped one by one; once found,
                // dataExists stays true.
                if (!dataExists)
                {
                    foreach (BaseInst inst in instToSeries.Keys)
                    {
                        foreach (TSCSeries series in instToSeries[inst])
                        {
                            // A bar has data when DoubleVals holds a non-NaN value at the index;
                            // when DoubleVals is shorter, Vals is checked for a non-gap entry
                            // instead.
                            if (series.DoubleVals.Count > curIndex)
                            {
                                if (!System.Double.IsNaN(series.DoubleVals[curIndex]))
                                {
                                    dataExists = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (series.Vals.Count > curIndex)
                                {
                                    if (!series.Vals[curIndex].IsGap)
                                    {
                                        dataExists = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (dataExists) break;
                    }
                    if (!dataExists)
                    {
                        ++curIndex;
                        continue;
                    }
                }

                // The scan starts at curIndex itself. If that bar has data, the loop breaks at
                // once and curIndex moves on. Example: data at 3, empty 4 to 6, data at 7; at
                // curIndex 4 the gap starts at 4 and the scan stops at 7, so 3 bars are removed
                // and curIndex 4 now holds the old bar 7.
                int startGapIndex = curIndex;
                int checkIndex = curIndex - 1;
                bool dataAfterGap = false;
                while (++checkIndex < lastGoodIndex && checkIndex < timeMgr.TimeArray.Count)
                {
                    bool thisGapHasData = false;
                    foreach (BaseInst inst in instToSeries.Keys)
                    {
                        foreach (TSCSeries series in instToSeries[inst])
                        {
                            if (series.DoubleVals.Count > checkIndex)
                            {
                                if (!System.Double.IsNaN(series.DoubleVals[checkIndex]))
                                {
                                    thisGapHasData = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (series.Vals.Count > checkIndex)
                                {
                                    if (!series.Vals[checkIndex].IsGap)
                                    {
                                        thisGapHasData = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (thisGapHasData) break;
                    }
                    if (thisGapHasData)
                    {
                        break;
                    }
                    else if (!dataAfterGap)
                    {
                        startGapIndex = checkIndex;
                        dataAfterGap = true;
                    }
                }

                //remove the empty bars
                if (dataAfterGap)
                {
                    // Removing the range shifts later indexes, so curIndex stays put and
                    // lastGoodIndex is lowered by the same count. Each series is cut only as far
                    // as its length reaches.
                    int removeCnt = checkIndex - startGapIndex;
                    timeMgr.TimeArray.RemoveRange(startGapIndex, removeCnt);
                    lastGoodIndex -= removeCnt;
                    foreach (BaseInst inst in instToSeries.Keys)
                    {
                        foreach (TSCSeries series in instToSeries[inst])
                        {
                            if (series.DoubleVals.Count > startGapIndex)
                            {
                                int cnt = series.DoubleVals.Count - startGapIndex;
                                if (cnt > removeCnt) cnt = removeCnt;
                                series.DoubleVals.RemoveRange(startGapIndex, cnt);
                            }
                            else
                            {
                                if (series.Vals.Count > startGapIndex)
                                {
                                    int cnt = series.Vals.Count - startGapIndex;
                                    if (cnt > removeCnt) cnt = removeCnt;
                                    series.Vals.RemoveRange(startGapIndex, cnt);
                                }
                            }
                        }
                    }
                }
                else
                {
                    ++curIndex;
                }
            }
            curBarIndex = lastGoodIndex;
        }

        /// <summary>
        /// Keeps CacheBar bars up to and including the ref bar. Example: ref 1200 and CacheBar 1000
        /// give 201 removed, leaving the ref at 999. A series shorter than the cut is cleared, and
        /// the ref bar cache is cleared so RefBarIndex is recomputed.
        /// </summary>
        private void LimitCacheBarTimeAndUpdates()
        {
            int removeCnt = timeMgr.RefBarIndex - TSCDataRules.CacheBar + 1;
            if (removeCnt > 0)
            {
                timeMgr.TimeArray.RemoveRange(0, removeCnt);
                timeMgr.ClearRefBarCache();

                foreach (BaseInst inst in instToSeries.Keys)
                {
                    foreach (TSCSeries series in instToSeries[inst])
                    {
                        if (series.DoubleVals.Count > 0)
                        {
                            if (removeCnt > series.DoubleVals.Count)
                            {
                                series.DoubleVals.Clear();
                            }
                            else
                            {
                                series.DoubleVals.RemoveRange(0, removeCnt);
                            }
                        }
                        else if (series.Vals.Count > 0)
                        {
                            if (removeCnt > series.Vals.Count)
                            {
                                series.Vals.Clear();
                            }
                            else
                            {
                                series.Vals.RemoveRange(0, removeCnt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Under NoGap with an unchanged ref bar, a change in the last bar earlier than now
        /// (compared with the value saved by the last prune) sends a full replace instead of an
        /// update. All other cases go to the base check.
        /// </summary>
        protected override void CheckForNewBar()
        {
            if (timeMgr == null)
            {
                return;
            }
            if (TSCDataRules.NoGap && curRefBarIndex == timeMgr.RefBarIndex)
            {
                int lastGoodIndex = timeMgr.TimeArray.Count;
                while (--lastGoodIndex > -1)
                {
                    if (timeMgr.TimeArray[lastGoodIndex] < TimeKeeper.UtcNow) break;
                }
                if (curBarIndex != lastGoodIndex)
                {
                    SendDataReplaceUpdate(timeMgr.RefBarIndex);
                    return;
                }
            }
            else
            {
                base.CheckForNewBar();
            }
        }

        /// <summary>
        /// Returns an UPDATE event when the ref bar index has moved, and only when a time array and
        /// instruments exist and no core requests are pending; otherwise null. The updates are
        /// built before pruning, and the event holds timeMgr.TimeArray itself with the ref index
        /// read after pruning.
        /// </summary>
        protected override DataEventArgs CheckNewBar()
        {
            if (timeMgr != null && timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0 &&
                instToSeries != null && instToSeries.Count > 0 &&
                outstandingRqstIds.Count == 0)
            {
                int refBarIndex = timeMgr.RefBarIndex;

                if (curRefBarIndex != refBarIndex)
                {
                    curRefBarIndex = refBarIndex;
                    InstUpdateCollection curUpdates = new InstUpdateCollection();
                    foreach (BaseInst inst in instToSeries.Keys)
                    {
                        InstEntry[] instEntries = GetInstEntries(inst);
                        InstUpdate iUpdate = new InstUpdate(inst, instEntries);
                        foreach (TSCSeries series in instToSeries[inst])
                        {
                            SeriesUpdate sUpdate = new SeriesUpdate(inst, series, int.MinValue, false, instEntries);
                            iUpdate.Add(sUpdate);
                        }
                        curUpdates.Add(iUpdate);
                    }

                    if (TSCDataRules.NoGap)
                    {
                        PruneTimeAndUpdates();
                    }
                    return new DataEventArgs(timeMgr.TimeArray, curUpdates, timeMgr.RefBarIndex,
                                    DataEventArgs.DataEventType.UPDATE);
                }
            }
            return null;
        }

        #endregion

        #region Protected Properties
        /// <summary>
        /// True when any instrument has a DOT_TICK series.
        /// </summary>
        protected override bool RequiresZeroMinute
        {
            get
            {
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    if (NeedsDotTick(inst))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Counts only core bar requests; pending TSE requests are not included.
        /// </summary>
        protected override bool WaitRequestOutstanding
        {
            get { return outstandingRqstIds.Count != 0; }
        }

        protected override BaseInst.PrimitiveBarWidth PrimitiveBW
        {
            get
            {
                if (IsIntradayWidth)
                    return BaseInst.PrimitiveBarWidth.INTRADAY;
                else
                    return BaseInst.PrimitiveBarWidth.ONE_MINUTE;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Routes bar cache events from an instrument. TSE responses are handled apart from core
        /// ones. Live bar changes update incrementally, replacements and satisfied requests
        /// rebuild, and session changes rebuild the time array or add sessions. Exceptions are
        /// logged and swallowed.
        /// </summary>
        protected override void OnBarCacheChanged(IAspenDisposable sender, Object parms)
        {
            try
            {
                if (isDisposed) return;
                BaseInst inst = sender as BaseInst;
                if (inst == null)
                {
                    log.Error("Sender isn't BaseInst: " + sender);
                    return;
                }
                BarCacheEventArgs bargs = parms as BarCacheEventArgs;
                // The cache that raised the event is marked as no longer queued.
                if (bargs.CurBarCache != null)
                    bargs.CurBarCache.InQueue = false;

                // A response to a TSE request is consumed here. The rebuild waits until both TSE
                // and core requests are done, and the core handling below is skipped.
                if (tseDataMgr != null && tseDataMgr.IsOutstandingRequest(bargs.RequestID, bargs.ChangedVal))
                {
                    if (!tseDataMgr.HasOutstandingRequest() &&
                        outstandingRqstIds.Count == 0)
                    {
                        RebuildData();
                    }
                    return;
                }

                if (log.IsDebugEnabled) log.Debug("OnBarCacheChanged called");
                UpdateInstEntries(inst, bargs.InstList);

                switch (bargs.ChangedVal)
                {
                    case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
                    case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
                        DataEventArgs dargs = null;
                        // Live ticks are ignored until a time array exists, the cache is not
                        // cleared and all core requests are answered; the rebuild that follows
                        // includes them.
                        if (timeMgr == null || timeMgr.TimeArray == null || timeMgr.TimeArray.Count == 0 ||
                            isCleared)
                            return;
                        if (outstandingRqstIds.Count != 0)
                            return;

                        DateTime curTime = bargs.CurBarCache[bargs.CurBar].Time;
                        // A tick dated on or after maxVocvDate lies outside the built sessions, so
                        // the whole time axis is rebuilt; otherwise dataMgr.AddTick returns an
                        // incremental event, which is sent when it is not null.
                        if (curTime.Date >= maxVocvDate)
                        {
                            RebuildAll(false);
                        }
                        else
                        {
                            dargs = dataMgr.AddTick(inst, bargs);
                        }
                        if (dargs != null)
                        {
                            tscParent.SendDataEventToStudiesAndParent(dargs);
                        }
                        break;
                    case BarCacheEventArgs.ChangedVals.REPLACE:
                        //have to call RebuildData() regardless of outstandingRqstIds.Count 
                        if (bargs.RequestID == 0) // non-request replacements come in as requestid = 0
                        {
                            RebuildData();
                        }
                        break;
                    case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
                        if (log.IsDebugEnabled) log.Debug("Got request satisfied: " + bargs);
                        // The satisfied id is removed, and the rebuild runs only once no core ids
                        // remain; while others are pending, only a debug message is written.
                        if (outstandingRqstIds.Count != 0)
                        {
                            outstandingRqstIds.Remove(bargs.RequestID);
                        }
                        BarTypeCounters counters = getBarTypeCounters(inst);
                        bool found = false;
                        if (IsIntradayWidth)
                        {
                            found = inst.IntradayCache != null && inst.IntradayCache.HistoricalModificationCounter != counters.IntraDayCounter;
                        }
                        else
                        {
                            found = inst.OneMinuteCache != null && inst.OneMinuteCache.HistoricalModificationCounter != counters.OneMinuteCounter;
                        }
                        found |= NeedsDotTick(inst) && inst.ZeroMinuteCache != null && inst.ZeroMinuteCache.HistoricalModificationCounter != counters.ZeroMinuteCounter;
                        if (outstandingRqstIds.Count == 0)
                        {
                            RebuildData();
                        }
                        else if (log.IsDebugEnabled) log.Debug("Skipping rebuild:" + bargs + ", intraCtr:" + counters.IntraDayCounter +
                            ", oneCtr:" + counters.OneMinuteCounter + ", zeroCtr:" + counters.ZeroMinuteCounter + ", hc:" + GetHashCode());
                        break;
                    case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
                        // When the bar date calculator is re-initialised, the time axis is
                        // rebuilt; otherwise only the instrument's sessions are added, which does
                        // nothing if they are already present.
                        if (InitBarDateCalculator(inst))
                        {
                            if (log.IsDebugEnabled) log.Debug("VOCV_CHANGED causing BarDateCalculator re-init: calling ReBuildAll()");
                            RebuildAll(false);
                        }
                        else
                        {
                            AddVocvs(inst);
                        }
                        break;
                    default:
                        log.Error("Internal error: undefined changed val:" + bargs.ChangedVal);
                        break;
                }

            }
            catch (Exception ex)
            {
                log.Warn("Sender:" + sender + ", parms:" + parms + ", exception:" + ex, ex);
            }
        }

        /// <summary>
        /// Holiday changes alter the session windows, so the time axis is rebuilt and data
        /// re-requested.
        /// </summary>
        protected override void OnHolidayInfoChanged(IAspenDisposable sender, Object parms)
        {
            if (isDisposed) return;
            if (log.IsDebugEnabled) log.Debug("OnHolidayInfoChanged called");
            RebuildAll(false);
        }

        protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, Object parms)
        {
            if (isDisposed) return;
            if (log.IsDebugEnabled) log.Debug("OnTimeZoneInfoChanged called");
            // The time array is kept and a replace is resent, as the class comment describes for
            // time zone changes.
            if (timeMgr != null && instToSeries.Count > 0)
            {
                SendDataReplaceUpdate(timeMgr.RefBarIndex);
            }
        }

        protected override void OnConnectionInfoChanged(IAspenDisposable sender, Object parms)
        {
            if (isDisposed) return;
            if (log.IsDebugEnabled) log.Debug("OnConnectionChanged, connected = " + parms);
            // On READY all pending ids and previous requests are dropped, and a full rebuild
            // requests the data again.
            if (((ConnectionInfo.ConState)parms) == ConnectionInfo.ConState.READY)
            {
                outstandingRqstIds.Clear();
                //Re request data if the server connection gets rebuilt
                if (tseDataMgr != null)
                {
                    tseDataMgr.ClearPreviousRequest();
                }
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    inst.ClearPreviousBarRequests(this);
                }
                RebuildAll(false);
            }
        }
        #endregion

        /// <summary>
        /// True when the parent bar width is a multiple of the server intraday width. It selects
        /// the INTRADAY or ONE_MINUTE caches, counters, request width and chunk size.
        /// </summary>
        internal bool IsIntradayWidth
        {
            get
            {
                return tscParent.BarWidth.IsMultiple(CoreMain.ServerIntradayBarWidth);
            }
        }

        /// <summary>
        /// Runs once because of isDisposed: it removes this watcher from every instrument, clears
        /// the shared collections, decrements the instance counter and lets the base finish.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed) return;
            foreach (BaseInst inst in instToSeries.Keys)
            {
                inst.RemoveBarCacheWatcher(this);
            }
            instToSeries.Clear();
            outstandingRqstIds.Clear();
            TimeSeriesCache.TSCIntradayCounter--;
            instToVOCVs.Clear();
            timeMgr = null;
            dataMgr = null;
            base.Dispose();
        }
    }
}
