using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;
using System;
using System.Collections.Generic;

namespace SelreVel.Core.BaseCache.TimeSeries.BarDateCalc
{
    /// <summary>
    /// Intraday bar calculator: builds one template week of bar times from each instrument's
    /// sessions, then counts and offsets bars by walking that week cyclically.
    /// </summary>
    internal class IntraDayBDC : BaseBDC
    {
        /// <summary>
        /// Sorted by full DateTime, all within the Sunday-to-Sunday week built in CreateTimeArray,
        /// so it is also sorted by day of week and time of day as DOWComparer needs.
        /// </summary>
        private List<DateTime> timeArray;
        private int SundayBars;
        private int SaturdayBars;
        private int WeekdayBars;
        private TimeKeeper timeKeeper;

        internal IntraDayBDC(List<InstrumentData> instruments, DataRules dataRules, BarWidthVal barWidth, TimeKeeper timeKeeper)
            : base(instruments, dataRules, barWidth)
        {
            this.timeKeeper = timeKeeper;
        }

        protected override bool UseSessions
        {
            get 
            {
                return true;
            }
        }

        internal override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            if (!CreateTimeArray())
            {
                return false;
            }

            initializationSuccess = true;
            return true;
        }

        /// <summary>
        /// Returns the first index at or after lastIdx whose VOCV is in an allowed session and
        /// closes after date, or vocvs.Length when none remain, which ends the caller's loop.
        /// </summary>
        private int getNextIndex(SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV[] vocvs, int lastIdx, DateTime date)
        {
            for (; lastIdx < vocvs.Length; lastIdx++)
            {
                SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV vocv = vocvs[lastIdx];
                if (dataRules.ContainsSession(vocv.SessionNumber)
                    && vocv.Close > date)
                {
                    return lastIdx;
                }
            }

            return lastIdx;
        }

        /// <summary>
        /// Steps by the bar width in minutes, but a step that crosses midnight snaps to the next
        /// midnight, so each day's bar grid restarts at 00:00. Example: 23:50 plus 30 minutes gives
        /// 00:00, not 00:20.
        /// </summary>
        private DateTime incrementDate(DateTime oldDate, BarWidthVal barWidthVal)
        {
            DateTime result = oldDate.AddMinutes(barWidthVal.BarWidth);
            // Special case for adding minutes to 12:00am 
            return (result.Date == oldDate.Date ? result : result.Date);
        }

