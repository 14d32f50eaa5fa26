/*
 * Keeps one instrument's bar caches (time-and-sales ticks, zero-minute ticks, one-minute bars, a
 * five-minute or fifteen-minute intraday cache, and daily bars) and builds them from two sources:
 * live instrument updates and historical replies. Live updates enter through BuildBarCaches, which
 * feeds each new tick into the tick and one-minute caches, rebuilds the intraday and daily bars
 * from the snapshot, prunes, and returns one event slot per bar width. Historical requests go out
 * through cacheMsgHandler with message IDs that pack a 16-bit request ID above a per-request
 * index, and requestIDMap tracks the IDs still outstanding. BarRequestFulfilled takes those IDs
 * back off, and SpliceBarCache merges the returned bars. Caches are created on demand and dropped
 * only after a delayed, two-step removal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.Instruments.Legacy;
using SelreVel.Core.Util;
using SelreVel.Logging;
using PrimitiveBarWidth = SelreVel.Core.BaseCache.Instruments.BaseInst.PrimitiveBarWidth;


namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Summary description for BarCacheBuilder.
    /// </summary>
    internal class BarCacheBuilder
    {
        /// <summary>
        /// One logger is shared by every builder instance; the debug-level checks around it keep
        /// string concatenation off the tick path when debugging is off.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region BarCaches

        /// <summary>
        /// Each cache stays null until CreateBarCache or CreateAllBarCache makes it, and every
        /// builder and request method treats a null cache as a width that is not kept.
        /// </summary>
        private BarCache timeAndSalesCache = null;
        /// <summary>
        /// Zero-minute cache: every tick the trade rules accept is stored as its own entry, with no
        /// grouping by minute.
        /// </summary>
        private BarCache zeroMinuteCache = null;
        /// <summary>
        /// One-minute cache: bars keyed by the tick time truncated to the minute.
        /// </summary>
        private BarCache oneMinuteCache = null;
        /// <summary>
        /// The fifteen-minute and five-minute caches are always created and removed as a pair;
        /// IntradayCache exposes only the one matching the server's intraday width.
        /// </summary>
        private BarCache fifteenMinuteCache = null;
        private BarCache fiveMinuteCache = null;
        /// <summary>
        /// Daily cache: one PlainBar per trading date, built from the instrument snapshot rather
        /// than from ticks.
        /// </summary>
        private BarCache dailyCache = null;
        /// <summary>
        /// A pending-delete time of DateTime.MinValue means no removal is in progress. Any other
        /// value is the moment the first remove call was seen, and the cache is dropped only by a
        /// later call made more than CACHE_DELETE_DELAY after it.
        /// </summary>
        private DateTime timeAndSalesPendingDeleteTime = DateTime.MinValue;
        private DateTime zeroMinutePendingDeleteTime = DateTime.MinValue;
        private DateTime oneMinutePendingDeleteTime = DateTime.MinValue;
        /// <summary>
        /// One timestamp covers both intraday caches, because they are removed together.
        /// </summary>
        private DateTime intradayPendingDeleteTime = DateTime.MinValue;
        private DateTime dailyPendingDeleteTime = DateTime.MinValue;

        #endregion

        /// <summary>
        /// Taken from coreMain at construction, and used to send every historical bar request this
        /// class makes.
        /// </summary>
        private CacheMsgHandler cacheMsgHandler;
        private CoreMain coreMain;

        /// <summary>
        /// Internal class holds the originating request parameters to associate with the msgIDs
        /// </summary>
        private class RequestIdSet
        {
            private List<int> messageIDs;
            private PrimitiveBarWidth requestedWidth;

            /// <summary>
            /// dim only sets the initial list capacity; callers pass the number of message IDs they
            /// expect to add.
            /// </summary>
            internal RequestIdSet(
                PrimitiveBarWidth requestedWidth,
                int dim)
            {
                messageIDs = new List<int>(dim);
                this.requestedWidth = requestedWidth;
            }

            internal List<int> MessageIDs
            {
                get { return messageIDs; }
            }

            internal PrimitiveBarWidth RequestedWidth
            {
                get { return requestedWidth; }
            }

            /// <summary>
            /// Used when a request ID is reused while still outstanding. The old message IDs are
            /// discarded, so late replies for them are later logged as bad message IDs instead of
            /// completing the new request.
            /// </summary>
            internal void Reset(PrimitiveBarWidth requestedWidth)
            {
                messageIDs.Clear();
                this.requestedWidth = requestedWidth;
            }

            public override string ToString()
            {
                // Any of the message IDs would give the same request ID, because all of them share
                // the upper 16 bits. An empty list has nothing to derive from, so 0 is printed.
                var reqID = messageIDs.Count > 0 ? DeriveRequestID(messageIDs[0]) : (ushort)0;
                return
                    String.Format(
                        "[{0}] {1} Count {2}", reqID, requestedWidth, messageIDs.Count);
            }
        }


        /// <summary>
        /// Keyed by the request ID found in the upper 16 bits of each message ID. The concurrent
        /// dictionary lets request registration and fulfilment run on different threads without
        /// explicit locking.
        /// </summary>
        private ConcurrentDictionary<ushort, RequestIdSet> requestIDMap;
        

        /// <summary>
        /// Instrument whose data supplies the scale, multiplier and volume scale for the value and
        /// volume sums in the one-minute builders.
        /// </summary>
        private Instrument inst;

        /// <summary>
        /// Starts with no caches; nothing is built until a Create method runs, and no requests are
        /// tracked until one is sent.
        /// </summary>
        internal BarCacheBuilder(CoreMain coreMain, Instrument inst)
        {
            this.coreMain = coreMain;
            this.inst = inst;
            cacheMsgHandler = coreMain.MyCacheMsgHandler;
            requestIDMap = new ConcurrentDictionary<ushort, RequestIdSet>();
            timeAndSalesPendingDeleteTime = DateTime.MinValue;
            zeroMinutePendingDeleteTime = DateTime.MinValue;
            oneMinutePendingDeleteTime = DateTime.MinValue;
            intradayPendingDeleteTime = DateTime.MinValue;
            dailyPendingDeleteTime = DateTime.MinValue;		    
        }

        internal BarCache TimeAndSalesCache
        {
            get { return timeAndSalesCache; }
        }

        internal BarCache ZeroMinuteCache
        {
            get { return zeroMinuteCache; }
        }

        internal BarCache OneMinuteCache
        {
            get { return oneMinuteCache; }
        }

        /// <summary>
        /// ServerIntradayBarWidth 15 selects the fifteen-minute cache; any other value, not only 5,
        /// selects the five-minute cache. Both are kept alive, so a change of server width switches
        /// caches without rebuilding either.
        /// </summary>
        internal BarCache IntradayCache
        {
            get 
            {
                if (coreMain.ServerIntradayBarWidth == 15)
                {
                    return fifteenMinuteCache;
                }
                else
                {
                    return fiveMinuteCache;
                }
            }
        }

        internal BarCache DailyCache
        {
            get { return dailyCache; }
        }

        /// <summary>
        /// Each slot is empty text for a null cache, so the five separators always appear and each
        /// position stays tied to one width.
        /// </summary>
        public override string ToString()
        {
            return (timeAndSalesCache != null ? timeAndSalesCache.ToString() : "") + ", " +
                (zeroMinuteCache != null ? zeroMinuteCache.ToString() : "") + ", " +
                (oneMinuteCache != null ? oneMinuteCache.ToString() : "") + ", " +
                (fiveMinuteCache != null ? fiveMinuteCache.ToString() : "") + ", " +
                (fifteenMinuteCache != null ? fifteenMinuteCache.ToString() : "") + ", " +
                (dailyCache != null ? dailyCache.ToString() : "");
        }

        #region BarCacheAdminMethods

        /// <summary>
        /// Creates any missing cache and clears every pending-delete stamp, which cancels removals
        /// that RemoveBarCache or RemoveAllBarCache had started. Caches that already exist keep
        /// their bars.
        /// </summary>
        internal void CreateAllBarCache()
        {
            if (dailyCache == null)
            {
                // A cache that already exists is never replaced, so repeated create calls are
                // harmless and keep the data already gathered.
                dailyCache = new BarCache(coreMain, BarWidthVal.DailyBarWidth);
            }
            // Resetting the stamp even when the cache already existed is what cancels a delayed
            // delete begun earlier.
            dailyPendingDeleteTime = DateTime.MinValue;
            
            if (fifteenMinuteCache == null)
            {
                fifteenMinuteCache = new BarCache(coreMain, BarWidthVal.FifteenMinuteBarWidth);
            }

            if (fiveMinuteCache == null)
            {
                fiveMinuteCache = new BarCache(coreMain, BarWidthVal.FiveMinuteBarWidth);
            }
    	    // The shared intraday stamp is cleared only after both intraday caches are known to
    	    // exist.
    	    intradayPendingDeleteTime = DateTime.MinValue;

            if (oneMinuteCache == null)
            {
                oneMinuteCache = new BarCache(coreMain, BarWidthVal.OneMinuteBarWidth);
            }
            oneMinutePendingDeleteTime = DateTime.MinValue;

            if (zeroMinuteCache == null)
            {
                zeroMinuteCache = new BarCache(coreMain, BarWidthVal.ZeroMinuteBarWidth);
            }
            zeroMinutePendingDeleteTime = DateTime.MinValue;

            if (timeAndSalesCache == null)
            {
                timeAndSalesCache = new BarCache(coreMain, BarWidthVal.TimeAndSalesBarWidth);
            }
            timeAndSalesPendingDeleteTime = DateTime.MinValue;
        }

        /// <summary>
        /// Same as CreateAllBarCache but for one width. INTRADAY creates both the five-minute and
        /// fifteen-minute caches. An unknown width is logged and changes nothing.
        /// </summary>
        internal void CreateBarCache(BaseInst.PrimitiveBarWidth barWidth)
        {
            switch (barWidth)
            {
                case BaseInst.PrimitiveBarWidth.DAILY:
                    if (dailyCache == null)
                    {
                        dailyCache = new BarCache(coreMain, BarWidthVal.DailyBarWidth);
                    }
                    dailyPendingDeleteTime = DateTime.MinValue;
                    break;
                case BaseInst.PrimitiveBarWidth.INTRADAY:
                    if (fifteenMinuteCache == null)
                    {
                        fifteenMinuteCache = new BarCache(coreMain, BarWidthVal.FifteenMinuteBarWidth);
                    }
                    if (fiveMinuteCache == null)
                    {
                        fiveMinuteCache = new BarCache(coreMain, BarWidthVal.FiveMinuteBarWidth);
                    }
                    intradayPendingDeleteTime = DateTime.MinValue;
                    break;
                case BaseInst.PrimitiveBarWidth.ONE_MINUTE:
                    if (oneMinuteCache == null)
                    {
                        oneMinuteCache = new BarCache(coreMain, BarWidthVal.OneMinuteBarWidth);
                    }
                    oneMinutePendingDeleteTime = DateTime.MinValue;
                    break;
                case BaseInst.PrimitiveBarWidth.ZERO_MINUTE:
                    if (zeroMinuteCache == null)
                    {
                        zeroMinuteCache = new BarCache(coreMain, BarWidthVal.ZeroMinuteBarWidth);
                    }
                    zeroMinutePendingDeleteTime = DateTime.MinValue;
                    break;
                case BaseInst.PrimitiveBarWidth.TIME_AND_SALES:
                    if (timeAndSalesCache == null)
                    {
                        timeAndSalesCache = new BarCache(coreMain, BarWidthVal.TimeAndSalesBarWidth);
                    }
                    timeAndSalesPendingDeleteTime = DateTime.MinValue;
                    break;
                default:
                    log.Error("Unknown PrimitiveBarWidth in CreateBarCache:" + barWidth);
                    break;
            }
        }

        /// <summary>
        /// Removal takes two calls. The first call only stamps the current time. A later call made
        /// more than CACHE_DELETE_DELAY (30 minutes) after that stamp sets the cache to null. For
        /// example, a stamp at 10:00 means calls at 10:20 do nothing and a call at 10:31 drops the
        /// cache. Any create call in between cancels the removal. Nothing here runs on a timer, so
        /// the cache stays until a caller repeats the remove.
        /// </summary>
        internal void RemoveBarCache(BaseInst.PrimitiveBarWidth barWidth)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("RemoveBarCache: " + barWidth);
            }
            // Local time is read once, so every comparison in this call uses the same instant.
            DateTime curTime = DateTime.Now;
			switch (barWidth)
			{
				case BaseInst.PrimitiveBarWidth.DAILY:
					if (dailyCache != null)
					{
						if (dailyPendingDeleteTime == DateTime.MinValue)
						{
							dailyPendingDeleteTime = curTime;
						}
						else if (curTime.Ticks - dailyPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
						{
							dailyCache = null;
							dailyPendingDeleteTime = DateTime.MinValue;
						}
					}
					break;
				case BaseInst.PrimitiveBarWidth.INTRADAY:
                    // The pair is handled as one unit: if either cache still exists, both are
                    // nulled together once the delay has passed.
                    if (fifteenMinuteCache != null || fiveMinuteCache != null)
                    {
						if (intradayPendingDeleteTime == DateTime.MinValue)
						{
							intradayPendingDeleteTime = curTime;
						}
						else if (curTime.Ticks - intradayPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
						{
                            fifteenMinuteCache = null;
                            fiveMinuteCache = null;
							intradayPendingDeleteTime = DateTime.MinValue;
						}
					}
					break;
				case BaseInst.PrimitiveBarWidth.ONE_MINUTE:
					if (oneMinuteCache != null)
					{
						if (oneMinutePendingDeleteTime == DateTime.MinValue)
						{
							oneMinutePendingDeleteTime = curTime;
						}
						else if (curTime.Ticks - oneMinutePendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
						{
							oneMinuteCache = null;
							oneMinutePendingDeleteTime = DateTime.MinValue;
						}
					}
					break;
				case BaseInst.PrimitiveBarWidth.ZERO_MINUTE:
					if (zeroMinuteCache != null)
					{
						if (zeroMinutePendingDeleteTime == DateTime.MinValue)
						{
							zeroMinutePendingDeleteTime = curTime;
						}
						else if (curTime.Ticks - zeroMinutePendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
						{
							zeroMinuteCache = null;
							zeroMinutePendingDeleteTime = DateTime.MinValue;
						}
					}
					break;
				case BaseInst.PrimitiveBarWidth.TIME_AND_SALES:
					if (timeAndSalesCache != null)
					{
						if (timeAndSalesPendingDeleteTime == DateTime.MinValue)
						{
							timeAndSalesPendingDeleteTime = curTime;
						}
						else if (curTime.Ticks - timeAndSalesPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
						{
							timeAndSalesCache = null;
							timeAndSalesPendingDeleteTime = DateTime.MinValue;
						}
					}
					break;
				// An unknown width is logged, and no stamp is touched.
				default:
					log.Error("Unknown PrimitiveBarWidth in RemoveBarCache:" + barWidth);
					break;
            }
        }

        /// <summary>
        /// Applies the same two-step delayed removal as RemoveBarCache to every cache at once. Each
        /// cache has its own stamp, so caches stamped at different times can be released on
        /// different calls.
        /// </summary>
        internal void RemoveAllBarCache()
        {
			if (log.IsDebugEnabled)
			{
				log.Debug("RemoveAllBarCache ");
			}
			DateTime curTime = DateTime.Now;
			// Set only when at least one cache was actually released on this call, so a forced
			// collection runs at most once per call and never on a call that merely stamps times.
			bool callGCCollect = false;
			if (dailyCache != null)
			{
				if (dailyPendingDeleteTime == DateTime.MinValue)
				{
					dailyPendingDeleteTime = curTime;
				}
				else if (curTime.Ticks - dailyPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
				{
					dailyCache = null;
					dailyPendingDeleteTime = DateTime.MinValue;
					callGCCollect = true;
				}
			}
			if (fifteenMinuteCache != null || fiveMinuteCache != null)
			{
				if (intradayPendingDeleteTime == DateTime.MinValue)
				{
					intradayPendingDeleteTime = curTime;
				}
				else if (curTime.Ticks - intradayPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
				{
					fifteenMinuteCache = null;
					fiveMinuteCache = null;
					intradayPendingDeleteTime = DateTime.MinValue;
					callGCCollect = true;
				}
			}
			if (oneMinuteCache != null)
			{
				if (oneMinutePendingDeleteTime == DateTime.MinValue)
				{
					oneMinutePendingDeleteTime = curTime;
				}
				else if (curTime.Ticks - oneMinutePendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
				{
					oneMinuteCache = null;
					oneMinutePendingDeleteTime = DateTime.MinValue;
					callGCCollect = true;
				}
			}
			if (zeroMinuteCache != null)
			{
				if (zeroMinutePendingDeleteTime == DateTime.MinValue)
				{
					zeroMinutePendingDeleteTime = curTime;
				}
				else if (curTime.Ticks - zeroMinutePendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
				{
					zeroMinuteCache = null;
					zeroMinutePendingDeleteTime = DateTime.MinValue;
					callGCCollect = true;
				}
			}
			if (timeAndSalesCache != null)
			{
				if (timeAndSalesPendingDeleteTime == DateTime.MinValue)
				{
					timeAndSalesPendingDeleteTime = curTime;
				}
				else if (curTime.Ticks - timeAndSalesPendingDeleteTime.Ticks > CACHE_DELETE_DELAY.Ticks)
				{
					timeAndSalesCache = null;
					timeAndSalesPendingDeleteTime = DateTime.MinValue;
					callGCCollect = true;
				}
			}
			if (callGCCollect)
			{
				// Forces a full garbage collection right away so the memory held by the dropped
				// caches is reclaimed now and not at some later collection.
				GC.Collect();
			}
        }

        #endregion

        /// <summary>
        /// Packs the request ID into bits 16 and up and msgIdx + 1 into the low 16 bits. For
        /// example, request 3 with index 0 gives (3 &lt;&lt; 16) | 1 = 196609. The + 1 keeps the
        /// low half non-zero, so even request 0 gives message ID 1 and never the 0 that
        /// BarRequestFulfilled ignores. Indices 0 to 65534 stay distinct. Index 65535 wraps to a
        /// low half of 0.
        /// </summary>
        private static int BuildMessageID(ushort requestID, int msgIdx)
        {
            return (requestID << 16) | ((msgIdx + 1) & 0xffff);
        }

        /// <summary>
        /// Reverses BuildMessageID by taking the upper 16 bits. For a request ID of 0x8000 or
        /// above, the packed int is negative, but the arithmetic shift followed by the ushort cast
        /// still yields the original value. For example, 0x8000 &lt;&lt; 16 is int.MinValue, and
        /// int.MinValue &gt;&gt; 16 is -32768, which casts to 32768.
        /// </summary>
        internal static ushort DeriveRequestID(int msgID)
        {
            return (ushort)(msgID >> 16);
        }

        /// <summary>
        /// The only place a PrimitiveBarWidth is turned into a cache. INTRADAY goes through
        /// IntradayCache, so the result depends on the server width. The result is null both for an
        /// unknown width (which is also logged) and for a known width whose cache is not kept.
        /// </summary>
        private BarCache BarCacheFromWidth(PrimitiveBarWidth barWidth)
        {
            switch (barWidth)
            {
                case BaseInst.PrimitiveBarWidth.TIME_AND_SALES:
                    return TimeAndSalesCache;
                case BaseInst.PrimitiveBarWidth.ZERO_MINUTE:
                    return ZeroMinuteCache;
                case BaseInst.PrimitiveBarWidth.ONE_MINUTE:
                    return OneMinuteCache;
                case BaseInst.PrimitiveBarWidth.INTRADAY:
                    return IntradayCache;
                case BaseInst.PrimitiveBarWidth.DAILY:
                    return DailyCache;
                default:
                    log.Error("Bad bar width " + barWidth);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Shrinks a bars-back request by the bars the cache already holds in the contiguous
        /// covered period around refBarTime. For example, refIndex 100 and startIndex 40 give 60
        /// bars on hand. A request for 50 then becomes 0. A request for 80 becomes 20, starting
        /// just before the covered period. A null cache or an uncovered refBarTime leaves both
        /// arguments unchanged, so the full request goes out.
        /// </summary>
        private void AdjustBarsBack(
            ref DateTime refBarTime, ref int numBars, PrimitiveBarWidth barWidth)
        {
            BarCache barCache = BarCacheFromWidth(barWidth);
            if (barCache == null)
            {
                return;
            }
            DateTimePair dateTimePair = barCache.FindDateTimePair(refBarTime);
            if (dateTimePair == null)
            {
                return;
            }
            // A covered period whose start is DateTime.MinValue is taken to reach back without
            // limit, so nothing older can be asked for and the request is zeroed.
            if (dateTimePair.StartDate == DateTime.MinValue)
            {
                numBars = 0;
                return;
            }
            int refIndex = barCache.IndexClosestToDate(refBarTime);
            int startIndex = barCache.IndexClosestToDate(dateTimePair.StartDate);
            if (startIndex > refIndex)
            {
                // Only logged. The calculation continues, and maxBarsBack then comes out negative,
                // which makes numBars larger.
                log.Error("AdjustBarsBack - startIndex(" + startIndex + ") > refIndex(" + refIndex + ")");
            }
            int maxBarsBack = refIndex - startIndex;
            if (maxBarsBack >= numBars)
            {
                numBars = 0;
            }
            else
            {
                // The reference time moves one bar width before the start of the covered period,
                // so the remaining request picks up where the cached data ends. Only INTRADAY and
                // DAILY move it. For the other widths, refBarTime keeps the caller's value while
                // numBars still shrinks.
                numBars -= maxBarsBack;
                switch (barWidth)
                {
                    case BaseInst.PrimitiveBarWidth.INTRADAY:
                        if (coreMain.ServerIntradayBarWidth == 15)
                        {
                            refBarTime = dateTimePair.StartDate.AddMinutes(-15);
                        }
                        else
                        {
                            refBarTime = dateTimePair.StartDate.AddMinutes(-5);
                        }
                        break;
                    case BaseInst.PrimitiveBarWidth.DAILY:
                        refBarTime = dateTimePair.StartDate.AddDays(-1);
                        break;
                }
            }
        }

        /// <summary>
        /// Registers the request and one message ID, then trims the request against the cache and
        /// either sends it to cacheMsgHandler or reports it done through the instrument at once.
        /// The message ID is stored in requestIDMap before any of that, so a completion arriving
        /// through either path can be matched and removed.
        /// </summary>
        private void RequestBarsBack(
            Instrument inst, DateTime refBarTime, int numBars, PrimitiveBarWidth barWidth, ushort requestID)
        {
            RequestIdSet requestIdSet = null;            
            // A duplicate request ID is reused, not rejected: Reset drops its old message IDs and
            // takes the new width.
            if (requestIDMap.TryGetValue(requestID, out requestIdSet))
            {
                log.Warn("Duplicated message request id " + requestIdSet);
                requestIdSet.Reset(barWidth);
            }
            else
            {
                requestIdSet = new RequestIdSet(barWidth, 1);
                if (log.IsDebugEnabled)
                {
                    log.Debug("Adding barWindow request " + requestID);
                }
                // TryAdd is not checked; after the TryGetValue miss above, only a concurrent
                // registration of the same ID could make it fail.
                requestIDMap.TryAdd(requestID, requestIdSet);
            }
            // Bars-back and bars-forward requests always use index 0, so their message ID is
            // (requestID << 16) | 1.
            int messageID = BuildMessageID(requestID, 0);
            if (log.IsDebugEnabled)
            {
                log.Debug("Adding barWindow msgID:" + messageID +
                    ", requestId:" + requestID);
            }
            requestIdSet.MessageIDs.Add(messageID);
            // refBarTime and numBars are by-value parameters here, so the adjusted values affect
            // only this request, not the caller's BarWindowState.
            AdjustBarsBack(ref refBarTime, ref numBars, barWidth);

            if (numBars > 0)
            {
                RequestBarArgs rqstBarArgs = new RequestBarArgs(
                    inst, refBarTime, numBars, barWidth, messageID, RequestBarArgs.RqstType.BarsBack);
                cacheMsgHandler.RequestHistorical(rqstBarArgs);
            }
            else ////No need to request below - fire the request fulfilled
            {
                inst.BarRequestFulfilled(messageID);
            }
        }

        /// <summary>
        /// A dry run of RequestBarsBack. It applies the same trimming but sends nothing and
        /// registers nothing. It returns a REQUEST_SATISFIED event when the cache already holds
        /// every bar wanted, otherwise null. A null cache leaves numBars untouched, so a positive
        /// count then returns null, and a count of zero or less always reports satisfied.
        /// </summary>
        private BarCacheEventArgs CheckBarsBack(
            Instrument inst, DateTime refBarTime, int numBars, PrimitiveBarWidth barWidth, ushort requestID)
        {
            AdjustBarsBack(ref refBarTime, ref numBars, barWidth);
            if (numBars <= 0)
            {
                return new BarCacheEventArgs(BarCacheEventArgs.NO_INDEX,
                    BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED,
                    BarCacheFromWidth(barWidth),
                    requestID);
            }
            return null;
        }

        /// <summary>
        /// Mirror of AdjustBarsBack for bars after refBarTime. It subtracts the bars held from
        /// refBarTime to the end of the covered period. When that period already ends after the
        /// time keeper's current UTC time, no later bars can exist, so the request is zeroed. For
        /// example, refIndex 40 and endIndex 100 give 60 bars on hand; a request for 80 becomes 20,
        /// starting one bar after the covered end.
        /// </summary>
        private void AdjustBarsForward(
            ref DateTime refBarTime, ref int numBars, PrimitiveBarWidth barWidth)
        {
            BarCache barCache = BarCacheFromWidth(barWidth);
            if (barCache == null)
            {
                return;
            }
            DateTimePair dateTimePair = barCache.FindDateTimePair(refBarTime);
            if (dateTimePair == null)
            {
                return;
            }
            if (dateTimePair.EndDate > coreMain.TimeKeeper.UtcNow)
            {
                numBars = 0;
                return;
            }
            int refIndex = barCache.IndexClosestToDate(refBarTime);
            int endIndex = barCache.IndexClosestToDate(dateTimePair.EndDate);
            if (endIndex < refIndex)
            {
                // Only logged. The negative maxBarsFwd that follows increases numBars instead of
                // reducing it.
                log.Error("AdjustBarsForward - endIndex(" + endIndex + ") < refIndex(" + refIndex + ")");
            }
            int maxBarsFwd = endIndex - refIndex;
            if (maxBarsFwd >= numBars)
            {
                numBars = 0;
            }
            else
            {
                // As with the backward case, only INTRADAY and DAILY move the reference time, here
                // one bar width past the covered end.
                numBars -= maxBarsFwd;
                switch (barWidth)
                {
                    case BaseInst.PrimitiveBarWidth.INTRADAY:
                        if (coreMain.ServerIntradayBarWidth == 15)
                        {
                            refBarTime = dateTimePair.EndDate.AddMinutes(15);
                        }
                        else
                        {
                            refBarTime = dateTimePair.EndDate.AddMinutes(5);
                        }
                        break;
                    case BaseInst.PrimitiveBarWidth.DAILY:
                        refBarTime = dateTimePair.EndDate.AddDays(1);
                        break;
                }
            }
        }

        /// <summary>
        /// Forward counterpart of RequestBarsBack, with the same registration order and duplicate
        /// handling, sending a BarsFwd request when bars are still missing after trimming.
        /// </summary>
        private void RequestBarsForward(
            Instrument inst, DateTime refBarTime, int numBars, PrimitiveBarWidth barWidth, ushort requestID)
        {
            RequestIdSet requestIdSet = null;
            if (requestIDMap.TryGetValue(requestID, out requestIdSet))
            {
                log.Warn("Duplicated message request id " + requestIdSet);
                requestIdSet.Reset(barWidth);
            }
            else
            {
                requestIdSet = new RequestIdSet(barWidth, 1);
                if (log.IsDebugEnabled)
                {
                    log.Debug("Adding barWindow request " + requestID);
                }
                requestIDMap.TryAdd(requestID, requestIdSet);
            }
            int messageID = BuildMessageID(requestID, 0);
            if (log.IsDebugEnabled)
            {
                log.Debug("Adding barWindow msgID:" + messageID +
                    ", requestId:" + requestID);
            }
            requestIdSet.MessageIDs.Add(messageID);
            AdjustBarsForward(ref refBarTime, ref numBars, barWidth);

            if (numBars > 0)
            {
                RequestBarArgs rqstBarArgs = new RequestBarArgs(
                    inst, refBarTime, numBars, barWidth, messageID, RequestBarArgs.RqstType.BarsFwd);
                cacheMsgHandler.RequestHistorical(rqstBarArgs);
            }
            else ////No need to request below - fire the request fulfilled
            {
                inst.BarRequestFulfilled(messageID);
            }
        }

        /// <summary>
        /// Dry-run counterpart of RequestBarsForward: it returns REQUEST_SATISFIED when nothing
        /// would need sending, otherwise null.
        /// </summary>
        private BarCacheEventArgs CheckBarsForward(
            Instrument inst, DateTime refBarTime, int numBars, PrimitiveBarWidth barWidth, ushort requestID)
        {
            AdjustBarsForward(ref refBarTime, ref numBars, barWidth);
            if (numBars <= 0)
            {
                return new BarCacheEventArgs(BarCacheEventArgs.NO_INDEX,
                    BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED,
                    BarCacheFromWidth(barWidth),
                    requestID);
            }
            return null;
        }

        /// <summary>
        /// A window with any bars forward is treated only as a forward request, and its BarsBack is
        /// ignored. Otherwise the bars-back count is used. The result is always null, because
        /// completion is reported later through BarRequestFulfilled.
        /// </summary>
        internal BarCacheEventArgs RequestBarWindow(
            Instrument instrument, BarWindowState barWindowState, BaseInst.PrimitiveBarWidth barWidth, ushort requestID)
        {
            if (barWindowState.BarsForward > 0)
            {
                RequestBarsForward(instrument, barWindowState.RefBarTime,
                    barWindowState.BarsForward, barWidth, requestID);
            }
            else
            {
                RequestBarsBack(instrument, barWindowState.RefBarTime,
                    barWindowState.BarsBack, barWidth, requestID);
            }
            return null;
        }

        /// <summary>
        /// Checks for calculated date range instead of a preset
        /// </summary>
        internal BarCacheEventArgs CheckHaveBarWindow(
            Instrument instrument, BarWindowState barWindowState, BaseInst.PrimitiveBarWidth barWidth, ushort requestID)
        {
            // Uses the same forward-first choice as RequestBarWindow, so a check and the request
            // that may follow it look at the same side of the window.
            if (barWindowState.BarsForward > 0)
            {
                return CheckBarsForward(instrument, barWindowState.RefBarTime,
                    barWindowState.BarsForward, barWidth, requestID);
            }
            return CheckBarsBack(instrument, barWindowState.RefBarTime,
                barWindowState.BarsBack, barWidth, requestID);
        }

        /// <summary>
        /// Reports REQUEST_SATISFIED when the cache already covers startTime to endTime, which
        /// shows up as Complement returning no gaps. It returns null when there are gaps or when
        /// the width has no cache, so the caller cannot tell "not cached" from "incomplete".
        /// </summary>
        internal BarCacheEventArgs CheckHaveBars(
            Instrument instrument, DateTime startTime, DateTime endTime, BaseInst.PrimitiveBarWidth barWidth, ushort requestID)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("CheckHaveBars(" + startTime + ", " + endTime + ", " + barWidth + ", " + requestID + ")");
            }
            BarCache barCache = BarCacheFromWidth(barWidth);
            if (barCache == null)
            {
                return null;
            }
            List<DateTimePair> requestDates = barCache.Complement(startTime, endTime);
            if (requestDates.Count == 0)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("Found no requests needed " + requestID);
                }
                return new BarCacheEventArgs(BarCacheEventArgs.NO_INDEX,
                    BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED,
                    barCache,
                    requestID);
            }
            return null;
        }

        /// <summary>
        /// Returns REQUEST_SATISFIED at once if the cache covers the range. Otherwise it registers
        /// the request and sends it, then returns null and leaves completion to
        /// BarRequestFulfilled. With no cache for the width, the whole range counts as missing.
        /// </summary>
        internal BarCacheEventArgs RequestBars(
            Instrument instrument, DateTime startTime, DateTime endTime, BaseInst.PrimitiveBarWidth barWidth, ushort requestID)
        {
            if (log.IsDebugEnabled)
            {
                String rqstLog = String.Format("RequestBars {0} {1}-{2} {3} {4}", 
                    instrument.Symbol, startTime, endTime, barWidth, requestID);
                log.Debug(rqstLog);
            }
            List<DateTimePair> requestDates = null;
            BarCache barCache = BarCacheFromWidth(barWidth);
            if (barCache == null)
            {
                requestDates = new List<DateTimePair>();
                requestDates.Add(new DateTimePair(startTime, endTime));
            }
            else
            {
                // The gap list is used only to decide whether anything must be requested; the send
                // below ignores the gaps.
                requestDates = barCache.Complement(startTime, endTime);
                if (log.IsDebugEnabled)
                {
                    log.Debug("RequestDates size : " + requestDates.Count);
                    foreach (DateTimePair dtp in requestDates)
                    {
                        log.Debug(dtp);
                    }
                }
            }
            if (requestDates.Count == 0)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("Found no requests needed " + requestID);
                }
                // barCache is non-null here, because a null cache always produced a one-element
                // list above.
                return new BarCacheEventArgs(BarCacheEventArgs.NO_INDEX,
                    BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED,
                    barCache,
                    requestID);
            }
            // OBSERVE: the full requested range is sent as a single request,
            // i.e. it is not actually breaking it up into manageable sizes.
            // That is going to be accomplished in BarCacheHandlerDotNet.SendGetBarsRqst()
            // See comment there.
            requestDates = new List<DateTimePair>();
            requestDates.Add(new DateTimePair(startTime, endTime));

            {
                RequestIdSet requestIdSet = null;
                if (requestIDMap.TryGetValue(requestID, out requestIdSet))
                {
                    log.Warn("Duplicated message request id " + requestIdSet);
                    requestIdSet.Reset(barWidth);
                }
                else
                {
                    // Capacity is 1, because the list above always holds exactly the full range.
                    requestIdSet = new RequestIdSet(barWidth, requestDates.Count);
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("Adding request " + requestID + " count " + requestDates.Count);
                    }
                    requestIDMap.TryAdd(requestID, requestIdSet);
                }
                // The loop runs once, so this request's only message ID is (requestID << 16) | 1.
                // Index i is kept so that several ranges would each get their own low-half index.
                for (int i = 0; i < requestDates.Count; i++)
                {
                    int messageID = BuildMessageID(requestID, i);
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("Adding msgID:" + messageID +
                            ", requestId:" + requestID + ", indx:" + i);
                    }
                    requestIdSet.MessageIDs.Add(messageID);

                    DateTimePair dtp = requestDates[i];
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("calling SendGetBarsRqst reqId: " + requestID + ", dtp: " + dtp);
                    }
                    RequestBarArgs rqstBarArgs = new RequestBarArgs(
                        instrument, dtp.StartDate, dtp.EndDate, barWidth, messageID, RequestBarArgs.RqstType.StartEnd);
                    cacheMsgHandler.RequestHistorical(rqstBarArgs);
                }
                return null;
            }
        }

        /// <summary>
        /// Handles a reply for one message ID. The ID is removed from its request's set, and when
        /// it was the last one, the request entry is dropped and REQUEST_SATISFIED is returned for
        /// the requested width's cache. Unknown request IDs, unknown message IDs and message ID 0
        /// are logged or ignored, and the method returns null.
        /// </summary>
        internal BarCacheEventArgs BarRequestFulfilled(int messageID, out PrimitiveBarWidth barWidth)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("Begin handling messageID " + messageID);
            }
            // Default width when no request matches. Callers still receive a value for the out
            // parameter in that case, so they cannot tell a real zero-minute reply from an
            // unmatched one by this value alone.
            barWidth = BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
            // Message ID 0 never comes out of BuildMessageID; it is the ID ReRequest sends, so
            // such replies have no entry to complete.
            if (messageID != 0)
            {
                ushort requestID = DeriveRequestID(messageID);
                RequestIdSet requestIdSet = null;
    
                if (!requestIDMap.TryGetValue(requestID, out requestIdSet))
                {
                    log.Warn("Unmatched message request id " + requestID + " message id " + messageID);                
                }
                else if (requestIdSet != null)
                {
                    barWidth = requestIdSet.RequestedWidth;
                    int messageIndex = requestIdSet.MessageIDs.IndexOf(messageID);
                    if (messageIndex < 0)
                    {
                        log.Warn("Bad message id " + messageID + " in request " + requestID);
                    }
                    else
                    {
                        // Removing the ID means a repeated reply for the same message ID is logged
                        // as bad and cannot complete the request twice.
                        requestIdSet.MessageIDs.RemoveAt(messageIndex);
                        if (requestIdSet.MessageIDs.Count == 0)
                        {
                            // The entry is removed before the event is built, so the request ID
                            // can be registered again for a new request.
                            requestIDMap.TryRemove(requestID, out requestIdSet);
                            return new BarCacheEventArgs(BarCacheEventArgs.NO_INDEX,
                                BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED,
                                BarCacheFromWidth(barWidth),
                                requestID);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A tick or bar cache is pruned only once it holds at least 50000 entries. Pruning then
        /// keeps roughly the newest 25000 (TS_BARS_PRUNE_VALUE), giving room for about 25000 more
        /// before the next prune.
        /// </summary>
        private static int TS_BARS_PRUNE_THRESHOLD = 50000;
        private static int TS_BARS_PRUNE_VALUE = 25000;
        /// <summary>
        /// 30 minutes: how long a cache must stay marked for removal before a repeated remove call
        /// drops it.
        /// </summary>
        private static readonly TimeSpan CACHE_DELETE_DELAY = new TimeSpan(0, 30, 0); 

        /// <summary>
        /// Merges a historical reply into the matching live cache over startTime to endTime. The
        /// result has five slots indexed by the bar width's integer value; at most the slot for the
        /// reply's width is filled.
        /// </summary>
        internal BarCacheEventArgs[] SpliceBarCache(
            Instrument instrument, BarCache newBarCache, DateTime startTime, DateTime endTime, int requestID)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("SpliceBarCache(" + startTime + ", " + endTime + ", " + requestID + ")");
            }            
            // Five slots, one per PrimitiveBarWidth value, matching the layout that BuildBarCaches
            // returns.
            BarCacheEventArgs[] newBarCacheArgs = new BarCacheEventArgs[5];
            PrimitiveBarWidth barWidth = newBarCache.PBW;
            BarCache curBarCache = BarCacheFromWidth(barWidth);
            if (curBarCache != null)
            {
                // A one-minute reply is taken as a series of time-and-sales ticks and is first
                // grouped into one-minute bars, so the spliced data matches what BuildOneMinuteBar
                // produces live.
                if (barWidth == BaseInst.PrimitiveBarWidth.ONE_MINUTE)
                {
                    BarCache newOneMinuteBars = BuildOneMinuteBarsFromTicks(instrument, newBarCache);
                    curBarCache.Splice(newOneMinuteBars, startTime, endTime);
                }
                else
                {
                    curBarCache.Splice(newBarCache, startTime, endTime);
                }
                // Holds off PruneBarCache for 20 minutes, so history that was just spliced in is
                // not cut away by the next live update.
                curBarCache.EarliestPruneTime = 
                    DateTime.Now.AddMinutes(20);
            }
            // Only a request ID of 0 produces a REPLACE event here; any other ID returns an
            // all-null array. The event may carry a null cache when the width is not kept.
            if (requestID == 0)
            {
                newBarCacheArgs[(int) barWidth] = new BarCacheEventArgs(
                    BarCacheEventArgs.NO_INDEX,
                    BarCacheEventArgs.ChangedVals.REPLACE, curBarCache, requestID);
            }
            return newBarCacheArgs;
        }

        /// <summary>
        /// Once a cache holds at least 50000 entries and its EarliestPruneTime has passed, the
        /// cache is replaced by a new one. The new cache holds the entries from the minute of the
        /// entry at position count − 25000 through the newest. For example, a cache of 60000 keeps
        /// the entries from the minute of position 35000 onward, about 25000 plus any earlier
        /// entries in that same minute. The cache is passed by ref because the field itself is
        /// swapped for the new object.
        /// </summary>
        private void PruneBarCache(ref BarCache barCache)
        {
            if (barCache != null)
            {
                int count = barCache.Count;
                if (count >= TS_BARS_PRUNE_THRESHOLD && DateTime.Now > barCache.EarliestPruneTime)
                {
                    DateTime thirtyMinutesBack =
                        AspenDate.TruncateToMinute(barCache[count - TS_BARS_PRUNE_VALUE].Time);
                    BarCache newBarCache = new BarCache(coreMain, barCache.BarWidth);
                    newBarCache.AppendRangeFromFullCache(barCache, thirtyMinutesBack, barCache.NewestBar.Time);
                    barCache = newBarCache;
                }
            }
        }

        /// <summary>
        /// Removes bars from the oldest through the bar just before exclusiveEndPruneDate, in
        /// place. A null or empty cache, or one whose oldest bar is already at or after the date,
        /// is left alone.
        /// </summary>
        private void PruneOlderBarCache(ref BarCache barCache, DateTime exclusiveEndPruneDate)
        {
            if (barCache != null && barCache.OldestBar != null && barCache.OldestBar.Time < exclusiveEndPruneDate)
            {
                barCache.RemoveBars(barCache.OldestBar.Time, exclusiveEndPruneDate);
            }
        }

        /// <summary>
        /// Applies one live update. When ticks are new since oldData and intraday data is
        /// permitted, each tick goes into the time-and-sales, zero-minute and one-minute caches in
        /// turn. Those three are pruned, then the intraday and daily bars are rebuilt from the
        /// snapshot as permitted. A first update builds nothing but still removes unpermitted data.
        /// lastChanged reports whether any ticks arrived, even if intraday building is not
        /// permitted.
        /// </summary>
        internal BarCacheEventArgs[] BuildBarCaches(InstrumentData oldData, InstrumentData newData, bool firstUpdate, out bool lastChanged, byte permission)
        {
            BarCacheEventArgs[] newBarCaches = new BarCacheEventArgs[5];
            lastChanged = false;

           // A clear bit 1 of permission enables daily building, and a clear bit 2 enables
           // intraday building; a set bit disables that group.
           bool buildDaily = ((permission & 1) == 0) ? true : false;
           bool buildIntraday = ((permission & 2) == 0) ? true : false;
           if (!firstUpdate)
            {
                List<TimeAndSalesTick> newTicks = newData.NewTicksSinceLastUpdate(oldData);
                lastChanged = (newTicks.Count > 0);
                if (lastChanged && buildIntraday)
                {
                    InstEnums.TradeRules tradeRules = newData.TradeRules;
                    foreach (TimeAndSalesTick tick in newTicks)
                    {
                        // The time keeper gets each tick's time, in order, before the tick is
                        // stored, keeping its clock offset tied to the feed.
                        coreMain.TimeKeeper.SetDelta(tick.Time, false);

                        // Each builder receives the event it produced for the previous tick in
                        // this update, so many ticks fold into a single event per width, widened
                        // to REPLACE when one event cannot describe them all.
                        newBarCaches[(int)BaseInst.PrimitiveBarWidth.TIME_AND_SALES] =
                            BuildTimeAndSales(tick, newBarCaches[(int)BaseInst.PrimitiveBarWidth.TIME_AND_SALES]);
                        newBarCaches[(int)BaseInst.PrimitiveBarWidth.ZERO_MINUTE] =
                            BuildZeroMinuteBar(tick, tradeRules, newBarCaches[(int)BaseInst.PrimitiveBarWidth.ZERO_MINUTE]);
                        newBarCaches[(int)BaseInst.PrimitiveBarWidth.ONE_MINUTE] =
                            BuildOneMinuteBar(newData.InstType, tick, tradeRules, newBarCaches[(int)BaseInst.PrimitiveBarWidth.ONE_MINUTE]);
                    }

                    // Pruning runs once after the whole tick batch, not per tick, so the caches
                    // are swapped at most once per update.
                    PruneBarCache(ref timeAndSalesCache);
                    PruneBarCache(ref zeroMinuteCache);
                    PruneBarCache(ref oneMinuteCache);
                }
                // The intraday and daily bars come from snapshot fields, so they are rebuilt on
                // every permitted update, even one with no new ticks.
                if (buildIntraday)
                {
                    newBarCaches[(int)BaseInst.PrimitiveBarWidth.INTRADAY] =
                        BuildIntraDayBar(newData);
                }
                if (buildDaily)
                {
                    newBarCaches[(int)BaseInst.PrimitiveBarWidth.DAILY] =
                        BuildDailyBar(newData);
                }
            }
            // Runs on every update, including the first, so data the current permission does not
            // allow is removed as soon as the permission changes.
            PruneUnauthorizedBarCache(permission);
            return newBarCaches;
        }

        /// <summary>
        /// Removes data the permission byte does not allow, using local midnight today and tomorrow
        /// as limits. Both groups allowed: nothing changes. Intraday denied: every intraday cache
        /// loses all bars before tomorrow. Daily denied: daily bars before tomorrow go. If intraday
        /// is then allowed, those caches keep only today; otherwise they also lose everything
        /// before tomorrow.
        /// </summary>
        internal void PruneUnauthorizedBarCache(byte permission)
        {
            bool buildDaily = ((permission & 1) == 0) ? true : false;
            bool buildIntraday = ((permission & 2) == 0) ? true : false;
             
            // Local DateTime.Now is used for both limits, read twice, so the two can fall on
            // different dates if the calls straddle midnight.
            DateTime todayM = DateTime.Now.Date;
            DateTime todayP = DateTime.Now.Date.AddDays(1);
            
            if (buildDaily)
            {
                if (buildIntraday)
                {
                    return;
                }
                else
                {
                    PruneOlderBarCache(ref timeAndSalesCache, todayP);
                    PruneOlderBarCache(ref zeroMinuteCache, todayP);
                    PruneOlderBarCache(ref oneMinuteCache, todayP);
                    PruneOlderBarCache(ref oneMinuteCache, todayP);
                    PruneOlderBarCache(ref fifteenMinuteCache, todayP);
                    PruneOlderBarCache(ref fiveMinuteCache, todayP);
                }
            }
            else // buildDaily false
            {
                PruneOlderBarCache(ref dailyCache, todayP);
                if (buildIntraday)
                {
                    PruneOlderBarCache(ref timeAndSalesCache, todayM);
                    PruneOlderBarCache(ref zeroMinuteCache, todayM);
                    PruneOlderBarCache(ref oneMinuteCache, todayM);
                    PruneOlderBarCache(ref fifteenMinuteCache, todayM);
                    PruneOlderBarCache(ref fiveMinuteCache, todayM);
                }
                else
                {
                    PruneOlderBarCache(ref timeAndSalesCache, todayP);
                    PruneOlderBarCache(ref zeroMinuteCache, todayP);
                    PruneOlderBarCache(ref oneMinuteCache, todayP);
                    PruneOlderBarCache(ref fifteenMinuteCache, todayP);
                    PruneOlderBarCache(ref fiveMinuteCache, todayP);
                }
            }
        }

        /// <summary>
        /// Builds or updates today's daily bar from the snapshot. The trading date comes from
        /// UpDOC. A missing date or a holiday for the instrument's holiday ID produces no change. A
        /// date later than the newest bar adds a bar and returns NEW_BAR_ADDED. Otherwise the
        /// newest bar is updated field by field and CUR_BAR_CHANGED is returned only if something
        /// differed.
        /// </summary>
        private BarCacheEventArgs BuildDailyBar(InstrumentData newData)
        {
            if (dailyCache == null)
            {
                return null;
            }
            PlainBar curBar = (PlainBar)DailyCache.NewestBar;
            DateTime time = newData.UpDOC.Date;
            if (time == DateTime.MinValue || time == DateTime.MaxValue)
            {
                return null;
            }
            if (HolidayCollection.Instance.isHoliday(newData.HolidayID, time))
            {
                return null;
            }

            long openInterest = 0;
            // The source of the volume depends on the global FlexLargeVol setting. Zero or
            // negative volume is stored as Int64.MinValue, and the matching actual volume is
            // stored as NaN.
            long volume = UberMgr.Instance.CoreMain.FlexLargeVol ? newData.Volume : newData.LotVolume;
            if (volume <= 0)
            {
                volume = Int64.MinValue;
            }
            // Negative buy, sell and ATO volumes, and NoNumLong values, mean "not supplied" and
            // become NaN, so that later sums and comparisons can detect them.
            double actualBuyVol =
                newData.BuyVol < 0 ? Double.NaN : newData.BuyVol;
            double actualSellVol =
                newData.SellVol < 0 ? Double.NaN : newData.SellVol;
            double actualAtoVol =
                newData.ATOVolume < 0 ? Double.NaN : newData.ATOVolume;
            double actualTotVal =
                (newData.Value == InstEnums.NoNumLong) ? Double.NaN : newData.Value;
            double actualBuyVal =
                (newData.BuyValue == InstEnums.NoNumLong) ? Double.NaN : newData.BuyValue;
            double actualSellVal =
                (newData.SellValue == InstEnums.NoNumLong) ? Double.NaN : newData.SellValue;
            // The ATO value is the total value minus whatever buy and sell values are known, and a
            // missing side counts as 0. For example, a total of 1000 with buy 600 and sell missing
            // gives 400. It is NaN when the ATO volume or the total value is missing, which the
            // NaN sum tests in one step.
            double actualAtoVal =
               (Double.IsNaN(actualAtoVol + actualTotVal)) ? Double.NaN :
               newData.Value - (Double.IsNaN(actualBuyVal) ? 0 : newData.BuyValue) - (Double.IsNaN(actualSellVal) ? 0 : newData.SellValue);

            // Derivatives report open interest from OI. Every other instrument stores its traded
            // value in the OpenInterest slot. A value of zero or less is stored as long.MinValue.
            if (newData is LegacyDerivative || 
                newData is FlexMTab && ((FlexMTab)newData).isDerivative())
            {
                openInterest = newData.OI;
            }
            else
            {
                openInterest = newData.Value;
            }
            // A snapshot dated earlier than the newest bar also lands in this update branch and
            // overwrites the newest bar, because only a strictly later date starts a new bar.
            if (curBar == null || time > curBar.Time)
            {
                PlainBar plain = new PlainBar(time);
                // A zero price means no price, and is stored as int.MinValue.
                plain.Open = (newData.Open == 0) ? int.MinValue : newData.Open;
                plain.High = (newData.High == 0) ? int.MinValue : newData.High;
                plain.Low = (newData.Low == 0) ? int.MinValue : newData.Low;
                plain.Close = (newData.Trade == 0) ? int.MinValue : newData.Trade;
                plain.TicksOrVol = volume;
                plain.OpenInterest = (openInterest <= 0) ? long.MinValue : openInterest;
                plain.ActualBuyVolume = actualBuyVol;
                plain.ActualSellVolume = actualSellVol;
                plain.ActualAtoVolume = actualAtoVol;
                plain.ActualTotVolume = volume < 0 ? Double.NaN : volume;
                plain.ActualBuyValue = actualBuyVal;
                plain.ActualSellValue = actualSellVal;
                plain.ActualTotValue = actualTotVal;
                plain.ActualAtoValue = actualAtoVal;
                DailyCache.AddBar(plain);
                return new BarCacheEventArgs(DailyCache.NewestIndex,
                    BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED, DailyCache);
            }
            else
            {
                bool changed = false;
                // The no-price mapping is applied before comparing, so a zero price that was
                // already stored as int.MinValue is not reported as a change.
                double newOpen = (newData.Open == 0) ? int.MinValue : newData.Open;
                if (curBar.Open != newOpen)
                {
                    curBar.Open = (newData.Open == 0) ? int.MinValue : newData.Open;
                    changed = true;
                }
                double newHigh = (newData.High == 0) ? int.MinValue : newData.High;
                if (curBar.High != newHigh)
                    {
                    curBar.High = (newData.High == 0) ? int.MinValue : newData.High;
                    changed = true;
                }
                double newLow = (newData.Low == 0) ? int.MinValue : newData.Low;
                if (curBar.Low != newLow)
                {
                    curBar.Low = (newData.Low == 0) ? int.MinValue : newData.Low;
                    changed = true;
                }
                double newClose = (newData.Trade == 0) ? int.MinValue : newData.Trade;
                if (curBar.Close != newClose)
                {
                    curBar.Close = (newData.Trade == 0) ? int.MinValue : newData.Trade;
                    changed = true;
                }
                if (curBar.TicksOrVol != volume)
                {
                    curBar.TicksOrVol = volume;
                    curBar.ActualTotVolume = (volume < 0) ? Double.NaN : volume;
                    changed = true;
                }
                if (curBar.OpenInterest != ((openInterest <= 0) ? long.MinValue: openInterest))
                {
                    curBar.OpenInterest = (openInterest <= 0) ? long.MinValue : openInterest;
                    changed = true;
                }
                // NaN never equals itself, so the outer test is true whenever both values are NaN.
                // The inner test stops two missing values from being counted as a change.
                if (curBar.ActualBuyVolume != actualBuyVol)
                {
                    if (!Double.IsNaN(curBar.ActualBuyVolume) || !Double.IsNaN(actualBuyVol))
                    {
                        curBar.ActualBuyVolume = actualBuyVol;
                        changed = true;
                    }
                }
                if (curBar.ActualSellVolume != actualSellVol)
                {
                    if (!Double.IsNaN(curBar.ActualSellVolume) || !Double.IsNaN(actualSellVol))
                    {
                        curBar.ActualSellVolume = actualSellVol;
                        changed = true;
                    }
                }
                if (curBar.ActualAtoVolume != actualAtoVol)
                {
                    if (!Double.IsNaN(curBar.ActualAtoVolume) || !Double.IsNaN(actualAtoVol))
                    {
                        curBar.ActualAtoVolume = actualAtoVol;
                        changed = true;
                    }
                }
                if (curBar.ActualBuyValue != actualBuyVal)
                {
                    if (!Double.IsNaN(curBar.ActualBuyValue) || !Double.IsNaN(actualBuyVal))
                    {
                        curBar.ActualBuyValue = actualBuyVal;
                        changed = true;
                    }
                }
                if (curBar.ActualSellValue != actualSellVal)
                {
                    if (!Double.IsNaN(curBar.ActualSellValue) || !Double.IsNaN(actualSellVal))
                    {
                        curBar.ActualSellValue = actualSellVal;
                        changed = true;
                    }
                }
                if (curBar.ActualAtoValue != actualAtoVal)
                {
                    if (!Double.IsNaN(curBar.ActualAtoValue) || !Double.IsNaN(actualAtoVal))
                    {
                        curBar.ActualAtoValue = actualAtoVal;
                        changed = true;
                    }
                }
                if (curBar.ActualTotValue != actualTotVal)
                {
                    if (!Double.IsNaN(curBar.ActualTotValue) || !Double.IsNaN(actualTotVal))
                    {
                        curBar.ActualTotValue = actualTotVal;
                        changed = true;
                    }
                }
                if (changed)
                {
                    return new BarCacheEventArgs(
                        DailyCache.NewestIndex,
                        BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED,
                        DailyCache);
                }
                return null;
            }
        }

        /// <summary>
        /// Copies open, high, low, close and the tick count from the server bar buffer into
        /// plainBar. It returns true if any field differed, which is what decides whether an event
        /// is raised.
        /// </summary>
        private bool UpdateBar(PlainBar plainBar, BarBuffer curBar)
        {
            bool changed = false;
            if (plainBar.Open != curBar.Open)
            {
                plainBar.Open = curBar.Open;
                changed = true;
            }
            if (plainBar.High != curBar.High)
            {
                plainBar.High = curBar.High;
                changed = true;
            }
            if (plainBar.Low != curBar.Low)
            {
                plainBar.Low = curBar.Low;
                changed = true;
            }
            if (plainBar.Close != curBar.Close)
            {
                plainBar.Close = curBar.Close;
                changed = true;
            }
            if (plainBar.TicksOrVol != curBar.Ticks)
            {
                plainBar.TicksOrVol = curBar.Ticks;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Mirrors the server's current intraday bar into IntradayCache. The buffer time is minutes
        /// since 1900. A bar newer or older than the cache's newest is looked up by exact time. A
        /// missing bar is added and reported as NEW_BAR_ADDED when it became the newest, or as
        /// REPLACE at its index when it was inserted between existing bars. A changed older bar
        /// gives REPLACE, a changed newest bar gives CUR_BAR_CHANGED, and an unchanged bar gives
        /// null.
        /// </summary>
        private BarCacheEventArgs BuildIntraDayBar(InstrumentData newData)
        {
            if (IntradayCache == null || newData.CBar == null)
            {
                return null;
            }
            BarBuffer barBuffer = newData.CBar;
            DateTime time = AspenDate.minsSince1900Factory(barBuffer.Time);
            if (time == DateTime.MinValue || time == DateTime.MaxValue)
            {
                return null;
            }
            PlainBar curBar = (PlainBar)IntradayCache.NewestBar;
            if (curBar == null || time != curBar.Time)
            {
                PlainBar plain = (PlainBar)IntradayCache.BarExactlyOnDate(time);
                if (plain == null)
                {
                    PlainBar newPlain = new PlainBar(time);
                    UpdateBar(newPlain, barBuffer);
                    IntradayCache.AddBar(newPlain);
                    // Pruning runs only when a new bar is appended at the end, because that is the
                    // only case that grows the live end of the cache.
                    if (IntradayCache.NewestBar.Time == time)
                    {
                        // Both intraday caches are pruned, since either may be the active one, and
                        // pruning replaces the field object.
                        PruneBarCache(ref fifteenMinuteCache);
                        PruneBarCache(ref fiveMinuteCache);
                        return new BarCacheEventArgs(
                            IntradayCache.NewestIndex,
                            BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED, IntradayCache);
                    }
                }
                else if (!UpdateBar(plain, barBuffer))
                {
                    return null;
                }
                // The index is looked up again after the insert, because positions after the new
                // bar have shifted.
                return new BarCacheEventArgs(
                    IntradayCache.IndexExactlyOnDate(time),
                    BarCacheEventArgs.ChangedVals.REPLACE,
                    IntradayCache);
            }
            else
            {
                if (UpdateBar(curBar, barBuffer))
                {
                    return new BarCacheEventArgs(
                        IntradayCache.NewestIndex,
                        BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED, IntradayCache);
                }
                return null;
            }
        }

        /// <summary>
        /// Groups a tick cache into one-minute bars in time order. The first tick of a minute opens
        /// the bar. High and low follow the bate rules, and the last tick closes it. Volume and
        /// value are added up split by buy side, sell side or neither (ATO). For example, a stock
        /// tick of size 5 with no FlexMTab data gives 500, and a VolScale of 2 then gives 5.
        /// </summary>
        private BarCache BuildOneMinuteBarsFromTicks(Instrument instrument,
            BarCache timeAndSalesTicks)
        {
            BarCache oneMinuteBars = new BarCache(coreMain, BarWidthVal.OneMinuteBarWidth);
            if (timeAndSalesTicks.Count > 0)
            {
                InstEnums.TradeRules tradeRules = instrument.InstData.TradeRules;
                PlainBar curBar = null;
                for (int tickIdx = timeAndSalesTicks.OldestIndex;
                    tickIdx <= timeAndSalesTicks.NewestIndex; tickIdx++)
                {
                    TimeAndSalesTick tick = (TimeAndSalesTick)timeAndSalesTicks[tickIdx];
                    DateTime time = AspenDate.TruncateToMinute(tick.Time);
                    // A new bar starts whenever the truncated minute changes. Ticks must arrive in
                    // time order, or a minute could appear as two bars.
                    if (curBar == null || curBar.Time != time)
                    {
                        curBar = new PlainBar(time);
                        curBar.Open = tick.Price;
                        oneMinuteBars.AddBar(curBar);
                    }
                    // Bid and ask ticks can set the high or low only when the trade rules allow
                    // it; a NaN high or low is always replaced by the first tick allowed to set
                    // it.
                    if (canMakeHigh(tick.Bate.MyBateCode, tradeRules))
                    {
                        if (InstEnums.IsNotANumber(curBar.High)
                            || tick.Price > curBar.High)
                        {
                            curBar.High = tick.Price;
                        }
                    }
                    if (canMakeLow(tick.Bate.MyBateCode, tradeRules))
                    {
                        if (InstEnums.IsNotANumber(curBar.Low)
                            || tick.Price < curBar.Low)
                        {
                            curBar.Low = tick.Price;
                        }
                    }
                    curBar.Close = tick.Price;
                    if (!InstEnums.IsNotANumber(tick.Size))
                    {
                        double size = tick.Size;
                        if (!(instrument.InstData is FlexMTab))
                        {
                            if (instrument.InstData.InstType == InstrumentType.STOCK)
                            {
                                size = size * 100;
                            }
                            else if (instrument.InstData.InstType == InstrumentType.IX)
                            {
                                size = size * 1000; //Use large volumes for IX.
                            }
                        }
                        if (instrument.InstData.VolScale > 0)
                        {
                            size = size/System.Math.Pow(10,instrument.InstData.VolScale);
                        }
                        if (InstEnums.IsNotANumber(curBar.TicksOrVol))
                        {
                            curBar.TicksOrVol = tick.Size;
                        }
                        else
                        {
                            curBar.TicksOrVol += tick.Size;
                        }
                        // The value is the scaled size times the price, converted with the
                        // instrument scale, times the contract multiplier.
                        double mult = instrument.InstData.GetMultDoubleValue();
                        AspenPrice tickPrice = new AspenPrice(curBar.Close, AspenScale.scaleFactory(inst.InstData.Scale));
                        double value = size*tickPrice.DoubleValue*mult;

                        // Missing volumes start at 0 on the first sized tick, so the additions
                        // below work on numbers instead of staying NaN.
                        if (Double.IsNaN(curBar.ActualBuyVolume))
                        {
                            curBar.ActualBuyVolume = 0;
                        }
                        if (Double.IsNaN(curBar.ActualSellVolume))
                        {
                            curBar.ActualSellVolume = 0;
                        }
                        if (Double.IsNaN(curBar.ActualAtoVolume))
                        {
                            curBar.ActualAtoVolume = 0;
                        }
                        if (Double.IsNaN(curBar.ActualTotVolume))
                        {
                            curBar.ActualTotVolume = 0;
                        }
                        curBar.ActualTotVolume += size;
                        if (Double.IsNaN(curBar.ActualTotValue))
                        {
                            curBar.ActualTotValue = value;
                        }
                        else
                        {
                            curBar.ActualTotValue += value;
                        }
                        if (tick.Bate.HasBateExtension(AspenBate.BateExtension.BUYSIDE))
                        {
                            curBar.ActualBuyVolume += size;
                            if (Double.IsNaN(curBar.ActualBuyValue))
                            {
                                curBar.ActualBuyValue = value;
                            }
                            else
                            {
                                curBar.ActualBuyValue += value;
                            }
                        }
                        else if (tick.Bate.HasBateExtension(AspenBate.BateExtension.SELLSIDE))
                        {
                            curBar.ActualSellVolume += size;
                            if (Double.IsNaN(curBar.ActualSellValue))
                            {
                                curBar.ActualSellValue = value;
                            }
                            else
                            {
                                curBar.ActualSellValue += value;
                            }
                        }
                        else
                        {
                            curBar.ActualAtoVolume += size;
                            if (Double.IsNaN(curBar.ActualAtoValue))
                            {
                                curBar.ActualAtoValue = value;
                            }
                            else
                            {
                                curBar.ActualAtoValue += value;
                            }
                        }
                    }
                }
            }
            return oneMinuteBars;
        }

        /// <summary>
        /// Folds one tick into the one-minute bar for its minute, creating the bar if needed, and
        /// merges the event with the one carried in from earlier ticks. The event becomes
        /// NEW_BAR_ADDED for a first new bar, REPLACE once a new bar follows another event or an
        /// older bar is touched, and CUR_BAR_CHANGED for a tick in the newest bar with no earlier
        /// event.
        /// </summary>
        private BarCacheEventArgs BuildOneMinuteBar(InstrumentType instType,
            TimeAndSalesTick tick, InstEnums.TradeRules trule, BarCacheEventArgs barCacheEventArgs)
        {
            // Only ticks that the trade rules accept feed the one-minute cache. The tick time,
            // truncated to its minute, is used as the bar key.
            if (oneMinuteCache != null && InstEnums.TRuleBate(tick.Bate, trule))
            {
                DateTime time = AspenDate.TruncateToMinute(tick.Time);
                PlainBar curBar = (PlainBar)OneMinuteCache.BarExactlyOnDate(time);
                double size = Double.NaN;
                if (!InstEnums.IsNotANumber(tick.Size))
                {
                    size = tick.Size;
                    // The size is multiplied by 100 for stocks and 1000 for IX only when the
                    // global FlexLargeVol setting is off. VolScale then divides by 10 to that
                    // power. Without a size, value and volume are not added up.
                    if (!UberMgr.Instance.CoreMain.FlexLargeVol) // Use large volumes for IX
                    {
                        if (instType == InstrumentType.STOCK)
                        {
                            size = size * 100;
                        }
                        else if (instType == InstrumentType.IX)
                        {
                            size = size * 1000; 
                        }
                    }
                    if (inst != null && inst.InstData != null && inst.InstData.VolScale > 0)
                    {
                        size = size / System.Math.Pow(10, inst.InstData.VolScale);
                    }
                }

                // A bar is looked up for every tick, so a late tick lands in its own earlier
                // minute rather than in the newest bar.
                if (curBar == null)
                {
                    curBar = new PlainBar(time);
                    curBar.Open = tick.Price;
                    OneMinuteCache.AddBar(curBar);
	                if (barCacheEventArgs == null)
                    {
                        barCacheEventArgs = new BarCacheEventArgs(OneMinuteCache.NewestIndex,
                            BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED, OneMinuteCache);
                    }
	                else if (barCacheEventArgs.ChangedVal != BarCacheEventArgs.ChangedVals.REPLACE)
	                {
		                barCacheEventArgs = new BarCacheEventArgs(
			                BarCacheEventArgs.NO_INDEX, BarCacheEventArgs.ChangedVals.REPLACE, OneMinuteCache);
	                }
	            
                }
                else if (curBar != OneMinuteCache.NewestBar)
                {
	                barCacheEventArgs = new BarCacheEventArgs(
		                BarCacheEventArgs.NO_INDEX, BarCacheEventArgs.ChangedVals.REPLACE, OneMinuteCache);
	            }
	            else if (barCacheEventArgs == null)
	            {
		            barCacheEventArgs = new BarCacheEventArgs(OneMinuteCache.NewestIndex,
			            BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED, OneMinuteCache);
	            }
                if (canMakeHigh(tick.Bate.MyBateCode, trule))
                {
                    if (InstEnums.IsNotANumber(curBar.High) || curBar.High < tick.Price)
                    {
                        curBar.High = tick.Price;
                    }
                }
                if (canMakeLow(tick.Bate.MyBateCode, trule))
                {
                    if (InstEnums.IsNotANumber(curBar.Low) || curBar.Low > tick.Price)
                    {
                        curBar.Low = tick.Price;
                    }
                }
                curBar.Close = tick.Price;
                if (!InstEnums.IsNotANumber(tick.Size))
                {
                    if (InstEnums.IsNotANumber(curBar.TicksOrVol))
                    {
                        curBar.TicksOrVol = tick.Size;
                    }
                    else
                    {
                        curBar.TicksOrVol += tick.Size;
                    }
                    // The value is the scaled size times the scaled price times the multiplier,
                    // and it is credited to buy, sell or ATO by the tick's side extension.
                    double mult = inst.InstData.GetMultDoubleValue();
                    AspenPrice tickPrice = new AspenPrice(curBar.Close, AspenScale.scaleFactory(inst.InstData.Scale));
                    double value = size * tickPrice.DoubleValue * mult;

                    if (Double.IsNaN(curBar.ActualBuyVolume))
                    {
                        curBar.ActualBuyVolume = 0;
                    }
                    if (Double.IsNaN(curBar.ActualSellVolume))
                    {
                        curBar.ActualSellVolume = 0;
                    }
                    if (Double.IsNaN(curBar.ActualAtoVolume))
                    {
                        curBar.ActualAtoVolume = 0;
                    }
                    if (Double.IsNaN(curBar.ActualTotVolume))
                    {
                        curBar.ActualTotVolume = 0;
                    }
                    curBar.ActualTotVolume += size;

                    if (Double.IsNaN(curBar.ActualTotValue))
                    {
                        curBar.ActualTotValue = value;
                    }
                    else
                    {
                        curBar.ActualTotValue += value;
                    }

                    if (tick.Bate.HasBateExtension(AspenBate.BateExtension.BUYSIDE))
                    {
                        curBar.ActualBuyVolume += size;
                        if (Double.IsNaN(curBar.ActualBuyValue))
                        {
                            curBar.ActualBuyValue = value;
                        }
                        else
                        {
                            curBar.ActualBuyValue += value;
                        }
                    }
                    else if (tick.Bate.HasBateExtension(AspenBate.BateExtension.SELLSIDE))
                    {
                        curBar.ActualSellVolume += size;
                        if (Double.IsNaN(curBar.ActualSellValue))
                        {
                            curBar.ActualSellValue = value;
                        }
                        else
                        {
                            curBar.ActualSellValue += value;
                        }
                    }
                    else
                    {
                        curBar.ActualAtoVolume += size;
                        if (Double.IsNaN(curBar.ActualAtoValue))
                        {
                            curBar.ActualAtoValue = value;
                        }
                        else
                        {
                            curBar.ActualAtoValue += value;
                        }
                    }
					//prune one-minute cache in BuildBarCaches
                }
            }
            return barCacheEventArgs;
        }

        /// <summary>
        /// Copies each tick the trade rules accept into the zero-minute cache. The first accepted
        /// tick of an update reports NEW_BAR_ADDED; any further one widens the event to REPLACE,
        /// because several new entries cannot share one index.
        /// </summary>
        private BarCacheEventArgs BuildZeroMinuteBar(
            TimeAndSalesTick tick, InstEnums.TradeRules trule, BarCacheEventArgs barCacheEventArgs)
        {
            if (zeroMinuteCache != null && InstEnums.TRuleBate(tick.Bate, trule))
            {
                zeroMinuteCache.AddBar(new TimeAndSalesTick(tick));
                if (barCacheEventArgs == null)
                {
                    barCacheEventArgs =  new BarCacheEventArgs(ZeroMinuteCache.NewestIndex,
                        BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED, ZeroMinuteCache);
                }
                else if (barCacheEventArgs.ChangedVal!= BarCacheEventArgs.ChangedVals.REPLACE)
                {
                    barCacheEventArgs = new BarCacheEventArgs(
                        BarCacheEventArgs.NO_INDEX, BarCacheEventArgs.ChangedVals.REPLACE, ZeroMinuteCache);
                }
				//prune zero-minute cache in BuildBarCaches	
            }
            return barCacheEventArgs;
        }

        /// <summary>
        /// Copies every tick into the time-and-sales cache without any trade-rule filter.
        /// NEW_BAR_ADDED is reported only for the first tick of an update and only when the newest
        /// entry's time changed. A tick with the same time as the previous newest, or any later
        /// tick in the update, gives REPLACE with no index.
        /// </summary>
        private BarCacheEventArgs BuildTimeAndSales(TimeAndSalesTick tick, BarCacheEventArgs barCacheEventArgs)
        {
            if (TimeAndSalesCache != null)
            {
                DateTime prevTickTime = DateTime.MinValue;
                if (TimeAndSalesCache.NewestBar != null)
                {
                    prevTickTime = TimeAndSalesCache.NewestBar.Time;
                }
                TimeAndSalesCache.AddBar(new TimeAndSalesTick(tick));
                if (barCacheEventArgs == null &&
                    prevTickTime != TimeAndSalesCache.NewestBar.Time)
                {
                    barCacheEventArgs = new BarCacheEventArgs(TimeAndSalesCache.NewestIndex,
                        BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED, TimeAndSalesCache);
                }
                else
                {
                    barCacheEventArgs = new BarCacheEventArgs(
                        BarCacheEventArgs.NO_INDEX, BarCacheEventArgs.ChangedVals.REPLACE, TimeAndSalesCache);
                }
				//prune time-and-sales cache in BuildBarCaches	
            }
            return barCacheEventArgs;
        }

        /// <summary>
        /// Requests again all periods the cache currently covers for this width. A cache with no
        /// periods asks for RequestDaysBack days up to now. Periods are split into pieces of at
        /// most that many days, and each piece is sent with message ID 0, so no entry in
        /// requestIDMap tracks them. A width with no cache sends nothing.
        /// </summary>
        internal void ReRequest(Instrument instrument, PrimitiveBarWidth barWidth)
        {
            BarCache curBarCache = BarCacheFromWidth(barWidth);
            if (curBarCache != null)
            {
                List<DateTimePair> curPeriods = curBarCache.GetDateTimePairs();
                if (curPeriods.Count == 0)
                {
                    DateTime date = DateTime.Now;
                    TimeSpan timeSpan =
                        new TimeSpan(BaseInst.RequestDaysBack(barWidth), 0, 0, 0);
                    date = date.Subtract(timeSpan);
                    DateTimePair dateTimePair = new DateTimePair(date, DateTime.Now);
                    curPeriods.Add(dateTimePair);
                }
                curPeriods = DateTimePairCache.BreakIntoSmallerPieces(curPeriods, BaseInst.RequestDaysBack(barWidth));
                foreach (DateTimePair dateTimePair in curPeriods)
                {           
                    RequestBarArgs rqstBarArgs = new RequestBarArgs(
                        instrument, dateTimePair.StartDate, dateTimePair.EndDate, barWidth, 0, RequestBarArgs.RqstType.StartEnd);
                    cacheMsgHandler.RequestHistorical(rqstBarArgs);
                }
            }
        }

        /// <summary>
        /// Only bid and ask ticks are limited, by the trade rules' bid and ask flags; trades and
        /// every other bate code can always set the high.
        /// </summary>
        private bool canMakeHigh(AspenBate.BateCode bateCode, InstEnums.TradeRules trule)
        {
            if (bateCode == AspenBate.BateCode.ASK)
            {
                return InstEnums.AskCanMakeHigh(trule);
            }
            if (bateCode == AspenBate.BateCode.BID)
            {
                return InstEnums.BidCanMakeHigh(trule);
            }
            return true;
        }

        /// <summary>
        /// Counterpart of canMakeHigh for the low, with the same bid and ask limits.
        /// </summary>
        private bool canMakeLow(AspenBate.BateCode bateCode, InstEnums.TradeRules trule)
        {
            if (bateCode == AspenBate.BateCode.ASK)
            {
                return InstEnums.AskCanMakeLow(trule);
            }
            if (bateCode == AspenBate.BateCode.BID)
            {
                return InstEnums.BidCanMakeLow(trule);
            }
            return true;
        }

        /// <summary>
        /// Runs AuditCache on every cache that exists, labelled with the symbol and cache kind. A
        /// failure does not stop the rest from being checked, and the result is false if any audit
        /// failed.
        /// </summary>
        internal bool Audit(BaseInst inst)
        {
            bool result = true;
            if (timeAndSalesCache != null)
            {
                string id = inst.Symbol + " T&S";
                if (!timeAndSalesCache.AuditCache(id))
                {
                    result = false;
                }
            }
            if (zeroMinuteCache != null)
            {
                string id = inst.Symbol + " ZeroMinute";
                if (!zeroMinuteCache.AuditCache(id))
                {
                    result = false;
                }
            }
            if (oneMinuteCache != null)
            {
                string id = inst.Symbol + " OneMinute";
                if (!oneMinuteCache.AuditCache(id))
                {
                    result = false;
                }
            }
			if (fifteenMinuteCache != null)
            {
                string id = inst.Symbol + " FifteenMinute";
                if (!fifteenMinuteCache.AuditCache(id))
                {
                    result = false;
                }
            }
			if (fiveMinuteCache != null)
			{
				string id = inst.Symbol + " FiveMinute";
				if (!fiveMinuteCache.AuditCache(id))
				{
					result = false;
				}
			}
            if (dailyCache != null)
            {
                string id = inst.Symbol + " Daily";
                if (!dailyCache.AuditCache(id))
                {
                    result = false;
                }
            }
            return result;
        }

    }
}
