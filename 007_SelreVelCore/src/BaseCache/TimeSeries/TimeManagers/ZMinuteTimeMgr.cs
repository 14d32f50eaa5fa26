/*
 * Builds the time axis for tick-based bars. For EQUIVOL width a bar holds a fixed volume; for
 * other widths it holds a fixed number of ticks. For each instrument, BuildInstTicks walks its
 * ZeroMinuteCache and produces a list of TimeTicksIndx entries, each holding a bar time, the first
 * and last cache index of the bar, and its first tick's volume, while it collects the bar times
 * into sorted dictionaries. The merged times become timeArray, and each instrument's list is then
 * pruned to the window. ProcessNewTick later extends timeArray as live ticks arrive.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.BaseCache.TimeSeries.TimeManagers
{
    internal class ZMinuteTimeMgr : TimeManager{

        private List<BaseInst> instArray;
        /// <summary>
        /// Maps each instrument to its bars in time order; TimeTicksArray and LastTimeTicksIndx
        /// read this map.
        /// </summary>
        private Dictionary<BaseInst, List<TimeTicksIndx>> instToIdx;
        /// <summary>
        /// The bar width is used as the target volume or tick count per bar.
        /// </summary>
        private long targetBarVolume;

        internal ZMinuteTimeMgr(BarWindowState barWindowState, BarWidthVal barWidthVal, TimeKeeper timeKeeper, List<BaseInst> instArray)
            : base(barWindowState, barWidthVal, timeKeeper) {

			this.instArray = instArray;
            instToIdx = new Dictionary<BaseInst, List<TimeTicksIndx>>();
            // A width of 0 becomes 1, so each bar needs at least one unit.
            if (barWidthVal.BarWidth == 0)
                targetBarVolume = 1;
            else
                targetBarVolume = barWidthVal.BarWidth;
        }

        internal long TargetBarVolume {
            get { return targetBarVolume; }
        }

        /// <summary>
        /// For EQUIVOL, a tick counts its size, and a size of 0 or less counts as 1 so that every
        /// tick still moves a bar toward its target. For any other width, each tick counts 1, which
        /// makes the target a tick count.
        /// </summary>
        internal long GetTickVolume(TimeAndSalesTick tick) {
            if (this.barWidthVal.WidthType == BarWidthVal.BarWidthType.EQUIVOL) {
                if (tick.Size <= 0)
                    return 1;
                return tick.Size;
            } else
                return 1;
        }

        /// <summary>
        /// When prevBarCandTime is MaxValue no bar is open, and the current tick opens one or more
        /// bars. Otherwise the tick is added to the open bar until the bar reaches TargetBarVolume
        /// or crosses dayBoundry. Each bar time goes into backTimes when its tick index is at or
        /// before indexClosestToDate, and into forwardTimes otherwise.
        /// </summary>
        private List<TimeTicksIndx> BuildInstTicks(int dayBoundry, BarCache barCache, int currIndx, int endIndx, IDictionary<DateTime, int> backTimes, IDictionary<DateTime, int> forwardTimes, int indexClosestToDate) {
            DateTime prevBarCandTime = DateTime.MaxValue;
            DateTime prevBar = DateTime.MaxValue;
            int tickCount = 0;
            long accumVol = 0;
            long firstTickLeftover = 0;
            
            List<TimeTicksIndx> indxTimePair = new List<TimeTicksIndx>();
            TimeTicksIndx ttis = null;
            while (currIndx <= endIndx) {
                TimeAndSalesTick tick = (TimeAndSalesTick)barCache[currIndx];
                if (prevBarCandTime == DateTime.MaxValue) {
                    // The sub-time counter restarts at 0 when this tick's time, with its tick
                    // count set to 0, differs from the previous bar's.
                    if (prevBar == DateTime.MaxValue || (prevBar.SetTickCount(0) != tick.Time.SetTickCount(0))) {
                        tickCount = 0;
                    }
                    // A positive leftover from an earlier overshoot is kept; otherwise the tick's
                    // full volume is loaded.
                    if (firstTickLeftover <= 0)
                        firstTickLeftover = GetTickVolume(tick);
                    // Each pass makes one bar with a distinct time from SetTickCount and the next
                    // counter value.
                    while (firstTickLeftover > 0) {
                        // Need at least 1 second per bar so need to pull next second
                        prevBarCandTime = tick.Time.SetTickCount(tickCount++);
                        if (this.barWidthVal.WidthType == BarWidthVal.BarWidthType.EQUIVOL) {
                            // A tick larger than the target fills whole bars. For example, with a
                            // target of 100 and a tick size of 250, the tick makes bars of 100 and
                            // 100, then opens a third bar with 50 that stays open for the ticks
                            // that follow.
                            if (firstTickLeftover > this.TargetBarVolume) {
                                ttis = new TimeTicksIndx(prevBarCandTime, currIndx, currIndx, this.TargetBarVolume);
                                firstTickLeftover -= this.TargetBarVolume;
                            } else {
                                ttis = new TimeTicksIndx(prevBarCandTime, currIndx, currIndx, firstTickLeftover);
                                accumVol = firstTickLeftover;
                                firstTickLeftover = 0;
                            }
                        } else {
                            // Outside EQUIVOL the tick counts 1, so the new bar starts with one
                            // tick.
                            ttis = new TimeTicksIndx(prevBarCandTime, currIndx, currIndx, 1);
                            accumVol = firstTickLeftover;
                            firstTickLeftover = 0;
                        }
                        indxTimePair.Add(ttis);
                        // NOTE: DO NOT CHANGE THE <= UNLESS YOU ACCOUNT FOR EQUALITY!!!!!!!!!!!!!!!!!!!!!
                        if (currIndx <= indexClosestToDate) {
                            if (!backTimes.ContainsKey(prevBarCandTime))
                                backTimes.Add(prevBarCandTime, 0);
                        } else {
                            if (!forwardTimes.ContainsKey(prevBarCandTime))
                                forwardTimes.Add(prevBarCandTime, 0);
                        }
                    }
                } else {
                    // Measure the time before the boundry
                    int firstMin = prevBar.Minute + prevBar.Hour * 60;
                    // firstMin and secondMin are minutes since midnight. A prevBar on another
                    // weekday is moved back 1440 minutes, so a crossing over midnight still
                    // compares in order.
                    if(prevBar.DayOfWeek != tick.Time.DayOfWeek)
                        firstMin -= 1440;
                    int secondMin = tick.Time.Minute + tick.Time.Hour * 60;
                    // This is true when the previous bar lies before the day boundary and this
                    // tick lies at or after it. For example, with a boundary of 810, a previous
                    // bar at 13:20 (800) and a tick at 13:31 (811) give true.
                    bool differentDay = (firstMin < dayBoundry && secondMin >= dayBoundry);

                    // The tick joins the open bar, and SecondIdx moves to it.
                    if (accumVol < TargetBarVolume && !differentDay) {
                        ttis.SecondIdx = currIndx;
                        accumVol += GetTickVolume(tick);
                        // Reaching the target closes the bar, and the overshoot is carried over.
                        // For example, with a target of 100, an accumulated 90 and a tick of 30,
                        // the total is 120 and the leftover 20; the same tick is then run again
                        // and opens the next bar with 20.
                        if (accumVol >= TargetBarVolume) {
                            firstTickLeftover = accumVol - TargetBarVolume;
                            prevBar = prevBarCandTime;
                            prevBarCandTime = DateTime.MaxValue;
                            if (firstTickLeftover > 0)
                                currIndx--;
                        }
                    } else {
                        // Goes to next day, force new tick no matter what.  Need to
                        //	recalculate this tick's time in timeArray, so back up the loop
                        firstTickLeftover = accumVol - TargetBarVolume;
                        prevBar = prevBarCandTime;
                        prevBarCandTime = DateTime.MaxValue;
                        // The leftover is 0 or less here, so on the repeat pass this tick opens a
                        // new bar with its full volume. This also closes a bar whose opening part
                        // already equalled the target.
                        currIndx--;
                    }
                }
                currIndx++;
            }
            return indxTimePair;
        }

        /// <summary>
        /// For each instrument, walks back from the newest tick until the volume covers BarsBack +
        /// BarsForward bars at a tick with no ticks past the minute, or until the walk reaches the
        /// oldest index. Bars are built from that point to the newest tick. Passing int.MaxValue
        /// sends every bar time to timesBackDict, and the null forward dictionary is never touched.
        /// </summary>
        protected override void InitializeCurrentTicks() {
            if (instArray == null || instArray.Count == 0)
                return;
            IDictionary<DateTime, int> timesBackDict = new AGSortedDictionary<DateTime, int>();

            foreach (BaseInst inst in instArray) {
                if (inst == null)
                    continue;
                BarCache barCache = inst.ZeroMinuteCache;
                // Skip invalid ticks
                if (barCache == null || barCache.Count == 0)
                    continue;

                var OpenClose = inst.InstData.OpenCloseTimes[0];
                // The day boundary is the market open time in UTC
                int tzOffset = AspenTimeZoneInfo.GetUtcOffset((OpenClose).TZ, timeKeeper.UtcNow);
                // The open time is shifted by tzOffset minutes and wrapped into 0 to 1439; the
                // added 1440 keeps negative sums positive. For example, 60 + (-300) = -240 becomes
                // 1200.
                int dayBoundry = (((OpenClose).OpenTimeMSM + tzOffset) + 1440) % 1440;
                int tickBackIdx = barCache.OldestIndex;
                long accumVol = 0;
                long targetVol = (BarsForward + BarsBack) * TargetBarVolume;

                int idx;
                // The loop stops at tickBackIdx without reading it, so idx ends at the oldest
                // index when the target is never met.
                for (idx = barCache.NewestIndex; idx > tickBackIdx; idx--) {
                    TimeAndSalesTick tick = (TimeAndSalesTick)barCache[idx];
                    accumVol += GetTickVolume(tick);
                    if (accumVol >= targetVol && tick.Time.TicksSinceMinute() == 0)
                        break;
                }
                instToIdx.Add(inst, BuildInstTicks(dayBoundry, barCache, idx, barCache.NewestIndex, timesBackDict, null, int.MaxValue));
            }

            // timesBackDict is sorted, and we add to it earliest to latest
            int count = timesBackDict.Count < BarsBack ? timesBackDict.Count : BarsBack;
            // With no times collected, timeArray stays empty and nothing is pruned.
            if (count == 0)
                return;
            // The newest count times are copied in ascending order. For example, with 8 times and
            // BarsBack 5, the entries 3 to 7 are copied.
            List<DateTime> sortedďates = new List<DateTime>(timesBackDict.Keys);
            for (int i = 0; i < count; i++) {
                timeArray.Add(sortedďates[timesBackDict.Count - count + i]);
            }
            // Each instrument then drops its bars that are older than the window's first time.
            PruneTTIsBefore(timeArray[0]);
        }

        /// <summary>
        /// The window is split at the cache index closest to RefBarTime. Ticks up to that index
        /// supply the back times, and ticks after it supply the forward times. timeArray gets the
        /// newest BarsBack back times followed by the oldest BarsForward forward times, and each
        /// instrument's bars are pruned at both ends.
        /// </summary>
        protected override void InitializeHistoricalTicks() {
            if (instArray == null || instArray.Count == 0)
                return;
            IDictionary<DateTime, int> timesBackDict = new AGSortedDictionary<DateTime, int>();
            IDictionary<DateTime, int> timesForwardDict = new AGSortedDictionary<DateTime, int>();

            foreach (BaseInst inst in instArray) {
                if (inst == null)
                    continue;
                BarCache barCache = inst.ZeroMinuteCache;
                // Skip invalid ticks
                if (barCache == null || barCache.Count == 0)
                    continue;
                // The day boundary is the market open time in UTC
                var OpenClose = inst.InstData.OpenCloseTimes[0];
                int tzOffset = AspenTimeZoneInfo.GetUtcOffset((OpenClose).TZ, timeKeeper.UtcNow);
                int dayBoundry = (((OpenClose).OpenTimeMSM + tzOffset) + 1440) % 1440;

                // This index decides whether each bar's time goes to the back dictionary or the
                // forward dictionary.
                int indexClosestToDate = barCache.IndexClosestToDate(RefBarTime);

                int tickBackIdx = barCache.OldestIndex;
                long accumVolBack = 0;
                long targetVolBack = BarsBack * TargetBarVolume;

                int idx;
                // Same backward walk as in live mode, but it covers only BarsBack bars and starts
                // at the reference tick.
                for (idx = indexClosestToDate; idx > tickBackIdx; idx--) {
                    TimeAndSalesTick tick = (TimeAndSalesTick)barCache[idx];
                    accumVolBack += GetTickVolume(tick);
                    if (accumVolBack >= targetVolBack && tick.Time.TicksSinceMinute() == 0)
                        break;
                }

                // When the reference tick is the newest one, there is no forward side, and the
                // build ends at the reference tick.
                int startForwardIndex = indexClosestToDate + 1;
                if (startForwardIndex > barCache.NewestIndex)
                    startForwardIndex = barCache.NewestIndex;
                else {
                    long accumVolForward = 0;
                    long targetVolForward = BarsForward * TargetBarVolume;

                    // Walks forward until the volume covers BarsForward bars, stopping no later
                    // than the newest index.
                    while (startForwardIndex < barCache.NewestIndex) {
                        TimeAndSalesTick tick = (TimeAndSalesTick)barCache[startForwardIndex];
                        accumVolForward += GetTickVolume(tick);
                        if (accumVolForward >= targetVolForward)
                            break;
                        startForwardIndex++;
                    }
                }
                instToIdx.Add(inst, BuildInstTicks(dayBoundry, barCache, idx, startForwardIndex, timesBackDict, timesForwardDict, indexClosestToDate));
            }
            int count = timesBackDict.Count < BarsBack ? timesBackDict.Count : BarsBack;
            List<DateTime> sortedDates = new List<DateTime>(timesBackDict.Keys);
            for (int i = timesBackDict.Count - count; i < timesBackDict.Count; i++) {
                timeArray.Add(sortedDates[i]);
            }
            if (timeArray.Count > 0)
                PruneTTIsBefore(timeArray[0]);

            // The oldest forward times follow the back times, so timeArray stays ascending.
            count = timesForwardDict.Count < BarsForward ? timesForwardDict.Count : BarsForward;
            sortedDates = new List<DateTime>(timesForwardDict.Keys);
            for (int i = 0; i < count; i++) {
                timeArray.Add(sortedDates[i]);
            }
            if (timeArray.Count > 0)
                PruneTTIsAfter(timeArray[timeArray.Count - 1]);
        }

		/// <summary>
		/// Inserts or updates a new tick
		/// Assumption is that timeArray will be 1-for-1 with the bars in the cache
		/// Also, the time is known to be increasing(timeN-1 <= timeN)
		/// </summary>
		/// <param name="updateTime"></param>
		protected override int ProcessNewTick(DateTime updateTime) {
			// The first tick of an empty array becomes bar 0.
			if (timeArray.Count == 0) {
				timeArray.Add(updateTime);
				return 0;
			}
            // If the time falls between existing bars, see if it falls on some date between the two ends
            int nextIndex = timeArray.BinarySearch(updateTime);
            // A time that is already present maps to its existing bar.
            if (nextIndex >= 0) {
                return nextIndex;
            }
            // Make sure the current time is after the timeArray (only way it can be here), else need to do
            //	back fill
            if (updateTime < timeArray[0]) {
                // Times earlier than the window cannot be placed and return int.MinValue.
                return int.MinValue;
            }
            nextIndex = ~nextIndex;
            // If time falls after any existing bar, simply add, doesn't matter if it's betweenbars or at the end
            if (nextIndex == timeArray.Count) {
                // If we're the end, make sure we have room to extend forward if needed, else bail
                int candFwd = 0x7fffffff;
                // A live window can grow without limit. A historical one can add only the bars
                // still free after the reference bar. For example, with BarsForward 5, a count of
                // 20 and RefBarIndex 16, candFwd is 5 - (20 - 17) = 2.
                if (RefBarTime != DateTime.MaxValue) {
                    candFwd = BarsForward - (timeArray.Count - ((RefBarIndex) + 1));
                    if (candFwd <= 0) {
                        return int.MinValue;
                    }
                }

                // Determie the first potential tick to insert.  If this is a new bar, it is the first tick,
                //		else it's the next second.
                DateTime firstCandTime = timeArray[timeArray.Count - 1];
                // In the same minute as the last bar, new times start one tick count after it; in
                // a new minute they start at 0.
                long firstCandTick = 0;
                if (firstCandTime.TruncateToMinute() == updateTime.TruncateToMinute()) {
                    firstCandTick = firstCandTime.TicksSinceMinute() + 1;
                }
                long lastCandTick = updateTime.TicksSinceMinute();

                // Forward back as many ticks as needed to match the update tick
                for (int i = 0; firstCandTick <= lastCandTick && i < candFwd; firstCandTick++, i++) {
                    // Adds one time per tick count up to the update's own tick count. For example,
                    // if the last bar has tick count 3 and the update has 6 in the same minute,
                    // the counts 4, 5 and 6 are added, and the last of them is returned.
                    timeArray.Add(updateTime.SetTickCount(firstCandTick));
                }
                return timeArray.Count - 1;
            } else {
                // Insert in the middle somewhere
                timeArray.Insert(nextIndex, updateTime);
                // A time that falls between existing bars is inserted at its sorted position.
                return nextIndex;
            }
        }

        /// <summary>
        /// Sums the bar's first-tick volume and the volumes of its later ticks up to SecondIdx, and
        /// subtracts that from the target. For example, with a target of 100 and volumes of 50, 20
        /// and 10, the result is 20. A target of 1 always gives 0.
        /// </summary>
        internal long TargetVolumeRemaining(BaseInst inst, TimeTicksIndx tti, IBarCache cache) {
            if (TargetBarVolume == 1)
                return 0;
            long volTotal = tti.FirstTickVol;
            for (int i = (tti.FirstIdx+1); i <= tti.SecondIdx; i++) {
                volTotal += GetTickVolume((TimeAndSalesTick)cache[i]);
            }
            return TargetBarVolume - volTotal;
        }

        /// <summary>
        /// Returns null for an instrument that has no entry.
        /// </summary>
        internal List<TimeTicksIndx> TimeTicksArray(BaseInst inst) {
            List<TimeTicksIndx> ret;
            if (!instToIdx.TryGetValue(inst, out ret))
                return null;
            return ret;
        }

        /// <summary>
        /// Returns null when the instrument has no list or an empty list.
        /// </summary>
        internal TimeTicksIndx LastTimeTicksIndx(BaseInst inst) {
            List<TimeTicksIndx> ret;
            if (instToIdx.TryGetValue(inst, out ret) && ret.Count > 0)
                return ret[ret.Count - 1];
            return null;
        }

        /// <summary>
        /// Creates the instrument's list on first use and appends tti.
        /// </summary>
        internal void AddTimeTicksIndx(BaseInst inst, TimeTicksIndx tti) {
            List<TimeTicksIndx> ret;
            if (!instToIdx.TryGetValue(inst, out ret))
                instToIdx.Add(inst, ret = new List<TimeTicksIndx>());
            ret.Add(tti);
        }

        /// <summary>
        /// Removes x many timeindex pairs from the timeindex pair
        /// set, that signify the region of a day that is not loaded
        /// </summary>
        /// <param name="time">the threshold time</param>
        private void PruneTTIsBefore(DateTime time) {
            // Removes entries from the front of each list until it reaches one at or after time.
            foreach (KeyValuePair<BaseInst, List<TimeTicksIndx>> valPair in instToIdx) {
                List<TimeTicksIndx> tickPair = valPair.Value;
                if (tickPair == null)
                    continue;
                while (tickPair.Count > 0) {
                    if (tickPair[0].Time >= time)
                        break;
                    tickPair.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Removes extra ticks for an instrument after a time
        /// </summary>
        /// <param name="time">the time threshold</param>
        private void PruneTTIsAfter(DateTime time) {
            // Removes entries from the back of each list until it reaches one at or before time.
            foreach (KeyValuePair<BaseInst, List<TimeTicksIndx>> valPair in instToIdx) {
                List<TimeTicksIndx> tickPair = valPair.Value;
                if (tickPair == null)
                    continue;
                while (tickPair.Count > 0) {
                    if (tickPair[tickPair.Count - 1].Time <= time)
                        break;
                    tickPair.RemoveAt(tickPair.Count - 1);
                }
            }
        }

        /// <summary>
        /// Describes one bar: its time, its first and last cache index, and the volume counted from
        /// its first tick. When one large tick spans several bars, that volume can be only part of
        /// the tick's size. SecondIdx is settable so that the bar can grow as ticks join it.
        /// </summary>
        internal class TimeTicksIndx {
            private DateTime time;
            private int firstIdx;
            private int secondIdx;
            private long firstTickVol;
            internal TimeTicksIndx(DateTime time, int firstIdx, int secondIdx, long firstTickVol) {
                this.time = time;
                this.firstIdx = firstIdx;
                this.secondIdx = secondIdx;
                this.firstTickVol = firstTickVol;
            }

            internal DateTime Time  {
                get { return time; }
            }

            internal int FirstIdx {
                get { return firstIdx; }
            }

            internal int SecondIdx {
                get { return secondIdx; }
                set { secondIdx = value; }
            }

            internal long FirstTickVol {
                get { return firstTickVol; }
            }
        }
    }
}
