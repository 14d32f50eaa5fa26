/*
 * Base bar identified only by its timestamp: Equals, GetHashCode and CompareTo all look at Time
 * alone, so two bars with the same time are equal whatever a subclass adds. SameBarTime decides
 * whether two timestamps fall into one bar for a given width and width type. It reduces each
 * timestamp to a bucket number within its day or year and compares the two numbers.
 * AddAdjustmentFactory returns the bar itself here and is virtual, so subclasses may override it.
 */
using System;
using SelreVel.Core.API.TimeServices;
using SelreVel.Logging;
using System.Reflection;
using SelreVel.Core.API.TSC;

namespace SelreVel.Core.API.BarCaches {
    public class BaseBar : IComparable {

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Date and time, then a literal '#' and seven fractional-second digits, so times that
        /// differ only by ticks print differently.
        /// </summary>
        internal const String TICK_COUNT_FORMAT = "MM/dd/yyyy HH:mm:ss #fffffff";

        public static bool SameBarTime(DateTime dt1, DateTime dt2, BarWidthVal barWidthVal) {
            // A width of 0 marks a tick bar, so no two ticks ever share a bar, whatever the width
            // type.
            if (barWidthVal.BarWidth == 0)
                return false;	// no bar time for a tick bar

            switch (barWidthVal.WidthType) {
                case BarWidthVal.BarWidthType.MINUTE: {
                        // For widths up to AspenDate.MINS_PER_MINUTE, two times match only when
                        // they fall in the same minute counted since 1900, so the width itself is
                        // not used in this branch.
                        if (barWidthVal.BarWidth <= AspenDate.MINS_PER_MINUTE) {
                            return (AspenDate.getMinsSince1900(dt1) == AspenDate.getMinsSince1900(dt2));
                        }
                        if (dt1.Year != dt2.Year || dt1.DayOfYear != dt2.DayOfYear)
                            return false;
                        // Wider minute bars divide minutes since midnight by the width. With width
                        // 15, 10:07 gives 607/15 = 40 and 10:14 gives 614/15 = 40, so they share a
                        // bar; 10:15 gives 615/15 = 41. Buckets restart at midnight.
                        int mins1 = dt1.Hour * 60 + dt1.Minute;
                        int mins2 = dt2.Hour * 60 + dt2.Minute;
                        return ((mins1 / barWidthVal.BarWidth) == (mins2 / barWidthVal.BarWidth));
                    }
                case BarWidthVal.BarWidthType.DAILY: {
                        if (dt1.Year != dt2.Year)
                            return false;
                        // Zero-based day of year divided by the width. With width 5, Jan 1 to Jan
                        // 5 (days 0 to 4) give bucket 0 and Jan 6 gives bucket 1. Buckets restart
                        // each year.
                        return (((dt1.DayOfYear - 1) / barWidthVal.BarWidth) == ((dt2.DayOfYear - 1) / barWidthVal.BarWidth));
                    }
                case BarWidthVal.BarWidthType.WEEKLY: {
                        if (dt1.Year != dt2.Year)
                            return false;
                        // The day of year is offset by the weekday of Jan 1 (Sunday = 0) before
                        // dividing, so Jan 1 sits at its weekday's position in the first bucket.
                        // The width is not used, and a week that spans the new year splits in two
                        // because the years differ.
                        DateTime dt = new DateTime(dt1.Year, 1, 1);
                        int znk = (int)dt.DayOfWeek;
                        return (((dt1.DayOfYear - 1 + znk) / AspenDate.DAYS_PER_WEEK) == ((dt2.DayOfYear - 1 + znk) / AspenDate.DAYS_PER_WEEK));
                    }
                case BarWidthVal.BarWidthType.MONTHLY: {
                        return (dt1.Year == dt2.Year && dt1.Month == dt2.Month);
                    }
                case BarWidthVal.BarWidthType.QUARTERLY: {
                        // Zero-based month divided by AspenDate.MONTHS_PER_QUARTER; the width is
                        // ignored for monthly, quarterly and yearly bars alike.
                        return (dt1.Year == dt2.Year && (dt1.Month - 1) / AspenDate.MONTHS_PER_QUARTER == (dt2.Month - 1) / AspenDate.MONTHS_PER_QUARTER);
                    }
                case BarWidthVal.BarWidthType.YEARLY: {
                      return (dt1.Year == dt2.Year);
                    }
			    default:
                    // Any other width type logs an error and reports the times as not sharing a
                    // bar.
                    log.Error("TODO Bar width type not implemented");
				    return false;
            }
        }

        public BaseBar(DateTime time) {
            this.time = time;
        }

        public DateTime Time {
            get { return time; }
        }

        internal void SetTime(DateTime time) {
            this.time = time;
        }

        /// <summary>
        /// The base bar ignores the adjustment and returns the same instance.
        /// </summary>
        internal virtual BaseBar AddAdjustmentFactory(int adjustment) {
            return this;
        }
        public override bool Equals(object obj) {
            // Only Time is compared, matching GetHashCode, so bars with equal times collide in
            // hashed collections as equal keys.
            BaseBar obar = obj as BaseBar;
            return (obar != null && obar.Time == Time);
        }

        public override int GetHashCode() {
            return time.GetHashCode();
        }

        public override String ToString() {
            return "Bar:" + time.ToString(TICK_COUNT_FORMAT);
        }

        public int CompareTo(object obj) {
            BaseBar thatBar = obj as BaseBar;
            // A null or non-BaseBar argument gives -1, which orders this bar before it.
            if (thatBar == null)
                return -1;
            return DateTime.Compare(this.Time, thatBar.Time);
        }

        private DateTime time;
    }
}
