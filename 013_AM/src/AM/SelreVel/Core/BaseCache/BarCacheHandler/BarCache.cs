/*
 * Keeps a time-ordered list of bars for one bar width, together with a DateTimePairCache that
 * records which time spans the list covers. Bars arrive one at a time through AddBar, which first
 * fixes their time, or in bulk through AddCache, AppendRangeFromFullCache and Splice, which also
 * widen the covered spans. RemoveBars cuts a half-open span out of both. Lookups binary-search the
 * list with a bar built from a date, so every mutator must leave it sorted. On empty or missing
 * data, index properties return Int32.MinValue and the indexer returns null rather than throwing.
 */
using System;
using System.Collections.Generic;

using AM.SelreVel.Core.API.Util;
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.TSC;
using static AM.SelreVel.Core.BaseCache.Instruments.BaseInst;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    internal class BarCache : IBarCache
    {
        /// <summary>Set while a change of this cache waits in a queue (IBarCache).</summary>
        public bool InQueue { get; set; }

        BarWidthVal barWidthVal;
        PrimitiveBarWidth pbw;
        /// <summary>
        /// Holds the covered spans, which can be wider than the bars present because AddCache and
        /// AppendRangeFromFullCache record whole requested ranges.
        /// </summary>
        DateTimePairCache dateTimePairCache;
        /// <summary>
        /// Held in ascending time order; the BinarySearch calls in AddBar and the index lookups
        /// depend on it.
        /// </summary>
        List<BaseBar> cache = new List<BaseBar>();
        DateTime earliestPruneTime;
        /// <summary>
        /// Incremented by inserts behind the newest bar, merges, splices and removals, but not by
        /// plain appends at the newest end; Clear does not reset it.
        /// </summary>
        int historicalModificationCounter;

        internal const int PRUNE_DELAY_MINUTES = 20;

        internal BarCache(BarWidthVal barWidthVal)
        {
            this.barWidthVal = barWidthVal;
            // Throws ArgException for an unmapped width, so an unsupported width fails at
            // construction.
            this.pbw = BarWidthValToPrimitiveBarWidth(barWidthVal);
            this.dateTimePairCache = new DateTimePairCache();
            earliestPruneTime = DateTime.MinValue;
        }

        internal BarCache(PrimitiveBarWidth pbw)
        {
            this.pbw = pbw;
            // X_MINUTE has no case in PrimitiveBarWidthToBarWidthVal, so constructing from it
            // throws.
            this.barWidthVal = PrimitiveBarWidthToBarWidthVal(pbw);
            this.dateTimePairCache = new DateTimePairCache();
            earliestPruneTime = DateTime.MinValue;
        }

        private static PrimitiveBarWidth BarWidthValToPrimitiveBarWidth(BarWidthVal barWidthVal)
        {
            if (barWidthVal.Equals(BarWidthVal.TimeAndSalesBarWidth))
                return PrimitiveBarWidth.TIME_AND_SALES;
            else if (barWidthVal.Equals(BarWidthVal.ZeroMinuteBarWidth))
                return PrimitiveBarWidth.ZERO_MINUTE;
            else if (barWidthVal.Equals(BarWidthVal.OneMinuteBarWidth))
                return PrimitiveBarWidth.ONE_MINUTE;
            else if (barWidthVal.Equals(BarWidthVal.FiveMinuteBarWidth)
                || barWidthVal.Equals(BarWidthVal.FifteenMinuteBarWidth))
                return PrimitiveBarWidth.INTRADAY;
            else if (barWidthVal.Equals(BarWidthVal.DailyBarWidth))
                return PrimitiveBarWidth.DAILY;
            else if (barWidthVal.Equals(BarWidthVal.XMinuteBarWidth))
                return PrimitiveBarWidth.X_MINUTE;
            else
                throw new ArgException("Invalid BarWidthVal " + barWidthVal);
        }

        private static BarWidthVal PrimitiveBarWidthToBarWidthVal(PrimitiveBarWidth pbw)
        {
            switch (pbw)
            {
                case PrimitiveBarWidth.DAILY:
                    return BarWidthVal.DailyBarWidth;
                case PrimitiveBarWidth.INTRADAY:
                    // Five- and fifteen-minute widths both map to INTRADAY, so the reverse mapping
                    // chooses between them from ServerIntradayBarWidth; fifteen comes back only
                    // when that setting is 15.
                    if (mellaRex.DefaultConfig.ServerIntradayBarWidth == 15)
                        return BarWidthVal.FifteenMinuteBarWidth;
                    else
                        return BarWidthVal.FiveMinuteBarWidth;
                case PrimitiveBarWidth.ONE_MINUTE:
                    return BarWidthVal.OneMinuteBarWidth;
                case PrimitiveBarWidth.TIME_AND_SALES:
                    return BarWidthVal.TimeAndSalesBarWidth;
                case PrimitiveBarWidth.ZERO_MINUTE:
                    return BarWidthVal.ZeroMinuteBarWidth;
                default:
                    throw new ArgException("Invalid primitive bar width:" + pbw);
            }
        }

        internal void Clear()
        {
            // Clears bars and covered spans but leaves the modification counter and
            // EarliestPruneTime unchanged.
            cache.Clear();
            dateTimePairCache.Clear();
        }

        internal List<DateTimePair> GetDateTimePairs()
        {
            // Returns the live list rather than a copy, so edits by the caller change this cache's
            // spans.
            return dateTimePairCache.GetDateTimePairs();
        }

        internal DateTimePair FindDateTimePair(DateTime dt)
        {
            return dateTimePairCache.FindDateTimePair(dt);
        }

        internal List<DateTimePair> Complement(DateTime startDate, DateTime endDate)
        {
            return dateTimePairCache.Complement(startDate, endDate);
        }

        internal DateTime EarliestPruneTime
        {
            get
            {
                return earliestPruneTime;
            }
            set
            {
                earliestPruneTime = value;
            }
        }

        private int MinuteWidth()
        {
            // Widths below one minute count as one, so each bar still covers a span; for example,
            // a width of 0 becomes 1. Daily widths are scaled to a full day.
            int minuteWidth = barWidthVal.BarWidth;
            if (minuteWidth < 1)
                minuteWidth = 1;
            if (barWidthVal.Equals(BarWidthVal.DailyBarWidth))
            {
                minuteWidth *= AspenTimeUtil.MINUTES_PER_DAY;
            }

            return minuteWidth;
        }

        internal void AddBar(BaseBar bar)
        {
            if (pbw == PrimitiveBarWidth.DAILY)
            {
                // When we request daily data, the dateTime returned may have an arbitrary hour 
                // and minute.  We need to truncate the time to the day only.
                bar.SetTime(bar.Time.Date);
            }
            else if (barWidthVal.AllowTicksInMinute)
            {
                // Counted before the bar is inserted, so this is the number of bars already in
                // that minute and the new bar takes the next position; with two bars already in
                // 10:00, SetTickCount receives 2, matching AuditCache's expected offsets 0, 1, 2.
                int tickCount = TickCountInMinute(bar.Time);
                DateTime time = AspenDate.SetTickCount(bar.Time, tickCount);
                bar.SetTime(time);
            }

            // Bars newer than every cached bar are simply appended and leave the counter alone;
            // older or equal times need a sorted insert.
            if (NewestBar == null || bar.Time > NewestBar.Time)
            {
                cache.Add(bar);
            }
            else
            {
                // A non-negative result means an equal bar already exists and is rejected;
                // otherwise the complement of the result is the insertion point.
                int idx = cache.BinarySearch(bar);
                if (idx >= 0)
                    throw new ArgumentException("Bar " + bar + " duplicated in bar cache at index " + idx + " = " + this[idx]);
                if (idx < 0)
                    idx = ~idx;
                cache.Insert(idx, bar);
                historicalModificationCounter++;
            }

            // The covered span runs from the bar's time for MinuteWidth minutes; for example, a
            // one-minute bar at 09:30 adds 09:30–09:31, which merges with touching spans.
            dateTimePairCache.Append(bar.Time, bar.Time.AddMinutes(MinuteWidth()));
        }

        internal void ReplaceBar(BaseBar bar, int index)
        {
            // Replaces in place without re-sorting or updating spans, so the caller must pass a
            // bar whose time keeps the list ordered.
            cache[index] = bar;
        }

        internal void AddCache(BarCache newCache, DateTime startTime, DateTime endTime)
        {
            // Appends and then sorts with no duplicate check, so overlapping bars must be removed
            // first, as Splice does; the span recorded is the caller's whole range, not just the
            // bars' times.
            cache.AddRange(newCache.cache);
            cache.Sort();
            dateTimePairCache.Append(startTime, endTime);
            historicalModificationCounter++;
        }

        internal bool AppendRangeFromFullCache(BarCache fullCache, DateTime startTime, DateTime endTime)
        {
            if (fullCache.Count == 0)
                return false;

            // Starts from the last bar at or before startTime, or index 0 if none precede it; for
            // an empty cache a bar before startTime is stepped over once.
            int firstIndex = fullCache.IndexClosestToDate(startTime);
            if (Count > 0)
            {
                // Skips bars this cache already holds and bars before startTime; running off the
                // end means there is nothing new to copy.
                while (fullCache[firstIndex].Time <= NewestBar.Time || fullCache[firstIndex].Time < startTime)
                {
                    firstIndex++;
                    if (firstIndex >= fullCache.Count)
                        return false;
                }
            }
            else if (fullCache[firstIndex].Time < startTime)
                firstIndex++;

            // Gives the last bar at or before endTime, except that index 0 may lie after endTime,
            // which is checked next.
            int lastIndex = fullCache.IndexClosestToDate(endTime);
            if (lastIndex == 0)
            {
                BaseBar lastBar = fullCache[0];
                if (lastBar.Time > endTime)
                    return false;
            }

            // For example, with full-cache bars at 10:00..10:05 (indexes 0..5), this cache's
            // newest bar at 10:01 and a range of 10:00–10:03, firstIndex walks to 2 and lastIndex
            // is 3, so 10:02 and 10:03 are copied. If the earlier step pushed firstIndex past the
            // end, range is at most zero.
            int range = (lastIndex - firstIndex + 1);
            if (range > 0)
            {
                List<BaseBar> barRange = fullCache.cache.GetRange(firstIndex, range);

                cache.AddRange(barRange);
                List<DateTimePair> dtPairs = fullCache.GetDateTimePairs();
                foreach (DateTimePair dtPair in dtPairs)
                {
                    // Each source span that overlaps the request is clipped to startTime–endTime
                    // before it is recorded.
                    if (dtPair.EndDate < startTime || endTime < dtPair.StartDate)
                        continue;
                    DateTime theStartTime = dtPair.StartDate;
                    if (theStartTime < startTime)
                        theStartTime = startTime;
                    DateTime theEndTime = dtPair.EndDate;
                    if (theEndTime > endTime)
                        theEndTime = endTime;
                    dateTimePairCache.Append(theStartTime, theEndTime);
                }
                historicalModificationCounter++;

                return true;
            }

            return false;
        }

        internal void RemoveBars(DateTime startingTime, DateTime endingTime)
        {
            if (Count > 0)
            {
                startingTime = AspenDate.TruncateToMinute(startingTime);
                endingTime = AspenDate.TruncateToMinute(endingTime);
                // Empty, reversed or non-overlapping ranges return here, before the counter is
                // bumped.
                if (endingTime <= startingTime || endingTime < OldestBar.Time || startingTime > NewestBar.Time)
                    return;
                // The span is half-open: bars at startingTime go and bars at endingTime stay. For
                // example, with bars at 10:00..10:03 and a range of 10:01–10:03, the start index
                // is 1 and the end index of 3 steps back to 2, so 10:01 and 10:02 are removed.
                int startRemovalIndex = IndexClosestToDate(startingTime);
                int endRemovalIndex = IndexClosestToDate(endingTime);
                if (this[startRemovalIndex].Time < startingTime)
                    startRemovalIndex++;
                if (this[endRemovalIndex].Time == endingTime)
                    endRemovalIndex--;
                if (startRemovalIndex <= endRemovalIndex)
                {
                    cache.RemoveRange(startRemovalIndex, endRemovalIndex - startRemovalIndex + 1);

                    // The spans lose the same range, split at the cut points by
                    // DateTimePairCache.Remove.
                    dateTimePairCache.Remove(startingTime, endingTime);

                }
                historicalModificationCounter++;
            }
        }


        internal void Splice(BarCache newCache, DateTime startTime, DateTime endTime)
        {
            // Tick caches widen the range to whole minutes, with the end moved to the start of the
            // following minute unless it is DateTime.MaxValue, so no old ticks survive in partly
            // replaced minutes.
            if (BarWidth.AllowTicksInMinute)
            {
                startTime = AspenDate.TruncateToMinute(startTime);
                if (endTime != DateTime.MaxValue)
                    endTime = AspenDate.TruncateToMinute(endTime).AddMinutes(1);
                RemoveBars(startTime, endTime);
            }
            else
            {
                // newCache must hold at least one bar here, because its NewestBar and OldestBar
                // are dereferenced.
                BaseBar newestBar = newCache.NewestBar;
                int newestBarIndex = IndexExactlyOnDate(newestBar.Time);
                // RemoveBars keeps bars lying exactly at its end time, so without this step the
                // old bar would remain beside the new one.
                if (newestBarIndex >= 0 && endTime <= newestBar.Time)
                {
                    // If the newestBar is in the cache, we need to extend the removal one minute
                    // because we will replace the last cache bar with the newest bar in the newCache.
                    endTime = newestBar.Time.AddMinutes(1);
                }
                // Make sure we will capture the oldest bar from the new cache by adjusting the startTime, if needed.
                BaseBar oldestBar = newCache.OldestBar;
                if (oldestBar.Time < startTime)
                    startTime = oldestBar.Time;
                RemoveBars(startTime, endTime);
            }
            // The span recorded is the possibly widened startTime–endTime.
            AddCache(newCache, startTime, endTime);
            historicalModificationCounter++;
        }

        internal int HistoricalModificationCounter
        {
            get
            {
                return historicalModificationCounter;
            }
        }

        internal BarWidthVal BarWidth
        {
            get
            {
                return barWidthVal;
            }
        }

        internal PrimitiveBarWidth PBW
        {
            get
            {
                return pbw;
            }
        }

        internal bool AuditCache(string label)
        {
            bool ok = true;
            DateTime prevTime = DateTime.MinValue;
            // Tick caches must have non-decreasing times, with the first bar of each minute
            // exactly on the minute and each later bar one tick further on.
            if (pbw == PrimitiveBarWidth.ZERO_MINUTE || pbw == PrimitiveBarWidth.TIME_AND_SALES)
            {
                int tickCountInMinute = 0;
                foreach (BaseBar bar in cache)
                {
                    if (bar.Time < prevTime)
                        ok = false;
                    if (AspenDate.TruncateToMinute(bar.Time) != prevTime)
                    {
                        prevTime = AspenDate.TruncateToMinute(bar.Time);
                        tickCountInMinute = 0;
                        if (AspenDate.TicksSinceMinute(bar.Time) != 0)
                            ok = false;
                    }
                    else if (AspenDate.TicksSinceMinute(bar.Time) != ++tickCountInMinute)
                        ok = false;
                }
            }
            else
            {
                // The other widths need consecutive bars at least one width apart; INTRADAY gets a
                // width only when the server width is 15, otherwise only ordering is checked, and
                // any width not listed here is not audited.
                TimeSpan timeWidth = new TimeSpan();

                if (pbw == PrimitiveBarWidth.ONE_MINUTE)
                    timeWidth = new TimeSpan(0, 1, 0);
                else if (pbw == PrimitiveBarWidth.INTRADAY)
                {
                    if (mellaRex.DefaultConfig.ServerIntradayBarWidth == 15)
                        timeWidth = new TimeSpan(0, 15, 0);
                }
                else if (pbw == PrimitiveBarWidth.DAILY)
                    timeWidth = new TimeSpan(24, 0, 0);
                else
                    return ok;

                foreach (BaseBar bar in cache)
                {
                    // The first bar is exempt because prevTime still holds DateTime.MinValue.
                    if (bar.Time < prevTime.Add(timeWidth) && prevTime != DateTime.MinValue)
                        ok = false;
                    prevTime = bar.Time;
                }
            }

            return ok;
        }

        public int Count
        {
            get { return cache.Count; }
        }

        public BaseBar NewestBar
        {
            // Null on an empty cache, because the index is Int32.MinValue and the indexer returns
            // null for it.
            get { return this[NewestIndex]; }
        }

        public BaseBar OldestBar
        {
            get { return this[OldestIndex]; }
        }

        public BaseBar BarExactlyOnDate(DateTime targetDate)
        {
            // Null when no bar has exactly this time, since IndexExactlyOnDate then returns
            // Int32.MinValue.
            return this[IndexExactlyOnDate(targetDate)];
        }

        public BaseBar FirstBarInMinute(DateTime targetMinute)
        {
            return this[FirstBarIndexInMinute(targetMinute)];
        }

        public BaseBar BarClosestToDate(DateTime targetDate)
        {
            int idx = IndexClosestToDate(targetDate);
            return this[idx];
        }

        public int FirstBarIndexInMinute(DateTime targetMinute)
        {
            // The first tick of a minute sits exactly on the minute, so an exact search on the
            // truncated time finds it.
            return IndexExactlyOnDate(AspenDate.TruncateToMinute(targetMinute));
        }

        public int LastBarIndexInMinute(DateTime targetMinute)
        {
            // For example, three ticks in 10:00 starting at index 5 give 5 + 2 = 7; with no bars
            // in the minute, the result stays Int32.MinValue.
            int tickCount = TickCountInMinute(targetMinute);
            if (tickCount > 0)
                tickCount -= 1;

            return FirstBarIndexInMinute(targetMinute) + tickCount;
        }

        public int NewestIndex
        {
            get
            {
                if (cache.Count == 0)
                    return Int32.MinValue;
                return cache.Count - 1;
            }
        }

        public int OldestIndex
        {
            get
            {
                if (cache.Count == 0)
                    return Int32.MinValue;
                return 0;
            }
        }

        public BaseBar this[int index]
        {
            get
            {
                if (index >= cache.Count || index < 0)
                    return null;
                return cache[index];
            }
        }

        public int IndexOfBar(BaseBar baseBar)
        {
            return cache.IndexOf(baseBar);
        }

        public int IndexClosestToDate(DateTime targetDate)
        {
            // For example, with bars at 09:30, 09:31 and 09:33, a target of 09:32 misses with
            // insertion point 2, which steps back to 1 (09:31). A target before every bar gives 0,
            // a bar after the target, and an empty cache also gives 0, which the indexer turns
            // into null.
            BaseBar targetBar = new BaseBar(targetDate);
            int idx = cache.BinarySearch(targetBar);
            if (idx < 0)
            {
                idx = ~idx;
                if (idx > 0)
                    idx--;
            }
            return idx;
        }

        public int IndexExactlyOnDate(DateTime targetDate)
        {
            BaseBar targetBar = new BaseBar(targetDate);
            int idx = cache.BinarySearch(targetBar);
            if (idx < 0)
                return Int32.MinValue;
            return idx;
        }

        public int TickCountInMinute(DateTime dateTime)
        {
            // Zero for widths without ticks, or when no bar sits exactly on the minute.
            if (!barWidthVal.AllowTicksInMinute)
                return 0;

            DateTime minuteTime = AspenDate.TruncateToMinute(dateTime);
            int firstTickIndexInMinute = IndexExactlyOnDate(minuteTime);
            if (firstTickIndexInMinute < 0)
                return 0;


            DateTime nextMinute = minuteTime.AddMinutes(1);
            // If the newest bar is in this minute, it is the last tick and its offset plus one is
            // the count; NewestBar exists because the exact search succeeded.
            if (NewestBar.Time < nextMinute)
                return (int)(AspenDate.TicksSinceMinute(NewestBar.Time) + 1);

            // This lands on the next minute's first bar if one exists, so the difference counts
            // exactly this minute's bars. Otherwise it lands on the last bar of this minute, which
            // is then added. For example, ticks at indexes 5..7 with the next bar at 10:03 give 7
            // − 5 + 1 = 3.
            int lastIndexPlus1 = IndexClosestToDate(nextMinute);

            int tickCountInMinute = lastIndexPlus1 - firstTickIndexInMinute;
            BaseBar lastBarInMinute = this[lastIndexPlus1];
            if (lastBarInMinute.Time < nextMinute)
                tickCountInMinute++;

            return tickCountInMinute;
        }

        public override string ToString()
        {
            BaseBar newestBar = NewestBar;
            BaseBar oldestBar = OldestBar;
            // Daily times are printed as stored, while other times go through
            // ConvertFromUTCToDisplay.
            return ((barWidthVal == null) ? "" : "BarWidth:" + barWidthVal)
                   + ", PBW:" + pbw.ToString()
                    + ", Count:" + Count
                    + ((newestBar == null) ? "" : ", NewestBar:"
                        + (barWidthVal.isDaily ? newestBar.Time : AspenTimeZoneInfo.ConvertFromUTCToDisplay(newestBar.Time)))
                    + ((oldestBar == null) ? "" : ", OldestBar:"
                        + (barWidthVal.isDaily ? oldestBar.Time : AspenTimeZoneInfo.ConvertFromUTCToDisplay(oldestBar.Time)))
                    + ((dateTimePairCache == null) ? "" : ", DateTimePairCount:" + dateTimePairCache.NumListEntries);
        }
    }
}
