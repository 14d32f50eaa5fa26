/*
 * Gathers one server reply to a bar request, which arrives as a header message followed by one
 * message per data series, and turns it into bars in a batch cache. A batch is built from either a
 * GetBarsRqst or a GetBarsNativeRqst, and the constructor picks the cache's bar width. The caller
 * then feeds messages to AddGetBarsResp or AddGetBarsRespNative, and each call stores one series
 * and moves curField on until it reaches COMPLETE. Once IsCompletedBatch is true, UpdateBarCache
 * copies the arrays index by index into PlainBar objects in BatchBarCache and clears them, so the
 * next partial reply can be read into the same batch. MoreDataOnServer and GetNextStartTime read
 * the header's next start time to tell the caller whether to reissue the request and from what
 * time.
 */
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.TSC;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using BrareLor;
using System;
using System.Text;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    ///  a partial response from the server.  we make a request with a date range, if the date range represents more bins than the server sends at once, the server responds with a partial response, and the client needs to reissue the request, with a new start time.
    /// </summary>
    class GetBarsRespBatch
    {
        /// <summary>
        /// The order of the values here is not the order in which messages are read; each Add
        /// method sets its own sequence, starting at HEADER and ending at COMPLETE, after which
        /// further messages are ignored.
        /// </summary>
        private enum DATA_FIELDS { HEADER, OPEN, CLOSE, HIGH, LOW, OPEN_INTEREST, TICK_OR_VOLUME, TIME, COMPLETE };

        /// <summary>
        /// Set only by the GetBarsRqst constructor. It stays null for native batches, so
        /// MoreDataOnServer returns false for them once a next start time is present.
        /// </summary>
        private GetBarsRqst getBarsRequest;
        private GetBarsNativeRqst getBarsNativeRequest;
        public GetBarsRequest _barRequestParams;
        public mellaRex.BarBuildState _barBuildState;
        public int barWidth;
        //
        // from header of response
        //
        private int holidayID;
        /// <summary>
        /// UpdateBarCache loops this many times, so every series array it reads must hold at least
        /// this many entries.
        /// </summary>
        private uint count;      // number of bins in the entire date range
        /// <summary>
        /// DateTime.MinValue means the server gave no further start time. Reset does not clear it,
        /// so it still holds the last header's value after UpdateBarCache.
        /// </summary>
        private DateTime nextStartTime; // if we didn't get all the data, this is the time to recreate the same request with
        //
        // from the data that we get
        //
        private int[] openArray;
        private int[] closeArray;
        private int[] highArray;
        private int[] lowArray;
        private int[] oiArray;
        private int[] tickVolArray;
        /// <summary>
        /// ToString treats a non-null value as a reply that has been received but not yet copied
        /// into the cache.
        /// </summary>
        private DateTime[] dateTimes;
        //
        // internals for this class
        //
        private DATA_FIELDS curField;
        /// <summary>
        /// Keeps bars from every reply in the batch, because Reset does not touch it. Only
        /// clearBatchBarCache replaces it.
        /// </summary>
        private BarCache batchBarCache;

        public int _counterBar = 0;

        /// <summary>
        /// Copied from the request at construction and not changed afterwards, even when later
        /// requests start from a new time.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;

        /// <summary>
        /// Picks the cache width from the request. 15 and 5 are honoured only when the configured
        /// server intraday width is the same value; for example, a request for 15 against a
        /// configured 5 falls back to one-minute bars. 1440 gives daily bars, and any other value
        /// gives one-minute bars.
        /// </summary>
        internal GetBarsRespBatch(GetBarsRqst rqst)
        {
            getBarsRequest = rqst;
            // Determine barWidth
            BarWidthVal barWidthVal = BarWidthVal.OneMinuteBarWidth;
            if ((rqst.BarWidth == 15) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 15))
            {
                barWidthVal = BarWidthVal.FifteenMinuteBarWidth;
            }
            else if ((rqst.BarWidth == 5) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 5))
            {
                barWidthVal = BarWidthVal.FiveMinuteBarWidth;
            }
            else if (rqst.BarWidth == 1440)
            {
                barWidthVal = BarWidthVal.DailyBarWidth;
            }
            batchBarCache = new BarCache(barWidthVal);
            startTime = rqst.StartTime;
            endTime = rqst.EndTime;
            
            // Puts the parser at HEADER, so the first message passed in is read as the header.
            Reset();
        }

        /// <summary>
        /// Prepares for the next partial reply: parsing goes back to HEADER and the series arrays
        /// are dropped. nextStartTime and the batch cache are kept.
        /// </summary>
        private void Reset()
        {
            curField = DATA_FIELDS.HEADER;
            count = 0;
            openArray = null;
            closeArray = null;
            highArray = null;
            lowArray = null;
            oiArray = null;
            tickVolArray = null;
            dateTimes = null;
        }

        internal BarCache BatchBarCache
        {
            get
            {
                return batchBarCache;
            }
        }

        /// <summary>
        /// Builds one PlainBar per index from the parallel arrays and adds it to the batch cache.
        /// Open, close, high, low, tick/volume and time must all be present. With a count of 0 it
        /// only resets.
        /// </summary>
        internal void UpdateBarCache()
        {
            for (int i = 0; i < count; ++i)
            {
                DateTime datetime = dateTimes[i];
                PlainBar bar = new PlainBar(datetime);
                bar.Open = openArray[i];
                bar.High = highArray[i];
                bar.Low = lowArray[i];
                bar.Close = closeArray[i];
                bar.TicksOrVol = tickVolArray[i];
                // Without an open interest series, the bar keeps its Int32.MinValue "missing"
                // default.
                if (oiArray != null)
                {
                    bar.OpenInterest = oiArray[i];
                }
                BatchBarCache.AddBar(bar);
            }
            // Clears the arrays and sets Count to 0, so GetNextStartTime called after this sees
            // Count as 0.
            Reset();
        }

        //
        // only really works on forward batches
        // send the batch which represents the final batched request
        //
        internal bool MoreDataOnServer()
        {
            // With no next start time from the server, there is nothing further to fetch.
            if (nextStartTime == DateTime.MinValue)
            {
                return false;
            }
            if (getBarsRequest == null)
                return false;
            // The end-time check applies only to forward ranges. For example, with an end of 10:00
            // and a next start of 10:01 this returns false. When StartTime is not before EndTime,
            // any next start time means more data.
            if (getBarsRequest.StartTime < getBarsRequest.EndTime)
            {
                if (GetNextStartTime() > getBarsRequest.EndTime)
                {        
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes one message per call in the order header, open, close, high, low, open interest,
        /// tick/volume, time. The caller must pass messages in exactly that order, because nothing
        /// checks which series a message holds.
        /// </summary>
        internal void AddGetBarsResp(GetBarsResp resp, bool useDays)
        {
            switch (curField)
            {
                case DATA_FIELDS.HEADER:
                    count = resp.Count;
                    nextStartTime = resp.NextStartTime;
                    // An empty header ends the batch at once only when nothing more is on the
                    // server. An empty header that carries a next start time still goes on to read
                    // the series messages.
                    if ((count == 0) && (!MoreDataOnServer()))
                    {
                        curField = DATA_FIELDS.COMPLETE;
                    }
                    else
                    {
                        curField = DATA_FIELDS.OPEN;
                    }
                    break;
                case DATA_FIELDS.OPEN:
                    openArray = resp.getDataInt();
                    curField = DATA_FIELDS.CLOSE;
                    break;
                case DATA_FIELDS.CLOSE:
                    closeArray = resp.getDataInt();
                    curField = DATA_FIELDS.HIGH;
                    break;
                case DATA_FIELDS.HIGH:
                    highArray = resp.getDataInt();
                    curField = DATA_FIELDS.LOW;
                    break;
                case DATA_FIELDS.LOW:
                    lowArray = resp.getDataInt();
                    curField = DATA_FIELDS.OPEN_INTEREST;
                    break;
                case DATA_FIELDS.OPEN_INTEREST:
                    oiArray = resp.getDataInt();
                    curField = DATA_FIELDS.TICK_OR_VOLUME;
                    break;
                case DATA_FIELDS.TICK_OR_VOLUME:
                    tickVolArray = resp.getDataInt();
                    curField = DATA_FIELDS.TIME;
                    break;
                case DATA_FIELDS.TIME:
                    dateTimes = resp.getTimes(useDays);
                    curField = DATA_FIELDS.COMPLETE;
                    break;
            }
        }

        /// <summary>
        /// Same scheme as AddGetBarsResp, but the native reply orders the series as header, time,
        /// open, high, low, close, tick/volume, open interest, and takes each series from
        /// resp.TimeSeries.
        /// </summary>
        internal void AddGetBarsRespNative(GetBarsNativeResp resp, bool useDays)
        {
            switch (curField)
            {
                case DATA_FIELDS.HEADER:
                    count = resp.Count;
                    nextStartTime = resp.NextTime;
                    if ((count == 0) && (!MoreDataOnServer()))
                    {
                        curField = DATA_FIELDS.COMPLETE;
                    }
                    else
                    {
                        curField = DATA_FIELDS.TIME;
                    }
                    break;
                case DATA_FIELDS.TIME:
                    dateTimes = resp.getTimesNative(useDays);
                    curField = DATA_FIELDS.OPEN;
                    break;
                case DATA_FIELDS.OPEN:
                    openArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.HIGH;
                    break;
                case DATA_FIELDS.HIGH:
                    highArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.LOW;
                    break;
                case DATA_FIELDS.LOW:
                    lowArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.CLOSE;
                    break;
                case DATA_FIELDS.CLOSE:
                    closeArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.TICK_OR_VOLUME;
                    break;
                case DATA_FIELDS.TICK_OR_VOLUME:
                    tickVolArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.OPEN_INTEREST;
                    break;
                case DATA_FIELDS.OPEN_INTEREST:
                    oiArray = resp.TimeSeries.ToArray();
                    curField = DATA_FIELDS.COMPLETE;
                    break;
            }
        }

        /// <summary>
        /// Same width rule as the other constructor. getBarsRequest stays null here, and the native
        /// request is kept instead.
        /// </summary>
        internal GetBarsRespBatch(GetBarsNativeRqst rqst)
        {
            getBarsNativeRequest = rqst;
            // Determine barWidth
            BarWidthVal barWidthVal = BarWidthVal.OneMinuteBarWidth;
            if ((rqst.BarWidth == 15) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 15))
            {
                barWidthVal = BarWidthVal.FifteenMinuteBarWidth;
            }
            else if ((rqst.BarWidth == 5) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 5))
            {
                barWidthVal = BarWidthVal.FiveMinuteBarWidth;
            }
            else if (rqst.BarWidth == 1440)
            {
                barWidthVal = BarWidthVal.DailyBarWidth;
            }
            batchBarCache = new BarCache(barWidthVal);
            startTime = rqst.StartTime;
            endTime = rqst.EndTime;
            Reset();
        }

        /// <summary>
        /// Swaps in a new empty cache, using the same width rule as the constructors. The parse
        /// state and any arrays still held are left alone.
        /// </summary>
        internal void clearBatchBarCache(GetBarsNativeRqst rqst)
        {
            BarWidthVal barWidthVal = BarWidthVal.OneMinuteBarWidth;
            if ((rqst.BarWidth == 15) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 15))
            {
                barWidthVal = BarWidthVal.FifteenMinuteBarWidth;
            }
            else if ((rqst.BarWidth == 5) && (mellaRex.DefaultConfig.ServerIntradayBarWidth == 5))
            {
                barWidthVal = BarWidthVal.FiveMinuteBarWidth;
            }
            else if (rqst.BarWidth == 1440)
            {
                barWidthVal = BarWidthVal.DailyBarWidth;
            }
            batchBarCache = new BarCache(barWidthVal);
        }

        internal bool IsCompletedBatch()
        {
            return curField == DATA_FIELDS.COMPLETE;
        }

        /// <summary>
        /// If the server returned no bars and gave back the request's own start time, stepping
        /// forward by the bar width keeps the next request from repeating the same window. For
        /// example, start 09:30, width 5 and next start 09:30 give 09:35.
        /// </summary>
        internal DateTime GetNextStartTime()
        {
            if (Count == 0 && getBarsRequest.StartTime.Equals(nextStartTime))
            {
                return nextStartTime.AddMinutes(getBarsRequest.BarWidth);
            }
            return nextStartTime;
        }

        /// <summary>
        /// The bin count from the latest header. It is 0 again after UpdateBarCache or Reset.
        /// </summary>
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

        internal DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        internal DateTime EndTime
        {
            get
            {
                return endTime;
            }
        }

        /// <summary>
        /// Shows pending arrays if there are any, otherwise the time span of the cached bars,
        /// otherwise the parse state and header values.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            buf.Append(this.GetType().FullName);
            if (dateTimes != null)
            {
                buf.Append(" dateTimes : #" + dateTimes.Length + " from : " + dateTimes[0].ToString() + " to " + dateTimes[dateTimes.Length - 1].ToString());
            }
            else if ((batchBarCache != null) && (batchBarCache.Count > 0))
            {
                buf.Append(" batch : #" + batchBarCache.Count + ", from : " + batchBarCache.OldestBar.Time + " to " + batchBarCache.NewestBar.Time);
            }
            else
            {
                buf.Append(" isCompletedBatch : " + IsCompletedBatch() + ", Count : " + Count + ", NextStartTime : " + NextStartTime);
            }
            return buf.ToString();
        }
    }

    /// <summary>
    /// 1 Minute non-tick bar
    /// </summary>
    class PlainBar : BaseBar
    {
                       
        //
        // for getBarsIntra,we just fill in what we get
        //
        private int open;
        private int high;
        private int low;
        private int close;
        private int ticksOrVol;
        private int openInt;

        /// <summary>
        /// Int32.MinValue marks each field as missing until a value is assigned, and
        /// AddAdjustmentFactory keeps that marker unshifted.
        /// </summary>
        internal PlainBar(DateTime time) : base(time)
        {
            // default to missing values
            open = Int32.MinValue;
            high = Int32.MinValue;
            low = Int32.MinValue;
            close = Int32.MinValue;
            ticksOrVol = Int32.MinValue;
            openInt = Int32.MinValue;
        }
               
        internal int Open
        {
            get
            {
                return open;
            }
            set
            {
                open = value;
            }
        }

        internal int High
        {
            get
            {
                return high;
            }
            set
            {
                high = value;
            }
        }

        internal int Low
        {
            get
            {
                return low;
            }
            set
            {
                low = value;
            }
        }

        internal int Close
        {
            get
            {
                return close;
            }
            set
            {
                close = value;
            }
        }

        internal int TicksOrVol
        {
            get
            {
                return ticksOrVol;
            }
            set
            {
                ticksOrVol = value;
            }
        }

        internal int OpenInterest
        {
            get
            {
                return openInt;
            }
            set
            {
                openInt = value;
            }
        }

        /// <summary>
        /// Shifts only the price fields by the adjustment. Volume and open interest are copied
        /// unchanged, and so is an Int32.MinValue price, which stays unset.
        /// </summary>
        internal override BaseBar AddAdjustmentFactory(int adjustment)
        {
            PlainBar bar = new PlainBar(Time);
            bar.open = open == Int32.MinValue ? Int32.MinValue : open + adjustment;
            bar.high = high == Int32.MinValue ? Int32.MinValue : high + adjustment;
            bar.low = low == Int32.MinValue ? Int32.MinValue : low + adjustment;
            bar.close = close == Int32.MinValue ? Int32.MinValue : close + adjustment;
            bar.ticksOrVol = ticksOrVol;
            bar.openInt = openInt;

            return bar;
        }

        public override string ToString()
        {
            // Missing fields print as Int32.MinValue.
            return "[" + base.ToString() + "]" +
                ", Op=" + open +
                ", Hi=" + high +
                ", Lo=" + low +
                ", Cl=" + close +
                ", Tk=" + ticksOrVol +
                ", Oi=" + openInt;
        }

        /// <summary>
        /// Matches the six value fields this class holds.
        /// </summary>
        internal static int NUM_FIELDS = 6;
    }

}
