using System;
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Core.Util;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.TimeSeries
    {
    //=====================================================================================================
    internal class TSCDaily : TSCBarTypeBase
        {
        #region Member Variables
        //---------------------------------------------------------------------
        private static readonly DateTime MinBarRequestDate = new DateTime(1900, 01, 01);
        private BarWindowState gapBarWindowState;
        private int gapPriorBackBars;
        private int gapPriorForwardBars;
        private int gapDataRequestCount;

        private const int MAX_GAP_DATA_RQST_COUNT = 300;

        internal DailyTimeMgr timeMgr;
        private DailyDataMgr dataMgr;

        /// <summary>
        /// This TimeSeriesCache's member TSEDataMgr (starts being managed after our initialization)
        /// </summary>
        internal TSEDataMgr tseDataMgr { get; private set; }

        internal int curRefBarIndex;

        internal List<int> outstandingRqstIds;
        #endregion

        #region TSCDaily Constructors
        internal TSCDaily( TimeSeriesCache tscParent, bool enableTSE )
            :
            base( tscParent )
            {
            //init class fields and become parent BaseInstTable watcher
            this.enableTSE = enableTSE;
            if ( enableTSE )
                tseDataMgr = new TSEDataMgr( this );
            outstandingRqstIds = new List<int>();
            dataMgr = new DailyDataMgr( this );

            //let our parent listener track the number of Daily TSCache children and report it upstream
            //on request.
            TimeSeriesCache.TSCDailyCounter++;
            }
        //=====================================================================================================

        internal override bool SaveExternalLastTSEBar( TSEExtendBar tseBar )
            {
            if ( tseDataMgr != null )
                {
                bool retVal = tseDataMgr.SaveExternalLastTSEBar( tseBar );
                // An external TSE bar triggers a rebuild only when no daily or TSE request is
                // pending; otherwise the completing request rebuilds.
                if ( retVal && outstandingRqstIds.Count == 0 && !tseDataMgr.HasOutstandingRequest() )
                    {
                    RebuildData();
                    }
                return retVal;
                }

            //default is to return false indicating the bar wasn't added
            return false;
            }

        internal override void BarWindowChanged()
            {
            if (log.IsDebugEnabled)
                log.Debug("BarWindowChanged called");

            RebuildAll();
            }
        //---------------------------------------------------------------------

        internal override void DataRulesChanged()
            {
            if ( log.IsDebugEnabled )
                log.Debug("DataRulesChanged called");

            RebuildAll();
            }
        //=====================================================================================================

        protected override void ClearTimeManager()
            {
            timeMgr = null;
            }
        protected override void RebuildAll()
            {
            // Reset the re-request bookkeeping so that a fresh rebuild starts its growth and retry
            // count from zero.
            gapPriorBackBars = 0;
            gapPriorForwardBars = 0;
            gapDataRequestCount = 0;

            if ( log.IsDebugEnabled )
                log.Debug("RebuildAll called");

            BarWindowState barWindow = BarWindow;

            // With NoGap, gap bars are later pruned from the time array, so asking for 20% more
            // bars back leaves enough after pruning. For example, BarsBack 100 becomes 120. This
            // only applies when the reference time is DateTime.MaxValue, which marks a window
            // anchored at the newest bar.
            if ( TSCDataRules.NoGap )
                {
                //Always request more than we need if RefBarTime is DateTime.MaxValue
                if ( barWindow.RefBarTime.Equals( DateTime.MaxValue ) )
                    barWindow = new BarWindowState(barWindow.RefBarTime, (int)Math.Round(barWindow.BarsBack * 1.2), barWindow.BarsForward);
                }

            // Remember the window actually requested; CheckForDataReRequest grows this copy, not
            // BarWindow, when pruning or cache limits leave too few bars.
            gapBarWindowState = barWindow;

            RebuildTime(barWindow);
            if ( timeMgr != null && timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0 )
                {
                // Request the whole span the time manager produced, from its first bar time to its
                // last.
                DateTimePair dtp = new DateTimePair(timeMgr.TimeArray[0], timeMgr.TimeArray[timeMgr.TimeArray.Count - 1]);
                RequestData(dtp);
                }
            else if (instToSeries.Count == 0)
                {
                //send a CLEAR-DataEventArgs if no instruments in the list of insts to watch (can happen
                //when we've had at least one subscription to a TSC/inst, but then everyone unsubscribed),
                //by sending an empty CLEAR DataEventArgs...
                //Must have an event here so that clients know to remove their references. Length zero is
                //legal.
                DataEventArgs e = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                tscParent.SendDataEventToStudiesAndParent(e);
                }
            else
                {
                if ( log.IsDebugEnabled ) log.Debug( "Daily RebuildAll doing nothing" );  
                }
            }
        //---------------------------------------------------------------------
        protected override void RebuildData()
            {
            try
                {
                if ( log.IsDebugEnabled )
                    log.Debug("RebuildData called");

                if (instToSeries.Count == 0)
                    {
                    DataEventArgs e = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                    tscParent.SendDataEventToStudiesAndParent(e);
                    return;
                    }
                if ( timeMgr == null )
                    return;

                // The reference bar index is captured before pruning or cache limiting.
                // SendDataReplaceUpdate then re-reads it after those steps shift the array.
                int refBarIndex = timeMgr.RefBarIndex;
                int maxTimeIndex = refBarIndex + timeMgr.BarsForward;
                // BarsForward can reach past the end of the time array. The build index is clamped
                // to the last bar, and nothing is built if the array is empty.
                if ( maxTimeIndex >= timeMgr.TimeArray.Count && instToSeries.Count > 0 )
                    {
                    string info = "MaxTimeIndex:" + maxTimeIndex + " too big, refBarIndex:" + refBarIndex + ", timeCnt:" + timeMgr.TimeArray.Count + ", barsFwd:" + timeMgr.BarsForward + ", instCount:" + instToSeries.Count;
                    if ( timeMgr.TimeArray.Count > 0 ) log.Error(info);
                    if ( timeMgr.TimeArray.Count > 0)
                        maxTimeIndex = timeMgr.TimeArray.Count - 1;
                    else
                        return;
                    }

                //rebuild the series of each open inst from its BarCache
                foreach ( BaseInst openInst in instToSeries.Keys )
                    {
                    List<TSCSeries> tscseries = instToSeries[openInst];
                    //replace each series with a fresh one so that we don't
                    //erase any old references
                    for ( int n = 0 ; n < tscseries.Count ; n++ )
                        {
                        tscseries[n] = new TSCSeries(tscseries[n].Descriptor);
                        }                    

                    // Only watched instruments are rebuilt; the others keep the empty series just
                    // created. Storing the daily cache's modification counter lets
                    // OnBarCacheChanged tell later whether history changed since this build.
                    if ( openInst.IsWatching )
                        {
                        dataMgr.BuildBarsFromInstrument(openInst, maxTimeIndex);
                        //update bin min counters with openInst daily state
                        getBarTypeCounters(openInst).DailyCounter = openInst.DailyCache.HistoricalModificationCounter;
                        }
                    }

                SendDataReplaceUpdate(refBarIndex);                
                }
            catch (Exception e)
                {
                log.Warn(e.StackTrace, e);
                }
            }
        //---------------------------------------------------------------------

        protected override void SendDataReplaceUpdate()
            {
            SendDataReplaceUpdate( timeMgr.RefBarIndex );
            }
        private void SendDataReplaceUpdate( int refBarIndex )
            {
            if ( log.IsDebugEnabled) log.Debug("SendDataReplaceUpdate called");

            if ( timeMgr == null || instToSeries.Count == 0 )
                return;

            //Prune gap bars from the time array
            if ( TSCDataRules.NoGap )
                {
                PruneTimeAndUpdates();
                refBarIndex = timeMgr.RefBarIndex;
                }
            if ( TSCDataRules.CacheBar > 0 )
                {
                LimitCacheBarTimeAndUpdates();
                refBarIndex = timeMgr.RefBarIndex;
                }

            // Send a copy, so later pruning or a re-request cannot change the array clients
            // received.
            List<DateTime> timeArray = new List<DateTime>(timeMgr.TimeArray);

            //loop through every instrument in our collection
            InstUpdateCollection instUpdateColl = new InstUpdateCollection();
            foreach ( BaseInst openInst in instToSeries.Keys )
                {
                //These are the current known updates in the serverstate so we send those so that
                //students can use the in InstrumentPad
                InstEntry[] instEntries = GetInstEntries( openInst );
                InstUpdate instUpdate = new InstUpdate(openInst, instEntries);

                foreach ( TSCSeries series in instToSeries[openInst] )
                    {
                    // A bar index of -1 with the replace flag marks the series as replacing the
                    // whole series, not updating one bar.
                    SeriesUpdate seriesUpdate = new SeriesUpdate( openInst, series, -1, true, instEntries );
                    instUpdate.Add( seriesUpdate );
                    }
                instUpdateColl.Add( instUpdate );
                }
            if ( instUpdateColl.Count > 0)
                {
                DataEventArgs dataEventArgs = new DataEventArgs(timeArray, instUpdateColl, refBarIndex, DataEventArgs.DataEventType.REPLACE);
                tscParent.SendDataEventToStudiesAndParent(dataEventArgs);
                }
            // Only after the REPLACE is sent, check whether pruning or cache limiting left fewer
            // bars than the window needs.
            if ( TSCDataRules.NoGap || TSCDataRules.CacheBar > 0 )
                CheckForDataReRequest(refBarIndex);
            }

        private void RequestData( DateTimePair dtp )
            {
            if ( log.IsDebugEnabled ) log.Debug( "RequestData called " + dtp );

            if ( instToSeries.Count > 0 )
                {
                // Ids from any earlier request are dropped, so only replies to this request count
                // toward completion.
                outstandingRqstIds.Clear();
                if ( tseDataMgr != null )
                    {
                    tseDataMgr.ClearPreviousRequest(); //This clears the previous request and request any RTExtendBars if needed
                    }

                foreach ( BaseInst inst in instToSeries.Keys )
                    {
                    //clear the previous bar requests of each instrument for
                    //subsequent re-request of its bars
                    inst.ClearPreviousBarRequests( this );
                    }
                //request the barWindow worth of bars for each open inst
                RequestCoreData(instToSeries.Keys, dtp);

                // Data is marked as not cleared only when at least one bar request actually went
                // out.
                if ( outstandingRqstIds.Count > 0 )
                    isCleared = false;
                }
            }
        //---------------------------------------------------------------------

        private void RequestCoreData(ICollection<BaseInst> insts, DateTimePair origDtp)
            {
            // Start dates before 1900-01-01 are clamped to that date.
            if ( origDtp.StartDate.CompareTo(MinBarRequestDate) < 0)
                origDtp.StartDate = MinBarRequestDate;

            // RequestDaysBack gives the piece size in days for daily bars. It is scaled by roughly
            // the days in one bar of the wider widths so that each piece covers a similar number
            // of bars. For example, weekly gives 7 times, and quarterly gives 120 times.
            int daysBack = BaseInst.RequestDaysBack(BaseInst.PrimitiveBarWidth.DAILY);
            if ( BarWidth.WidthType == BarWidthVal.BarWidthType.WEEKLY )
                daysBack *= 7;
            if ( BarWidth.WidthType == BarWidthVal.BarWidthType.MONTHLY )
                daysBack *= 30;
            if ( BarWidth.WidthType == BarWidthVal.BarWidthType.QUARTERLY )
                daysBack *= 120;
            if ( BarWidth.WidthType == BarWidthVal.BarWidthType.YEARLY )
                daysBack *= 365;

            //find today's date
            DateTime dateToday = DateTime.Now.Date;

            DateTimePair dtp2 = null;
            DateTimePair dtp = origDtp;

            if ( timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0 )
                {
                // When today falls inside the range (more than five days after its start and
                // before its end), the range is split at the bar holding yesterday. The recent
                // part is then requested whole and ahead of the older pieces.
                if ( dateToday > origDtp.StartDate.AddDays(5) && dateToday < origDtp.EndDate )
                    {
                    // If the exact time is not found, BinarySearch returns the complement of the
                    // insertion point, so ~pos - 1 is the last bar at or before yesterday. pos
                    // must be above 0 so that the older part is not empty.
                    int pos = timeMgr.TimeArray.BinarySearch(dateToday.AddDays(-1));
                    if ( pos < 0 )
                        pos = ~pos - 1;
                    if ( pos > 0 && pos < timeMgr.TimeArray.Count )
                        {
                        // The older part ends one minute before the split bar, so the two parts
                        // never overlap.
                        dtp = new DateTimePair(origDtp.StartDate, timeMgr.TimeArray[pos].AddMinutes(-1));
                        dtp2 = new DateTimePair(timeMgr.TimeArray[pos], origDtp.EndDate);
                        }
                    }
                }
            //break the dateset into smaller: maybe not necessary for Daily request
            List<DateTimePair> dtpArray = BarCacheHandler.DateTimePairCache.BreakIntoSmallerPieces(dtp, daysBack);
            if ( dtp2 != null )
                {
                // Putting the recent part first means it is requested before the older pieces.
                dtpArray.Insert(0, dtp2);
                }
            foreach ( DateTimePair dtpTemp in dtpArray )
                {
                foreach ( BaseInst inst in insts )
                    {
                    //request the pieces from each barcache, and store the rqst id
                    int rqstId = inst.RequestBars(this, dtpTemp.StartDate, dtpTemp.EndDate, BaseInst.PrimitiveBarWidth.DAILY);
                    // A zero id is not recorded, so it does not hold up completion of the request.
                    if ( rqstId != 0 )
                        {
                        outstandingRqstIds.Add(rqstId);
                        if ( log.IsDebugEnabled ) log.Debug("Daily RequestCoreData id: " + rqstId + ", inst: " + inst.LookupSymbol + ", dtp: " + dtpTemp);
                        //store the outstanding rqt id for each pending inst barcache; when they're
                        //all satisfied we'll load them into the timeseries
                        }
                    // With TSE enabled, one-minute bars are requested for the same span alongside
                    // the daily bars.
                    if ( tseDataMgr != null )
                        tseDataMgr.RequestOneMinuteBars( inst, dtpTemp.StartDate, dtpTemp.EndDate);
                    }
                }
            }

        //=====================================================================================================
        private void RebuildTime(BarWindowState barWindow)
            {
            try
                {
                if ( log.IsDebugEnabled )
                    log.Debug("RebuildTime called");
                // The time manager is cleared first, so on empty input or an exception it stays
                // null, and the callers skip their work.
                timeMgr = null;

                zeroBarTypeCounters();

                if (instToSeries.Count == 0)
                    return;

                //Assume here and below that if Use Non-trading days is On then all instruments
                //have a holiday ID greater than zero
                List<int> holidayIDs = new List<int>();
                // Despite the name, the trading days are combined with OR, so the time axis
                // includes any day on which some watched instrument trades. A value of 50 or less
                // is replaced by ALL_WEEK_NO_SUNDAY, and so is a result of 0.
                int dowAnd = 0;

                //Build the holidayIDs array using all the watched instruments
                //If no watched instruments use a null list
                //Evaluate the DOWs by performing an OR on the instruments' trading DOWs
                foreach ( BaseInst openInst in instToSeries.Keys )
                    {
                    //each instrument in the instruments list. Collect what we need
                    //to construct our TimeManager
                    if ( openInst.IsWatching )
                        {
                        if (!holidayIDs.Contains(openInst.InstData.HolidayID))
                            holidayIDs.Add(openInst.InstData.HolidayID);

                        dowAnd |= (openInst.InstData.TradingDOWs > 50 ? openInst.InstData.TradingDOWs : (int)DayOfWeekMap.ALL_WEEK_NO_SUNDAY);
                        }
                    }
                // With no watched instrument, null is passed instead of an empty holiday list.
                int[] arrHolidayIDs = (holidayIDs.Count > 0 ? holidayIDs.ToArray() : null);
                timeMgr = new DailyTimeMgr( barWindow, BarWidth, TimeKeeper, arrHolidayIDs, TSCDataRules, dowAnd == 0 ? DayOfWeekMap.ALL_WEEK_NO_SUNDAY : (DayOfWeekMap)dowAnd);
                timeMgr.Initialize();
                }
            catch ( Exception e )
                {
                log.Error(e, e);
                }
            }
        //---------------------------------------------------------------------

        private void CheckForDataReRequest(int refBarIndex)
            {
            // Wait until every outstanding request has been answered before judging whether the
            // bars are enough.
            if (outstandingRqstIds.Count > 0)
                return;
            gapDataRequestCount++;
            // After MAX_GAP_DATA_RQST_COUNT checks, growth happens only in a direction whose bar
            // count rose since the last check. This stops endless re-requests when the server has
            // no more data.
            bool maxDataRequest = (gapDataRequestCount > MAX_GAP_DATA_RQST_COUNT);

            log.Debug("CheckForDataReRequest maxDataRequest " + maxDataRequest + ", count " + gapDataRequestCount);
            int prevBarsBack = gapBarWindowState.BarsBack;
            int prevBarsForward = gapBarWindowState.BarsForward;
           
            int barsBack = prevBarsBack;
            int barsForward = prevBarsForward;

            // These are the bars up to and including the reference bar, and the bars after it.
            int numTimeBarsBack    = refBarIndex + 1;
            int numTimeBarsForward = timeMgr.TimeArray.Count - refBarIndex - 1;

            //We only want to request data once if we are stuck trying to get gapless data
            bool reqBackMoreData = (numTimeBarsBack > gapPriorBackBars || !maxDataRequest);
            bool reqFwdMoreData = (numTimeBarsForward > gapPriorForwardBars || !maxDataRequest);

            gapPriorBackBars = numTimeBarsBack;
            gapPriorForwardBars = numTimeBarsForward;

            bool needsReRequest = false;
            //Are we requesting enough data to go back barWindow.BarsBack?
            if ( (BarWindow.BarsBack > numTimeBarsBack || TSCDataRules.CacheBar > numTimeBarsBack ) && reqBackMoreData)
                {
                needsReRequest = true;
                // The shortfall is doubled and added to the last requested size. For example, a
                // window of 100 with 40 bars found after a request of 120 gives 120 + 60 * 2 =
                // 240. If the shortfall comes only from CacheBar, this adds nothing, so the size
                // doubles instead.
                int newBarsBack = barsBack + (BarWindow.BarsBack - numTimeBarsBack) * 2;
                if (newBarsBack > barsBack)
                    barsBack = newBarsBack;
                else
                    barsBack = barsBack * 2;
                }
            // Forward bars are only sought when the window has a fixed reference time; a
            // DateTime.MaxValue reference has nothing after the newest bar.
            if ( (BarWindow.BarsForward > numTimeBarsForward && BarWindow.RefBarTime != DateTime.MaxValue) && reqFwdMoreData )
                {
                needsReRequest = true;
                int newBarsFwd = barsForward + (BarWindow.BarsForward - numTimeBarsForward) * 2;
                if (newBarsFwd > barsForward)
                    barsForward = newBarsFwd;
                else
                    barsForward = barsForward * 2;
                }

            if ( needsReRequest)
                {
                log.Debug("ReRequest BarsBack " + gapBarWindowState.BarsBack + " -> " + barsBack + " , BarsForward " + gapBarWindowState.BarsForward + " -> " + barsForward);
                gapBarWindowState = new BarWindowState(gapBarWindowState.RefBarTime, barsBack, barsForward);

                // The time manager is rebuilt only when it cannot adopt the larger window in
                // place.
                if ( !timeMgr.ResetBarWindowState(gapBarWindowState ) )
                    {
                    //rebuild the timeMgr if it couldn't take on the new window
                    RebuildTime(gapBarWindowState);
                    }

                if ( timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0 )
                    {
                    DateTimePair dtp = new DateTimePair(timeMgr.TimeArray[0], timeMgr.TimeArray[timeMgr.TimeArray.Count - 1]);
                    RequestData(dtp);
                    }
                }
            }
        //---------------------------------------------------------------------
        //This prunes gap bars from the timeManager and its series
        //  assumes that dates are sorted
        //---------------------------------------------------------------------
        internal void PruneTimeAndUpdates()
            {
            //Find the top of the list
            int originalListSize = timeMgr.TimeArray.Count;

            // Bars are removed below, so the cached reference index must be recomputed afterwards.
            timeMgr.ClearRefBarCache();

            DateTime startDate;

            bool nonGapDataFound = false;      // only remove blank/gap bars if we found non-gap data
            // startDate is one bar width before today. Bars after it are recent and are never
            // pruned; the loop stops when it reaches them.
            switch (BarWidth.WidthType)
                {
                case BarWidthVal.BarWidthType.WEEKLY:
                    startDate = TimeKeeper.UtcNow.Date.AddDays(-7 * BarWidth.BarWidth);
                    break;
                case BarWidthVal.BarWidthType.MONTHLY:
                    startDate = TimeKeeper.UtcNow.Date.AddMonths(-BarWidth.BarWidth);
                    break;
                case BarWidthVal.BarWidthType.QUARTERLY:
                    startDate = TimeKeeper.UtcNow.Date.AddMonths(-3 * BarWidth.BarWidth);
                    break;
                case BarWidthVal.BarWidthType.YEARLY:
                    startDate = TimeKeeper.UtcNow.Date.AddYears(-BarWidth.BarWidth);
                    break;
                default:
                    startDate = TimeKeeper.UtcNow.Date.AddDays(-BarWidth.BarWidth);
                    break;
                }
            for ( int i = 0 ; i < originalListSize ; i++ )
                {
                // Stop at the first recent bar, or when removals have made the array shorter than
                // i. If no data was seen before that point, all leading bars up to i are gap-only
                // and are removed together.
                if ( timeMgr.TimeArray.Count <= i || (BarWidth.BarWidth > 0 && timeMgr.TimeArray[i] > startDate) )
                    {
                    if (!nonGapDataFound)
                        {
                        timeMgr.TimeArray.RemoveRange(0, i);
                        foreach ( BaseInst openInst in instToSeries.Keys )
                            {
                            foreach ( TSCSeries series in instToSeries[openInst] )
                                {
                                // A series holds either DoubleVals or Vals, and DoubleVals is
                                // checked first. A NaN double or an IsGap bar counts as a gap.
                                if ( series.DoubleVals.Count > i )
                                    series.DoubleVals.RemoveRange(0, i);
                                else if ( series.Vals.Count > i )
                                    series.Vals.RemoveRange(0, i);
                                }
                            }
                        }
                    break;
                    }
                bool found = false;
                foreach ( BaseInst openInst in instToSeries.Keys )
                    {
                    //look for non-gap data at this index in every series of the instrument
                    foreach ( TSCSeries series in instToSeries[openInst] )
                        {
                        if ( series.DoubleVals.Count > i )
                            {
                            if (Double.IsNaN(series.DoubleVals[i]))
                                continue;
                            nonGapDataFound = found = true;
                            break;
                            }
                        else if ( series.Vals.Count > i )
                            {
                            if ( !series.Vals[i].IsGap )
                                {
                                nonGapDataFound = found = true;
                                break;
                                }
                            }
                        }
                    }
                // Gap bars are removed only after the first real data has been found. Gaps before
                // that point stay unless no data is found before the cutoff. The index and the
                // size are stepped back so the next bar moves into slot i.
                if ( !found && nonGapDataFound)
                    {
                    //remove this item from the time and all series lists
                    timeMgr.TimeArray.RemoveAt(i);
                    foreach ( BaseInst openInst in instToSeries.Keys )
                        {
                        foreach ( TSCSeries series in instToSeries[openInst] )
                            {
                            if ( series.DoubleVals.Count > i )
                                series.DoubleVals.RemoveAt(i);
                            else if ( series.Vals.Count > i )
                                series.Vals.RemoveAt(i);
                            }
                        }
                    i--;
                    originalListSize--;
                    }
                }
            }
        //---------------------------------------------------------------------
        //This limits the number of cache back to max cache bars in the series
        //---------------------------------------------------------------------
        private void LimitCacheBarTimeAndUpdates()
            {
            // Keep CacheBar bars up to and including the reference bar. For example, with
            // RefBarIndex 149 and CacheBar 100, 50 bars are removed and the reference index
            // becomes 99.
            int toRemove = timeMgr.RefBarIndex - TSCDataRules.CacheBar + 1 ;
            if ( toRemove > 0)
                {
                timeMgr.TimeArray.RemoveRange(0, toRemove);
                timeMgr.ClearRefBarCache();
                foreach ( BaseInst openInst in instToSeries.Keys )
                    {
                    foreach(TSCSeries series in this.instToSeries[openInst])
                        {                    
                        if ( series.DoubleVals.Count > 0 )
                            {
                            // A series shorter than the amount cut is cleared rather than given an
                            // out-of-range RemoveRange.
                            if ( toRemove> series.DoubleVals.Count )
                                series.DoubleVals.Clear();
                            else
                                series.DoubleVals.RemoveRange(0, toRemove);
                            }
                        else if ( series.Vals.Count > 0 )
                            {
                            if(toRemove > series.Vals.Count)
                                series.Vals.Clear();
                            else
                                series.Vals.RemoveRange(0, toRemove);
                            }
                        }
                    }
                }
            }



        //=====================================================================================================
        protected override DataEventArgs CheckNewBar()
            {
            // Nothing is sent while requests are outstanding; RebuildData sends the full REPLACE
            // once they complete.
            if (timeMgr != null && timeMgr.TimeArray != null && timeMgr.TimeArray.Count > 0
                && instToSeries != null && instToSeries.Count > 0 && outstandingRqstIds.Count == 0)
                {
                int refBarIndex = timeMgr.RefBarIndex;
                //determine whether our refTimeIndex has changed, and if this event is causing any of our
                //subscribed Series to change. Each sequential ref-bar index is a new timeBar.               
                if ( curRefBarIndex != refBarIndex )
                    {
                        curRefBarIndex = refBarIndex;

                        InstUpdateCollection coll = new InstUpdateCollection();
                        //loop through every instrument in our collection
                        foreach ( BaseInst openInst in instToSeries.Keys )
                            {
                            //These are the current known updates in the serverstate so we send those so that
                            //students can use the in InstrumentPad
                            InstEntry[] instEntries = GetInstEntries(openInst);
                            InstUpdate update = new InstUpdate(openInst, instEntries);
                            List<TSCSeries> tscseries = instToSeries[openInst];
                            foreach ( TSCSeries series in tscseries )
                                {
                                SeriesUpdate seriesUpdate = new SeriesUpdate(openInst, series, int.MinValue, false, instEntries);
                                update.Add( seriesUpdate );
                                }

                            coll.Add( update );
                            }

                        // Unlike SendDataReplaceUpdate, this passes the live time array and not a
                        // copy.
                        return new DataEventArgs(timeMgr.TimeArray, coll, timeMgr.RefBarIndex, DataEventArgs.DataEventType.UPDATE);
                    }
                }
            return null;
            }
        //=====================================================================================================
        #region Internal properties, etc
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
                return (outstandingRqstIds.Count != 0);
                }
            }

        protected override BaseInst.PrimitiveBarWidth PrimitiveBW
            {
            get
                {
                return BaseInst.PrimitiveBarWidth.DAILY;
                }
            }
        #endregion

        #region Overridden OnBarCacheChanged delegate

        protected override void OnBarCacheChanged( IAspenDisposable sender, object parms )
            {
            try
                {
                if ( isDisposed ) return;

                BaseInst openInst = sender as BaseInst;

                if (openInst == null)
                    {
                    log.Error("Sender isn't BaseInst: " + sender);
                    return;
                    }
                // The bar cache is marked as out of the queue before any early return below.
                BarCacheEventArgs eventArgs = (BarCacheEventArgs)parms;
                if ( eventArgs.CurBarCache != null )
                    eventArgs.CurBarCache.InQueue = false;

                // Replies to TSE one-minute requests are handled apart from the daily request ids.
                // The data is rebuilt only when both request sets are empty.
                if ( tseDataMgr != null && tseDataMgr.IsOutstandingRequest( eventArgs.RequestID, eventArgs.ChangedVal ) )
                    {
                    if ( !tseDataMgr.HasOutstandingRequest() && outstandingRqstIds.Count == 0)
                        RebuildData();
                    return;
                    }

                if ( log.IsDebugEnabled) log.Debug("OnBarCacheChanged called");                

                UpdateInstEntries(openInst, eventArgs.InstList);

                switch ( eventArgs.ChangedVal )
                    {
                    case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
                    case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
                        DataEventArgs args = null;

                        //jump out if our bin minute arrays are not yet built or are empty
                        if ( timeMgr == null || timeMgr.TimeArray == null || timeMgr.TimeArray.Count == 0 || isCleared )
                            return;

                        // Live ticks are ignored while a history request is outstanding, since the
                        // rebuild replaces the series anyway.
                        if ( outstandingRqstIds.Count != 0 ) return;

                        //we've added new 1 minute bars that need to be added to each inst Bin Min bar
                        args = dataMgr.AddTick(openInst, eventArgs);
                        if ( args != null)
                            {
                            tscParent.SendDataEventToStudiesAndParent(args);
                            }

                        break;
                    case BarCacheEventArgs.ChangedVals.REPLACE:
                        //In replace situation we free all of the cached date and rebuild all
                        //the data from scratch.
                        if ( eventArgs.RequestID == 0 )
                            {
                            RebuildData();
                            }
                        break;
                    case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
                        if (log.IsDebugEnabled)
                            log.Debug("Got request satisfied: " + eventArgs);
                        // An id that is not in the list is ignored by Remove, and the rebuild
                        // check still runs. When the last id is removed, the rebuild then sends
                        // the REPLACE.
                        if ( outstandingRqstIds.Count != 0 )
                            outstandingRqstIds.Remove( eventArgs.RequestID );

                        BarTypeCounters bins = getBarTypeCounters(openInst);
                        //We rebuild the data when all outstanding requests are satisified
                        if ( outstandingRqstIds.Count == 0 )
                            {
                            RebuildData();
                            }
                            //If our dialy cache counter hasn't changed or if we are not doing a gap
                            //build then just jump out without rebuilding the time and cache data                    
                        else if ( openInst.DailyCache == null || (openInst.DailyCache.HistoricalModificationCounter == bins.DailyCounter || TSCDataRules.NoGap) )
                            {
                            if ( log.IsDebugEnabled )
                                log.Debug("Skipping rebuild:" + eventArgs + ", dailyCtr:" + bins.DailyCounter + " hc:" + GetHashCode());
                            }
                        break;
                    case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
                        // A full rebuild happens only when InitBarDateCalculator reports that the
                        // trading-date calculator changed.
                        if ( InitBarDateCalculator(openInst) )
                            {
                            if ( log.IsDebugEnabled )
                                log.Debug("VOCV_CHANGED causing BarDateCalculator re-init: calling ReBuildAll()");
                            //TradingDate Calculator changed in some drastic way requiring regeneration of the TSCache
                            RebuildAll();
                            }
                        break;
                    default:
                        log.Error("Internal error: undefined changed val:" + eventArgs.ChangedVal);
                        break;
                    }
                }
            catch (Exception ex)
                {
                log.Warn("Sender:" + sender+ ", parms:" + ((parms != null ) ?  parms.ToString() : null ) +", exception:" + ex, ex);
                }
            }
        #endregion

        #region Overridden OnHolidayInfoChanged delegate

        /// <summary>
        /// Gets called when the holiday information changes. Rebuilds the time and data.
        /// </summary>
        protected override void OnHolidayInfoChanged( IAspenDisposable sender, object parms )
            {
            if ( isDisposed ) return;

            if ( log.IsDebugEnabled ) log.Debug("OnHolidayInfoChanged called");

            RebuildAll();
            }

        #endregion

        #region Overridden OnTimeZoneInfoChanged delegate

        /// <summary>
        /// Gets called when a timezone changes for a symbol. All we have to do is sendTheData again
        /// </summary>
        protected override void OnTimeZoneInfoChanged( IAspenDisposable sender, object parms )
            {
            if ( isDisposed ) return;

            if ( log.IsDebugEnabled )
                log.Debug("OnTimeZoneInfoChanged called");

            // A time zone change keeps the bar times and data, so only a fresh REPLACE is sent.
            if ( timeMgr != null && instToSeries.Count > 0 )
                {
                SendDataReplaceUpdate( timeMgr.RefBarIndex );
                }
            }
        #endregion

        #region Overridden OnConnectionInfoChanged delegate

        /// <summary>
        /// Gets called when the connection state changes. Once the connection is ready the
        /// previous requests are cleared and everything is rebuilt and requested again.
        /// </summary>
        protected override void OnConnectionInfoChanged( IAspenDisposable sender, object parms )
            {
            if ( isDisposed ) return;

            if ( log.IsDebugEnabled )
                log.Debug("OnConnectionChanged, connected = " + ( parms != null ? parms.ToString() : null ));

            // parms is cast directly to the connection state, so it must be a
            // ConnectionInfo.ConState.
            if ( ((ConnectionInfo.ConState)parms) == ConnectionInfo.ConState.READY )
                {
                // Old request ids and per-instrument requests are dropped before RebuildAll
                // requests everything again on the new connection.
                outstandingRqstIds.Clear();
                if ( tseDataMgr != null )
                    tseDataMgr.ClearPreviousRequest();
                

                foreach ( BaseInst openInst in instToSeries.Keys )
                    {
                    //clear the previous bar requests of each instrument for
                    //subsequent re-request of its bars
                    openInst.ClearPreviousBarRequests( this );
                    }
                //rebuild and request the barWindow worth of bars
                RebuildAll();
                }
            }
        #endregion

        public void PresetCurBarTime( DateTime dateTime)
            {
            if ( timeMgr != null )
                timeMgr.PresetCurBarTime( dateTime );
            }      

        #region Dispose(bool)
        //---------------------------------------------------------------------
        public override void Dispose()
            {
            if ( isDisposed ) return;

            //remove our table as a watcher
            foreach ( BaseInst openInst in instToSeries.Keys )
                {
                openInst.RemoveBarCacheWatcher(this);
                }
            instToSeries.Clear();

            if ( outstandingRqstIds != null ) outstandingRqstIds.Clear();

            //Let listeners know we've gone the way of the dodo
            TimeSeriesCache.TSCDailyCounter--;

            //Get rid of the reference
            timeMgr = null;
            dataMgr = null;

            //Let the base class clean up after itself
            base.Dispose();
            }
        //---------------------------------------------------------------------
        #endregion
        }
    }

//===========================================================================            
    #endregion
