using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SelreVel.Logging;
using System.Reflection;
namespace SelreVel.Core.API.TimeServices {
    //Represents a date and time instance without any timezone info.  To apply TZ info, one needs to use a TimeZoneInfo class.  I've implemented basic ones of those
    //for our system as a first cut... ->AspenTimeZoneInfo.cs <-
    /// <summary>
    /// Date handling class, includes the following functions:
    /// <list type="bullet">
    /// <item><description>converting running time(DateTime) to minutes or daysinceepoch</description></item>
    /// <item><description>converting minutes or daysinceepoch to running time(DateTime)</description></item>
    /// <item><description>setting and truncating the minute ticks</description></item>
    /// <item><description>generating date patterns for parsing user input</description></item>
    /// <item><description>finding the # of week days since 1900</description></item>
    /// </list>
    /// AspenDate represents date timestamps in minutes and days since the beginning of the system.
    /// For example minutes since 1900 is one way to to express DateTime.
    /// AspenDate, the class, does not create the DateTime, it only converts one way from DateTime to minutes, or the other way form minutes to DateTime.
    /// </summary>
    public class AspenDate {
        /// <summary>
        /// DateTime.MinValue serves as the "no date" marker, the same value the converters below
        /// map to key 0.
        /// </summary>
        internal static DateTime NO_DATE = DateTime.MinValue;
        /// <summary>
        /// The runtime type for parsing log4net messages
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Days of the week
        /// </summary>
        [Flags]
        public enum DayOfWeekBitField {
            SUNDAY = 1,
            MONDAY = 2,
            TUESDAY = 4,
            WEDNESDAY = 8,
            THURSDAY = 16,
            FRIDAY = 32,
            SATURDAY = 64
        }

        /// <summary>
        /// DayOfWeek runs from Sunday = 0 to Saturday = 6, so shifting 1 gives the matching flag;
        /// Wednesday (3) becomes 8.
        /// </summary>
        public static DayOfWeekBitField DOWToBitField(DayOfWeek dow) {
            return (DayOfWeekBitField)(((int)1) << (int)dow);
        }


        public static DayOfWeekBitField WorkWeek = DayOfWeekBitField.MONDAY | DayOfWeekBitField.TUESDAY | DayOfWeekBitField.WEDNESDAY | DayOfWeekBitField.THURSDAY | DayOfWeekBitField.FRIDAY;

        private AspenDate() {
        }

        /// <summary>
        /// Built once when the class initialises, so changes to the current culture afterwards are
        /// not reflected.
        /// </summary>
        public static string[] ParseFormats = { ShorterDatePattern(),TimeMonthDayYearPattern(),MonthDayYearTimePattern(),DateTimePickerFormat(),ShortDatePattern(),LongerTimeMonthDayYearPattern(),LongerMonthDayYearTimePattern()};
        //Base minutes for utc 'minutes since 1900' similar to how c# ticks count from 1/1/0001 12:00:00 AM
        public static int BaseMinutes {
            get { return (int)AspenDate.BASE_MINUTES; }
        }

        public const long HundredNanosPerMilli = 10000L;
        public const long HundredNanosPerSecond = 10000000L;
        //days since 1/1/1 = 693595 
        private const long BASE_DAYS = 693595L;
        //minutes since 1/1/1 = 998777400
        private const long BASE_MINUTES = 998777400L;
        //minutes since 1/1/1 = 998776800
        private const long DATE_BASE_MINUTES = 998776800L;
        //seconds since 1/1/1 = 59926644000L
        private const long BASE_SECONDS = 59926644000L;
        internal const int MAX_DAYS_SINCE_1900 = 65535;
        private const long MAX_MINS_SINCE_1900 = 2147483647;
        internal const int MIN_DAYS_SINCE_1900 = 0;
        private const long MIN_MINS_SINCE_1900 = 0;

        /// <summary>
        /// 60 seconds times 10,000,000 ticks per second.
        /// </summary>
        public const long TICKS_PER_MINUTE = 600000000L;

        public const long TICKS_PER_DAY = 864000000000L;

