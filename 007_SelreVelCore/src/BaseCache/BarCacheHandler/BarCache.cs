/*
 * Keeps one instrument's bars of a single width in a list sorted by time, together with a
 * DateTimePairCache that records which time ranges have been loaded, whether or not they produced
 * bars. Bars arrive singly through AddBar, in bulk through AddCache, Splice or
 * AppendRangeFromFullCache, and leave through RemoveBars. Lookups binary-search the sorted list
 * and turn misses into null or int.MinValue instead of throwing. For tick-level widths each bar's
 * time carries its sequence number within its minute, which TickCountInMinute counts and
 * AuditCache verifies. Lookups and changes lock on the instance, and because C# locks are
 * re-entrant, Splice can call RemoveBars and AddCache while already holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using SelreVel.Logging;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;
using SelreVel.Core.API.TimeServices;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    internal class BarCache : IBarCache
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        CoreMain coreMain;
        internal const int PRUNE_DELAY_MINUTES = 20;

        /// <summary>
        /// Kept in ascending time order: AddBar appends or binary-inserts, and AddCache re-sorts
        /// after merging. Every binary search in this class depends on that order.
        /// </summary>
        List<BaseBar> cache;
        BarWidthVal barWidthVal;
        BaseInst.PrimitiveBarWidth pbw;

        /// <summary>
        /// Ranges of time already loaded, held apart from the bars so that a range which yielded no
        /// bars is still recorded; FindDateTimePair and Complement answer from it, not from the bar
        /// list.
        /// </summary>
        DateTimePairCache dateTimePairCache;
        /// <summary>
        /// Starts at DateTime.MinValue and is only stored and returned here, through
        /// EarliestPruneTime.
        /// </summary>
        DateTime earliestPruneTime;

        /// <summary>
        /// Raised by inserts before the newest bar and by AddCache, AppendRangeFromFullCache,
        /// RemoveBars and Splice, but not by AddBar appending at the end, so a reader can compare
        /// two readings to tell whether bars it already saw may have changed.
        /// </summary>
        int historicalModificationCounter;

        /// <summary>
        /// Derives the primitive width from the given width; a width with no mapping throws from
        /// the helper.
        /// </summary>
        internal BarCache(CoreMain coreMain, BarWidthVal barWidthVal)
        {
            this.coreMain = coreMain;
            cache = new List<BaseBar>();
            this.barWidthVal = barWidthVal;
            this.pbw = BarWidthValToPrimitiveBarWidth(barWidthVal);
            dateTimePairCache = new DateTimePairCache();
            earliestPruneTime = DateTime.MinValue;
        }

        /// <summary>
        /// Derives the width from the primitive one; for INTRADAY the result depends on
        /// coreMain.ServerIntradayBarWidth.
        /// </summary>
        internal BarCache(CoreMain coreMain, BaseInst.PrimitiveBarWidth pbw)
        {
            this.coreMain = coreMain;
            cache = new List<BaseBar>();
            this.pbw = pbw;
            this.barWidthVal = PrimitiveBarWidthToBarWidthVal(coreMain, pbw);
            dateTimePairCache = new DateTimePairCache();
            earliestPruneTime = DateTime.MinValue;
        }

        /// <summary>
        /// Five- and fifteen-minute widths both collapse to INTRADAY, so the mapping is not
        /// one-to-one; any other width throws ArgException.
        /// </summary>
        private static BaseInst.PrimitiveBarWidth BarWidthValToPrimitiveBarWidth(BarWidthVal barWidthVal)
        {
            if (barWidthVal.Equals(BarWidthVal.TimeAndSalesBarWidth)) return BaseInst.PrimitiveBarWidth.TIME_AND_SALES;
            else if (barWidthVal.Equals(BarWidthVal.ZeroMinuteBarWidth)) return BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
            else if (barWidthVal.Equals(BarWidthVal.OneMinuteBarWidth)) return BaseInst.PrimitiveBarWidth.ONE_MINUTE;
            else if (barWidthVal.Equals(BarWidthVal.FiveMinuteBarWidth) || barWidthVal.Equals(BarWidthVal.FifteenMinuteBarWidth)) return BaseInst.PrimitiveBarWidth.INTRADAY;
            else if (barWidthVal.Equals(BarWidthVal.DailyBarWidth)) return BaseInst.PrimitiveBarWidth.DAILY;

            throw new ArgException("Invalid BarWidthVal " + barWidthVal);
        }

        private static BarWidthVal PrimitiveBarWidthToBarWidthVal(CoreMain coreMain, BaseInst.PrimitiveBarWidth pbw)
        {
            switch (pbw)
            {
                case BaseInst.PrimitiveBarWidth.DAILY:
                    return BarWidthVal.DailyBarWidth;
                case BaseInst.PrimitiveBarWidth.INTRADAY:
                    // Only a server intraday width of exactly 15 gives fifteen-minute bars; any
                    // other value gives five-minute bars.
                    if (coreMain.ServerIntradayBarWidth == 15) return BarWidthVal.FifteenMinuteBarWidth;
                    return BarWidthVal.FiveMinuteBarWidth;
                case BaseInst.PrimitiveBarWidth.ONE_MINUTE:
                    return BarWidthVal.OneMinuteBarWidth;
                case BaseInst.PrimitiveBarWidth.TIME_AND_SALES:
                    return BarWidthVal.TimeAndSalesBarWidth;
                case BaseInst.PrimitiveBarWidth.ZERO_MINUTE:
                    return BarWidthVal.ZeroMinuteBarWidth;
                default: throw new ArgException("Invalid primitive bar width:" + pbw);
            }
        }

        /// <summary>
        /// Empties both the bars and the loaded ranges, so neither survives.
        /// </summary>
        internal void Clear()
        {
            cache.Clear();
            dateTimePairCache.Clear();
        }


        internal List<DateTimePair> GetDateTimePairs()
        {
            lock (this)
            {
                return dateTimePairCache.GetDateTimePairs();
            }
        }


        internal DateTimePair FindDateTimePair(DateTime dt)
        {
            lock (this)
            {
                return dateTimePairCache.FindDateTimePair(dt);
            }
        }

        internal List<DateTimePair> Complement(DateTime startDate, DateTime endDate)
        {
            lock (this)
            {
                return dateTimePairCache.Complement(startDate, endDate);
            }
        }

        internal DateTime EarliestPruneTime
        {
            get { return earliestPruneTime; }
            set { earliestPruneTime = value; }
        }


        /// <summary>
        /// Minutes of time one bar covers, used to size the range AddBar records: tick widths
        /// (below 1) count as one minute and the daily width is multiplied by 1440 minutes per day,
        /// so a five-minute bar covers 5 and a daily width of 1 covers 1440.
        /// </summary>
        private int MinuteWidth()
        {
            int barWidth = barWidthVal.BarWidth;

            if (barWidth < 1)
            {
                barWidth = 1;	//for tick data
            }
            if (barWidthVal.Equals(BarWidthVal.DailyBarWidth))
            {
                //daily bar                   
                barWidth *= 1440;
            }
            return barWidth;
        }

        internal void AddBar(BaseBar bar) // Run the method inside a lock
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("AddBar " + pbw + " (" + bar + ")");
            }
            lock (this)
            {
                // Daily bars are pinned to midnight of their date, so every bar of one day gets
                // the same key.
                if (pbw == BaseInst.PrimitiveBarWidth.DAILY)
                {
                    // Stocks can have multiple trades on the same day, in which case the SetTickCount would put an incorect server time on the daily bar.
                    bar.SetTime(bar.Time.Date);
                }
                else if (barWidthVal.AllowTicksInMinute)
                {
                    // Tick-level bars get their time rewritten to carry how many bars the cache
                    // already holds in that minute; e.g. with two ticks at 10:00 already stored, a
                    // third becomes tick 2 of 10:00.
                    int tick = TickCountInMinute(bar.Time);
                    DateTime dt = AspenDate.SetTickCount(bar.Time, tick);
                    bar.SetTime(dt);

                }

                // Common case: a bar newer than the newest is appended without a search and
                // without touching the modification counter.
                if ((NewestBar == null) || (bar.Time > NewestBar.Time))
                {
                    cache.Add(bar);
                }
                else
                {
                    // Older bars go to their sorted place; an exact time match counts as a
                    // duplicate, is logged and dropped, and no range is recorded for it.
                    int foundIndex = cache.BinarySearch(bar);
                    if (foundIndex >= 0)
                    {
                        log.Warn("Bar " + bar + " duplicated in bar cache at index " + foundIndex + " = " + this[foundIndex]);
                        return;
                    }
                    // The complement of a negative BinarySearch result is the insertion point,
                    // e.g. ~(-3) = 2.
                    if (foundIndex < 0) foundIndex = ~foundIndex;
                    cache.Insert(foundIndex, bar);
                    historicalModificationCounter += 1;
                }
                // Marks the span from the bar's start to one bar width later as loaded, e.g. a
                // 5-minute bar at 10:00 adds 10:00-10:05.
                dateTimePairCache.Append(bar.Time, bar.Time.AddMinutes(MinuteWidth()));
            }
        }

        /// <summary>
        /// Overwrites by position with no reordering, so the caller must pass a bar whose time
        /// keeps the list sorted; an index outside the list throws from List.
        /// </summary>
        internal void ReplaceBar(BaseBar bar, int index)
        {
            lock (this)
            {
                cache[index] = bar;
            }
        }

        /// <summary>
        /// Merges all of newCache's bars and then sorts the whole list, so order holds even for
        /// overlapping input. Nothing filters duplicates, which is why Splice removes the target
        /// range first. The given range is recorded as loaded whether or not newCache has bars in
        /// it.
        /// </summary>
        internal void AddCache(BarCache newCache, DateTime startTime, DateTime endTime)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("AddCache " + pbw + " (" + startTime + ", " + endTime + ")");
            }
            lock (this)
            {
                cache.AddRange(newCache.cache);
                cache.Sort();
                dateTimePairCache.Append(startTime, endTime);
                historicalModificationCounter += 1;
            }
        }

        /// <summary>
        /// Copies bars from fullCache that lie within [startTime, endTime] and are newer than this
        /// cache's newest bar, then records the parts of fullCache's loaded ranges that fall in the
        /// window. Returns true only when at least one bar was copied, and false when fullCache is
        /// empty, holds nothing newer, or starts after endTime.
        /// </summary>
        internal bool AppendRangeFromFullCache(BarCache fullCache, DateTime startTime, DateTime endTime)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("AppendRangeFromFullCache " + pbw + " (" + startTime + ", " + endTime + ")");
            }

            lock (this)
            {
                if (fullCache.Count == 0) return false;
                // IndexClosestToDate gives the last bar at or before startTime (or index 0 if all
                // are later), so the start may need moving forward.
                int curStart = fullCache.IndexClosestToDate(startTime);


                if (Count > 0)
                {
                    // Skips bars not newer than this cache's newest or before the window; e.g.
                    // newest here 10:03 and fullCache 10:01..10:06 with startTime 10:00 stops at
                    // 10:04.
                    while (fullCache[curStart].Time <= NewestBar.Time || fullCache[curStart].Time < startTime)
                    {
                        //first shot at getting index to cover the entire gap
                        curStart++;
                        if (curStart >= fullCache.Count)
                        {
                            return false; //overlap already covers the gap
                        }
                    }
                }
                else if (fullCache[curStart].Time < startTime)
                {
                    // With an empty cache one step is enough, since the closest index is at most
                    // one bar before startTime; stepping past the end leaves param at zero below.
                    curStart++;
                }

                var curEnd = fullCache.IndexClosestToDate(endTime);
                // Index 0 comes back both for a real match and when every bar is later than
                // endTime; only the second case means nothing falls in the window.
                if (curEnd == 0 && fullCache[0].Time > endTime)
                {
                    return false;
                }

                // Bar count from curStart through curEnd inclusive; zero or less, e.g. curStart 4
                // and curEnd 3, means the window holds no new bars.
                var param = curEnd - curStart + 1;
                if (param > 0)
                {
                    var tempBarList = fullCache.cache.GetRange(curStart, param);
                    cache.AddRange(tempBarList);

                    // update time pairs
                    foreach (DateTimePair timePair in fullCache.GetDateTimePairs())
                    {
                        // Keeps only pairs overlapping the window and clips them to it, e.g. a
                        // pair 09:00-12:00 with window 10:00-11:00 is recorded as 10:00-11:00.
                        if (timePair.EndDate >= startTime && timePair.StartDate <= endTime)
                        {
                            DateTime start = timePair.StartDate;
                            if (start < startTime) start = startTime;
                            DateTime end = timePair.EndDate;
                            if (end > endTime) end = endTime;
                            dateTimePairCache.Append(start, end);
                        }
                    }

                    historicalModificationCounter += 1;



                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes bars with times in [startingTime, endingTime), both ends first truncated to the
        /// minute; the end is exclusive, so a bar exactly at endingTime stays. Nothing happens if
        /// the cache is empty, the range is empty, or it lies wholly outside the cached bars.
        /// </summary>
        internal void RemoveBars(DateTime startingTime, DateTime endingTime)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("RemoveBars " + pbw + " (" + startingTime + ", " + endingTime + ")");
            }
            lock (this)
            {
                if (Count > 0)
                {
                    startingTime = AspenDate.TruncateToMinute(startingTime);
                    endingTime = AspenDate.TruncateToMinute(endingTime);

                    if (endingTime <= startingTime || endingTime < OldestBar.Time || startingTime > NewestBar.Time)
                    {
                        return;
                    }

                    int m = IndexClosestToDate(startingTime);
                    int n = IndexClosestToDate(endingTime);
                    // m moves off a bar before the start and n moves off a bar exactly at the end:
                    // bars 10:00-10:03 with range 10:01-10:03 give m 1 and n 3 then 2, removing
                    // 10:01 and 10:02.
                    if (this[m].Time < startingTime) m += 1;
                    if (this[n].Time == endingTime) n -= 1;
                    if (m <= n)
                    {
                        cache.RemoveRange(m, n - m + 1);
                        // Loaded ranges are dropped only when bars were removed.
                        dateTimePairCache.Remove(startingTime, endingTime);
                    }

                    // Raised whenever the range overlaps the cached span, even if no bar fell
                    // inside it.
                    historicalModificationCounter += 1;
                }
            }
        }

        /// <summary>
        /// Returns the bars in [startingTime, endingTime], inclusive of both minute-truncated ends,
        /// as a new list from GetRange, or null, never an empty list, when none match.
        /// </summary>
        internal List<BaseBar> GetBars(DateTime startingTime, DateTime endingTime)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("GetBars " + pbw + " (" + startingTime + ", " + endingTime + ")");
            }

            lock (this)
            {
                if (Count > 0)
                {
                    startingTime = AspenDate.TruncateToMinute(startingTime);
                    endingTime = AspenDate.TruncateToMinute(endingTime);

                    if (endingTime < startingTime || endingTime < OldestBar.Time || startingTime > NewestBar.Time)
                    {
                        return null;
                    }

                    // Both indexes are at or before their targets, so only the start can point at
                    // a bar outside the range; bars 10:00 and 10:05 with range 10:02-10:06 give
                    // start 0 then 1 and end 1, returning the 10:05 bar.
                    int startIndex = IndexClosestToDate(startingTime);
                    int endIndex = IndexClosestToDate(endingTime);

                    // we want to return only bars that are within range [startIndex, endIndex]
                    if (this[startIndex].Time < startingTime)
                    {
                        // When both indexes land on the same bar before the start, no bar lies
                        // within the range.
                        if (endIndex == startIndex)
                        {
                            return null;
                        }
                        startIndex += 1;
                    }

                    if (startIndex <= endIndex)
                    {
                        return cache.GetRange(startIndex, endIndex - startIndex + 1);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the bars in a range with newCache's bars: it widens the range so that
        /// overlapped old bars are removed, then merges newCache through AddCache, which records
        /// the widened range as loaded.
        /// </summary>
        internal void Splice(BarCache newCache, DateTime startTime, DateTime endTime)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("Splice " + pbw + " (" + startTime + ", " + endTime + ")");
            }
            lock (this)
            {
                //remove existing bars from start to end
                if (BarWidth.AllowTicksInMinute)
                {
                    // For tick-level widths the range is rounded out to whole minutes, because
                    // removal is end-exclusive and tick times sit inside their minute; e.g.
                    // 10:02:30 to 10:05:10 becomes 10:02 to 10:06. DateTime.MaxValue is left as
                    // is, since adding a minute to it would throw.
                    startTime = AspenDate.TruncateToMinute(startTime);

                    if (endTime != DateTime.MaxValue)
                    {
                        endTime = AspenDate.TruncateToMinute(endTime).AddMinutes(1);
                    }

                    RemoveBars(startTime, endTime);
                }
                else
                {                    
                    // This branch reads newCache's newest and oldest bars, so newCache must hold
                    // at least one bar.
                    var newEndBar = newCache.NewestBar;

                    //Contains the time so strictly > till
                    if (IndexExactlyOnDate(newEndBar.Time) >= 0 && endTime <= newEndBar.Time) // Performance improvement to call less times newBar.Time
                    {
                        // When this cache already has a bar at newCache's last time, the end moves
                        // one minute past it so the end-exclusive RemoveBars drops the old copy
                        // before the new one is merged.
                        endTime = newEndBar.Time.AddMinutes(1);
                    }

                    var newStartBar = newCache.OldestBar;

                    // Starts earlier when newCache begins before startTime, so no old bar stays
                    // beside a newer copy.
                    if (newStartBar.Time < startTime)
                    {
                        startTime = newStartBar.Time;                        
                    }
                    RemoveBars(startTime, endTime);
                    
                }


                //add new bars from new cache
                AddCache(newCache, startTime, endTime);

                // Debug mode audits the result and logs every bar, walking the whole list while
                // holding the lock.
                if (log.IsDebugEnabled)
                {
                    log.Debug("-------------------- After AddCache newestBar:" + NewestBar);
                    AuditCache("After addCache");
                    log.Debug("Added sz: " + newCache.Count + ", oldest:" + newCache.OldestBar + ", newest:" + newCache.NewestBar);
                    int bidx = 0;
                    foreach (var baseBar in cache)
                    {
                        log.Debug("bar[" + bidx++ + "] " + baseBar);
                    }
                }
                // RemoveBars and AddCache have already raised the counter, so one splice raises it
                // more than once; only a change in value carries meaning, not the size of the
                // step.
                historicalModificationCounter += 1;
            }
        }
        internal int HistoricalModificationCounter
        {
            get
            {
                lock (this)
                {
                    return historicalModificationCounter;
                }
            }
        }

        internal BarWidthVal BarWidth
        {
            get
            {
                return barWidthVal;
            }
        }

        internal BaseInst.PrimitiveBarWidth PBW
        {
            get
            {
                return pbw;
            }
        }

        /// <summary>
        /// Checks ordering rules, logs each violation and returns false if any fails; it only
        /// reports and never changes the list.
        /// </summary>
        internal bool AuditCache(string label)
        {
            //time must always be increasing
            //number of ticks in each minute must be turning and the first one must be zero

            bool ok = true;
            DateTime priorTime = DateTime.MinValue;
            lock (this)
            {
                // Tick-level rule: times never decrease, the first bar of each minute has tick 0,
                // and later bars in that minute count up by one, as in 0,1,2; a gap such as 0,2
                // fails.
                if (pbw == BaseInst.PrimitiveBarWidth.ZERO_MINUTE || pbw == BaseInst.PrimitiveBarWidth.TIME_AND_SALES)
                {
                    int tickInMinute = 0;

                    foreach (var baseBar in cache)
                    {
                        if (baseBar.Time < priorTime)
                        {
                            log.Error("AUDIT: " + label + " Decreasing time detected: " + baseBar + " vs time " + priorTime);
                            ok = false;
                        }

                        if (AspenDate.TruncateToMinute(baseBar.Time) != priorTime)
                        {
                            priorTime = AspenDate.TruncateToMinute(baseBar.Time);
                            tickInMinute = 0;

                            if (AspenDate.TicksSinceMinute(baseBar.Time) != 0)
                            {
                                log.Error("AUDIT: " + label + " First tick in minute should have a tick count of zero " + baseBar);
                                ok = false;
                            }
                        }
                        else if (AspenDate.TicksSinceMinute(baseBar.Time) != ++tickInMinute)
                        {
                            log.Error("AUDIT: " + label + " Tick in minute should have a tick count of " + tickInMinute + " for bar " + baseBar);
                            ok = false;
                        }
                    }
                }
                else
                {
                    // Bar rule: each bar starts at least one bar width after the previous one,
                    // measured in 100-nanosecond DateTime ticks, where 600,000,000 is 60 seconds,
                    // 3,000,000,000 five minutes, 9,000,000,000 fifteen minutes and
                    // 864,000,000,000 one day.
                    long priorTicks = 0;
                    string priorTickStr = "";
                    if (pbw == BaseInst.PrimitiveBarWidth.ONE_MINUTE)
                    {
                        priorTicks = 600000000;
                        priorTickStr = "1 minute";
                    }
                    else if (pbw == BaseInst.PrimitiveBarWidth.INTRADAY)
                    {
                        if (coreMain.ServerIntradayBarWidth == 15)
                        {
                            priorTicks = 9000000000;
                            priorTickStr = "15 minute";
                        }
                        else
                        {
                            priorTicks = 3000000000;
                            priorTickStr = "5 minute";
                        }
                    }
                    else if (pbw == BaseInst.PrimitiveBarWidth.DAILY)
                    {
                        priorTicks = 864000000000;
                        priorTickStr = "1 day";
                    }
                    else
                    {
                        log.Error("AUDIT: " + label + " unsupported bar width");
                        // Any other width is logged and reported as passing, since ok is still
                        // true here.
                        return ok;
                    }

                    int i = 0;
                    BaseBar priorBar = null;
                    foreach (var baseBar in cache)
                    {
                        // The MinValue check skips the first bar, which has no predecessor.
                        if (baseBar.Time < priorTime.AddTicks(priorTicks) && priorTime != DateTime.MinValue)
                        {
                            log.Error("AUDIT: " + label + " Bar [" + i + "] spans less than " + priorTickStr
                                + " new bar " + baseBar + " old bar " + priorBar);
                            ok = false;
                        }
                        priorTime = baseBar.Time;
                        priorBar = baseBar;
                        i++;
                    }
                }
            }
            return ok;
        }
        #region BarCache Properties

        public int Count
        {
            get
            {
                lock (this)
                {
                    return cache.Count;
                }
            }
        }

        /// <summary>
        /// Null when empty, because NewestIndex then returns int.MinValue and the indexer maps any
        /// out-of-range index to null.
        /// </summary>
        public BaseBar NewestBar
        {
            get
            {
                return this[NewestIndex];
            }
        }

        public BaseBar OldestBar
        {
            get
            {
                return this[OldestIndex];
            }
        }

        /// <summary>
        /// Null when no bar has exactly this time, through the int.MinValue miss value.
        /// </summary>
        public BaseBar BarExactlyOnDate(DateTime targetDate)
        {
            return this[IndexExactlyOnDate(targetDate)];
        }

        public BaseBar FirstBarInMinute(DateTime targetMinute)
        {
            return this[FirstBarIndexInMinute(targetMinute)];
        }

        public BaseBar BarClosestToDate(DateTime targetDate)
        {
            int index = IndexClosestToDate(targetDate);
            return this[index];
        }

        public int FirstBarIndexInMinute(DateTime targetMinute)
        {
            return IndexExactlyOnDate(AspenDate.TruncateToMinute(targetMinute));
        }

        /// <summary>
        /// First index of the minute plus its tick count less one; a minute starting at index 5
        /// with 3 ticks gives 7. With no bar at the minute's start the result stays int.MinValue.
        /// </summary>
        public int LastBarIndexInMinute(DateTime targetMinute)
        {
            int tickCount = TickCountInMinute(targetMinute);
            if (tickCount > 0) tickCount--;
            return FirstBarIndexInMinute(targetMinute) + tickCount;
        }

        public int NewestIndex
        {
            get
            {
                lock (this)
                {
                    if (cache.Count == 0)
                    {
                        return int.MinValue;
                    }
                    return cache.Count - 1;
                }
            }
        }

        public int OldestIndex
        {
            get
            {
                lock (this)
                {
                    if (cache.Count == 0)
                    {
                        return int.MinValue;
                    }
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing for any index outside the list, which is how the
        /// int.MinValue miss values from other lookups become null bars.
        /// </summary>
        public BaseBar this[int index]
        {
            get
            {
                lock (this)
                {
                    if (index >= cache.Count || index < 0)
                    {
                        return null;
                    }

                    return cache[index];
                }
            }
        }

        public int IndexOfBar(BaseBar baseBar)
        {
            lock (this)
            {
                return cache.IndexOf(baseBar);
            }
        }

        /// <summary>
        /// Binary search with a probe bar at targetDate: an exact hit returns its index, otherwise
        /// the last bar before the target, or 0 when all bars are later or the list is empty. Bars
        /// 10:00, 10:01, 10:02 with target 10:01:30 give insertion point 2, returned as 1.
        /// </summary>
        public int IndexClosestToDate(DateTime targetDate)
        {
            BaseBar searchBar = new BaseBar(targetDate);

            lock (this)
            {
                int searchIndex = cache.BinarySearch(searchBar);
                if (searchIndex < 0)
                {
                    searchIndex = ~searchIndex;
                    if (searchIndex > 0) searchIndex--;
                }

                return searchIndex;
            }
        }

        /// <summary>
        /// Same search, but a miss returns int.MinValue, which the indexer turns into null.
        /// </summary>
        public int IndexExactlyOnDate(DateTime targetDate)
        {
            BaseBar searchBar = new BaseBar(targetDate);
            lock (this)
            {
                int searchIndex = cache.BinarySearch(searchBar);
                if (searchIndex < 0)
                {
                    return int.MinValue;
                }

                return searchIndex;
            }
        }

        /// <summary>
        /// Counts the bars in the minute of dateTime, relying on tick times numbering them from 0;
        /// returns 0 for non-tick widths or when no bar sits exactly at the minute start.
        /// </summary>
        public int TickCountInMinute(DateTime dateTime)
        {
            if (!barWidthVal.AllowTicksInMinute) return 0;

            DateTime dt = AspenDate.TruncateToMinute(dateTime);
            int minIndex = IndexExactlyOnDate(dt);
            if (minIndex < 0) return 0;
            DateTime dtNext = dt.AddMinutes(1);

            // If the newest bar is in this minute, its tick number plus one is the count, e.g.
            // tick 4 means 5 bars.
            if (NewestBar.Time < dtNext)
            {
                return (int)AspenDate.TicksSinceMinute(NewestBar.Time) + 1;
            }

            // Otherwise counts from the minute's first bar to the last bar at or before the next
            // minute: ticks at indexes 5-7 with the next bar at 8 give 7-5 = 2, plus 1 because
            // index 7 is still in this minute; an exact hit on the next minute at 8 gives 8-5 = 3
            // with no correction.
            int maxIndex = IndexClosestToDate(dtNext);
            int ticks = maxIndex - minIndex;
            if (this[maxIndex].Time < dtNext)
            {
                ticks += 1;
            }
            return ticks;
        }

        /// <summary>
        /// Daily times are shown as stored; other widths are converted from UTC for display.
        /// </summary>
        public override string ToString()
        {
            BaseBar newestBar = NewestBar, oldestBar = OldestBar;

            return (barWidthVal == null ? "" : "BarWidth:" + barWidthVal) +
                    ", PBW:" + pbw +
                    ", Count:" + Count +
                    (newestBar == null ? "" : ", NewestBar:" + (barWidthVal.isDaily ? newestBar.Time : AspenTimeZoneInfo.ConvertFromUTCToDisplay(newestBar.Time))) +
                    (oldestBar == null ? "" : ", OldestBar:" + (barWidthVal.isDaily ? oldestBar.Time : AspenTimeZoneInfo.ConvertFromUTCToDisplay(oldestBar.Time))) +
                    (dateTimePairCache == null ? "" : ", DateTimePairCount:" + dateTimePairCache.NumListEntries);
        }
        #endregion

        #region IAspenBarCache members

        /// <summary>
        /// Plain flag with no locking; this class never reads it.
        /// </summary>
        bool _inQueue;
        public bool InQueue
        {
            get { return _inQueue; }
            set { _inQueue = value; }
        }





        #endregion

    }
}
