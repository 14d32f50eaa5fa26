/*
 * Builds line-break bar series for a time series cache from either daily or zero-minute instrument
 * data, chosen by the bar width's point-and-figure method. A rebuild resets the window multipliers
 * and sends bar requests to the instruments, tracking the returned ids in outstandingRqstIds. Once
 * none remain, HandleDataResponse turns each instrument's cached bars into PriceUnitBar lists in
 * fullBarSet, builds a shared PriceUnitTimeMgr over them, refills every series and sends a REPLACE
 * event. Each replace then checks whether the window was filled and, if not, doubles the
 * multipliers and requests again. Later bar-cache ticks go through AddTick, which extends the last
 * bar or appends one and writes only the changed values.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.TimeSeries
{
    /// <summary>
    /// Cache for one line-break chart. fullBarSet, the series lists in instToSeries and timeMgr
    /// must stay aligned: fullBarSet is indexed by an instrument's position in the key enumeration
    /// of instToSeries, and each series holds one value per timeMgr.TimeArray slot. The constructor
    /// increments TimeSeriesCache.TSCLineBreakCounter, and Dispose decrements it.
    /// </summary>
    class TSCLineBreak : TSCBarTypeBase
    {
        #region Raw data
        /// <summary>
        /// Ids returned by the instruments for the current round of bar requests; a request that
        /// returns id 0 is not tracked. The data is processed once a REQUEST_SATISFIED event leaves
        /// this list empty.
        /// </summary>
        internal List<int> outstandingRqstIds;
        #endregion
        #region Time Series Data
        /// <summary>
        /// Time axis shared by all instruments, rebuilt after each data response; while it is null,
        /// RebuildData, SendDataReplaceUpdate and tick handling return early.
        /// </summary>
        internal PriceUnitTimeMgr timeMgr;
        /// <summary>
        /// Converts cached daily or zero-minute bars into PriceUnitBar lists and applies ticks to
        /// the last bar.
        /// </summary>
        private readonly LineBreakMgr tlbMgr;
        /// <summary>
        /// Selects daily requests and the daily cache instead of zero-minute ones.
        /// </summary>
        private readonly bool useDaily;
        #endregion
        #region Initial Data Request
        /// <summary>
        /// Number of replace updates after which a further re-request needs the found bar count to
        /// have grown; MaxRqstCount chooses between this and the daily limit.
        /// </summary>
        private const int MAX_TICK_DATA_RQST_COUNT = 30;
        private const int MAX_DAILY_DATA_RQST_COUNT = 3;
        /// <summary>
        /// Upper bound for both multipliers; starting from 5 and doubling, they pass 10, 20 and so
        /// on to 640 and stop at 1280, so each side can be re-requested at most eight times.
        /// </summary>
        private const int MAX_BARS_BACK_MULTIPLIER = 1000;
        private const int MAX_PREV_BARS = 3;

        /// <summary>
        /// Factors applied to the window's BarsBack and BarsForward when sizing requests; reset to
        /// 5 by InitialDataRequest and doubled by CheckDataReRequest.
        /// </summary>
        private int barsBackMultiplier;
        private int barsForwardMultiplier;
        /// <summary>
        /// Counts CheckDataReRequest calls since the last InitialDataRequest, whether or not they
        /// requested again.
        /// </summary>
        private int barRequestCount;

        /// <summary>
        /// Bar counts sent in the latest zero-minute requests, reused by GetInitialData to cut the
        /// same span out of the zero-minute cache; a side that was skipped keeps its previous
        /// value.
        /// </summary>
        private int requestedBarsBack;
        private int requestedBarsForward;
        /// <summary>
        /// Bars found on each side of the reference bar in the previous and current checks,
        /// compared to see whether a re-request still gained data.
        /// </summary>
        private int oldBarsBackFound;
        private int barsBackFound;
        private int oldBarsForwardFound;
        private int barsForwardFound;

        /// <summary>
        /// Date range of the latest daily request; GetInitialData looks up its bounds in the daily
        /// cache.
        /// </summary>
        private DateTimePair requestedDtp;
        #endregion

        #region Intermediate holding area and members
        /// <summary>
        /// One entry per instrument in instToSeries key order, null when the instrument is not
        /// watching or yields no usable range; passed whole to PriceUnitTimeMgr so the time axis
        /// covers all instruments.
        /// </summary>
        private readonly List<List<PriceUnitBar>> fullBarSet;
        #endregion

        #region Times Series Cache
        internal TSCLineBreak(TimeSeriesCache tscParent)
            : base(tscParent)
        {
            outstandingRqstIds = new List<int>();
            tlbMgr = new LineBreakMgr();
            fullBarSet = new List<List<PriceUnitBar>>();

            // Read once at construction; PrimitiveBW instead reads the method again on each call.
            useDaily = (BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY);
            TimeSeriesCache.TSCLineBreakCounter++;
        }

        /// <summary>
        /// A new window invalidates the requested span, so the whole request cycle starts again.
        /// </summary>
        internal override void BarWindowChanged()
        {
            RebuildAll();
        }

        internal override void DataRulesChanged()
        {
        }

        /// <summary>
        /// Until the next data response builds a new manager, RebuildData, SendDataReplaceUpdate
        /// and tick handling do nothing.
        /// </summary>
        protected override void ClearTimeManager()
        {
            timeMgr = null;
        }

        /// <summary>
        /// Only requests data; the series are refilled later, when all requests are satisfied.
        /// </summary>
        protected override void RebuildAll()
        {
            InitialDataRequest();
        }


        /// <summary>
        /// Refills every series from fullBarSet against the current time axis and then sends a
        /// REPLACE. With no instruments left it sends a CLEAR event instead, and with no time
        /// manager it does nothing. Any exception is logged as a warning and swallowed.
        /// </summary>
        protected override void RebuildData()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("RebuildData called");
                }
                if (instToSeries.Count == 0)
                {
                    DataEventArgs ideRebuild = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                    tscParent.SendDataEventToStudiesAndParent(ideRebuild);
                    return;
                }
                if (timeMgr == null) return;

                foreach (BaseInst inst in instToSeries.Keys)
                {
                    List<TSCSeries> tSeriesList = instToSeries[inst];
                    for (int i = 0; i < tSeriesList.Count; i++)
                    {
                        // Each series is swapped for an empty one with the same descriptor, so an
                        // instrument that is not watching ends up with empty series while watching
                        // ones are refilled to the full time-axis length.
                        tSeriesList[i] = new TSCSeries(tSeriesList[i].Descriptor);
                    }
                    if (inst.IsWatching)
                    {
                        BuildBarsFromInstrument(inst);
                    }
                }
                // This also runs CheckDataReRequest, which may start another request round.
                SendDataReplaceUpdate(timeMgr.RefBarIndex);
            }
            catch (Exception e)
            {
                log.Warn(e.StackTrace, e);
            }
        }

        protected override void SendDataReplaceUpdate()
        {
            // Resends the current data around the existing reference bar; nothing happens before a
            // time manager exists.
            if (timeMgr == null)
                return;
            SendDataReplaceUpdate(timeMgr.RefBarIndex);
        }


        #endregion

        #region Initial Data Request
        /// <summary>
        /// Resets the re-request state so a new window starts again from the smallest request.
        /// </summary>
        private void InitialDataRequest()
        {
            barsBackMultiplier = 5;
            barsForwardMultiplier = 5;
            barRequestCount = 0;
            requestedDtp = null;
            RequestData();
        }
        private int MaxRqstCount
        {
            get
            {
                // Daily rounds hit the count limit sooner: after 3 replace updates instead of 30.
                return (useDaily) ? MAX_DAILY_DATA_RQST_COUNT : MAX_TICK_DATA_RQST_COUNT;
            }
        }

        /// <summary>
        /// Decides after each replace whether the window is filled. For the first MaxRqstCount
        /// calls a short side is always re-requested; after that, only if its found count grew
        /// since the last call. Example: 300 time slots with refBarIndex 249 give 250 bars back and
        /// 50 forward; with BarsBack 400 the back multiplier doubles and RequestData runs again
        /// using both multipliers.
        /// </summary>
        private void CheckDataReRequest(int refBarIndex)
        {
            // Post-increment: call n compares n - 1, so the limit first counts as reached on call
            // MaxRqstCount + 1.
            bool previousBarsCountedFull = (barRequestCount++ >= MaxRqstCount);

            // The reference bar itself counts toward the bars back.
            barsBackFound = refBarIndex + 1;
            barsForwardFound = timeMgr.TimeArray.Count - refBarIndex - 1;

            bool previousCountBalksBack = (barsBackFound > oldBarsBackFound || !previousBarsCountedFull);
            bool previousCountBalksForward = (barsForwardFound > oldBarsForwardFound || !previousBarsCountedFull);

            oldBarsBackFound = barsBackFound;
            oldBarsForwardFound = barsForwardFound;

            bool reRequestNeeded = false;
            // Both sides are bounded by MAX_BARS_BACK_MULTIPLIER as well as the growth check.
            if ((BarWindow.BarsBack > barsBackFound) && previousCountBalksBack && (barsBackMultiplier < MAX_BARS_BACK_MULTIPLIER))
            {
                barsBackMultiplier *= 2;
                reRequestNeeded = true;
            }
            // Forward bars are only sought when the window is anchored to a fixed time; at
            // DateTime.MaxValue the window ends at the newest data.
            if ((BarWindow.RefBarTime != DateTime.MaxValue && BarWindow.BarsForward > barsForwardFound) && previousCountBalksForward && (barsForwardMultiplier < MAX_BARS_BACK_MULTIPLIER))
            {
                barsForwardMultiplier *= 2;
                reRequestNeeded = true;
            }
            if (reRequestNeeded)
            {
                RequestData();
            }
        }

        /// <summary>
        /// Clamps a day offset to plus or minus 54900 so AddDays gets a bounded value; wider spans
        /// are cut, not rejected.
        /// </summary>
        private int DaysSanityCheck(int days)
        {
            if (days < -54900)
            {
                days = -54900;
            }
            else if (days > 54900)
            {
                days = 54900;
            }
            return days;
        }

        /// <summary>
        /// Starts a request round: forgets earlier ids and each instrument's earlier requests from
        /// this cache, then requests daily or zero-minute data. With no instruments nothing is
        /// requested.
        /// </summary>
        private void RequestData()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("RequestData called");
            }
            if (instToSeries.Count > 0)
            {
                outstandingRqstIds.Clear();
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    inst.ClearPreviousBarRequests(this);
                }

                if (useDaily)
                {
                    if (BarWindow.RefBarTime == DateTime.MaxValue)
                    {
                        // A window at DateTime.MaxValue ends at the time keeper's current UTC date
                        // and reaches only back.
                        DateTime endDate = TimeKeeper.UtcNow.Date;
                        // Integer math runs left to right, so with multiplier 5 and BarsBack 100
                        // the offset is -1*5*7/5*100 = -700 days; the multiplier is always 5 times
                        // a power of two, so the division by 5 is exact.
                        int startDaysOffset = DaysSanityCheck((-1 * barsBackMultiplier * 7 / 5 * BarWindow.BarsBack));
                        DateTime startDate = endDate.AddDays(startDaysOffset);
                        requestedDtp = new DateTimePair(startDate, endDate);
                    }
                    else
                    {
                        int startDaysOffset = DaysSanityCheck((-1 * barsBackMultiplier * 7 / 5 * BarWindow.BarsBack));
                        DateTime startDate = BarWindow.RefBarTime.Date.AddDays(startDaysOffset);
                        // Forward days use the same 7/5 scaling on the forward multiplier and
                        // BarsForward.
                        int endDaysOffset = DaysSanityCheck((barsForwardMultiplier * 7 / 5 * BarWindow.BarsForward));
                        DateTime endDate = BarWindow.RefBarTime.Date.AddDays(endDaysOffset);
                        requestedDtp = new DateTimePair(startDate, endDate);
                    }
                    RequestDailyCoreData();
                }
                else
                {
                    RequestZeroCoreData();
                }
            }
        }


        /// <summary>
        /// One daily request per instrument over requestedDtp; a zero id is not tracked.
        /// </summary>
        private void RequestDailyCoreData()
        {
            foreach (BaseInst inst in instToSeries.Keys)
            {
                int rid = inst.RequestBars(this, requestedDtp.StartDate, requestedDtp.EndDate, BaseInst.PrimitiveBarWidth.DAILY);
                if (rid != 0)
                {
                    outstandingRqstIds.Add(rid);
                }
            }
        }

        /// <summary>
        /// Issues up to two zero-minute window requests per instrument, one reaching back and one
        /// forward from RefBarTime, each skipped when that side of the window is zero.
        /// </summary>
        private void RequestZeroCoreData()
        {
            foreach (BaseInst inst in instToSeries.Keys)
            {
                if (BarWindow.BarsBack != 0)
                {
                    requestedBarsBack = BarWindow.BarsBack * barsBackMultiplier;

                    BarWindowState bws = new BarWindowState(BarWindow.RefBarTime, requestedBarsBack, 0);
                    int rid = inst.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                    if (rid != 0)
                    {
                        outstandingRqstIds.Add(rid);
                    }
                }

                if (BarWindow.BarsForward != 0)
                {
                    requestedBarsForward = BarWindow.BarsForward * barsForwardMultiplier;

                    BarWindowState bws = new BarWindowState(BarWindow.RefBarTime, 0, requestedBarsForward);
                    int rid = inst.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                    if (rid != 0)
                    {
                        outstandingRqstIds.Add(rid);
                    }
                }
            }
        }

        /// <summary>
        /// Sends every series of every instrument as a full replace with the current time array and
        /// reference index, then checks whether more data must be requested; nothing is sent or
        /// checked without a time manager or an instrument.
        /// </summary>
        private void SendDataReplaceUpdate(int refBarIndex)
        {
            if (timeMgr == null || instToSeries.Count == 0)
                return;

            InstUpdateCollection iuc = new InstUpdateCollection();
            foreach (BaseInst inst in instToSeries.Keys)
            {
                InstEntry[] instEntries = GetInstEntries(inst);
                InstUpdate iu = new InstUpdate(inst, instEntries);
                foreach (TSCSeries series in instToSeries[inst])
                {
                    SeriesUpdate su = new SeriesUpdate(inst, series, -1, true, instEntries);
                    iu.Add(su);
                }
                iuc.Add(iu);
            }
            if (iuc.Count > 0)
            {
                DataEventArgs ideReplace = new DataEventArgs(timeMgr.TimeArray, iuc, refBarIndex, DataEventArgs.DataEventType.REPLACE);
                tscParent.SendDataEventToStudiesAndParent(ideReplace);
            }
            CheckDataReRequest(refBarIndex);
        }
        #endregion

        #region Incremental Data Handling

        /// <summary>
        /// Position of inst in instToSeries key order, matching its slot in fullBarSet; -1 when
        /// absent. Compares by reference.
        /// </summary>
        private int GetInstIndex(BaseInst inst)
        {
            int rval = -1;
            int index = 0;
            foreach (BaseInst localInst in instToSeries.Keys)
            {
                if (localInst == inst)
                {
                    rval = index;
                    break;
                }
                index++;
            }
            return rval;
        }

        /// <summary>
        /// Fills the instrument's series from its PriceUnitBar list: each series is first padded to
        /// the time-axis length with gaps or NaN, then each bar's values go into the slot whose
        /// time equals the bar's. Bars whose time is not on the axis are skipped. Expects empty
        /// series, as RebuildData leaves them.
        /// </summary>
        private void BuildBarsFromInstrument(BaseInst inst)
        {
            int instIndex = GetInstIndex(inst);
            if (instIndex < 0)
            {
                log.Error("BaseInst not found " + inst);
                return;
            }
            List<PriceUnitBar> bars = fullBarSet[instIndex];
            if (bars == null || bars.Count == 0)
            {
                return;
            }

            foreach (TSCSeries tSeries in instToSeries[inst])
            {
                for (int i = 0; i < timeMgr.TimeArray.Count; i++)
                {
                    if (tSeries.Descriptor == TSCDescriptor.PF_DIRECTION)
                    {
                        tSeries.Vals.Add(DirectionField.Gap);
                    }
                    else
                    {
                        tSeries.DoubleVals.Add(Double.NaN);
                    }
                }

                foreach (PriceUnitBar bar in bars)
                {
                    // BinarySearch needs TimeArray sorted under the AspenDate.DTC comparer; a
                    // negative result means no slot for this time.
                    int index = timeMgr.TimeArray.BinarySearch(bar.Time, AspenDate.DTC);
                    if (index < 0)
                    {
                        continue;
                    }
                    if (bar.Time != timeMgr.TimeArray[index])
                    {
                        log.Error("Internal error matching time: " + bar.Time + " vs " + timeMgr.TimeArray[index]);
                        continue;
                    }

                    AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
                    // Each case's continue moves on to the next bar.
                    switch (tSeries.Descriptor.Id)
                    {
                        case TSCDescriptor.PF_HIGH_ID:
                            // With a box size of 1, High and Low return the raw box numbers, which
                            // are handed to ScalePrice with the descriptor and scale.
                            tSeries.DoubleVals[index] = ScalePrice(bar.High(1), tSeries.Descriptor, scale);
                            continue;
                        case TSCDescriptor.PF_LOW_ID:
                            tSeries.DoubleVals[index] = ScalePrice(bar.Low(1), tSeries.Descriptor, scale);
                            continue;
                        case TSCDescriptor.PF_CLOSE_ID:
                            tSeries.DoubleVals[index] = ScalePrice(bar.Close, tSeries.Descriptor, scale);
                            continue;
                        case TSCDescriptor.PF_OPEN_ID:
                            tSeries.DoubleVals[index] = ScalePrice(bar.Open, tSeries.Descriptor, scale);
                            continue;
                        case TSCDescriptor.PF_DIRECTION_ID:
                            tSeries.Vals[index] = new DirectionField(bar.Dir);
                            continue;
                    }
                }
            }
        }



        /// <summary>
        /// Rebuilds fullBarSet from the caches once all requests are in, adding one entry per
        /// instrument in key order so indices stay aligned; an entry is null when the instrument is
        /// not watching, its cache is empty or no valid index range is found.
        /// </summary>
        private void GetInitialData()
        {
            fullBarSet.Clear();
            if (useDaily)
            {
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    if (!inst.IsWatching || inst.DailyCache.Count == 0)
                    {
                        fullBarSet.Add(null);
                        continue;
                    }
                    // Both ends map to the nearest cached day; the range needs two valid indices
                    // with the end after the start.
                    int startIndex = inst.DailyCache.IndexClosestToDate(requestedDtp.StartDate);
                    int endIndex = inst.DailyCache.IndexClosestToDate(requestedDtp.EndDate);

                    if (endIndex <= startIndex || endIndex < 0 || startIndex < 0)
                    {
                        fullBarSet.Add(null);
                        continue;
                    }

                    fullBarSet.Add(tlbMgr.BuildBarsFromCache(inst.DailyCache, startIndex, endIndex,
                                                              BarWidth.PFMethod, BarWidth.PFReversal));
                }

            }
            else
            {
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    if (!inst.IsWatching || inst.ZeroMinuteCache.Count == 0)
                    {
                        fullBarSet.Add(null);
                        continue;
                    }

                    // Live window: cut requestedBarsBack bars back from the newest index, clamped
                    // to the oldest cached index. A newest index of 0 or less yields no bars.
                    int oldestIndex = 0;
                    int newestIndex = 0;
                    if (BarWindow.RefBarTime == DateTime.MaxValue)
                    {
                        newestIndex = inst.ZeroMinuteCache.NewestIndex;
                        if (newestIndex <= 0)
                        {
                            fullBarSet.Add(null);
                            continue;
                        }
                        oldestIndex = newestIndex - requestedBarsBack;
                        if (oldestIndex < inst.ZeroMinuteCache.OldestIndex)
                        {
                            oldestIndex = inst.ZeroMinuteCache.OldestIndex;
                        }
                    }
                    else
                    {
                        // Anchored window around the bar nearest RefBarTime. Example: index 500
                        // with 100 back and 50 forward gives 400 to 551, each end clamped to the
                        // cache bounds.
                        newestIndex = inst.ZeroMinuteCache.IndexClosestToDate(BarWindow.RefBarTime);
                        if (newestIndex <= 0)
                        {
                            fullBarSet.Add(null);
                            continue;
                        }
                        oldestIndex = newestIndex - requestedBarsBack;
                        if (oldestIndex < inst.ZeroMinuteCache.OldestIndex)
                        {
                            oldestIndex = inst.ZeroMinuteCache.OldestIndex;
                        }
                        newestIndex += requestedBarsForward + 1;
                        if (newestIndex > inst.ZeroMinuteCache.NewestIndex)
                        {
                            newestIndex = inst.ZeroMinuteCache.NewestIndex;
                        }
                    }
                    fullBarSet.Add(tlbMgr.BuildBarsFromCache(inst.ZeroMinuteCache, oldestIndex, newestIndex,
                                                              BarWidth.PFMethod, BarWidth.PFReversal));
                }
            }
        }

        /// <summary>
        /// fullBarSet has an entry per instrument even when all are null, so the manager is null
        /// only when there are no instruments.
        /// </summary>
        private void RebuildTime()
        {
            if (fullBarSet.Count == 0)
            {
                timeMgr = null;
                return;
            }
            timeMgr = new PriceUnitTimeMgr(BarWindow, BarWidth, TimeKeeper, fullBarSet);
            timeMgr.Initialize();
        }


        /// <summary>
        /// Order matters: the bars must exist before the time axis is built, and the axis before
        /// the series are filled against it.
        /// </summary>
        private void HandleDataResponse()
        {
            GetInitialData();
            RebuildTime();
            RebuildData();
        }

        /// <summary>
        /// Applies the instrument's current bar-cache bar to its last line-break bar, appends a new
        /// bar when the manager reports one, places the bar's time on the shared axis and writes
        /// only the flagged values into that instrument's series. Returns an UPDATE event covering
        /// all instruments, or null on error, no change, an invalid slot, or a slot more than
        /// BarsBack before the reference bar.
        /// </summary>
        internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            int instIndex = GetInstIndex(inst);
            if (instIndex < 0)
            {
                log.Error("BaseInst not found " + inst);
                return null;
            }
            BaseBar bar = eventArgs.CurBarCache[eventArgs.CurBar];
            List<PriceUnitBar> bars = fullBarSet[instIndex];
            PriceUnitBar latestBar = null;
            PriceUnitBar reversalBar = null;
            // The reversal bar is reversalAmount places from the end, counting the last bar: with
            // 10 bars and reversal 3 it is bars[7].
            int reversalAmount = BarWidth.PFReversal;
            if (bars != null && bars.Count > 0)
            {
                latestBar = bars[bars.Count - 1];
                if (bars.Count >= reversalAmount)
                {
                    reversalBar = bars[bars.Count - reversalAmount];
                }
            }

            var scale = AspenScale.scaleFactory(inst.InstData.Scale);
            int extreme;
            if (reversalBar != null)
            {
                // Reversal level handed to the manager: the reversal bar's low for an up bar, its
                // high for a down bar; without enough bars the minimum or maximum int is passed
                // instead.
                extreme = (latestBar.Dir == DirectionField.Direction.UP) ? reversalBar.Low(1) : reversalBar.High(1);
            }
            else
            {
                extreme = (latestBar.Dir == DirectionField.Direction.UP) ? Int32.MinValue : Int32.MaxValue;
            }
            // latestBar is passed by ref, so afterwards it refers to the bar to store, either the
            // updated last bar or a new one; the result is a set of flags.
            var changedVals = tlbMgr.AddTick(ref latestBar, bar, BarWidth.PFMethod, extreme);

            // A zero result means nothing changed.
            if (changedVals == LineBreakMgr.ChangedVals.ERROR || changedVals == 0)
            {
                return null;
            }

            if (changedVals == LineBreakMgr.ChangedVals.NEW_BAR_ADDED)
            {
                bars.Add(latestBar);
            }

            // The series may be shorter than this slot, which is why they are padded below.
            int insertionIndex = timeMgr.InsertUpdateNewTick(latestBar.Time);
            if (InstEnums.IsNotANumber(insertionIndex))
            {
                return null;
            }
            bool visible = true;
            int biCopy = timeMgr.RefBarIndex;
            // The stored values are updated either way; only the event is skipped. Example:
            // RefBarIndex 200 and BarsBack 50 hide updates at slots below 150.
            if (insertionIndex < biCopy - BarWindow.BarsBack)
            {
                visible = false;
            }

            InstUpdateCollection iuc = new InstUpdateCollection();
            foreach (BaseInst localInst in instToSeries.Keys)
            {
                InstEntry[] instEntries = null;
                InstUpdate iu = null;
                if (visible)
                {
                    instEntries = GetInstEntries(localInst);
                    iu = new InstUpdate(localInst, instEntries);
                }
                foreach (TSCSeries series in instToSeries[localInst])
                {
                    var localModify = false;
                    // Only the ticking instrument's series change; the other instruments' series
                    // are still listed in the update, marked unmodified.
                    if (inst.Equals(localInst))
                    {
                        if (series.Descriptor == TSCDescriptor.PF_DIRECTION)
                        {
                            // fill any holes
                            var vals = series.Vals;
                            while (vals.Count <= insertionIndex)
                            {
                                vals.Add(DirectionField.Gap);
                                localModify = true;
                            }
                            // The direction slot is written only when a bar was added or the
                            // direction flipped.
                            if ((changedVals & (LineBreakMgr.ChangedVals.NEW_BAR_ADDED | LineBreakMgr.ChangedVals.DIRECTION_CHANGED)) != 0)
                            {
                                vals[insertionIndex] = new DirectionField(latestBar.Dir);
                            }
                        }
                        else
                        {
                            // fill any holes
                            var vals = series.DoubleVals;
                            while (vals.Count <= insertionIndex)
                            {
                                vals.Add(Double.NaN);
                                localModify = true;
                            }

                            // Each price field is rewritten only if its own flag or NEW_BAR_ADDED
                            // is set.
                            switch (series.Descriptor.Id)
                            {
                                case TSCDescriptor.PF_HIGH_ID:
                                    {
                                        if ((changedVals & (LineBreakMgr.ChangedVals.NEW_BAR_ADDED | LineBreakMgr.ChangedVals.HIGH_CHANGED)) != 0)
                                        {
                                            vals[insertionIndex] = ScalePrice(latestBar.High(1), series.Descriptor, scale);
                                        }
                                        break;
                                    }
                                case TSCDescriptor.PF_LOW_ID:
                                    {
                                        if ((changedVals & (LineBreakMgr.ChangedVals.NEW_BAR_ADDED | LineBreakMgr.ChangedVals.LOW_CHANGED)) != 0)
                                        {
                                            vals[insertionIndex] = ScalePrice(latestBar.Low(1), series.Descriptor, scale);
                                        }
                                        break;
                                    }
                                case TSCDescriptor.PF_OPEN_ID:
                                    {
                                        if ((changedVals & (LineBreakMgr.ChangedVals.NEW_BAR_ADDED | LineBreakMgr.ChangedVals.OPEN_CHANGED)) != 0)
                                        {
                                            vals[insertionIndex] = ScalePrice(latestBar.Open, series.Descriptor, scale);
                                        }
                                        break;
                                    }
                                case TSCDescriptor.PF_CLOSE_ID:
                                    {
                                        if ((changedVals & (LineBreakMgr.ChangedVals.NEW_BAR_ADDED | LineBreakMgr.ChangedVals.CLOSE_CHANGED)) != 0)
                                        {
                                            vals[insertionIndex] = ScalePrice(latestBar.Close, series.Descriptor, scale);
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    if (visible)
                    {
                        // localModify is true only when padding lengthened the series.
                        SeriesUpdate su = new SeriesUpdate(localInst, series,
                                                           Int32.MinValue,
                                                           localModify,
                                                           instEntries);
                        iu.Add(su);
                    }

                }
                if (visible)
                {
                    iuc.Add(iu);
                }
            }

            if (!visible)
            {
                return null;
            }
            // The reference index is the one read before the series were updated.
            return new DataEventArgs(timeMgr.TimeArray,
                                            iuc,
                                            biCopy,
                                            DataEventArgs.DataEventType.UPDATE);
        }
        /// <summary>
        /// Returns null on every call.
        /// </summary>
        protected override DataEventArgs CheckNewBar()
        {
            // the last bar is constantly changing - no new bar
            return null;
        }
        #endregion

        #region Abstract class implementation and callbacks

        protected override bool RequiresZeroMinute
        {
            get
            {
                return false;
            }
        }

        protected override bool WaitRequestOutstanding
        {
            get
            {
                return false;
            }
        }

        protected override BaseInst.PrimitiveBarWidth PrimitiveBW
        {
            get
            {
                // Evaluated from the current bar width on each call, unlike useDaily.
                return BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY ? BaseInst.PrimitiveBarWidth.DAILY : BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
            }
        }

        /// <summary>
        /// Dispatches bar-cache events: ticks go to AddTick, a replace with request id 0 refills
        /// the series, each satisfied request is ticked off until none remain and the data is
        /// rebuilt, and a VOCV change restarts the request cycle. Instrument entries are updated
        /// first for every event. Exceptions are logged and swallowed.
        /// </summary>
        protected override void OnBarCacheChanged(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                BarCacheEventArgs bce = (BarCacheEventArgs)parms;

                if (log.IsDebugEnabled)
                {
                    log.Debug("OnBarCacheChanged called");
                }
                UpdateInstEntries((BaseInst)sender, bce.InstList);
                switch (bce.ChangedVal)
                {
                    case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
                    case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
                        {
                            DataEventArgs ide = null;
                            if (timeMgr == null)
                            {
                                return;
                            }
                            ide = AddTick((BaseInst)sender, bce);
                            if (ide != null)
                            {
                                tscParent.SendDataEventToStudiesAndParent(ide);
                            }
                        }
                        break;
                    case BarCacheEventArgs.ChangedVals.REPLACE:
                        {
                            // A replace carrying a nonzero request id is ignored here.
                            if (bce.RequestID == 0)
                            {
                                RebuildData();
                            }
                        }
                        break;

                    case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
                        {
                            if (log.IsDebugEnabled)
                            {
                                log.Debug("Got request satisfied: " + bce);
                            }
                            // An id not in the list leaves it unchanged; when the list is already
                            // empty, any satisfied request triggers a rebuild.
                            if (outstandingRqstIds.Count != 0)
                            {
                                outstandingRqstIds.Remove(bce.RequestID);
                            }
                            if (outstandingRqstIds.Count == 0)
                            {
                                HandleDataResponse();
                            }
                        }
                        break;
                    case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
                        {
                            // The bar date calculator is reset for the sending instrument before
                            // the full request cycle restarts.
                            InitBarDateCalculator(sender as BaseInst);
                            RebuildAll();
                        }
                        break;
                    default:
                        {
                            log.Error("Internal error: undefined changed val:" + bce.ChangedVal);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                log.Warn("Sender:" + sender + ", parms:" + ((parms != null) ? parms.ToString() : null) + ", exception:" + e, e);
            }
        }
        /// <summary>
        /// Only logs; holiday changes do not rebuild this cache.
        /// </summary>
        protected override void OnHolidayInfoChanged(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
            {
                return;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug("OnHolidayInfoChanged called");
            }
        }

        /// <summary>
        /// Resends the current data unchanged as a REPLACE; this also runs CheckDataReRequest.
        /// </summary>
        protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
            {
                return;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug("OnTimeZoneInfoChanged called");
            }
            if (timeMgr != null && instToSeries.Count > 0)
            {
                SendDataReplaceUpdate(timeMgr.RefBarIndex);
            }
        }

        /// <summary>
        /// parms must be a ConnectionInfo.ConState. On READY, earlier request ids and each
        /// instrument's requests from this cache are dropped before a full rebuild; other states do
        /// nothing.
        /// </summary>
        protected override void OnConnectionInfoChanged(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
            {
                return;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug("OnConnectionInfoChanged called");
            }
            if ((ConnectionInfo.ConState)parms == ConnectionInfo.ConState.READY)
            {
                outstandingRqstIds.Clear();
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    inst.ClearPreviousBarRequests(this);
                }
                RebuildAll();
            }
        }
        #endregion

        #region Disposable implementation
        /// <summary>
        /// Stops watching each instrument's bar cache before clearing the map, and undoes the
        /// constructor's counter increment; a second call returns at once.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            foreach (BaseInst inst in instToSeries.Keys)
            {
                inst.RemoveBarCacheWatcher(this);
            }
            instToSeries.Clear();

            outstandingRqstIds.Clear();

            TimeSeriesCache.TSCLineBreakCounter--;

            base.Dispose();
        }
        #endregion
    }
    /// <summary>
    /// Line-break bar stored in box units: HighBox and LowBox are box numbers scaled by High and
    /// Low, while Open, Close and Dir are kept as given. The setters let the last bar be changed in
    /// place.
    /// </summary>
    class PriceUnitBar : BaseBar
    {
        private int highBox;
        private int lowBox;
        private int open;
        private int close;
        private DirectionField.Direction dir;

        /// <summary>
        /// Copies the time and every field into a new bar, so later changes to the copy leave the
        /// source unchanged.
        /// </summary>
        internal PriceUnitBar(PriceUnitBar that)
            : base(that.Time)
        {
            highBox = that.highBox;
            lowBox = that.lowBox;
            dir = that.dir;
            open = that.open;
            close = that.close;
        }
        internal PriceUnitBar(DateTime dateTime, int highBox, int lowBox, DirectionField.Direction dir, int open, int close)
            : base(dateTime)
        {
            this.highBox = highBox;
            this.lowBox = lowBox;
            this.dir = dir;
            this.open = open;
            this.close = close;
        }

        internal int HighBox
        {
            get { return highBox; }
            set { highBox = value; }
        }
        internal int LowBox
        {
            get { return lowBox; }
            set { lowBox = value; }
        }
        /// <summary>
        /// Box number times box size: HighBox 42 with box size 5 gives 210.
        /// </summary>
        internal int High(int boxSize)
        {
            return highBox * boxSize;
        }
        internal int Low(int boxSize)
        {
            return lowBox * boxSize;
        }
        internal DirectionField.Direction Dir
        {
            get { return dir; }
            set { dir = value; }
        }
        internal int Open
        {
            get { return open; }
            set { open = value; }
        }
        internal int Close
        {
            get { return close; }
            set { close = value; }
        }

        public override string ToString()
        {
            return base.ToString() + ", HiBox:" + highBox + ", LowBox:" + lowBox +
                ", Dir:" + dir + ", Open:" + open + ", Close:" + close;
        }

        /// <summary>
        /// Converts a decimal box size to an integer price in scale units; the cast truncates
        /// toward zero, so 0.255 with Units 100 gives 25.
        /// </summary>
        internal static int ComputeFeedPrice(decimal boxSize, AspenScale scale)
        {
            return (int)(boxSize * (decimal)scale.Units);
        }

    }
}