        public const long TICKS_PER_WEEK = 6048000000000L;
        //1 minute = 60 seconds = 60 * 1000 Milliseconds = 60000
        public const int MILLISECS_PER_MINUTE = 60000;
        public const int MINS_PER_MINUTE = 1;
        public const int DAYS_PER_WEEK = 7;
        public const int MONTHS_PER_QUARTER = 3;
        public const int NUM_MONTHS = 12;


        //Calculates the number of week days since 1/1/1900
        /// <summary>
        /// The 
        /// getWeekDaysSince1900NoTZ
        /// method returns the number of week days between a start date and 1900
        /// </summary>
        /// <param name="time">The start date.</param>
        internal static int getWeekDaysSince1900NoTZ(DateTime time) {
            // Time of day is dropped, and weekend dates are moved back to the preceding Friday
            // before counting.
            time = time.Date;
            //if the date is during the weekend then assume that it's on the last friday
            if (time.DayOfWeek == DayOfWeek.Saturday) {
                time = time.AddDays(-1);
            } else if (time.DayOfWeek == DayOfWeek.Sunday) {
                time = time.AddDays(-2);
            }
            //Find the # of days since 1/1/1900
            int DaysSince1900 = (int)((time.Ticks - 599266080000000000L) / TICKS_PER_DAY);
            //Find the number of weeks since 1/1/1900
            int weeksSinceBase = (DaysSince1900 * 2) / 7;
            //mod by 2 so that we always will be on a date with a weekday on it
            weeksSinceBase = (weeksSinceBase / 2) * 2;
            //The number of weekdays since 1900 will be the difference of (days since 1900) - (weeks since 1900)
            return DaysSince1900 - weeksSinceBase;
        }
        /// <summary>
        /// The 
        /// getDateMinsSince1900
        /// method returns the number of minutes since the start of 1900 to a endate - used for friday date keys when writing to the database
        /// </summary>
        /// <param name="time">This is the startdate</param>
        internal static long getDateMinsSince1900(DateTime time) {
            // The below ranges are the min and max allowed for db columns for this key
            if (time == DateTime.MaxValue) {
                return MAX_MINS_SINCE_1900;
            }
            if (time == DateTime.MinValue) {
                return MIN_MINS_SINCE_1900;
            }
            // Uses DATE_BASE_MINUTES, which is 600 minutes less than BASE_MINUTES, so this key is
            // 600 larger than getMinsSince1900 for the same time.
            return (time.Ticks / TimeSpan.TicksPerMinute - DATE_BASE_MINUTES);
        }
        /// <summary>
        /// The
        /// getMinsSince1900
        /// method returns the number of minutes since the start of 1900 to a endate - used for the db historical rows
        /// </summary>
        /// <param name="time">This is the startdate</param>
        internal static long getMinsSince1900(DateTime time) {
            // The below ranges are the min and max allowed for db columns for this key
            if (time == DateTime.MaxValue) {
                return MAX_MINS_SINCE_1900;
            }
            if (time == DateTime.MinValue) {
                return MIN_MINS_SINCE_1900;
            }
            // The MaxValue and MinValue sentinels are checked first so they map to the column
            // limits instead of out-of-range numbers.
            return (time.Ticks / TimeSpan.TicksPerMinute - BASE_MINUTES);
        }

        /// <summary>
        /// The
        /// minsSince1900Factory
        /// method returns an absoulte DateTime that is a certain amount of minutes from 1900: used for converting historical rows to times
        /// </summary>
        internal static DateTime minsSince1900Factory(int minsSince1900) {
            // The below ranges are the min and max allowed for db columns for this key
            if (minsSince1900 == MAX_MINS_SINCE_1900) {
                return DateTime.MaxValue;
            }
            // A stored 0 always reads back as MinValue, so a real time exactly at the base minute
            // cannot round-trip.
            if (minsSince1900 == MIN_MINS_SINCE_1900) {
                return DateTime.MinValue;
            }
            // The sum is a long because BASE_MINUTES is long, so the multiplication does not
            // overflow int; the result is in ticks despite the variable name.
            long minutes = (minsSince1900 + BASE_MINUTES) * HundredNanosPerSecond * 60;
            if (minutes < DateTime.MinValue.Ticks) {
                return DateTime.MinValue;
            }
            if (minutes > DateTime.MaxValue.Ticks) {
                return DateTime.MaxValue;
            }
            return new DateTime(minutes, DateTimeKind.Utc); //timestamps in db are always UTC
        }


