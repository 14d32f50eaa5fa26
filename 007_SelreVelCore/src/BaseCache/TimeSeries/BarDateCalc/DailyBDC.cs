/*
 * Maps dates to bar positions for bars of a day or longer: daily, weekly, monthly, quarterly and
 * yearly. Every date is first snapped by RoundDate to the start of the bar that holds it. BarCount
 * then steps from the snapped start to the snapped end, and BarOffset steps a given number of bars
 * from the snapped reference. Weekends, and holidays checked through the base class, decide where
 * daily bars may land. Until Initialize succeeds, and on bad input or exceptions, the methods
 * return Int32.MinValue or DateTime.MinValue instead of throwing.
 */
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;
using System;
using System.Collections.Generic;

namespace SelreVel.Core.BaseCache.TimeSeries.BarDateCalc
{
    internal class DailyBDC : BaseBDC
    {
        internal DailyBDC(List<InstrumentData> instruments, DataRules dataRules, BarWidthVal barWidth) : base(instruments, dataRules, barWidth) { }
        /// <summary>
        /// Returning false makes the base pruning and IsCompatible treat two instruments as
        /// identical whenever their HolidayID values match, without comparing open/close times.
        /// </summary>
        protected override bool UseSessions
        {
            get { return false; }// dailies do not consider sessions since sessions are only useful for duration bars,
            // and daily bars suck the extra datapoints in session outside the core-sessions into the "calendar day" bar
        }
        internal override bool Initialize()
        {
            if (!base.Initialize()) return false;// this checks the usual stuff and also removes superfluous contracts
            // This flag gates BarCount, BarOffset and BarsPerDay; it stays false when
            // base.Initialize finds a null rules, width or instrument list.
            this.initializationSuccess = true;
            return true;
        }
        private DateTime RoundDate(DateTime date)
        {
            // The time of day is dropped first, so every moment inside one bar maps to the same
            // key.
            date = date.Date;
            switch (barWidth.WidthType)
            {
                case BarWidthVal.BarWidthType.DAILY:
                    // Walks back one day at a time until the date is a weekday, is not a holiday
                    // (checked only for single-day bars), and has a weekday count since 1900 from
                    // getWeekDaysSince1900NoTZ that divides evenly by BarWidth.
                    while (IsWeekend(date) || (barWidth.BarWidth == 1 && IsHoliday(date)) || date.getWeekDaysSince1900NoTZ() % barWidth.BarWidth != 0)
                    {
                        date = date.AddDays(-1);
                    }
                    break;
                case BarWidthVal.BarWidthType.WEEKLY:
                    // Subtracting DayOfWeek minus one lands on Monday: Thursday (4) goes back 3
                    // days and Saturday (6) goes back 5, while Sunday (0) moves forward 1 to the
                    // following Monday.
                    date = date.AddDays(-1 * ((int)date.DayOfWeek - 1)).Date;// move to the first week day
                    break;
                case BarWidthVal.BarWidthType.MONTHLY:
                    date = new DateTime(date.Year, date.Month, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    break;
                case BarWidthVal.BarWidthType.QUARTERLY:
                    // Month 5 gives (4/3)*3+1 = 4, so May rounds to April 1; the quarters start in
                    // months 1, 4, 7 and 10.
                    date = new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    break;
                case BarWidthVal.BarWidthType.YEARLY:
                    date = new DateTime(date.Year, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                    break;
                default:
                    log.Error("Unexpected BarWidthType: " + barWidth.WidthType);
                    // BarOffset hands this value straight back, while BarCount falls through its
                    // own default and returns 0.
                    return DateTime.MinValue;
            }
            return date;
        }
        public override int BarCount(DateTime startDate, DateTime endDate)
        {
            try
            {
                if (!this.initializationSuccess) return Int32.MinValue;
                // MinValue and MaxValue are treated as unset dates and produce the Int32.MinValue
                // sentinel.
                if (startDate == DateTime.MaxValue || startDate == DateTime.MinValue ||
                    endDate == DateTime.MaxValue || endDate == DateTime.MinValue) return Int32.MinValue;

                int sign = 1;
                // A reversed range is counted forward and then negated, so swapping the arguments
                // only flips the sign.
                if (startDate > endDate)
                {
                    sign = -1;
                    DateTime tmp = startDate;
                    startDate = endDate;
                    endDate = tmp;
                }

                startDate = RoundDate(startDate);
                endDate = RoundDate(endDate);
                int count = 0;
                switch (barWidth.WidthType)
                {
                    case BarWidthVal.BarWidthType.DAILY:
                        // Each step covers BarWidth weekdays in calendar days. It adds two days
                        // per full five weekdays, plus two more when it lands on Saturday or on a
                        // day number below BarWidth % 5, which means the remainder crossed a
                        // weekend. With width 3 from Thursday, +3 reaches Sunday (0 < 3) and +2
                        // gives Tuesday. Holidays are not skipped here.
                        int repeatWeekendDays = barWidth.BarWidth / 5;
                        int weekendStart = barWidth.BarWidth % 5;
                        // The loop stops once startDate reaches or passes endDate, so a partial
                        // last step still counts as one bar.
                        while (startDate < endDate)
                        {
                            startDate = startDate.AddDays(barWidth.BarWidth + repeatWeekendDays * 2);
                            if ((int)startDate.DayOfWeek < weekendStart || startDate.DayOfWeek == DayOfWeek.Saturday) startDate = startDate.AddDays(2);
                            count++;
                        }
                        break;
                    case BarWidthVal.BarWidthType.WEEKLY:
                        while (startDate < endDate)
                        {
                            startDate = startDate.AddDays(barWidth.BarWidth * 7);
                            count++;
                        }
                        break;
                    case BarWidthVal.BarWidthType.MONTHLY:
                        while (startDate < endDate)
                        {
                            startDate = startDate.AddMonths(barWidth.BarWidth);
                            count++;
                        }
                        break;
                    case BarWidthVal.BarWidthType.QUARTERLY:
                        while (startDate < endDate)
                        {
                            startDate = startDate.AddMonths(barWidth.BarWidth * 3);
                            count++;
                        }
                        break;
                    case BarWidthVal.BarWidthType.YEARLY:
                        while (startDate < endDate)
                        {
                            startDate = startDate.AddYears(barWidth.BarWidth);
                            count++;
                        }
                        break;
                    default:
                        break;
                }
                return count * sign;
            }
            catch (Exception e)
            {
                log.Error(e);
                return Int32.MinValue;
            }
        }
        public override DateTime BarOffset(DateTime refTime, int offset)
        {
            try
            {
                if (!this.initializationSuccess) return DateTime.MinValue;
                if (refTime == DateTime.MaxValue || refTime == DateTime.MinValue) return DateTime.MinValue;
                refTime = RoundDate(refTime);
                switch (barWidth.WidthType)
                {
                    case BarWidthVal.BarWidthType.DAILY:
                        int sign = 1;
                        // Steps run in the direction of the offset's sign; an offset of 0 returns
                        // the rounded refTime unchanged.
                        if (offset < 0)
                        {
                            sign = -1;
                            offset = offset * -1;
                        }
                        while (offset > 0)
                        {
                            // Each step moves BarWidth calendar days and then keeps moving one day
                            // the same way past weekends and holidays. With width 1, Friday
                            // forward goes to Saturday, skips to Monday, and counts as one bar.
                            refTime = refTime.AddDays(sign * barWidth.BarWidth);
                            offset--;
                            while (IsWeekendOrHoliday(refTime)) refTime = refTime.AddDays(sign);
                        }
                        break;
                    case BarWidthVal.BarWidthType.WEEKLY:
                        // Non-daily widths scale linearly because RoundDate already placed refTime
                        // on a bar start.
                        refTime = refTime.AddDays(barWidth.BarWidth * 7 * offset);
                        break;
                    case BarWidthVal.BarWidthType.MONTHLY:
                        refTime = refTime.AddMonths(barWidth.BarWidth * offset);
                        break;
                    case BarWidthVal.BarWidthType.QUARTERLY:
                        refTime = refTime.AddMonths(barWidth.BarWidth * 3 * offset);
                        break;
                    case BarWidthVal.BarWidthType.YEARLY:
                        refTime = refTime.AddYears(barWidth.BarWidth * offset);
                        break;
                }
                return refTime;
            }
            catch (Exception e)
            {
                // Exceptions, such as AddMonths leaving the DateTime range, end as
                // DateTime.MinValue.
                log.Error(e);
                return DateTime.MinValue;
            }
        }
        public override int BarsPerDay(DayOfWeek dow)
        {
            // 0 or MinValue;
            try
            {
                if (!this.initializationSuccess) return Int32.MinValue;
                // Only single-day bars have a fixed count per day: one on weekdays and zero on
                // weekends, with holidays ignored. Every other width gives Int32.MinValue.
                if (this.barWidth.WidthType == BarWidthVal.BarWidthType.DAILY && this.barWidth.BarWidth == 1)
                {
                    if (dow == DayOfWeek.Saturday || dow == DayOfWeek.Sunday) return 0;
                    return 1;
                }
                return Int32.MinValue;

            }
            catch (Exception e)
            {
                log.Error(e);
                return Int32.MinValue;
            }
        }
    }
}
