using System;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using System.Collections.Generic;
using System.Text;
using SelreVel.Logging;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using System.Reflection;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Describes a batch of Tick data returned from the Asap Data Service
    /// </summary>
    internal class GetTickRespBatch
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Value to tell Asap Data Server to gather data until the expiration of the time frame
        private static readonly uint USE_DATE_RANGE = (uint)Int32.MaxValue;     // Ask service to use entire date range

        private GetTicksRqst getTicksRequest;    // The original request. 
        //
        // Data from the server. These are the arrays of data describing the ticks.
        //
        private uint count;                      // The number of data points
        private uint nextBlock;                   // Next block in request
        private bool isFinal;                    // Indicator that this block is final 
        private DateTime nextStartTime;          // Next start time in the request stream
        private int[] prices;                    // The rest are arrays of information enumerating what the request asked for 
        private long[] volumes;
        private DateTime[] dateTimes;
        private AspenBate[] bates;
        // 
        // Used when were assembling ticks, in order to get the mantaint the internal sorting require for ticks inserted in the barcache,
        // and then we can insert the ticks into the barcache in the correct order. Lets hope that this list normally clears out in a few ticks...
        //
        private List<TimeAndSalesTick> curMinTicks; 

        private int state;                                 // What piece of the data were working on
        private BarCache batchBarCache;                           // Used to describe the batch as a series of ticks
        private DateTime startTime;                        // Request start time, we copy it in, so we can access it directly
        private DateTime endTime;                          // Request endtime, we copy it in, so we can access it directly
        private uint requestedTicks;                       // Requested number of ticks
        private bool reverse;											// Data Path Option 'Reverse Order'

        /// <summary>
        /// Construct from a Rqst and Wid -- this is the default ctr
        /// </summary>
        /// <param name="coremain"></param>
        /// <param name="rqst"></param>
        /// <param name="barWidthVal"></param>
        internal GetTickRespBatch(CoreMain coreMain, GetTicksRqst rqst, BarWidthVal barWidthVal, uint requestedTicks, bool reverse)
        {
            // The request is kept so AdvanceState can read its Selects bits and GetNextStartTime
            // can compare against its StartTime.
            getTicksRequest = rqst;

            //
            // We want Minute data to be created as TimeAndSaleTicks, so we can merge them later with the live data stream if necessary.
            //
            barWidthVal.AllowTicksInMinute = true;

            // Make a new bar cache to simplify assembling multiple responses
            batchBarCache = new BarCache(coreMain, barWidthVal);

            // Otherwise clicking on ticks freaks with null start time
            startTime = rqst.StartTime;
            endTime = rqst.EndTime;
            this.requestedTicks = requestedTicks;
            this.reverse = reverse;                      // Data Path Option 'Reverse Order'
            this.curMinTicks = new List<TimeAndSalesTick>();
            
            // Block of data we received from the server, used to determine if we need some more.
            this.nextBlock = 0;
            
            // Reset for a request for a block of data.
            Reset();
        }

        /// <summary>
        /// Construct with default date range -- this is the main ctr.
        /// </summary>
        /// <param name="coremain"></param>
        /// <param name="rqst"></param>
        /// <param name="barWidthVal"></param>
        internal GetTickRespBatch(CoreMain coreMain, GetTicksRqst rqst, BarWidthVal barWidthVal)
            : this(coreMain, rqst, barWidthVal, USE_DATE_RANGE, false)
        {
            // Done...
        }

        /// <summary>
        /// We wish to construct a new blank GetTickRespBatch based on an old line state
        /// </summary>
        /// <param name="coreMain"></param>
        /// <param name="old"></param>
        internal GetTickRespBatch(CoreMain coreMain, GetTickRespBatch old)
        {
            this.getTicksRequest = old.getTicksRequest;
            this.batchBarCache = new BarCache(coreMain, old.BatchBarCache.BarWidth);
            // Otherwise clicking on ticks freaks with null start time
            this.startTime = old.getTicksRequest.StartTime;
            this.endTime = old.getTicksRequest.EndTime;
            this.requestedTicks = old.requestedTicks;
            this.reverse = old.reverse;
            this.curMinTicks = new List<TimeAndSalesTick>();

            // Block of data we received from the server, used to determine if we need some more.
            this.nextBlock = 0;

            // Reset for a request for a block of data.
            Reset();
        }

        // Reset to get next fence
        private void Reset()
        {
            // State 0 means the next response is a header that carries count, isFinal,
            // nextStartTime and nextBlock.
            state = 0;
            // Count is kept while a block continues, so later data messages are still sized by the
            // count from the header that opened the block.
            if (this.NextBlock == 0)
            {
                count = 0;  // This may only be reset for the first completed batch.
            }
            // Clearing the arrays makes UpdateBarCache return early until a full new set of arrays
            // has arrived.
            prices = null;
            volumes = null;
            dateTimes = null;
            bates = null;
        }

        /// <summary>
        /// Clear the bar cache to reflect one just after creation.
        /// </summary>
        internal void Clear()
        {
            // Release the old data
            this.batchBarCache.Clear();
            this.curMinTicks.Clear();
            this.nextBlock = 0;

            // Discard the fence
            Reset();
        }

        //
        // Direct access
        //
        internal BarCache BatchBarCache
        {
            get
            {
                return batchBarCache;
            }
        }

        // The code for this particular package is taken from BarCache method AddQuoteResp which produces a similar list of arrays
        // describing bars which represent ticks rather than quotes
        internal void UpdateBarCache()
        {
            // We didn't get any data so we have nothing we can use.
            if (dateTimes == null || prices == null || volumes == null)
                return;

            // These checks only log. The loops below still index the arrays up to count.
            if (count != dateTimes.Length)
                log.Warn("Unexpected date time array length. Expected " + count + ", received " + dateTimes.Length);

            if (count != prices.Length)
                log.Warn("Unexpected price array length. Expected " + count + ", received " + prices.Length);

            if (count != volumes.Length)
                log.Warn("Unexpected volume array length. Expected " + count + ", received " + volumes.Length);

            // Without bate data, every tick is stored as a trade, and existing bars are replaced
            // minute by minute.
            if (bates == null)
            {
                // This logic should remain here until all the date holdings have been updated with TAS data and a new
                // QbarCacheServer is deployed.
                AspenBate defaultBate = AspenBate.TradeBate;
                DateTime lastMinute = DateTime.MinValue;

                if (reverse)					// Data Path Option 'Reverse Order'
                {
                    // In reverse mode the arrays are walked from the end, so ticks still reach the
                    // cache in ascending time.
                    for (int i = (int)count - 1; i >= 0; i--)
                    {
                        BaseBar tick = new TimeAndSalesTick(this.dateTimes[i], prices[i], volumes[i], defaultBate);
                        // Bars are removed only when the time changes. Ticks sharing a time then
                        // accumulate instead of each one wiping out the previous one.
                        if (lastMinute != tick.Time)
                        {
                            lastMinute = tick.Time;
                            DateTime minuteAfter = lastMinute.AddMinutes(1);
                            // This clears whatever the cache already holds in [time, time + 1
                            // minute) before re-adding. A block delivered twice replaces the first
                            // copy rather than doubling it.
                            batchBarCache.RemoveBars(lastMinute, minuteAfter);
                        }
                        this.batchBarCache.AddBar(tick);
                    }
                }
                else 
                {
                    for (int i = 0; i < count; i++)
                    {
                        BaseBar tick = new TimeAndSalesTick(this.dateTimes[i], prices[i], volumes[i], defaultBate);
                        if (lastMinute != tick.Time)
                        {
                            lastMinute = tick.Time;
                            DateTime minuteAfter = lastMinute.AddMinutes(1);
                            batchBarCache.RemoveBars(lastMinute, minuteAfter);
                        }
                        this.batchBarCache.AddBar(tick);
                    }
                }
            }
            else
            {
                if (count != bates.Length)
                    log.Warn("Unexpected bates array length. Expected " + count + ", received " + bates.Length);
                // The merge candidate is the newest bar in forward mode. In reverse mode it is the
                // last tick still pending in curMinTicks, because those are not yet in the cache.
                TimeAndSalesTick lastTickMerged = (reverse == false) ? (TimeAndSalesTick)batchBarCache.NewestBar :
										(curMinTicks.Count > 0) ? curMinTicks[curMinTicks.Count - 1] : null; // Data Path Option 'Reverse Order'
                for (int i = 0; i < count; i++)
                {
                    TimeAndSalesTick newTick = new TimeAndSalesTick(this.dateTimes[i], prices[i], volumes[i], bates[i]);

                    // Consider we know of a tick where we should merge this new tick into it instead..?..
                    if (lastTickMerged != null && TimeAndSalesTick.MergeTimeAndSaleTick(lastTickMerged, newTick, reverse))
                    {
                        // The tick was merged with another one into a single tick, so reset it.
                        lastTickMerged = null;
                    }
                    else
                    {
						if (reverse)        // Data Path Option 'Reverse Order'
						{
							// The group is anchored on its first tick. With a first tick at
							// 10:05:30, ticks down to 10:04:30.2 join it, while 10:04:30.0 starts
							// a new group.
							if ((curMinTicks.Count == 0) || (Math.Abs((curMinTicks[0].Time - newTick.Time).TotalSeconds) < 59.9))  // upstream ticks arrive by descending time
							{
								// We have just started getting them, or they are all in the same minute, we'll wait for more to arrive.
								this.curMinTicks.Add(newTick);     // trying for all ticks arriving in the minute, then sort after.
							}
							else
							{
								// This tick belongs to the next more recent minute, so insert the previously collected ones
								// in time sequence for efficiency of later BarCache Add()s
								for (int ii = curMinTicks.Count - 1; ii >= 0; ii--)
								{
									this.batchBarCache.AddBar(curMinTicks[ii]);
								}
								this.curMinTicks.Clear();
								this.curMinTicks.Add(newTick);     // trying for all ticks arriving in the minute, then sort after.
							}

						}
						else
						{
							this.batchBarCache.AddBar(newTick);
						}
                        // Remember this tick just in case we need to merge tick with another tick
                        lastTickMerged = newTick;
                    }
                }
            }
            if (reverse && isFinal)        // Data Path Option 'Reverse Order'
            {
                for (int ii = curMinTicks.Count - 1; ii >= 0; ii--)
                {
                    this.batchBarCache.AddBar(curMinTicks[ii]);
                }
                this.curMinTicks.Clear();
            }
            // Ticks left in curMinTicks survive Reset. They are added when the next group starts
            // in a later batch or when a final batch ends, or they are dropped by Clear.
            Reset();
        }

        // Advance to the next state
        private void AdvanceState()
        {
            // Valid states are 1, 2, 4, 8, 16 and 32, and only those whose bit is set in Selects
            // are visited. For example, with Selects = 2|8|16 the sequence is 0 → 2 → 8 → 16 → 64.
            // Any state above 32 means the batch is complete.
            do	// Move to the next piece of data, but skip if we arent asking for it.
            {
                if (state == 0)
                {
                    // Cases 3, 5, 6 and 7 in Add are never reached through this doubling.
                    state = 1;  // Skip first one...
                }
                else
                {
                    state = 2 * state;
                }
            } while ((state <= 32) && ((getTicksRequest.Selects & state) == 0));
        }

        //
        // This method takes in a ticks request and assembles the data into a set
        // of internal structures for later use
        //

        internal void Add(GetTicksResp resp, bool flexLargeVol)
        {
            switch (state)
            {
                case 0:
                    {
                        this.isFinal = resp.isFinal;				// Tell the caller that this is the last data to get for a particular ticks request
                        this.count = resp.Count;
                        this.nextStartTime = resp.NextStartTime;	// Tells us where to start the next request if the full amount of data hasn't been returned
                        this.nextBlock = resp.NextBlock;			// Tells us what block we are supposed to receive next
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Received " + count + " ticks. IsFinal: " + isFinal + ", nextStartTime: " + nextStartTime);
                        }
                        // An empty, final reply with no next start time ends the range. Setting
                        // state 16 lets the AdvanceState call at the end of Add move straight on
                        // to 32, or past it when 32 is not selected.
                        if ((count == 0) && isFinal && (nextStartTime == DateTime.MinValue))
                        {
                            // Skip ahead to the time&salesTicks since there were no ticks for this time range.
                            state = 16;
                            if (log.IsDebugEnabled)
                            {
                                log.Debug("No more ticks in range " + getTicksRequest.StartTime.ToString() + " - " + getTicksRequest.EndTime.ToString());
                            }
                        }
                        break;
                    }

                case 1:
                    {
                        break;                          // pass
                    }

                case 2:
                    {
                        prices = resp.getPrices(this.count);
                        break;
                    }

                case 3:
                    {
                        break;                          // pass
                    }

                case 4:
                    {
                        volumes = resp.getVolumes(this.count);

                        // Check if flex large volume needs to be set

                        if (flexLargeVol)
                        {
                            for (int i = 0; i < volumes.Length; i++)
                            {
                                Int64 vol = volumes[i];
                                // Bit 31 of a volume marks a value in hundreds. For example,
                                // 0x80000005 becomes 5 × 100 = 500. The test is done on the long,
                                // so a negative value would not pass it.
                                if ((vol & (unchecked((long)0x80000000))) > 0)
                                {
                                    vol &= 0x7fffffff;
                                    vol *= 100;
                                    volumes[i] = vol;
                                }
                            }
                        }
                        break;
                    }

                case 5:
                    {
                        break;                          // pass
                    }

                case 6:
                    {
                        break;                          // pass
                    }

                case 7:
                    {
                        break;                          // pass
                    }

                case 8:
                    {
                        dateTimes = resp.getTimes(this.count);
                        break;
                    }

                case 16:
                    {
                        bates = resp.getBates(this.count);
                        break;
                    }
                    
                case 32:
                    {
                        break;                          // pass
                    }
            }

            AdvanceState();
        }

        // Return true if the batch has been built from all the requests from the server
        internal bool IsCompletedBatch()
        {
            return (this.state > 32);
        }

        // Return the state of next state -- true if we have to send another TicksRqst 
        // to the server
        internal bool MoreDataOnServer()
        {                                                                 
            // A MinValue next start time is the server's way of saying it has nothing further.
            if (NextStartTime == DateTime.MinValue)							// Server has no more data
            {
                return false;
            }

            // A date-range request keeps paging until the server stops. A tick-count request stops
            // as soon as the cache holds enough ticks.
            if (RequestedTicks == USE_DATE_RANGE)							// If we ask for a date range, we want to keep asking for more untill theres no more.
            {
                return true;
            }

            return RecievedTicks < RequestedTicks;							// If we ask for x ticks, and x or more ticks is returned, we have all the data we need.
        }

        /// <summary>
        /// From the next batch of data.
        /// Return the time for the 'next time' that we need to make
        /// a new tick request. 
		/// special protections for when no data was returned from a call, else the request could just keep asking the server for 1-n seconds
		/// starting at the same point from which it got no data and thus never make forward progress.
        /// </summary>
        /// <returns></returns>
        internal DateTime GetNextStartTime()
        {
            // This keeps paging moving forward after an empty reply. For example, a start of 10:00
            // becomes 10:01, or 09:59 when reversed, so the same empty window is not requested
            // again.
            if (this.Count == 0)	// Note: no data was returned, so we may want to progress forward a bit if no data was returned, look at the criterias below.
            {
                if (getTicksRequest.StartTime.Equals(this.nextStartTime))	// Probably always true since when there is no response the start date has sometimes(!) not been incremented by the server
                {
					if (this.reverse)
					{
						return nextStartTime.AddMinutes(-1);
					}
					else
					{
						return nextStartTime.AddMinutes(1);							
					}
                }               
            }
            return this.nextStartTime;										// Normal case, just return 'nextStartTime' as it is.
        }

        /// <summary>
        /// Return true if the response was complete.
        /// </summary>
        internal bool IsFinal
        {
            get { return isFinal; }
        }

        /// <summary>
        /// Return the number of data instances in batch
        /// </summary>
        internal uint Count
        {
            get { return count; }
        }

        /// <summary>
        /// Return the time for where in the stream to start the next request 
        /// </summary>
        internal DateTime NextStartTime
        {
            get { return nextStartTime; }
        }

        internal uint NextBlock
        {
            get { return nextBlock; }
        }

        internal uint RequestedTicks
        {
            get { return requestedTicks; }
        }

        internal int RecievedTicks
        {
            get { return batchBarCache.Count; }
        }

        internal DateTime FirstTime
        {
            get
            {
                // A date-range request always reports its own bounds. A tick-count request reports
                // the cache's oldest time in reverse mode and the newest time in forward mode,
                // falling back to endTime when the cache is empty.
                if (requestedTicks == USE_DATE_RANGE)
                    return startTime;

                if (reverse)
                {
                    return (batchBarCache.OldestBar != null) ? batchBarCache.OldestBar.Time : endTime; // Data Path Option 'Reverse Order'
                }
                else
                {
                    return startTime;
                }
            }
        }

        internal DateTime LastTime
        {
            get
            {
                if (requestedTicks == USE_DATE_RANGE)
                    return endTime;
                if (reverse)
                {
                    return startTime;
                }
                else
                { 
                    return (batchBarCache.NewestBar != null) ? batchBarCache.NewestBar.Time : endTime;
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(GetType().FullName);
            sb.Append(" # requested : " + RequestedTicks);
            sb.Append(", # received : " + RecievedTicks);
            sb.Append(", isFinal : " + IsFinal);
            sb.Append(", Count : " + Count);
            sb.Append(", NextStartTime : " + NextStartTime);
            sb.Append(", NextBlock : " + NextBlock);
            sb.Append(", BatchBarCache : " + batchBarCache);
            sb.Append(", Request : " + this.getTicksRequest);

            return sb.ToString();
        }

    }
}
