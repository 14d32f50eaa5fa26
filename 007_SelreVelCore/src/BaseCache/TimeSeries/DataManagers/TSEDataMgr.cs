/*
 * Keeps, per symbol, the latest external time-and-sales bar and the state of a one-minute bar
 * request, and merges the two into one bar for the current period. RequestOneMinuteBars opens a
 * request for recent one-minute bars and records its id as outstanding, and IsOutstandingRequest
 * drops that id once the request is satisfied. SaveExternalLastTSEBar stores each incoming
 * external bar. MergeTSEBarWithOneMinutes takes that bar's volumes and values and adds the
 * one-minute bars after its last update time, through GetAccumulateOneMinuteBars, which keeps
 * running totals so later calls read only newer minutes. Locks are taken as lock(this) first, then
 * the lock on symbolToAccState.
 */
namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    using API.BarCaches;
    using API.TimeServices;
    using API.TSC;
    using BaseCache.Instruments;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Reflection;

    // Handle external data request among multiple barcaches.
    internal class TSEDataMgr
    {
        /// <summary>
        /// Latest external bar per symbol; it is replaced on each save and removed when
        /// IsSupportExtend finds the instrument unsupported.
        /// </summary>
        private ConcurrentDictionary<String, TSEExtendBar> symbolToExtLastBar;
        /// <summary>
        /// Per-symbol request window and running one-minute totals, reset by RequestOneMinuteBars
        /// and emptied by ClearPreviousRequest.
        /// </summary>
        private ConcurrentDictionary<String, AccumulatedState> symbolToAccState;
        /// <summary>
        /// Ids of one-minute requests not yet satisfied. Only the keys matter: every stored value
        /// is false, and id 0 is never added.
        /// </summary>
        internal ConcurrentDictionary<int, Boolean> outstandingRqstIds;
        /// <summary>
        /// Its bar width decides support and the request threshold, and it is passed to
        /// RequestBars.
        /// </summary>
        private TSCBarTypeBase tsc;
        static readonly Logging.ILog log = Logging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region TSE acquires One minute bars record

        /// <summary>
        /// StartRequestTime and EndRequestTime bound the last requested window, and CurBarWidthTime
        /// is the period the totals belong to. StartCombineBarTime and EndCombineBarTime bound the
        /// one-minute bars already folded into AccPrevBar. DateTime.MinValue marks a time as unset,
        /// which makes GetAccumulateOneMinuteBars rebuild from scratch.
        /// </summary>
        internal class AccumulatedState
        {
            public DateTime StartRequestTime { get; set; }
            public DateTime EndRequestTime { get; set; }
            public int RequestId { get; set; }
            public DateTime CurBarWidthTime { get; set; }
            public DateTime StartCombineBarTime { get; set; }
            public DateTime EndCombineBarTime { get; set; }
            public BarCacheHandler.PlainBar AccPrevBar { get; set; }
            public AccumulatedState()
            {
                StartRequestTime = DateTime.MinValue;
                EndRequestTime = DateTime.MinValue;
                CurBarWidthTime = DateTime.MinValue;
                StartCombineBarTime = DateTime.MinValue;
                EndCombineBarTime = DateTime.MinValue;
            }
        }

        #endregion TSE acquires One minute bars record

        internal TSEDataMgr(TSCBarTypeBase tsc)
        {
            this.tsc = tsc;
            this.symbolToExtLastBar = new ConcurrentDictionary<String, TSEExtendBar>();
            this.symbolToAccState = new ConcurrentDictionary<String, AccumulatedState>();
            this.outstandingRqstIds = new ConcurrentDictionary<int, Boolean>();
        }



        /// <summary>
        /// Index instruments (IX) are unsupported, and so are widths that are neither daily nor
        /// intraday. An unsupported result also discards any stored external bar for the symbol.
        /// These methods fall back to LookupSymbol when Symbol is blank, so keys match between
        /// calls.
        /// </summary>
        internal Boolean IsSupportExtend(BaseInst inst)
        {
            string symbol = inst.Symbol;
            if (string.IsNullOrWhiteSpace(symbol))
                symbol = inst.LookupSymbol;

            lock (this)
            {
                Boolean retVal = inst.InstData.InstType != API.Instruments.InstrumentType.IX &&
                        (tsc.BarWidth.isDaily || tsc.BarWidth.IsIntraDay);

                if (!retVal && symbolToExtLastBar.ContainsKey(symbol))
                {
                    TSEExtendBar removeBar;
                    symbolToExtLastBar.TryRemove(symbol, out removeBar);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Id 0 never counts. The satisfying event still returns true so the caller handles it, but
        /// it removes the id, so IsRequestComplete is true from then on.
        /// </summary>
        internal Boolean IsOutstandingRequest(int requestID, BarCacheEventArgs.ChangedVals eventArgs)
        {
            lock (this)
            {
                Boolean isMyRequest = (requestID != 0) && outstandingRqstIds.ContainsKey(requestID);

                if (isMyRequest && (eventArgs == BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED))
                {
                    Boolean boolVal = false;
                    outstandingRqstIds.TryRemove(requestID, out boolVal);
                }
                return isMyRequest;
            }
        }

        internal Boolean HasOutstandingRequest()
        {
            lock (this)
            {
                return outstandingRqstIds.Count > 0;
            }

        }


        /// <summary>
        /// Empties request ids and accumulation state but keeps the stored external bars.
        /// Afterwards every id reads as complete, and the next request creates fresh state.
        /// </summary>
        internal void ClearPreviousRequest()
        {
            lock (this)
            {
                this.outstandingRqstIds.Clear();
                this.symbolToAccState.Clear();
            }
        }


        /// <summary>
        /// Returns MinValue when no bar is stored, or when its update time is not earlier than the
        /// current UTC time.
        /// </summary>
        internal DateTime GetLastExternalUpdateTime(String symbol)
        {
            lock (this)
            {
                TSEExtendBar extBar;
                if ((symbolToExtLastBar != null) && (symbolToExtLastBar.Count > 0) &&
                   symbolToExtLastBar.TryGetValue(symbol, out extBar) && extBar.LastTimeUpdate < DateTime.UtcNow)
                    return extBar.LastTimeUpdate;
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// Any id never recorded, including 0, reads as complete.
        /// </summary>
        internal Boolean IsRequestComplete(int requestId)
        {
            lock (this)
            {
                return !this.outstandingRqstIds.ContainsKey(requestId);
            }
        }

        internal Boolean RequestOneMinuteBars(BaseInst inst, DateTime StartDate, DateTime EndDate)
        {
            if ((inst == null) || (inst.InstData == null))
                return false;

            // See if we need One-minutes data for this ID
            if (!IsSupportExtend(inst))
                return false;

            string symbol = inst.Symbol;
            if (string.IsNullOrWhiteSpace(symbol))
                symbol = inst.LookupSymbol;

            lock (this)
            {
                // last TSE bar (from External)
                DateTime lastExternalUpdateTime = GetLastExternalUpdateTime(symbol);
                // The window starts 20 minutes before now, or later at 5 minutes before the last
                // external update when that is more recent. With no external bar, an instrument
                // last time inside the window anchors it instead. Example: at 10:30 an update at
                // 10:28 gives a start of 10:23; without one, a last time of 10:29:30 gives
                // 10:09:30.
                DateTime stateTime2 = DateTime.UtcNow;
                DateTime stateTime1 = stateTime2.AddMinutes(-20);
                if (lastExternalUpdateTime != DateTime.MinValue)
                {
                    if (lastExternalUpdateTime.AddMinutes(-5) > stateTime1)
                        stateTime1 = lastExternalUpdateTime.AddMinutes(-5);
                }
                else if (inst.InstData.LastTime > stateTime1)
                {
                    stateTime2 = inst.InstData.LastTime;
                    stateTime1 = stateTime2.AddMinutes(-20);
                }

                // Requests only when EndDate is at least one day past the start for daily widths,
                // or two minutes past it for intraday widths. With a start of 10:23 and an EndDate
                // of 10:24:30, an intraday call returns false.
                if ((tsc.BarWidth.isDaily && (EndDate - stateTime1).TotalDays >= 1) ||
                    (tsc.BarWidth.IsIntraDay && (EndDate - stateTime1).TotalMinutes >= 2))
                {
                    // Seconds are dropped, so 10:09:30 becomes 10:09:00.
                    DateTime reqStateTime = new DateTime(stateTime1.Year, stateTime1.Month, stateTime1.Day,
                                                 stateTime1.Hour, stateTime1.Minute, 0);
                    DateTime FN_Time = DateTime.UtcNow;
                    Boolean shouldRequest = true;
                    lock (this.symbolToAccState)
                    {
                        AccumulatedState accState;
                        if (symbolToAccState.TryGetValue(symbol, out accState))
                        {
                            // An earlier request is reused when its window already starts at or
                            // before this start and its EndDate has not yet passed. Otherwise the
                            // state is reset, losing any running totals, before a new request is
                            // made.
                            if ((reqStateTime >= accState.StartRequestTime) && (FN_Time <= accState.EndRequestTime))
                            {
                                shouldRequest = false;
                            }
                            else
                            {
                                accState.RequestId = 0;
                                accState.StartRequestTime = reqStateTime;
                                accState.EndRequestTime = EndDate;
                                accState.CurBarWidthTime = DateTime.MinValue;
                                accState.StartCombineBarTime = DateTime.MinValue;
                                accState.EndCombineBarTime = DateTime.MinValue;
                                accState.AccPrevBar = null;
                            }
                        }
                        else
                        {
                            accState = new AccumulatedState()
                            {
                                StartRequestTime = reqStateTime,
                                EndRequestTime = EndDate
                            };
                            symbolToAccState.TryAdd(symbol, accState);
                        }

                        // Start the transfer
                        if (shouldRequest)
                        {
                            //If One-Minute not available (don't have permission for exchange, such HKG/San Dollar Mkt)
                            //it will request File directly instead of requesting at here (How to know before requesting?)
                            int requestId = inst.RequestBars(this.tsc, reqStateTime, EndDate,
                                                                BaseInst.PrimitiveBarWidth.ONE_MINUTE);
                            // A zero id is not tracked and RequestId stays 0, which reads as
                            // complete. The method still returns true, since a request was
                            // attempted.
                            if (requestId != 0)
                            {
                                accState.RequestId = requestId;
                                if (!outstandingRqstIds.ContainsKey(requestId))
                                    outstandingRqstIds.TryAdd(requestId, false);
                            }
                        }
                    }
                    return shouldRequest;
                }
            }
            return false;
        }

        /// <summary>
        /// The bar is always stored, replacing the previous one, even when false is returned. False
        /// means this symbol has an outstanding request whose window starts at or before the bar's
        /// last update time.
        /// </summary>
        internal Boolean SaveExternalLastTSEBar(TSEExtendBar tseBar)
        {
            if (tseBar == null)
                return false;

            int requestId = 0;
            lock (this)
            {
                symbolToExtLastBar.AddOrUpdate(tseBar.Symbol, tseBar, (key, oldValue) => tseBar);
                AccumulatedState accState;
                if (symbolToAccState.TryGetValue(tseBar.Symbol, out accState) &&
                  (accState.StartRequestTime != DateTime.MinValue) &&
                  (accState.StartRequestTime <= tseBar.LastTimeUpdate))
                {
                    requestId = accState.RequestId;
                    if (outstandingRqstIds.ContainsKey(requestId))
                        return false;   // suppress the 1 minute data if pending one minute request
                }
            }
            return true;
        }


        // ************************************************************
        //  Combine 1-min bar with TSE (Time & Sales external) bar.
        // ************************************************************

        private BarCacheHandler.PlainBar GetAccumulateOneMinuteBars(BaseInst inst, DateTime barWidthTime,
                                                              DateTime nextBarWidthTime, DateTime lastUpdateTime)
        {
            // Sums the one-minute bars of the period from barWidthTime up to nextBarWidthTime that
            // come after lastUpdateTime. It returns null when there is no state or cached bar, or
            // when the request is pending and the cache does not yet reach back to its start.
            // Callers hold lock(this), which IsRequestComplete re-enters; without it the two locks
            // would be taken in reverse order.
            string symbol = inst.Symbol;
            if (string.IsNullOrWhiteSpace(symbol))
                symbol = inst.LookupSymbol;

            lock (symbolToAccState)
            {
                AccumulatedState accState;

                // get Accumulated info
                if (symbolToAccState.TryGetValue(symbol, out accState) && (inst.OneMinuteCache != null) &&
                   (inst.OneMinuteCache.NewestIndex >= 0))
                {
                    // check if it's first or end of Acc
                    DateTime newestTime = inst.OneMinuteCache.NewestBar.Time;
                    DateTime oldestTime = inst.OneMinuteCache.OldestBar.Time;

                    // check if it's first request or request is satisfied
                    if (IsRequestComplete(accState.RequestId) || (oldestTime <= accState.StartRequestTime))
                    {
                        // First minute to read is the one after the external bar's last update:
                        // 10:01:30 gives 10:02:00.
                        DateTime stateTime1 = lastUpdateTime.AddMinutes(1);
                        stateTime1 = new DateTime(stateTime1.Year, stateTime1.Month, stateTime1.Day,
                                         stateTime1.Hour, stateTime1.Minute, 0);

                        // The read stops one second before the next period once the cache has
                        // reached it, and otherwise at the newest cached bar.
                        DateTime stateTime2 = (newestTime >= nextBarWidthTime) ?
                                                  nextBarWidthTime.AddSeconds(-1) : newestTime;

                        DateTime stateTime3 = DateTime.UtcNow.AddMinutes(-2); // not count last 2-minutes
                        stateTime3 = new DateTime(stateTime3.Year, stateTime3.Month, stateTime3.Day,
                                                 stateTime3.Hour, stateTime3.Minute, 0);
                        // stateTime4 is the last settled minute; a bar newer than two minutes ago
                        // stays provisional. Example: period 10:00 to 10:05, newest bar 10:03, now
                        // 10:04:20 gives stateTime3 10:02, so stateTime4 is 10:02. Once the cache
                        // reaches the next period, everything up to stateTime2 counts as settled.
                        DateTime stateTime4 = (stateTime3 >= stateTime2) ? stateTime2 : stateTime2.AddMinutes(-1);
                        stateTime4 = (newestTime >= nextBarWidthTime) ? stateTime2 : stateTime4;

                        // retrieve minute bars for current bar Width
                        List<API.BarCaches.BaseBar> oneMinuteBars = null;
                        Boolean resetPrevBar = false;
                        if (stateTime1 < nextBarWidthTime)
                        {
                            // Rebuilds from stateTime1 when nothing is accumulated, the period
                            // changed, or the external bar has moved past where the last rebuild
                            // started. Otherwise it reads only the minutes after
                            // EndCombineBarTime.
                            if ((accState.StartCombineBarTime == DateTime.MinValue) ||
                                (accState.EndCombineBarTime == DateTime.MinValue) || (accState.AccPrevBar == null) ||
                                (accState.CurBarWidthTime != barWidthTime) ||
                                (stateTime1 > accState.StartCombineBarTime))
                            {
                                // for daily bar, time is truncated to 00:00:00
                                oneMinuteBars = inst.OneMinuteCache.GetBars(stateTime1, stateTime2);
                                resetPrevBar = true;
                            }
                            else if (newestTime > accState.EndCombineBarTime)
                            {
                                // When external TSE bar updated, we don't need to request the all history again.
                                // just start request the next minutes after ENDed combined.
                                stateTime1 = accState.EndCombineBarTime.AddMinutes(1);
                                if (stateTime1 <= stateTime2)
                                    oneMinuteBars = inst.OneMinuteCache.GetBars(stateTime1, stateTime2);
                            }
                        }

                        // When nothing new is read, the stored totals are returned if they belong
                        // to this period, and null otherwise.
                        if ((oneMinuteBars != null) && (oneMinuteBars.Count > 0))
                        {
                            // In incremental mode prevBar is the stored AccPrevBar itself, so
                            // writes below update the state in place. Volumes start from it, with
                            // NaN or non-positive values treated as 0. Values stay NaN until the
                            // first non-NaN minute replaces them.
                            BarCacheHandler.PlainBar prevBar = (resetPrevBar) ? new BarCacheHandler.PlainBar(barWidthTime)
                                                                              : accState.AccPrevBar;
                            double tmpActualBuyVolume = double.IsNaN(prevBar.ActualBuyVolume) ||
                                                      (prevBar.ActualBuyVolume <= 0) ? 0 : prevBar.ActualBuyVolume;
                            double tmpActualSellVolume = double.IsNaN(prevBar.ActualSellVolume) ||
                                                      (prevBar.ActualSellVolume <= 0) ? 0 : prevBar.ActualSellVolume;
                            double tmpActualAtoVolume = double.IsNaN(prevBar.ActualAtoVolume) ||
                                                      (prevBar.ActualAtoVolume <= 0) ? 0 : prevBar.ActualAtoVolume;
                            double tmpActualTotVolume = double.IsNaN(prevBar.ActualTotVolume) ||
                                                      (prevBar.ActualTotVolume <= 0) ? 0 : prevBar.ActualTotVolume;
                            double tmpActualBuyValue = prevBar.ActualBuyValue;
                            double tmpActualSellValue = prevBar.ActualSellValue;
                            double tmpActualAtoValue = prevBar.ActualAtoValue;
                            double tmpActualTotValue = prevBar.ActualTotValue;
                            foreach (API.BarCaches.BaseBar plainBar in oneMinuteBars)
                            {
                                BarCacheHandler.PlainBar oneMinBar = plainBar as BarCacheHandler.PlainBar;
                                // Stops at the first bar of the next period. Bars before the
                                // period, and in incremental mode bars already combined, are
                                // skipped, so no minute counts twice.
                                if (oneMinBar.Time >= nextBarWidthTime)
                                    break;
                                else if ((oneMinBar.Time >= barWidthTime) &&
                                         (resetPrevBar || (oneMinBar.Time > accState.EndCombineBarTime)))
                                {
                                    tmpActualBuyVolume += oneMinBar.ActualBuyVolume;
                                    tmpActualSellVolume += oneMinBar.ActualSellVolume;
                                    tmpActualAtoVolume += oneMinBar.ActualAtoVolume;
                                    tmpActualTotVolume += oneMinBar.ActualTotVolume;
                                    if (!double.IsNaN(oneMinBar.ActualBuyValue))
                                    {
                                      if (double.IsNaN(tmpActualBuyValue))
                                        tmpActualBuyValue = oneMinBar.ActualBuyValue;
                                      else
                                        tmpActualBuyValue += oneMinBar.ActualBuyValue;
                                    }
                                    if (!double.IsNaN(oneMinBar.ActualSellValue))
                                    {
                                      if (double.IsNaN(tmpActualSellValue))
                                        tmpActualSellValue = oneMinBar.ActualSellValue;
                                      else
                                        tmpActualSellValue += oneMinBar.ActualSellValue;
                                    }
                                    if (!double.IsNaN(oneMinBar.ActualAtoValue))
                                    {
                                      if (double.IsNaN(tmpActualAtoValue))
                                        tmpActualAtoValue = oneMinBar.ActualAtoValue;
                                      else
                                        tmpActualAtoValue += oneMinBar.ActualAtoValue;
                                    }

                                    if (!double.IsNaN(oneMinBar.ActualTotValue))
                                    {
                                      if (double.IsNaN(tmpActualTotValue))
                                        tmpActualTotValue = oneMinBar.ActualTotValue;
                                      else
                                        tmpActualTotValue += oneMinBar.ActualTotValue;
                                    }
                                }

                                // Only settled minutes are copied into prevBar. Provisional ones
                                // go into the returned bar only and are read again next time from
                                // EndCombineBarTime plus one minute, which keeps them from being
                                // counted twice.
                                if (oneMinBar.Time <= stateTime4)
                                {
                                    prevBar.ActualBuyVolume = tmpActualBuyVolume;
                                    prevBar.ActualSellVolume = tmpActualSellVolume;
                                    prevBar.ActualAtoVolume = tmpActualAtoVolume;
                                    prevBar.ActualTotVolume = tmpActualTotVolume;

                                    prevBar.ActualBuyValue = tmpActualBuyValue;
                                    prevBar.ActualSellValue = tmpActualSellValue;
                                    prevBar.ActualAtoValue = tmpActualAtoValue;
                                    prevBar.ActualTotValue = tmpActualTotValue;
                                }
                            }
                            if (resetPrevBar)
                            {
                                accState.AccPrevBar = prevBar;
                                accState.CurBarWidthTime = barWidthTime;
                                // The combined range starts at the first fetched bar, even one the
                                // loop skipped.
                                accState.StartCombineBarTime = oneMinuteBars[0].Time;
                            }
                            accState.EndCombineBarTime = stateTime4;

                            return new BarCacheHandler.PlainBar(barWidthTime)
                            {
                                ActualBuyVolume = tmpActualBuyVolume,
                                ActualSellVolume = tmpActualSellVolume,
                                ActualAtoVolume = tmpActualAtoVolume,
                                ActualTotVolume = tmpActualTotVolume,
                                ActualBuyValue = tmpActualBuyValue,
                                ActualSellValue = tmpActualSellValue,
                                ActualAtoValue = tmpActualAtoValue,
                                ActualTotValue = tmpActualTotValue
                            };
                        }
                        else if (!resetPrevBar && (accState.AccPrevBar != null) &&
                                 (accState.AccPrevBar.Time == barWidthTime))
                            return accState.AccPrevBar;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the period time of the stored external bar, or MinValue for a null or
        /// unsupported instrument or no stored bar. The support check may itself remove that bar.
        /// </summary>
        internal DateTime GetExpectBarTime(BaseInst inst)
        {

            if ((inst != null) && IsSupportExtend(inst))
            {
                string symbol = inst.Symbol;
                if (string.IsNullOrWhiteSpace(symbol))
                    symbol = inst.LookupSymbol;

                lock (this)
                {
                    // Get current time Bar
                    TSEExtendBar tseExtBar;
                    if ((symbolToExtLastBar.TryGetValue(symbol, out tseExtBar)) && (tseExtBar != null))
                        return tseExtBar.BarDateTime;
                }
            }
            return DateTime.MinValue;
        }

        // For external data API, query TSE and merge with overlapped bars.
        internal BarCacheHandler.PlainBar MergeTSEBarWithOneMinutes(BaseInst inst, DateTime curBarTime, DateTime nextBarTime)
        {
            // Returns null for a null or unsupported instrument.
            if ((inst == null) || !IsSupportExtend(inst))
                return null;

            string symbol = inst.Symbol;
            if (string.IsNullOrWhiteSpace(symbol))
                symbol = inst.LookupSymbol;

            lock (this)
            {
                // Get current time Bar
                TSEExtendBar tseExtBar;
                // With no matching external bar, the final call passes curBarTime minus one minute
                // so reading starts at curBarTime itself, for example 10:00 for a 10:00 period.
                if ((symbolToExtLastBar.TryGetValue(symbol, out tseExtBar)) && (tseExtBar != null))
                {
                    // The external bar is used only when it is for curBarTime and has the same
                    // width type and value as tsc. Any other stored bar falls through to
                    // one-minute bars alone.
                    if ((tseExtBar.BarDateTime == curBarTime) && (tseExtBar.BarWidthType == (int)tsc.BarWidth.WidthType)
                        && (tseExtBar.BarWidthVal == tsc.BarWidth.BarWidth))
                    {
                        BarCacheHandler.PlainBar resultBar = new BarCacheHandler.PlainBar(tseExtBar.BarDateTime)
                        {
                            ActualBuyVolume = tseExtBar.BuyVolume,
                            ActualSellVolume = tseExtBar.SellVolume,
                            ActualAtoVolume = tseExtBar.ATOVolume,
                            ActualTotVolume = tseExtBar.Volume,
                            ActualBuyValue = tseExtBar.BuyValue,
                            ActualSellValue = tseExtBar.SellValue,
                            ActualAtoValue = tseExtBar.ATOValue,
                            ActualTotValue = tseExtBar.Value
                        };

                        // A one-minute external bar last updated at its own period start already
                        // covers that period, so nothing is added.
                        if ((tseExtBar.BarWidthType == (int)BarWidthVal.BarWidthType.MINUTE) && (tseExtBar.BarWidthVal == 1) &&
                            (curBarTime == tseExtBar.LastTimeUpdate))
                        {
                            return resultBar;
                        }

                        // 2-min period will be combined 2 different minute bars
                        BarCacheHandler.PlainBar accOneMinBars = GetAccumulateOneMinuteBars(inst, curBarTime,
                                                                    nextBarTime, tseExtBar.LastTimeUpdate);
                        // One-minute bars after the external bar's last update are added on top:
                        // volumes directly, and values NaN-aware as in GetAccumulateOneMinuteBars.
                        // Without any, the external values are returned alone.
                        if (accOneMinBars != null)
                        {
                            resultBar.ActualBuyVolume += accOneMinBars.ActualBuyVolume;
                            resultBar.ActualSellVolume += accOneMinBars.ActualSellVolume;
                            resultBar.ActualAtoVolume += accOneMinBars.ActualAtoVolume;
                            resultBar.ActualTotVolume += accOneMinBars.ActualTotVolume;

                            if (!double.IsNaN(accOneMinBars.ActualBuyValue))
                            {
                                if (double.IsNaN(resultBar.ActualBuyValue))
                                  resultBar.ActualBuyValue = accOneMinBars.ActualBuyValue;
                                else
                                  resultBar.ActualBuyValue += accOneMinBars.ActualBuyValue;
                            }
                            if (!double.IsNaN(accOneMinBars.ActualSellValue))
                            {
                                if (double.IsNaN(resultBar.ActualSellValue))
                                  resultBar.ActualSellValue = accOneMinBars.ActualSellValue;
                                else
                                  resultBar.ActualSellValue += accOneMinBars.ActualSellValue;
                            }
                            if (!double.IsNaN(accOneMinBars.ActualAtoValue))
                            {
                                if (double.IsNaN(resultBar.ActualAtoValue))
                                  resultBar.ActualAtoValue = accOneMinBars.ActualAtoValue;
                                else
                                  resultBar.ActualAtoValue += accOneMinBars.ActualAtoValue;
                            }
                            if (!double.IsNaN(accOneMinBars.ActualTotValue))
                            {
                                if (double.IsNaN(resultBar.ActualTotValue))
                                  resultBar.ActualTotValue = accOneMinBars.ActualTotValue;
                                else
                                  resultBar.ActualTotValue += accOneMinBars.ActualTotValue;
                            }
                            return resultBar;
                        }
                        else
                            return resultBar;
                    }
                }
                // get accumulated minute bars if not count current period
                return GetAccumulateOneMinuteBars(inst, curBarTime, nextBarTime, curBarTime.AddMinutes(-1));
            }
        }
    }
}
