/*
 * Builds and serves the sorted list of bar start times for daily, weekly, monthly, quarterly and
 * yearly bars, using the trading days in dowMap and the holiday calendars. The list is laid out
 * around one anchor date: the timeKeeper's current UTC time or RefBarTime. RoundDate snaps any
 * date to its bar start, and AdjustDate steps whole bars from one start to the next.
 * ProcessNewTick maps a tick to an existing index with a binary search and never adds entries.
 * CurBarTime sits behind a reader/writer lock and only moves forward.
 */
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.BaseCache.Instruments;
using System;
using System.Threading;

namespace SelreVel.Core.BaseCache.TimeSeries.TimeManagers
{
    internal class DailyTimeMgr : TimeManager
    {
        /// <summary>
        /// Normal members
        /// </summary>
        int[] holidayID;
        DataRules dataRules;
        DayOfWeekMap dowMap;
        int numTradingDayPerWeek;
        /// <summary>
        /// Extra bars added past BarsForward. They apply only while RefBarTime is
        /// DateTime.MaxValue; otherwise ForwardPadding is 0.
        /// </summary>
        const int FORWARD_PAD = 5;
        int ForwardPadding
        {
            get
            {
                return ((RefBarTime == DateTime.MaxValue) ?
                                FORWARD_PAD : 0);
            }
        }

        /// <summary>
        /// Multi-treaded Control Variables
        /// </summary>
        ReaderWriterLockSlim _curBarTimeLock;

        internal DailyTimeMgr(BarWindowState barWindowState, 
                                BarWidthVal barWidthVal, 
                                TimeKeeper timeKeeper,
                                int[] holidayID, 
                                DataRules dataRules,
                                DayOfWeekMap dowMap)
            : base(barWindowState, barWidthVal, timeKeeper)
        {
            this.holidayID = holidayID;
            this.dataRules = dataRules;
            this.dowMap = dowMap;

            numTradingDayPerWeek = 0;
            // Checks seven flag bits (1, 2, 4 … 64); the loop stops when the shift reaches 128.
            // For example, a map with five bits set gives 5 trading days per week, which
            // AdjustDate uses as the length of a trading week.
            for (int bit = 0x1; bit != 128; bit <<= 1)
            {
                if (((int)dowMap & bit) == bit)
                {
                    numTradingDayPerWeek++;
                }
            }

            // Initialize the multi-threaded synchronization variables
            _curBarTimeLock = new System.Threading.ReaderWriterLockSlim();
        }

        internal override DateTime CurBarTime
        {
            get
            {
                _curBarTimeLock.EnterReadLock();
                DateTime r = base.CurBarTime;
                _curBarTimeLock.ExitReadLock();

                return r;
            }
            set
            {
                // The upgradeable read lets the compare and the write happen without another
                // writer slipping in between. A value that is not later than the current one is
                // ignored, so CurBarTime never moves backward.
                _curBarTimeLock.EnterUpgradeableReadLock();
                if (value > base.CurBarTime)
                {
                    _curBarTimeLock.EnterWriteLock();
                    base.CurBarTime = value;
                    _curBarTimeLock.ExitWriteLock();
                }
                _curBarTimeLock.ExitUpgradeableReadLock();
            }
        }

        public void PresetCurBarTime(DateTime dateTime)
        {
            // Rounds back to the bar that contains dateTime; the setter still drops it if it is
            // not later than the current bar time.
            CurBarTime = RoundDate(dateTime, true);
        }

        protected override int ProcessNewTick(DateTime updateTime)
        {
            // Snaps the tick to its bar start first, so an exact binary-search hit is the only
            // success. This relies on timeArray being in ascending order, as buildTimesAround
            // builds it.
            updateTime = RoundDate(updateTime, true);
            int index = timeArray.BinarySearch(updateTime);
            if (index >= 0)
            {
                // Found it
                return index;
            }

            // The only way this update is acceptable is if 
            // count is same barswindow is fully built and 
            // this is a future update.
            if (~index >= timeArray.Count && RefBarTime == DateTime.MaxValue)
            {
                log.Warn("Update outside of range");
            }

            // Do not insert it, bar update must have taken
            // place earlier.
            return Int32.MinValue;
        }