        /// <summary>
        /// Create base minute and calendar base minute represents
        /// 1/1/1900 12:00:00 AM ((minsSince1900 + BASE_MINUTES) * TICKS_PER_MINUTE + (seconds * TICKS_PER_SECOND)
        /// </summary>
        internal static DateTime minsSince1900Factory(int minsSince1900, int seconds) {
            // The below ranges are the min and max allowed for db columns for this key
            if (minsSince1900 == MAX_MINS_SINCE_1900) {
                return DateTime.MaxValue;
            }
            if (minsSince1900 == MIN_MINS_SINCE_1900) {
                return DateTime.MinValue;
            }
            // Like the one-argument overload, this result is clamped to the DateTime range.
            long ticks = (minsSince1900 + BASE_MINUTES) * TimeSpan.TicksPerMinute + seconds * TimeSpan.TicksPerSecond + ((long)0);
            if (ticks < DateTime.MinValue.Ticks) {
                return DateTime.MinValue;
            }
            if (ticks > DateTime.MaxValue.Ticks) {
                return DateTime.MaxValue;
            }
            return new DateTime(ticks, DateTimeKind.Utc);
        }

        internal static DateTime daysSince1900Factory(int daysSince1900) {
            // The day count is converted through the BASE_MINUTES origin, not DATE_BASE_MINUTES as
            // in getDaysSince1900. Also, daysSince1900 * 1440 is int arithmetic and overflows for
            // counts above about 1.49 million.
            return minsSince1900Factory(daysSince1900 * 1440).Date; // Truncate the time
        }

        internal static int getDaysSince1900(DateTime value) {
            // The below ranges are the min and max allowed for db columns for this key
            if (value == DateTime.MaxValue) {
                return MAX_DAYS_SINCE_1900;
            }
            if (value == DateTime.MinValue) {
                return MIN_DAYS_SINCE_1900;
            }
            // The mask keeps only the low 16 bits, so day counts above 65535 wrap instead of
            // clamping.
            return (int)(((value.Ticks / TimeSpan.TicksPerMinute - DATE_BASE_MINUTES) / 1440) & 0xFFFF);
        }
        /// <summary>
        /// Returns the business day that lies daysBefore days before the weekNum-th dayOfWeek of the given month.
        /// A result that falls on a weekend is moved back to the Friday before it.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="dayOfWeek"></param>
        /// <param name="weekNum"></param>
        /// <param name="daysBefore"></param>
        /// <returns></returns>
        internal static DateTime BusinessDaysBefore(int year, int month, DayOfWeek dayOfWeek, int weekNum, int daysBefore) {
            DateTime dt = new DateTime(year, month, 1);
            // Adding 7 when negative gives the offset from the 1st of the month to the first
            // matching weekday, in the range 0 to 6.
            int extraDays = ((int)dayOfWeek) - ((int)dt.DayOfWeek);
            if (extraDays < 0) {
                extraDays += 7;
            }
            // weekNum is 1-based; values of 0 or less are treated as the first occurrence.
            weekNum--;
            if (weekNum < 0) {
                weekNum = 0;
            }
            dt = dt.AddDays((weekNum * 7) - daysBefore + extraDays);
            if (dt.DayOfWeek == DayOfWeek.Sunday) {
                dt = dt.AddDays(-2);
            } else if (dt.DayOfWeek == DayOfWeek.Saturday) {
                dt = dt.AddDays(-1);
            }
            return dt.Date;
        }