        private bool CreateTimeArray()
        {
            try
            {
                // Gather all VOCVs for all instruments within our bars back/forwards timeframe.
                // Do special handling for incrementing our times across day boundaries so that
                // the timeStamps don't occur any time between when the sessions close and 
                // midnight.
                DateTime now = DateTime.Now;
                // minDate is the most recent Sunday at midnight; the template week runs from it up
                // to the next Sunday.
                DateTime minDate = now.Date;
                if (minDate.DayOfWeek != DayOfWeek.Sunday)
                {
                    minDate = minDate.AddDays((int)minDate.DayOfWeek * -1);
                }

                DateTime maxDate = minDate.AddDays(7);

                List<List<SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV>> allVOCVs = new List<List<SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV>>();
                foreach (InstrumentData instData in instDatas)
                {
                    SelreVel.Core.BaseCache.Instruments.VOCVBuilder vocvBuilder = new SelreVel.Core.BaseCache.Instruments.VOCVBuilder(timeKeeper, instData.OpenCloseTimes, -1, instData.TradingDOWs);
                    List<SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV> instVocvs = vocvBuilder.GetVOCVs(minDate, maxDate);
                    allVOCVs.Add(instVocvs);
                }

                Dictionary<DateTime, int> timeCountdowns = new Dictionary<DateTime, int>();
                int instCount = 0;
                foreach (List<SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV> vocvs in allVOCVs)
                {
                    instCount++;
                    SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV[] vocvArray = vocvs.ToArray();

                    //prime the time pump with the first available VOCV open time
                    int vocvIdx = 0;
                    // Throws when an instrument has no VOCVs in the week; the catch below logs it
                    // and Initialize fails.
                    DateTime curDate = vocvArray[vocvIdx].Open;
                    curDate = curDate.Date;

                    while (vocvIdx < vocvArray.Length)
                    {
                        // run the current time past all close times for this VOCV (this
                        // allows us to not add any time stamps between the close of the
                        // sessions and midnight)
                        // This won't run past the open time
                        DateTime nextDate;
                        // Advances curDate on the bar grid to the last step not after this VOCV's
                        // open, skipping the gap after the previous close. curDate is never moved
                        // past the open.
                        while (true)
                        {
                            nextDate = incrementDate(curDate, barWidth);
                            if (nextDate <= vocvArray[vocvIdx].Open)
                            {
                                curDate = nextDate;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Hard part of the method is done; now we just need to record that this
                        // time is one that exists in our data set.  We use a dicionary, and track
                        // the countdown of remaining instances
                        int countdown;
                        // Counts how many instruments produced each time, so the strict mode below
                        // can keep only times shared by all of them.
                        if (timeCountdowns.TryGetValue(curDate, out countdown))
                        {
                            timeCountdowns[curDate] = countdown + 1;
                        }
                        else
                        {
                            timeCountdowns.Add(curDate, 1);
                        }

                        // Setup for next loop
                        curDate = nextDate;

                        // Jump to the VOCV that contains our new curDate
                        vocvIdx = getNextIndex(vocvArray, vocvIdx, curDate);
                    }
                }

                // We only want time stamps that exist as loop termination for all instruments
                // so remove all elements that were seen less than all the instruments
                if (dataRules.AllTimes)
                {
                    List<DateTime> times = new List<DateTime>(timeCountdowns.Keys);
                    times.Sort();
                    timeArray = times;
                }
                else
                {
                    // Assumes each instrument adds a given time at most once; a time counted twice
                    // for one instrument could reach the required count alone.
                    int requiredCount = instCount;
                    List<DateTime> times = new List<DateTime>();
                    foreach (KeyValuePair<DateTime, int> pair in timeCountdowns)
                    {
                        DateTime time = pair.Key;
                        if (pair.Value == requiredCount)
                        {
                            times.Add(time);
                        }
                    }

                    times.Sort();

                    timeArray = times;
                }

                // The minimum time can occur anywhere between the beginning of the loop
                // and now.  We just need it to occur sometime between minDate and maxDate
                while (timeArray.Count > 0 && timeArray[0] < minDate)
                {
                    timeArray.RemoveAt(0);
                }
                while (timeArray.Count > 0 && timeArray[timeArray.Count - 1] >= maxDate)
                {
                    timeArray.RemoveAt(timeArray.Count - 1);
                }

                // PreCalculate the amount of bars per day-of-week
                SaturdayBars = this.CountBars(minDate.AddDays(-1));
                SundayBars = this.CountBars(minDate);
                WeekdayBars = this.CountBars(minDate.AddDays(1));

                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Counts template times on date's day of week, by comparing day of week and time of day
        /// only. Returns 0 when the day has no times.
        /// </summary>
        private int CountBars(DateTime date)
        {
            DateTime nextDate = date.AddDays(1);
            int startIdx = timeArray.BinarySearch(date, DOWComparer);
            if (startIdx < 0)
            {
                startIdx = ~startIdx;
            }

            if (startIdx >= timeArray.Count)
            {
                return 0;
            }

            while (startIdx < timeArray.Count &&
                (int)(timeArray[startIdx].DayOfWeek) < (int)(date.DayOfWeek))
            {
                startIdx++;
            }

            if (nextDate.DayOfWeek == DayOfWeek.Sunday)
            {
                return timeArray.Count - startIdx;
            }

            int endIdx = timeArray.BinarySearch(nextDate, DOWComparer);
            if (endIdx < 0)
            {
                endIdx = ~endIdx;
            }

            if (endIdx == 0)
            {
                return 0;
            }

            // endIdx may equal timeArray.Count after the search above, and the loop reads that
            // index before moving it back.
            while (endIdx >= 0 &&
                (int)(timeArray[endIdx].DayOfWeek) >= (int)(nextDate.DayOfWeek))
            {
                endIdx--;
            }

            return endIdx - startIdx + 1;
        }

        /// <summary>
        /// Number of template times after idx on the same day of week.
        /// </summary>
        private int BarsLeftInDay(int idx)
        {
            DateTime time = this.timeArray[idx];
            int startIdx = idx + 1;
            while (startIdx < this.timeArray.Count &&
                   time.DayOfWeek == this.timeArray[startIdx].DayOfWeek)
            {
                startIdx++;
            }

            return startIdx - idx - 1;
        }

        /// <summary>
        /// Counts idx itself and each earlier time on the same day, so the result is at least 1.
        /// </summary>
        private int BarsBeforeInDay(int idx)
        {
            int result = 0;
            DateTime time = this.timeArray[idx];
            while (idx >= 0 &&
                time.DayOfWeek == this.timeArray[idx].DayOfWeek)
            {
                idx--;
                result++;
            }
            return result;
        }

        private int DateCount(DateTime date)
        {
            if (IsHoliday(date))
            {
                return 0;
            }

            return BarsPerDay(date.DayOfWeek);
        }

        /// <summary>
        /// Moves sourceTime back 0 to 6 days to the day of week of timeArray[idx], then sets its
        /// hour and minute to that entry's. Example: a Wednesday source and a Monday entry go back
        /// 2 days.
        /// </summary>
        private DateTime AdjustBackToIndex(DateTime sourceTime, int idx)
        {
            DateTime newTime = this.timeArray[idx];
            int sourceDOW = (int)sourceTime.DayOfWeek;
            int newDOW = (int)newTime.DayOfWeek;
            int difference = -1 * ((sourceDOW - newDOW + 7) % 7);
            sourceTime = sourceTime.AddDays(difference);
            // Newtime is always less than a day, and normalize on the date component, so we can just 
            // compare the time portion
            sourceTime = sourceTime.AddMinutes(newTime.Minute + newTime.Hour * 60 - sourceTime.Minute - sourceTime.Hour * 60);
            return sourceTime;
        }

        /// <summary>
        /// Maps time to the template entry at or before it, wrapping to the last entry of the week
        /// when it is earlier than the first, and rewrites time to the matching real date. Holiday
        /// dates are stepped back over, bar by bar.
        /// </summary>
        private int FindIndex(ref DateTime time)
        {
            int timeIndex = this.timeArray.BinarySearch(time, DOWComparer);
            if (timeIndex < 0)
            {
                timeIndex = ~timeIndex - 1;
            }

            if (timeIndex < 0)
            {
                timeIndex = this.timeArray.Count - 1;
            }
            else if (timeIndex >= this.timeArray.Count)
            {
                timeIndex = this.timeArray.Count - 1;
            }

            // Move our date back to the nearest prior match with our found time of day
            time = AdjustBackToIndex(time, timeIndex);

            // We need to go back until we find a time that is not a holiday.
            while (IsHoliday(time))
            {
                timeIndex--;
                if (timeIndex < 0)
                {
                    timeIndex = this.timeArray.Count - 1;
                }

                time = AdjustBackToIndex(time, timeIndex);
            }

            return timeIndex;
        }

        /// <summary>
        /// Returns a signed count, negative when startDate is after endDate, and int.MinValue on
        /// failure or for MinValue or MaxValue inputs.
        /// </summary>
        public override int BarCount(DateTime startDate, DateTime endDate)
        {
            try
            {
                if (!initializationSuccess)
                {
                    return int.MinValue;
                }

                // Check bounds
                if (startDate == DateTime.MaxValue ||
                    startDate == DateTime.MinValue ||
                    endDate == DateTime.MaxValue ||
                    endDate == DateTime.MinValue)
                {
                    return int.MinValue;
                }

                // Make sure that startDate < endDate
                int mult = 1;
                if (startDate > endDate)
                {
                    mult = -1;
                    DateTime temp = endDate;
                    endDate = startDate;
                    startDate = temp;
                }

                // This routine is sort of a tricky one.  The naive approach would
                // be to do a DateTime.Subtract, since both dates will land on one of
                // our TimeArray entries.  But that won't account for times that lie 
                // in between the beginning of the weeks, so instead the function needs
                // to calculate the remainder of the week plus the count of the remainder
                // of the week\'s start date.  If the dates are within the same week, then
                // we do the simple subtraction.  Otherwise:
                // CountBars(startDate.Time.PM->EndOfWeek) + CountBarsInBetweenWeeks + CountBars(BeginningOfWeek->endDate.Time.AM)
                int startIdx = this.FindIndex(ref startDate);
                int endIdx = this.FindIndex(ref endDate);

                // Within one week and with no wrap past Saturday, the count is the difference
                // of template indexes less the bars of holidays between. Otherwise: the rest of the start day, plus whole days
                // between, plus the end day up to and including the end bar.
                if ((endDate.Ticks - startDate.Ticks) < 7 * TimeSpan.TicksPerDay
                    && ((int)endDate.DayOfWeek >= (int)startDate.DayOfWeek))
                {
                    int count = endIdx - startIdx;
                    for (DateTime d = startDate.Date.AddDays(1); d < endDate.Date; d = d.AddDays(1))
                    {
                        if (IsHoliday(d))
                        {
                            count -= this.BarsPerDay(d.DayOfWeek);
                        }
                    }

                    return count * mult;
                }

                int sum = this.BarsLeftInDay(startIdx) + this.BarsBeforeInDay(endIdx);
                for (DateTime d = startDate.Date.AddDays(1), last = endDate.Date;
                    d < last;
                    d = d.AddDays(1))
                {
                    // Holidays add no bars; other days use the precalculated day-of-week counts.
                    sum += this.DateCount(d);
                }

                return sum * mult;
            }
            catch (Exception e)
            {
                log.Error(e);
                return int.MinValue;
            }
        }

        /// <summary>
        /// Rounds refTime back to a real bar first, so offset 0 still lands on a bar time. Returns
        /// DateTime.MinValue on failure.
        /// </summary>
        public override DateTime BarOffset(DateTime refTime, int offset)
        {
            try
            {
                if (!initializationSuccess)
                {
                    return DateTime.MinValue;
                }

                // Check bounds
                if (refTime == DateTime.MaxValue ||
                    refTime == DateTime.MinValue)
                {
                    return DateTime.MinValue;
                }

                // This method is tricky due to the fact that we are
                // doing date arithmetic.  For the case where offset == 0
                // we still need to round the desired date back to an
                // actual point where data is available.
                int mult = 1;
                if (offset < 0)
                {
                    mult = -1;
                    offset *= -1;
                }

                int startIdx = this.FindIndex(ref refTime);
                DateTime curDate = this.timeArray[startIdx];
                long delta = 0;
                while (offset > 0)
                {
                    startIdx += mult;
                    if (startIdx < 0)
                    {
                        startIdx = this.timeArray.Count - 1;
                    }
                    else if (startIdx >= this.timeArray.Count)
                    {
                        startIdx = 0;
                    }

                    DateTime newDate = this.timeArray[startIdx];
                    if (mult == -1)
                    {
                        // Gap between neighbouring template entries taken modulo a week, so
                        // wrapping from Sunday's first bar back to Saturday's last still gives a
                        // positive step. Example: Sunday 00:00 to Saturday 23:00 is 1 hour.
                        delta -= ((curDate.Ticks - newDate.Ticks + 7 * TimeSpan.TicksPerDay) % (TimeSpan.TicksPerDay * 7));
                    }
                    else
                    {
                        delta += ((newDate.Ticks - curDate.Ticks + 7 * TimeSpan.TicksPerDay) % (TimeSpan.TicksPerDay * 7));
                    }

                    curDate = newDate;

                    // Steps landing on a holiday move the date but do not use up the offset.
                    if (!IsHoliday(refTime.AddTicks(delta)))
                    {
                        offset--;
                    }
                }

                refTime = refTime.AddTicks(delta);
                return refTime;
            }
            catch (Exception e)
            {
                log.Error(e);
                return DateTime.MinValue;
            }
        }

        public override int BarsPerDay(DayOfWeek dow)
        {
            try
            {
                if (!initializationSuccess)
                {
                    return int.MinValue;
                }

                if (dow == DayOfWeek.Sunday)
                {
                    return SundayBars;
                }

                if (dow == DayOfWeek.Saturday)
                {
                    return SaturdayBars;
                }

                return WeekdayBars;
            }
            catch (Exception e)
            {
                log.Error(e);
                return Int32.MinValue;
            }
        }

        private static DayOfWeekComparer DOWComparer = new DayOfWeekComparer();
        /// <summary>
        /// Orders DateTimes by day of week, then by minutes into the day, ignoring the date, so
        /// BinarySearch works on the template week.
        /// </summary>
        internal class DayOfWeekComparer : IComparer<DateTime>
        {
            int IComparer<DateTime>.Compare(DateTime date1, DateTime date2)
            {
                try
                {
                    if (date1.DayOfWeek < date2.DayOfWeek)
                    {
                        return -1;
                    }
                    else if (date1.DayOfWeek > date2.DayOfWeek)
                    {
                        return 1;
                    }
                    else
                    {
                        int time1 = date1.TimeOfDay.Hours * 60 + date1.TimeOfDay.Minutes;
                        int time2 = date2.TimeOfDay.Hours * 60 + date2.TimeOfDay.Minutes;

                        return time1 - time2;
                    }
                }
                catch (Exception e)
                {
                    log.Warn("DayOfWeekComparer date1:" + date1.ToString() + ", date2:" + date2.ToString(), e);
                    return -1;
                }
            }
        }
    }
}
