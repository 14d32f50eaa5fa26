/*
 * Turns server bar and tick responses into comma-separated text series for the requesting client,
 * and keeps paging backward in time until BarBack entries have been counted or a stop condition is
 * hit. HandleGetNativeResponse tracks native requests through _lstgetBarsNativeRqsts and
 * _lstrespBarNatives. TimeAndSale, Tick, XMinute, FiFTeenMinuteAnd15XMinute and DailyBar each
 * format one batch, advance the batch's running count, set NextTime and, while still short, issue
 * the next older request. The intraday paths rebuild bars inside session windows computed from the
 * instrument's open/close times, and ProcessBarBuild carries a partial session in the batch's
 * _barBuildState to the next call. Every per-batch method reads _dicOfTempcounter[req.RequestID],
 * so that entry must exist before any of them runs, or the indexer throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.API;
using AM.SelreVel.Core.BaseCache.BarCacheHandler;
using AM.SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.BaseCache;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.API.TSC;
using BrareLor;
using BarCacheHandler = AM.SelreVel.Core.BaseCache.BarCacheHandler;

namespace mellaRex
{
    public partial class ServerHandler
    {
        /// <summary>
        /// Returns true on every error path, for an untracked request, after a final flag, or after
        /// an exception. Returns false whenever the request stays tracked and awaits further
        /// responses.
        /// </summary>
        internal bool HandleGetNativeResponse(GetBarsNativeResp resp)
        {
            // The originating request is the key into both tracking dictionaries and supplies the
            // instrument ID, symbol and bar width.
            var _getRqst = (GetBarsNativeRqst)resp.Rqst;
            AM.SelreVel.Core.BaseCache.Instrument inst = instCollection.Find(_getRqst.InstID);
            // A system-level failure drops the request from tracking and also marks the
            // instrument's bar request as fulfilled. Service code 107 gets extra handling through
            // HandleBadGetConResponse, here and in the service-level branch below.
            if (resp.SystemRetCode != 0)
            {
                _lstgetBarsNativeRqsts.Remove(_getRqst);
                inst.BarRequestFulfilled(_getRqst.RequestID);
                if (resp.ServiceRetCode == 107)
                {
                    HandleBadGetConResponse(resp, inst);
                }
                return true;
            }
            // Reached only when SystemRetCode is 0. Unlike the branch above, it removes the
            // request without calling BarRequestFulfilled.
            if (resp.ServiceRetCode != 0)
            {
                _lstgetBarsNativeRqsts.Remove(_getRqst);
                if (resp.ServiceRetCode == 107)
                {
                    HandleBadGetConResponse(resp, inst);
                }
                return true;
            }
            try
            {
                // A response whose request is no longer tracked, for example after an earlier
                // final or error response removed it, is ignored and reported as done.
                if (_lstgetBarsNativeRqsts.ContainsKey(_getRqst))
                {
                    GetBarsRespBatch rqstBatch = _lstgetBarsNativeRqsts[_getRqst];
                 
                    GetBarsRequest req= rqstBatch._barRequestParams;
                    bool isMinuteBar=(_getRqst.BarWidth % DefaultConfig.SERVER_DAILY_BAR == 0);
                    // The response is appended to the batch before the completeness check, so
                    // IsCompletedBatch below already counts it.
                    rqstBatch.AddGetBarsRespNative(resp, false);
                    // Looked up by symbol rather than by ID; only the completed-batch path uses
                    // it, to format prices.
                    var instNative = instCollection.FindSymbol(_getRqst.Symbol);
                    // Only the first response per request is stored, and later ones never
                    // overwrite it. The ErrorCode sent on both paths, and the Flag on the batch
                    // path, therefore come from that first response: if it had Error 0 and a later
                    // one Error 5, the client still gets 0.
                    if(!_lstrespBarNatives.ContainsKey(_getRqst))
                    _lstrespBarNatives.Add(_getRqst, resp);
                    // Time-and-sale responses are forwarded one at a time as the server's own
                    // TimeSeriesString, without waiting for the batch to complete; only Flag is
                    // taken from the current response.
                    if (_getRqst.IsTimeAndSale == 1)
                    {
                        var respBar = new GetBarsResponse();
                        respBar.NextTime = rqstBatch.NextStartTime;
                        respBar.RequestID = _getRqst.RequestID;
                        respBar.Symbol = _getRqst.Symbol;
                        respBar.Flag = resp.Flag;
                       
                        respBar.ErrorCode = _lstrespBarNatives[_getRqst].Error;
                        ((BaseAspenMessage)respBar).ClientSessionID = ClientID;
                        respBar.TimeSeries = resp.TimeSeriesString;
                        SendDataJsonToNative(ClientSession, respBar);

                        // Bit 4 of the current response's flag ends this stream: Flag 5 (binary
                        // 101) matches, Flag 3 does not. Only the batch cache and the stored first
                        // response are cleared here.
                        if ((resp.Flag & 4) == 4)
                        {
                            rqstBatch.clearBatchBarCache(_getRqst);
                            _lstrespBarNatives.Remove(_getRqst);
                            return true;
                        }
                        else
                            return false;
                    }
                    else if (rqstBatch.IsCompletedBatch())
                    {
                        // Merges the collected responses into BatchBarCache; this must precede
                        // setTimeSeriesForNative, which reads that cache, and clearBatchBarCache,
                        // which empties it.
                        rqstBatch.UpdateBarCache();
                        var respBar = new GetBarsResponse();
                        respBar.NextTime = rqstBatch.NextStartTime;
                        respBar.RequestID = _getRqst.RequestID;
                        respBar.Symbol = _getRqst.Symbol;
                        respBar.Flag = _lstrespBarNatives[_getRqst].Flag;
                        respBar.ErrorCode = _lstrespBarNatives[_getRqst].Error;
                        ((BaseAspenMessage)respBar).ClientSessionID = ClientID;
                         respBar.TimeSeries = setTimeSeriesForNative(rqstBatch.BatchBarCache, instNative);
                        // Clearing the cache and the stored response after formatting lets the
                        // next batch for the same request start empty and store a new first
                        // response.
                        rqstBatch.clearBatchBarCache(_getRqst);
                        _lstrespBarNatives.Remove(_getRqst);

                        SendDataJsonToNative(ClientSession, respBar);
                        // Bit 4 or bit 8 of the stored flag ends tracking of the request: Flag 8
                        // or 12 ends it, Flag 2 keeps it in _lstgetBarsNativeRqsts for later
                        // batches.
                        if ((respBar.Flag & 4) == 4 || (respBar.Flag & 8) == 8)
                        {
                            _lstgetBarsNativeRqsts.Remove(_getRqst);
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else return true;
            }
            catch (Exception e)
            {
                // The exception is logged with the instrument and true is returned, but the
                // request's entries in both dictionaries are left in place.
                LogError("Error in GetBarsResponse for inst: {0}, {1}", inst, e);
                return true;
            }
        }

        //SET TIMW SERIES FOR BARS FOR NATIVE
        private List<string> setTimeSeriesForNative(BarCache barCache, Instrument inst)
        {
            // The scale comes from the instrument, so every price below is formatted by
            // priceFactory2 with that instrument's scale.
            var scale = AspenScale.scaleFactory(inst.InstData.Scale);
            List<string> lstTimeSeries = new List<string>();
            PlainBar plainBar;
            string open = "";
            string high = "";
            string low = "";
            string close = "";
            string volume = "";
            string oInt = "";

            // A null cache yields an empty list rather than an exception.
            if (barCache != null)
            {
                for (int i = 0; i < barCache.Count; i++)
                {
                    // The cast requires every cache entry to be a PlainBar; any other type throws
                    // InvalidCastException.
                    plainBar = (PlainBar)(barCache[i]);
                    // Bars whose open or close equals Instrument.NoNum are skipped entirely, so
                    // the list can hold fewer lines than barCache.Count.
                    if (plainBar.Open==Instrument.NoNum || plainBar.Close==Instrument.NoNum)
                        continue;
                    open = inst.priceFactory2(plainBar.Open, scale);
                    high = inst.priceFactory2(plainBar.High, scale);
                    low = inst.priceFactory2(plainBar.Low, scale);
                    close = inst.priceFactory2(plainBar.Close, scale);
                    volume = CheckNoNumAndintMinvalue(plainBar.TicksOrVol);
                    oInt = CheckNoNumAndintMinvalue(plainBar.OpenInterest);
                    // Each line is time,open,high,low,close,volume,openInterest, with the time
                    // written as yyyy-MM-dd HH:mm:ss under the _enUS culture.
                    lstTimeSeries.Add(string.Format("{0},{1},{2},{3},{4},{5},{6}", plainBar.Time.ToString("yyyy-MM-dd HH:mm:ss", _enUS), open, high, low, close, volume, oInt));
                }
            }
            return lstTimeSeries;
        }
        /// <summary>
        /// Time and Sale Handling
        /// </summary>
        /// <param name="tickBatch"></param>
        /// <param name="req"></param>
        /// <param name="inst"></param>
        /// <param name="getBarResp"></param>
        /// <param name="rqst"></param>
        private void TimeAndSale(GetTickRespBatch tickBatch, GetBarsRequest req, Instrument inst,
            GetBarsResponse getBarResp, GetTicksRqst rqst)
        {
            TimeAndSalesTick tickData;
            int counterTime1 = 0, flag = 0;
            // counterTime1 is how many entries are still owed, taken before _count advances. The
            // running total then grows by the whole batch, not just by the part that is sent.
            counterTime1 = req.BarBack - tickBatch._count;
            tickBatch._count += tickBatch.BatchBarCache.Count;
            int counter;
            // counter is the smaller of the owed count and the batch size. Example: BarBack 100,
            // _count 70 and a batch of 50 give 30 owed, counter 30, and _count becomes 120.
            if (counterTime1 > tickBatch.BatchBarCache.Count)
                counter = tickBatch.BatchBarCache.Count;
            else
                counter = counterTime1;
            // flag snapshots the running total for the follow-up request; only the stop branch
            // below overwrites it.
            flag = tickBatch._count;
            DateTime d;
            if (tickBatch.BatchBarCache.Count != 0)
            {
                var scale = AspenScale.scaleFactory(inst.InstData.Scale);

                // The cut-off is the entry counter places from the end of the cache, truncated to
                // its whole minute: an entry at 10:37:42 gives 10:37:00.
                DateTime tickTime = tickBatch.BatchBarCache[tickBatch.BatchBarCache.Count - counter].Time;
                tickTime = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                for (int i = 0; i < tickBatch.BatchBarCache.Count; i++)
                {
                    // Every tick at or after the cut-off minute is emitted. Ticks sharing that
                    // minute with the cut-off entry are all included, so the number of lines
                    // written can exceed counter.
                    if (tickTime.Subtract(tickBatch.BatchBarCache[i].Time).TotalMilliseconds <= 0)
                    {
                        tickData = (TimeAndSalesTick)tickBatch.BatchBarCache[i];
                        var price = inst.priceFactory2(tickData.Price, scale);
                        // Only the first character of the bate code's enum name is sent.
                        var bate = tickData.Bate.MyBateCode.ToString().Substring(0, 1);
                        var mybateext = tickData.Bate.MyBateExtension.ToString();
                        // NO_EXTENSION maps to an empty string, BUYSIDE to B and SELLSIDE to S;
                        // any other name passes through unchanged. Each line is
                        // time,price,size,bate,extension.
                        mybateext = (mybateext == "NO_EXTENSION") ? "" : mybateext;
                        mybateext = (mybateext == "BUYSIDE") ? "B" : mybateext;
                        mybateext = (mybateext == "SELLSIDE") ? "S" : mybateext;
                        getBarResp.TimeSeries.Add(string.Format("{0},{1},{2},{3},{4}", tickData.Time.ToString("yyyy-MM-dd HH:mm:ss", _enUS), price, tickData.Size,bate,mybateext));
                    }
                }
                // Paging continues one minute before the cut-off minute, so 10:37:00 becomes
                // 10:36:00. The zero-offset DateTimeOffset makes NextTime carry the same clock
                // value, marked as UTC.
                d = tickTime.AddMinutes(-1);
                DateTimeOffset timeoffset = new DateTimeOffset(d, new TimeSpan(0));
                getBarResp.NextTime = timeoffset.UtcDateTime;
            }
            else
            {
                // With an empty batch, paging continues from the day before the request's start
                // date, and NextTime is DateTime.MinValue.
                d = rqst.StartTime.Date;
                d = d.AddDays(-1);
                getBarResp.NextTime = DateTime.MinValue;
            }
            // When checkOverTimeInSymbol returns true, Flag becomes 8 and both the snapshot and
            // the running total jump to BarBack + 1. That guarantees the follow-up condition below
            // is false.
            if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], null, tickBatch.BatchBarCache, INumTypeOfTimeSeries.BarWidth.Tick))
            {
                getBarResp.Flag = 8;
                flag = req.BarBack + 1;
                tickBatch._count = req.BarBack + 1;
            }
            // Another, older request is sent only while fewer than BarBack entries have been
            // counted, continuing from d.
            if (tickBatch._count < req.BarBack)
            {
                NextRqstTimeAndSale(d, DateTime.MinValue, req, flag,
                    tickBatch,
                    inst);
            }
        }
        /// <summary>
        /// Set tick interval as time series data
        /// </summary>
        /// <param name="tickBatch"></param>
        /// <param name="req"></param>
        /// <param name="inst"></param>
        /// <param name="getBarResp"></param>
        /// <param name="rqst"></param>
        private void Tick(GetTickRespBatch tickBatch, GetBarsRequest req,
            Instrument inst,
            GetBarsResponse getBarResp, GetTicksRqst rqst)
        {
            TimeAndSalesTick tickData;
            int counter;
            int counterTime1 = 0;
            int flag = 0;
            // Same counting as TimeAndSale: the owed count is BarBack minus the running total,
            // taken before the total grows by the batch size.
            counterTime1 = req.BarBack - tickBatch._count;
            tickBatch._count += tickBatch.BatchBarCache.Count;
            if (counterTime1 > tickBatch.BatchBarCache.Count)
                counter = tickBatch.BatchBarCache.Count;
            else
                counter = counterTime1;
            flag = tickBatch._count;
            DateTime d;
            if (tickBatch.BatchBarCache.Count != 0)
            {
                var scale = AspenScale.scaleFactory(inst.InstData.Scale);

                // Cut-off as in TimeAndSale: the entry counter places from the end, truncated to
                // its minute, with every tick from that minute onward written.
                DateTime tickTime = tickBatch.BatchBarCache[tickBatch.BatchBarCache.Count - counter].Time;
                tickTime = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                for (int i = 0; i < tickBatch.BatchBarCache.Count; i++)
                {
                    if (tickTime.Subtract(tickBatch.BatchBarCache[i].Time).TotalMilliseconds <= 0)
                    {
                        tickData = (TimeAndSalesTick)tickBatch.BatchBarCache[i];
                        var price = inst.priceFactory2(tickData.Price, scale);
                        // Tick lines hold only time,price,size, without the bate fields.
                        getBarResp.TimeSeries.Add(string.Format("{0},{1},{2}", tickData.Time.ToString("yyyy-MM-dd HH:mm:ss", _enUS), price, tickData.Size));
                    }
                }
                d = tickTime.AddMinutes(-1);
                DateTimeOffset timeoffset = new DateTimeOffset(d, new TimeSpan(0));
                getBarResp.NextTime = timeoffset.UtcDateTime;
            }
            else
            {
                // Unlike TimeAndSale, the empty-batch continuation keeps the start time's time of
                // day and only moves it one day earlier.
                d = rqst.StartTime.AddDays(-1);
                getBarResp.NextTime = DateTime.MinValue;
            }
            // Same stop rule: BarBack + 1 in both counters suppresses any further request.
            if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], null, tickBatch.BatchBarCache, INumTypeOfTimeSeries.BarWidth.Tick))
            {
                getBarResp.Flag = 8;
                flag = req.BarBack + 1;
                tickBatch._count = req.BarBack + 1;
            }
            if (tickBatch._count < req.BarBack)
            {
                // Tick data is requested with the zero-minute bar width, a zero no-data count and
                // no build state.
                NextRqstTick(d, DateTime.MinValue, req, flag,
                    tickBatch,
                    inst, AM.SelreVel.Core.API.TSC.BarWidthVal.ZeroMinuteBarWidth, 0,null);
            }
        }
        /// <summary>
        /// Builds bars of the requested width from a tick batch. Ticks become one-minute bars,
        /// which are grouped into windows inside trading sessions, and a session cut off at the
        /// batch edge is held in the batch's build state for the next call.
        /// </summary>
        private void XMinute(GetTickRespBatch tickBatch, GetBarsRequest req,
            Instrument inst,
            GetBarsResponse getBarResp, GetTicksRqst rqst)
        {
            // The one-minute bars are built before the emptiness check, so this also runs for an
            // empty batch.
            BarCacheHandler.BarCache current1mBarHist = BuildOneMinuteBarsFromTicks(inst, tickBatch.BatchBarCache);
            int counter;
            int counterTime1 = 0;
            int flag = 0;

            DateTime d;
            DateTimeOffset timeoffset;

            BarBuildState state = null;

            if (tickBatch.BatchBarCache.Count != 0)
            {
                // The session range starts a week before the batch's first tick and is pulled back
                // to Sunday (DayOfWeek 0). A first tick on a Wednesday goes to the previous
                // Wednesday, DayOfWeek 3, then three days back to Sunday.
                var tmpStartDate = tickBatch.FirstTime.Date.AddDays(-7);
                if (tmpStartDate.DayOfWeek != 0)
                {
                    tmpStartDate = tmpStartDate.AddDays(-1 * (int)tmpStartDate.DayOfWeek);
                }

                // The end is 14 days after that Sunday, which is again a Sunday.
                var tmpEndDate = tmpStartDate.AddDays(14);
                var zone1 = AspenTimeZoneInfo.GetAspenTimeZone(inst.InstData.TimeZone1);


                // we'll calculate trading session start/end times for a range of 2 weeks
                // must make sure we include whole range of bar cache so we'll start & end the calculation on non weekend days
                tmpStartDate = getTmpStartDate(tmpStartDate);
                // After these two calls a Sunday start becomes the preceding Friday and a Sunday
                // end becomes the following Monday.
                tmpEndDate = getTmpEndDate(tmpEndDate);

                List<DateTime> zeroMinuteBarTimes = new List<DateTime>();
                List<Dt> dts = new List<Dt>();

                // For each weekday in the range, every configured open/close pair becomes one
                // session. OpenTimeMSM and CloseTimeMSM are added as minutes to the local date,
                // then converted from the instrument's TimeZone1 to UTC.
                while (tmpStartDate.Date <= tmpEndDate.Date)
                {
                    if (!IsWeekendOrHoliday(tmpStartDate))
                    {
                        foreach (OpenCloseTime time in inst.InstData.OpenCloseTimes)
                        {
                            TimeSpan open = TimeSpan.FromMinutes(time.OpenTimeMSM);
                            TimeSpan close = TimeSpan.FromMinutes(time.CloseTimeMSM);
                            Dt dt = new Dt() { open = AspenTimeZoneInfo.ConvertToUTC(zone1, tmpStartDate.Add(open)), close = AspenTimeZoneInfo.ConvertToUTC(zone1, tmpStartDate.Add(close)) };

                            // we may have some session times on Saturday or Sunday depending on the commodity
                            // if the open time is on Saturday and close time is on Sunday, that's not time we're interested in
                            if ((dt.open.DayOfWeek == DayOfWeek.Saturday || dt.open.DayOfWeek == DayOfWeek.Sunday)
                                && (dt.close.DayOfWeek == DayOfWeek.Saturday || dt.close.DayOfWeek == DayOfWeek.Sunday))
                                continue;

                            dts.Add(dt);
                        }
                    }
                    tmpStartDate = tmpStartDate.AddDays(1);
                }


                // calDateTime turns the sessions and the request's bar width into the windows that
                // bars are built in. gentTimeSeries converts the one-minute bars into the series
                // form BarBuild takes.
                List<TimeRange> lstOfTimeRange = calDateTime(tickBatch._barRequestParams.BarWidth, dts);
                List<TimeSeries> lstOfTimeSeries = gentTimeSeries(current1mBarHist);

                // ProcessBarBuild merges any fragment held from the previous call, builds the
                // bars, and may point state at a new fragment, which is passed to the next tick
                // request.
                List<TimeSeries> bars = ProcessBarBuild(tickBatch, lstOfTimeSeries, lstOfTimeRange,ref state);
                // BUGFIX: 0007442 CHECK BAR BACK HIT OR NOT
                counterTime1 = req.BarBack - tickBatch._count;
                tickBatch._count += bars.Count;
                // As in the tick paths, the owed count is taken before the running total grows by
                // the number of built bars, and counter is the smaller of the two.
                if (counterTime1 > bars.Count)
                    counter = bars.Count;
                else counter = counterTime1;

                flag = tickBatch._count;
                // The built bars, not the tick cache, are what setGetBarRespTimeSeries formats
                // here.
                getBarResp.TimeSeries = setGetBarRespTimeSeries(counter, null, bars, inst);
                
                // With ticks but no built bar, paging continues one minute before the oldest tick.
                // Otherwise it continues one minute before the bar counter places from the end: 12
                // bars with counter 5 use bars[7].dt.
                if(bars.Count==0)
                {
                    d = tickBatch.BatchBarCache.OldestBar.Time.AddMinutes(-1);
                }
                else
                {
                    d = bars[bars.Count - counter].dt.AddMinutes(-1);
                }
                timeoffset = new DateTimeOffset(d, new TimeSpan(0));
                getBarResp.NextTime = timeoffset.UtcDateTime;
                // Any data resets the count of consecutive empty batches.
                tickBatch.GetNotHaveDataTimes = 0;
            }
            else
            {
                
                // An empty batch continues from the request's own start time and adds one to the
                // consecutive-empty count.
                d = rqst.StartTime;
                tickBatch.GetNotHaveDataTimes = tickBatch.GetNotHaveDataTimes + 1;
                if (tickBatch._barBuildState != null)
                {
                    if (tickBatch._barBuildState.BarFragment != null && tickBatch._barBuildState.BarFragment.Count > 0)
                    {
                        List<TimeSeries> lstofbar;
                        // On the second consecutive empty batch, the held fragment is built with
                        // the last argument true and state stays null. On any other empty batch it
                        // is built with false, and the saved state is forwarded with the next
                        // request.
                        if (tickBatch.GetNotHaveDataTimes == 2)
                            lstofbar = BarBuild.Build(tickBatch._barBuildState.BarFragment, new List<TimeRange> { tickBatch._barBuildState.TimeRange }, true);
                        else
                        {
                            lstofbar = BarBuild.Build(tickBatch._barBuildState.BarFragment, new List<TimeRange> { tickBatch._barBuildState.TimeRange }, false);
                            state = tickBatch._barBuildState;
                        }
                        getBarResp.TimeSeries = setGetBarRespTimeSeries(lstofbar.Count, null, lstofbar, inst);
                    }
                }
                    
                // NextTime is DateTime.MinValue for every empty batch, even when fragment bars
                // were sent.
                getBarResp.NextTime = DateTime.MinValue;
            }
            // checkOverTimeInSymbol must see the batch cache before the cache is cleared just
            // below.
            if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], null, tickBatch.BatchBarCache, INumTypeOfTimeSeries.BarWidth.Tick))
            {
                getBarResp.Flag = 8;
                flag = req.BarBack + 1;
                tickBatch._count = req.BarBack + 1;
            }
            // Removes the processed ticks from the batch before any follow-up request is issued.
            tickBatch.BatchBarCache.Clear();
            if (tickBatch._count < req.BarBack)
            {
                DateTime lastTradedDate = d;
                DateTime lastSessionEndTime;
                // The consecutive-empty count picks the follow-up. After one empty batch the end
                // time is one minute past the continuation point, and after two the paging stops
                // with no request. With data (count 0) the end time is DateTime.MinValue.
                if (tickBatch.GetNotHaveDataTimes == 1)
                {
                    lastSessionEndTime = lastTradedDate.AddMinutes(1);
                }
                else if (tickBatch.GetNotHaveDataTimes == 2)
                {
                    // break the loop
                    return;
                }
                else
                {
                    lastSessionEndTime = DateTime.MinValue;
                }

                NextRqstTick(lastTradedDate, lastSessionEndTime, req, flag,
                    tickBatch,
                    inst, AM.SelreVel.Core.API.TSC.BarWidthVal.OneMinuteBarWidth, tickBatch.GetNotHaveDataTimes,state);
            }
        }
        /// <summary>
        /// processing bar build
        /// </summary>
        /// <param name="tickBatch"></param>
        /// <param name="lstOfTimeSeries"></param>
        /// <param name="lstOfTimeRange"></param>
        /// <param name="barstate"></param>
        /// <returns></returns>
        List<TimeSeries> ProcessBarBuild(GetTickRespBatch tickBatch, List<TimeSeries> lstOfTimeSeries, List<TimeRange> lstOfTimeRange,ref BarBuildState barstate)
        {
            bool exist;
            List<TimeSeries> barToReturn = new List<TimeSeries>();
            // Held fragment bars are merged only when windows exist and the batch has saved state.
            // A fragment bar is appended only if no series entry has the same dt, found by a
            // linear scan, and the caller's list is modified in place.
            if (lstOfTimeRange.Count != 0)
                if (tickBatch != null && tickBatch._barBuildState != null)
                {
                    for (int fragmentCounter = 0; fragmentCounter < tickBatch._barBuildState.BarFragment.Count; fragmentCounter++)
                    {
                        exist = false;
                        for (int j = 0; j < lstOfTimeSeries.Count; j++)
                        {
                            if (tickBatch._barBuildState.BarFragment[fragmentCounter].dt == lstOfTimeSeries[j].dt)
                            {
                                exist = true; break;
                            }
                        }
                        if (true != exist)
                        {
                            lstOfTimeSeries.Add(tickBatch._barBuildState.BarFragment[fragmentCounter]);
                        }
                    }

                }
            // Bars are always built here with the last argument false.
            barToReturn = BarBuild.Build(lstOfTimeSeries, lstOfTimeRange, false);
            if (tickBatch != null)
            {
                int j = 0;
                // Every call with a batch replaces the saved state with a fresh empty one, so a
                // fragment survives only if it is captured again below.
                tickBatch._barBuildState = new BarBuildState();
                tickBatch._barBuildState.BarFragment = new List<TimeSeries>();
                // Only the first series entry is examined. The loop finds the first window
                // containing it and then breaks, whether or not a fragment is recorded.
                for (int i = 0; i < lstOfTimeRange.Count; i++)
                {
                    if (BarBuild.IsTimeInRange(lstOfTimeSeries[j].dt, lstOfTimeRange[i]))
                    {
                        // If that entry lies strictly after the window start, the window and every
                        // following entry strictly between its start and end are saved as the
                        // fragment. Example: for a 09:30–09:45 window whose first entry is 09:33,
                        // the entries from 09:33 up to before 09:45 are held.
                        if (j == 0 && lstOfTimeSeries[j].dt > lstOfTimeRange[i].StartTime)
                        {
                            tickBatch._barBuildState.TimeRange = lstOfTimeRange[i];
                            tickBatch._barBuildState.BarFragment.Add(lstOfTimeSeries[j]);
                            j++;
                            while (j < lstOfTimeSeries.Count && lstOfTimeSeries[j].dt > lstOfTimeRange[i].StartTime && lstOfTimeSeries[j].dt < lstOfTimeRange[i].EndTime)
                            {
                                tickBatch._barBuildState.BarFragment.Add(lstOfTimeSeries[j]);
                                j++;
                            }
                            // barstate is assigned only here; otherwise the caller's value is left
                            // unchanged.
                            barstate = tickBatch._barBuildState;
                        }
                        break;
                    }
                }
            }
            return barToReturn;
        }
        /// <summary>
        /// processing bar build
        /// </summary>
        /// <param name="barBatch"></param>
        /// <param name="lstOfTimeSeries"></param>
        /// <param name="lstOfTimeRange"></param>
        /// <param name="barstate"></param>
        /// <returns></returns>
        List<TimeSeries> ProcessBarBuild(GetBarsRespBatch barBatch, List<TimeSeries> lstOfTimeSeries, List<TimeRange> lstOfTimeRange, ref BarBuildState barstate)
        {
            // Same merge, build and fragment-capture steps as the tick-batch overload, applied to
            // a bar batch's _barBuildState.
            bool exist;
            List<TimeSeries> barToReturn = new List<TimeSeries>();
            if (lstOfTimeRange.Count != 0)
                if (barBatch != null && barBatch._barBuildState != null)
                {
                    for (int fragmentCounter = 0; fragmentCounter < barBatch._barBuildState.BarFragment.Count; fragmentCounter++)
                    {
                        exist = false;
                        for (int j = 0; j < lstOfTimeSeries.Count; j++)
                        {
                            if (barBatch._barBuildState.BarFragment[fragmentCounter].dt == lstOfTimeSeries[j].dt)
                            {
                                exist = true; break;
                            }
                        }
                        if (true != exist)
                        {
                            lstOfTimeSeries.Add(barBatch._barBuildState.BarFragment[fragmentCounter]);
                        }
                    }

                }
            barToReturn = BarBuild.Build(lstOfTimeSeries, lstOfTimeRange, false);
            if (barBatch != null)
            {
                int j = 0;
                barBatch._barBuildState = new BarBuildState();
                barBatch._barBuildState.BarFragment = new List<TimeSeries>();
                for (int i = 0; i < lstOfTimeRange.Count; i++)
                {
                    if (BarBuild.IsTimeInRange(lstOfTimeSeries[j].dt, lstOfTimeRange[i]))
                    {
                        if (j == 0 && lstOfTimeSeries[j].dt > lstOfTimeRange[i].StartTime)
                        {
                            barBatch._barBuildState.TimeRange = lstOfTimeRange[i];
                            barBatch._barBuildState.BarFragment.Add(lstOfTimeSeries[j]);
                            j++;
                            while (j < lstOfTimeSeries.Count && lstOfTimeSeries[j].dt > lstOfTimeRange[i].StartTime && lstOfTimeSeries[j].dt < lstOfTimeRange[i].EndTime)
                            {
                                barBatch._barBuildState.BarFragment.Add(lstOfTimeSeries[j]);
                                j++;
                            }
                            barstate = barBatch._barBuildState;
                        }
                        break;
                    }
                }
            }
            return barToReturn;
        }
        /// <summary>
        /// Returns true only for Saturday and Sunday; no holiday dates are consulted.
        /// </summary>
        private bool IsWeekendOrHoliday(DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                return true;
            else
                return false;
        }
        /// <summary>
        /// calculation of tmp priv startdate based on trading session
        /// </summary>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public DateTime getTmpStartDate(DateTime startDate)
        {
            // Always moves at least one day back, then past weekend days: Sunday goes to Saturday
            // and then Friday, Monday ends on Friday, Wednesday gives Tuesday.
            DateTime tmpDate = startDate.AddDays(-1);
            while (IsWeekendOrHoliday(tmpDate))
            {
                tmpDate = tmpDate.AddDays(-1);
            }
            return tmpDate;
        }
        /// <summary>
        /// calculation tmp next enddate based on trading session
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DateTime getTmpEndDate(DateTime endDate)
        {
            // Always moves at least one day forward, then past weekend days: Sunday goes to
            // Monday, and Friday goes through Saturday and Sunday to Monday.
            DateTime tmpDate = endDate.AddDays(1);
            while (IsWeekendOrHoliday(tmpDate))
            {
                tmpDate = tmpDate.AddDays(1);
            }
            return tmpDate;
        }
        /// <summary>
        /// Rebuilds intraday bars of the requested width from the batch's bars inside trading
        /// sessions and sends the owed part. When still short and the batch reports no more data on
        /// the server, it re-requests the 20 days before the continuation point.
        /// </summary>
        private void FiFTeenMinuteAnd15XMinute(GetBarsRespBatch barBatch, GetBarsRequest req,
            Instrument inst, GetBarsResponse getBarResp,
            GetBarsRqst rqst)
        {
            DateTime rqstStartTime;
            DateTimeOffset timeoffset;
            int k;
            int barBackCounter1 = 0;
            int flag = 0;
            List<TimeSeries> finalBarHist = new List<TimeSeries>();
            if (barBatch.BatchBarCache.Count != 0)
            {
                // The range starts the day after the oldest bar's date and is pulled back to that
                // week's Sunday. An oldest bar on Wednesday gives Thursday, DayOfWeek 4, then the
                // Sunday of the same week; an oldest bar on Saturday gives Sunday, which is kept.
                var tmpStartDate = barBatch.BatchBarCache.OldestBar.Time.Date.AddDays(1);
                if (tmpStartDate.DayOfWeek != 0)
                {
                    tmpStartDate = tmpStartDate.AddDays(-1 * (int)tmpStartDate.DayOfWeek);
                }
                // The range ends a week after the newest bar's date, so it spans the whole cache
                // rather than a fixed two weeks.
                var tmpEndDate = barBatch.BatchBarCache.NewestBar.Time.Date.AddDays(7);
                var zone1 = AspenTimeZoneInfo.GetAspenTimeZone(inst.InstData.TimeZone1);


                // we'll calculate trading session start/end times for a range of 2 weeks
                // must make sure we include whole range of bar cache so we'll start & end the calculation on non weekend days
                tmpStartDate = getTmpStartDate(tmpStartDate);
                tmpEndDate = getTmpEndDate(tmpEndDate);

                List<DateTime> zeroMinuteBarTimes = new List<DateTime>();
                List<Dt> dts = new List<Dt>();

                // Sessions are generated exactly as in XMinute.
                while (tmpStartDate.Date <= tmpEndDate.Date)
                {
                    if (!IsWeekendOrHoliday(tmpStartDate))
                    {
                        foreach (OpenCloseTime time in inst.InstData.OpenCloseTimes)
                        {
                            TimeSpan open = TimeSpan.FromMinutes(time.OpenTimeMSM);
                            TimeSpan close = TimeSpan.FromMinutes(time.CloseTimeMSM);
                            Dt dt = new Dt() { open = AspenTimeZoneInfo.ConvertToUTC(zone1, tmpStartDate.Add(open)), close = AspenTimeZoneInfo.ConvertToUTC(zone1, tmpStartDate.Add(close)) };

                            // we may have some session times on Saturday or Sunday depending on the commodity
                            // if the open time is on Saturday and close time is on Sunday, that's not time we're interested in
                            if ((dt.open.DayOfWeek == DayOfWeek.Saturday || dt.open.DayOfWeek == DayOfWeek.Sunday)
                                && (dt.close.DayOfWeek == DayOfWeek.Saturday || dt.close.DayOfWeek == DayOfWeek.Sunday))
                                continue;

                            dts.Add(dt);
                        }
                    }
                    tmpStartDate = tmpStartDate.AddDays(1);
                }


                List<TimeRange> lstOfTimeRange = calDateTime(barBatch._barRequestParams.BarWidth, dts);
                List<TimeSeries> current1mBarHist = gentTimeSeries(barBatch.BatchBarCache);
                // With no windows, finalBarHist stays empty. The last argument is true here, and
                // no fragment is carried between batches on this path.
                if (lstOfTimeRange.Count != 0)
                    finalBarHist = BarBuild.Build(current1mBarHist, lstOfTimeRange, true);


                // BUGFIX: TO COUNT THE BAR OFFSET
                barBackCounter1 = req.BarBack - barBatch._counterBar;
                barBatch._counterBar += finalBarHist.Count;


                // Example: BarBack 50, _counterBar 40 and 25 built bars give 10 owed and k 10.
                // _counterBar becomes 65, and paging continues from finalBarHist[15].dt minus one
                // minute.
                if (barBackCounter1 > finalBarHist.Count)
                    k = finalBarHist.Count;
                else k = barBackCounter1;

                flag = barBatch._counterBar;


                getBarResp.TimeSeries = setGetBarRespTimeSeries(k, null, finalBarHist, inst);

                if (finalBarHist.Count == 0)
                {
                    // With cached bars but no built bar, paging continues one minute before the
                    // oldest cached bar.
                    rqstStartTime = barBatch.BatchBarCache.OldestBar.Time.AddMinutes(-1);
                }
                else
                {

                    rqstStartTime = finalBarHist[finalBarHist.Count - k].dt.AddMinutes(-1);
                }
                timeoffset = new DateTimeOffset(rqstStartTime, new TimeSpan(0));
                getBarResp.NextTime = timeoffset.UtcDateTime;

            }
            else
            {

                // An empty batch continues from the request's own start time.
                rqstStartTime = rqst.StartTime;
                getBarResp.NextTime = DateTime.MinValue;
            }
            // Here checkOverTimeInSymbol gets the built bars with the IntraDay kind, not the
            // cache.
            if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], finalBarHist, null, INumTypeOfTimeSeries.BarWidth.IntraDay))
            {
                getBarResp.Flag = 8;
                flag = req.BarBack + 1;
                barBatch._counterBar = req.BarBack + 1;
            }
            if (barBatch._counterBar < req.BarBack)
            {
                
                // While the batch reports more data on the server, nothing is issued here.
                // Otherwise the same request object is rewritten to cover the 20 days ending at
                // the continuation point.
                if (!barBatch.MoreDataOnServer()) 
                {
                    DateTime StartTime = rqstStartTime.AddDays(-20);
                    DateTime EndTime = rqstStartTime;
                    rqst.StartTime = StartTime;
                    rqst.EndTime = EndTime;
                    // A fresh batch inherits the request parameters, bar width and running total
                    // (flag). It replaces the entry for rqst in getBarsRqsts before the request is
                    // sent.
                    GetBarsRespBatch newbarBatch = new GetBarsRespBatch(rqst);
                    newbarBatch._barRequestParams = req;
                    newbarBatch.barWidth = barBatch.barWidth;
                    newbarBatch._counterBar = flag;
                    getBarsRqsts[rqst] = newbarBatch;//Replaced the original batch, as the new begstart time is set
                    SendDataToServer(rqst);

                    // rqstCounter counts the re-requests made for this RequestID.
                    _dicOfTempcounter[req.RequestID].rqstCounter += 1;

                }
            }


        }
        /// <summary>
        /// Daily Bar handling for getbars
        /// </summary>
        /// <param name="barBatch"></param>
        /// <param name="req"></param>
        /// <param name="inst"></param>
        /// <param name="getBarResp"></param>
        /// <param name="rqst"></param>
        private void DailyBar(GetBarsRespBatch barBatch, GetBarsRequest req, Instrument inst,
                                                            GetBarsResponse getBarResp, GetBarsRqst rqst)
        {

            int barBackCounter1 = 0;
            // The owed count and running total follow the intraday pattern, but they count raw
            // cache entries, since daily bars are sent without rebuilding.
            barBackCounter1 = req.BarBack - barBatch._counterBar;
            barBatch._counterBar += barBatch.BatchBarCache.Count;

            int indexcounter, counter;
            if (barBackCounter1 > barBatch.BatchBarCache.Count)
                counter = barBatch.BatchBarCache.Count;
            else
                counter = barBackCounter1;
            indexcounter = barBatch._counterBar;



            // The cache itself is formatted, and the stop check runs before NextTime is computed,
            // on the same cache.
            getBarResp.TimeSeries = setGetBarRespTimeSeries(counter, barBatch.BatchBarCache, null, inst);
            if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], null, barBatch.BatchBarCache, INumTypeOfTimeSeries.BarWidth.Daily))
            {
                getBarResp.Flag = 8;
                indexcounter = req.BarBack + 1;
                barBatch._counterBar = req.BarBack + 1;
            }
            

            DateTime barDate;
            DateTimeOffset timeoffset;

            if (barBatch.BatchBarCache.Count != 0)
            {
                // setTimeForRErequestBar gives the continuation date, seeded with the date of the
                // entry counter places from the end. NextTime is midnight of that date, marked as
                // UTC.
                barDate = setTimeForRErequestBar(null, barBatch, barBatch.BatchBarCache, null, barBatch.BatchBarCache[barBatch.BatchBarCache.Count - counter].Time.Date);
                timeoffset = new DateTimeOffset(barDate.Date, new TimeSpan(0));
                getBarResp.NextTime = timeoffset.UtcDateTime;

            }
            else
            {
                // An empty batch continues from the day before the request's start date, with
                // NextTime DateTime.MinValue.
                barDate = rqst.StartTime.Date;
                barDate = barDate.AddDays(-1);
                getBarResp.NextTime = DateTime.MinValue;
            }



            // When still short, the request is rewritten to span from 200 days before barDate up
            // to 23:59 on barDate, since 1439 minutes is 24×60 − 1.
            if (barBatch._counterBar < req.BarBack)
            {
                DateTime prvEndDate = barDate.AddDays(-200);
                DateTime nextStartDate = barDate + TimeSpan.FromMinutes(1439);
                rqst.StartTime = prvEndDate;
                rqst.EndTime = nextStartDate;
                // Reassigning the parameter changes only the local reference; later responses find
                // the new batch through getBarsRqsts. Unlike the intraday path, there is no
                // MoreDataOnServer check before re-requesting.
                barBatch = new GetBarsRespBatch(rqst);
                barBatch._barRequestParams = req;
                barBatch._counterBar = indexcounter;
                getBarsRqsts[rqst] = barBatch; //Replaced the original batch, as the new begstart time is set
                SendDataToServer(rqst);

                _dicOfTempcounter[req.RequestID].rqstCounter += 1;
            }

        }

    }
}