        /// <summary>
        /// The AspenDate.TruncateToMinute(DateTime dt) method returns a DateTime with the seconds and smaller parts set to 0. Other values are left alone
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DateTime TruncateToMinute(DateTime dt) {
            // Builds a new value from its components, which drops sub-second ticks and keeps the
            // original Kind.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, dt.Kind);
        }
        /// <summary>
        /// AspenDate.TicksSinceMinute(DateTime dt) returns the ticks that have passed between the start of the minute of dt and dt.
        /// </summary>
        public static long TicksSinceMinute(DateTime dt) {
            DateTime truncatedMinute = TruncateToMinute(dt);
            return dt.Ticks - truncatedMinute.Ticks;
        }
        internal static DateTime SetTickCount(DateTime dt, int tickCount) { return SetTickCount(dt, (long)tickCount); }
        /// <summary>
        /// tickCount replaces everything below the minute; values of a minute or more roll into
        /// later minutes.
        /// </summary>
        internal static DateTime SetTickCount(DateTime dt, long tickCount) {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, dt.Kind).AddTicks(tickCount);
        }

        /// <summary>
        /// AspenDate.DateTimePickerFormat generates the short date and short time pattern sans seconds from the DateTimeFormatInfo.CurrentInfo attribute so that
        /// it can access the dates according to the local time settings on the machine the date searches on.
        /// </summary>
        public static string DateTimePickerFormat() {
            DateTimeFormatInfo current = DateTimeFormatInfo.CurrentInfo;
            return current.ShortDatePattern + " " + current.ShortTimePattern;
        }
        /// <summary>
        /// Makes sure not to clash between formats dd/MM/yyyy and MM/dd/yyyy by finding which comes first in the shortdate pattern
        /// </summary>
        public static string ShortMonthDayPattern() {
            string pattern = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
            // For a pattern with no 'M', IndexOf returns -1, so the month-first branch is taken.
            int monthIndex = pattern.IndexOf('M'); int dayIndex = pattern.IndexOf('d');
            if (monthIndex < dayIndex) return "MM/dd";
            else return "dd/MM";
        }

        /// <summary>
        /// Basic hour:minute format string with current time separator
        /// </summary>
        public static string TimePattern() {
            return "HH" + DateTimeFormatInfo.CurrentInfo.TimeSeparator + "mm";
        }

        public static string TimeMonthDayYearPattern() {
            return TimePattern() + " " + ShorterDatePattern();
        }

        public static string LongerTimeMonthDayYearPattern() {
            return TimePattern() + " " + ShortDatePattern();
        }

        public static string MonthDayYearTimePattern() {
            return ShorterDatePattern() + " " + TimePattern();
        }
        public static string LongerMonthDayYearTimePattern() {
            return ShortDatePattern() + " " + TimePattern();
        }

        public static string ShorterDatePattern() {
            // Only a literal "yyyy" is shortened; patterns with another year form are returned
            // unchanged.
            return DateTimeFormatInfo.CurrentInfo.ShortDatePattern.Replace("yyyy","yy");
        }

        public static string ShortDatePattern() {
            return DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
        }

        public static string YearPattern() {
            return "yyyy";
        }

        /// <summary>
        /// Generic DateTime comparer
        /// </summary>
        public class DateTimeComparer : IComparer<DateTime>, IComparer {
            #region IComparer Members

            /// <summary>
            /// Non-DateTime arguments are logged and reported as "less than", which is not
            /// symmetric for sorting.
            /// </summary>
            public int Compare(object obj1, object obj2) {
                try {
                    DateTime milli1 = (DateTime)obj1;
                    DateTime milli2 = (DateTime)obj2;
                    return Compare(milli1, milli2);
                } catch (Exception e) {
                    log.Warn("DateTimeComparer obj1:" + obj1 + ", obj2:" + obj2, e);
                    return -1;
                }
            }

            #endregion

            #region IComparer<DateTime> Members

            public int Compare(DateTime x, DateTime y) {
				if (x.Ticks < y.Ticks) return -1;
                else if (x.Ticks > y.Ticks) return 1;
                else return 0;
            }

            #endregion
        }
        /// <summary>
        /// Returns the shared AspenDate.DateTimeComparer
        /// </summary>
        public static DateTimeComparer DTC { 
            get { return AspenDate.dtc; } 
        }
        private static readonly DateTimeComparer dtc = new DateTimeComparer();
    }

}