        private DateTime AdjustDate(DateTime date, int amount)
        {
            try
            {
                switch (barWidthVal.WidthType)
                {
                    case BarWidthVal.BarWidthType.DAILY:
                        {
                            int mult = 1;
                            if (amount < 0)
                            {
                                mult = -1;
                                amount *= -1;
                            }

                            // A full trading week moves 7 calendar days; the remainder moves one
                            // calendar day per trading day. Example with 5 trading days, stepping
                            // back 3 from Tuesday: weeksBack 0, daysBack 3, which lands on
                            // Saturday.
                            int weeksBack = amount / numTradingDayPerWeek;
                            int daysBack = amount % numTradingDayPerWeek;
                            DayOfWeek startingDow = date.DayOfWeek;
                            date = date.AddDays((daysBack + weeksBack * 7) * mult);
                            // Landing on a later weekday while going back (or an earlier one while
                            // going forward) means the step crossed the Saturday/Sunday boundary.
                            // The non-trading days are then skipped too: Saturday minus 2 gives
                            // Thursday.
                            if ((mult > 0 && date.DayOfWeek < startingDow) ||
                                (mult < 0 && date.DayOfWeek > startingDow))
                            {
                                date = date.AddDays((7 - numTradingDayPerWeek) * mult);
                            }

                            // Get valid day
                            while (!date.IsTradingDOW(dowMap))
                            {
                                date = date.AddDays(mult);
                            }
                           
                            return date;
                        }
                    case BarWidthVal.BarWidthType.WEEKLY:
                        // For these widths RoundDate ignores its isBack flag, so the shifted date
                        // always snaps to the start of its week, month, quarter or year.
                        return RoundDate(date.AddDays(amount * 7), (amount < 0));
                    case BarWidthVal.BarWidthType.MONTHLY:
                        return RoundDate(date.AddMonths(amount), (amount < 0));
                    case BarWidthVal.BarWidthType.QUARTERLY:
                        return RoundDate(date.AddMonths(amount * 3), (amount < 0));
                    case BarWidthVal.BarWidthType.YEARLY:
                        return RoundDate(date.AddYears(amount), (amount < 0));
                    default:
                        log.Error("Unexpected BarWidthType: " + barWidthVal.WidthType.ToString());
                        break;
                }
            }
            catch (Exception e)
            {
                log.Error("Error in AdjustDate: " + e.Message);
            }

            // Reached for an unknown width or after any exception; for DAILY this includes the
            // division when no trading-day bits are set.
            return DateTime.MinValue;

        }

        private Boolean IsHoliday(DateTime date)
        {
            if (holidayID == null)
            {
                return false;
            }

            // Under AllTimes a date is a holiday only if every calendar in holidayID marks it.
            // Otherwise one calendar marking it is enough.
            if (dataRules.AllTimes)
            {
                // We only want to declare true if they ALL are holidays.
                // FALSE otherwise
                foreach (int id in holidayID)
                {
                    if (!HolidayCollection.Instance.isHoliday(id, date))
                    {
                        return false;
                    }
                }

                return true;
            }

            foreach (int id in holidayID)
            {
                if (HolidayCollection.Instance.isHoliday(id, date))
                {
                    return true;
                }
            }

            return false;
        }

        internal DateTime RoundDate(DateTime date, bool isBack)
        {
            // Drops the time of day, so every result falls at midnight.
            date = date.Date;

            switch (barWidthVal.WidthType)
            {
                case BarWidthVal.BarWidthType.DAILY:
                    {
                        int dir = 1;
                        if (isBack)
                        {
                            dir = -1;
                        }

                        // Walks in direction dir until the date is a trading day, is not a holiday
                        // (checked only for single-day bars) and has a weekday count divisible by
                        // BarWidth. With BarWidth 2, only every other count value is accepted.
                        while (!date.IsTradingDOW(dowMap) ||
                                (this.barWidthVal.BarWidth == 1 && IsHoliday(date)) ||
                                (date.getWeekDaysSince1900NoTZ() % barWidthVal.BarWidth != 0))
                        {
                            date = date.AddDays(dir);
                        }

                        return date;
                    }
                case BarWidthVal.BarWidthType.WEEKLY:
                    {
                        // Moves to the Monday of a week that starts on Sunday. Wednesday (3) goes
                        // back 2 days, and Sunday (0) goes forward 1 day to the next Monday.
                        date = date.AddDays(-1 * ((int)date.DayOfWeek) + 1).Date;
                       return date;
                    }
                case BarWidthVal.BarWidthType.MONTHLY:
                    {
                        return new DateTime(date.Year, date.Month, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    }
                case BarWidthVal.BarWidthType.QUARTERLY:
                    {
                        // Gives the first month of the quarter: August (8) gives (7 / 3) * 3 + 1 =
                        // 7, so July 1.
                        return new DateTime(date.Year, ((date.Month - 1) / 3) * 3 + 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    }
                case BarWidthVal.BarWidthType.YEARLY:
                    {
                        return new DateTime(date.Year, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    }
                default:
                    log.Error("Unexpected BarWidthType: " + barWidthVal.WidthType.ToString());
                    break;
            }

            return DateTime.MinValue;

        }

        private void buildTimesAround(DateTime refDate)
        {
            int i = 1;
            // The anchor counts as one of the BarsBack entries. Earlier entries are inserted at
            // the front, so the list stays in ascending order.
            refDate = RoundDate(refDate, true);
            DateTime prevTime = refDate;
            timeArray.Add(refDate);
            while (i < BarsBack)
            {
                prevTime = AdjustDate(prevTime, -1 * barWidthVal.BarWidth);
                timeArray.Insert(0, prevTime);
                i++;
            }

            int end = BarsForward + ForwardPadding;
            i = 0;
            prevTime = refDate;
            // Runs end + 1 times. Example: BarsBack 3, BarsForward 2, padding 0 gives 2 earlier
            // entries, the anchor and 3 later ones, 6 in all.
            while (i <= end)
            {
                prevTime = AdjustDate(prevTime, barWidthVal.BarWidth);
                timeArray.Add(prevTime);
                i++;
            }
        }

        protected override void InitializeCurrentTicks()
        {
            buildTimesAround(timeKeeper.UtcNow);
        }

        protected override void InitializeHistoricalTicks()
        {
            buildTimesAround(RefBarTime);
        }
    }
}
