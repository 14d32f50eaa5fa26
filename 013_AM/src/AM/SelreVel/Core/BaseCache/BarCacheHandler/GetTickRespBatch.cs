using System;
using System.Timers;
using System.Text;
using AM.SelreVel.Core.API.Util;
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.TSC;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using BrareLor;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// response from a GetTicksRqst
    /// we sometimes get partial responses from the server
    /// because the response is large
    /// </summary>
    class GetTickRespBatch
    {
        public mellaRex.BarBuildState _barBuildState;
        public BarWidthVal BarWidth;
        /// <summary>
        /// Used as a sentinel for "bounded by the date range, not by a tick count". It is
        /// Int32.MaxValue stored in a uint.
        /// </summary>
        private static uint USE_DATE_RANGE = Int32.MaxValue;

        private GetTicksRqst getTicksRequest;

        public BrareLor.GetBarsRequest _barRequestParams;
         //response from server, which is data we want
        private uint count;        // longest series of ticks/volumes or times in this response
        private bool isFinal;      // server flag signalling this is the final chunk in a series of partial responses
        private DateTime nextStartTime;  // when response is not Final, we need to reissue request with new start time
        private int[] prices;
        private int[] volumes;
        private DateTime[] dateTimes;
        /// <summary>
        /// Optional. If absent, UpdateBarCache tags every tick as a trade.
        /// </summary>
        private AspenBate[] bates;
        public int _count;
        public int GetNotHaveDataTimes = 0;
        //
        // client state to help us
        //
        private int state;
        private BarCache batchBarCache; 
        private DateTime startTime;
        private DateTime endTime;
        private uint requestedTicks; // num ticks requested in one batch
        private bool reverse;        // go backwards from endTime


        internal GetTickRespBatch(GetTicksRqst rqst, BarWidthVal barWidthVal, uint requestedTicks, bool reverse)
        {
            getTicksRequest = rqst;
            BarWidth = barWidthVal;
            // Set on the passed-in BarWidthVal, so the caller's instance is changed as well as
            // this batch's.
            barWidthVal.AllowTicksInMinute = true;    // all time and sales has to be one minute ticks
            batchBarCache = new BarCache(barWidthVal);
            startTime = rqst.StartTime;
            endTime = rqst.EndTime;
            this.requestedTicks = requestedTicks;
            this.reverse = reverse;
            Reset();
        }

        /// <summary>
        /// A date-range batch with no tick limit, walked backwards.
        /// </summary>
        internal GetTickRespBatch(GetTicksRqst rqst, BarWidthVal barWidthVal)
            : this(rqst, barWidthVal, USE_DATE_RANGE, true)
        {
        }

        private void Reset()
        {
            state = 0;
            count = 0;
            prices = null;
            volumes = null;
            dateTimes = null;
            bates = null;
        }

        internal BarCache BatchBarCache
        {
            get
            {
                return batchBarCache;
            }
        }

        //
        // when we batch more ticks the cache needs to update itself with this batch
        //
        internal void UpdateBarCache()
        {
            // Nothing is merged until prices, volumes and times have all arrived. A missing
            // selection leaves the parsed data in place and the state unchanged.
            if (dateTimes != null && prices != null && volumes != null)
            {
                if (bates == null)
                {
                    AspenBate bate = AspenBate.TradeBate;
                    DateTime curMinute = DateTime.MinValue;
                    // just fill in missing bate with 'T'
                    if (reverse)
                    {
                        // A uint index counts down with the decrement inside the body, so rx never
                        // wraps below zero. This also handles count of 0.
                        for (uint rx = count; rx != 0; )
                        {
                            --rx;
                            BaseBar tick = new TimeAndSalesTick(dateTimes[rx], prices[rx], volumes[rx], bate);
                            // On the first tick of each new minute, that minute's existing bars
                            // are removed first. Re-fetched minutes then replace the old ones
                            // rather than duplicating them, while ticks within the same minute
                            // accumulate.
                            if (curMinute != tick.Time)
                            {
                                curMinute = tick.Time;
                                DateTime endTimeRemove = curMinute.AddMinutes(1);
                                batchBarCache.RemoveBars(curMinute, endTimeRemove);
                            }
                            batchBarCache.AddBar(tick);
                        }
                    }
                    else
                    {
                        for (int rx = 0; rx < count; ++rx)
                        {
                            BaseBar tick = new TimeAndSalesTick(dateTimes[rx], prices[rx], volumes[rx], bate);
                            if (curMinute != tick.Time)
                            {
                                curMinute = tick.Time;
                                DateTime endTimeRemove = curMinute.AddMinutes(1);
                                batchBarCache.RemoveBars(curMinute, endTimeRemove);
                            }
                            batchBarCache.AddBar(tick);
                        }
                    }
                }
                else
                {
                    DateTime curMinute = DateTime.MinValue;
                    if (reverse)
                    {
                        for (uint rx = count; rx != 0; )
                        {
                            --rx;
                            BaseBar tick = new TimeAndSalesTick(dateTimes[rx], prices[rx], volumes[rx], bates[rx]);
                            if (curMinute != tick.Time)
                            {
                                curMinute = tick.Time;
                                DateTime endTimeRemove = curMinute.AddMinutes(1);
                                batchBarCache.RemoveBars(curMinute, endTimeRemove);
                            }
                            batchBarCache.AddBar(tick);
                        }
                    }
                    else
                    {
                        for (int rx = 0; rx < count; ++rx)
                        {
                            BaseBar tick = new TimeAndSalesTick(dateTimes[rx], prices[rx], volumes[rx], bates[rx]);
                            if (curMinute != tick.Time)
                            {
                                curMinute = tick.Time;
                                DateTime endTimeRemove = curMinute.AddMinutes(1);
                                batchBarCache.RemoveBars(curMinute, endTimeRemove);
                            }
                            batchBarCache.AddBar(tick);
                        }
                    }
                }
                Reset();
            }
        }

        //
        // go the next state
        // if data was not selected for in the request, we will not get it in the response
        // and therefore we never need a processing state for it
        // so keep going ahead until we arrive at the next selected data state,
        // or past the last state, which means the request is complete
        //
        private void AdvanceState()
        {
            do
            {
                if (state == 0)
                {
                    state = 1;
                }
                else
                {
                    // Walks through the flags 1, 2, 4, 8, 16, 32, skipping any the request did not
                    // select. It stops once past 32, which IsCompletedBatch treats as complete.
                    state <<= 1;
                }
                if (state > 32)
                {
                    break;
                }
            }
            while ((getTicksRequest.Selects & state) == 0);
        }

        //
        // add partial response, parse and save state to new members of this batch
        //
        internal void Add(GetTicksResp resp)
        {
            switch (state)
            {
                case 0:
                    {
                        isFinal = resp.isFinal;
                        count = resp.Count;
                        nextStartTime = resp.NextStartTime;
                        // An empty, final response with no continuation jumps to 16. AdvanceState
                        // then skips past it, or to 32 if selected, so no data chunks are awaited.
                        if ((count == 0) && isFinal && (nextStartTime == DateTime.MinValue))
                        {
                            state = 16;
                        }
                        break;
                    }
                // Flag 1 carries no data, but its chunk is still consumed.
                case 1:
                    break;
                case 2:
                    prices = resp.getPrices(count);
                    break;
                case 4:
                    volumes = resp.getVolumes(count);
                    break;
                case 8:
                    dateTimes = resp.getTimes(count);
                    break;
                case 16:
                    bates = resp.getBates(count);
                    break;
            }
            AdvanceState();
        }

        //
        // check to see if we got all the data we wanted for this batch
        // 
        internal bool IsCompletedBatch()
        {
            return (state > 32);
        }

        //
        // if an intraday request was not completely fullfilled, we must make a new batch
        //
        internal bool MoreDataOnServer()
        {
            // Without a continuation time the server has nothing more. Date-range batches
            // otherwise always continue. Tick-count batches continue until enough ticks are
            // cached.
            if (nextStartTime == DateTime.MinValue)
            {
                return false;
            }
            if (RequestedTicks == USE_DATE_RANGE)
                return true;
            return RecievedTicks < RequestedTicks;
        }

        //
        // see where to start the next request
        //
        internal DateTime GetNextStartTime()
        {
            // An empty response that echoed our start time would repeat forever, so the next
            // request steps one minute in the direction of travel.
            if (Count == 0 && getTicksRequest.StartTime.Equals(nextStartTime))
            {
                if (reverse)
                {
                    return nextStartTime.AddMinutes(-1);
                }
                else
                {
                    return nextStartTime.AddMinutes(1);
                }
            }
            return nextStartTime;
        }

        internal bool IsFinal
        {
            get
            {
                return isFinal;
            }
        }

        internal uint Count
        {
            get
            {
                return count;
            }
        }

        internal DateTime NextStartTime
        {
            get
            {
                return nextStartTime;
            }
        }

        internal uint RequestedTicks
        {
            get
            {
                return requestedTicks;
            }
        }

        internal int RecievedTicks
        {
            get
            {
                // Counts bars in the batch cache, which can fall below the raw tick total when
                // minutes are replaced.
                return batchBarCache.Count;
            }
        }

        internal DateTime FirstTime
        {
            get
            {
                // Date-range batches report the requested span. Tick-count batches report the span
                // actually covered, starting from the end they grew from.
                if (requestedTicks == USE_DATE_RANGE)
                {
                    return startTime;
                }
                if (reverse)
                {
                    if (batchBarCache.OldestBar != null)
                    {
                        return batchBarCache.OldestBar.Time;
                    }
                    else
                        return endTime;
                }
                return startTime;
            }
        }

        internal DateTime LastTime
        {
            get
            {
                if (requestedTicks == USE_DATE_RANGE)
                {
                    return endTime;
                }
                if (reverse)
                {
                    return startTime;
                }
                if (batchBarCache.NewestBar != null)
                {
                    return batchBarCache.NewestBar.Time;
                }
                else
                        return endTime;
            }
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(this.GetType().FullName);
            buf.Append(" # requested : " + RequestedTicks);
            buf.Append(", # received : " + RecievedTicks);

            buf.Append(", isFinal : " + IsFinal);
            buf.Append(", Count : " + Count);
            buf.Append(", NextStartTime : " + NextStartTime);
            buf.Append(", BatchBarCache : " + (batchBarCache?.ToString()));
            buf.Append(", Request : " + (getTicksRequest?.ToString()));

            return buf.ToString();
        }


    }
}
