using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace AM.SelreVel.Core.API.TimeServices
{
    /// <summary>
    /// Converts between DateTime and the integer minute and day counts used in messages.
    /// </summary>
    public class AspenDate
    {
        public const long HundredNanosPerMilli = 10000;
        public const long HundredNanosPerSecond = 10000000;
        const long BASE_DAYS = 693595; // days since 1-1-0001
        /// <summary>
        /// Equals BASE_DAYS * 1440 + 600: 693595 * 1440 = 998776800, plus 600. Minute 0 therefore
        /// falls 10 hours after the midnight of the base day.
        /// </summary>
        const long BASE_MINUTES = 998777400; // minutes since 1-1-0001
        /// <summary>
        /// BASE_MINUTES minus 600, which is midnight of the base day. Day counts are taken from
        /// here so that the 10-hour shift does not move day boundaries.
        /// </summary>
        const long DATE_BASE_MINUTES = 998776800;  // This is 12:00AM of the base day so that we dont take daylight savings 
                                                   // into consideration when computing the days
        const long BASE_SECONDS = 59926644000; // seconds since 1-1-0001

        /// <summary>
        /// Used as a marker for DateTime.MaxValue and never as a real minute count.
        /// </summary>
        const long MAX_MINS_SINCE_1900 = 0x7fffffff;
        const long MIN_MINS_SINCE_1900 = 0;

        // for minutes and day support used by TimeBar, and other lame stuff:
        internal const int MAX_DAYS_SINCE_1900 = 0xffff; // 65535
        internal const int MIN_DAYS_SINCE_1900 = 0;

        public const long TICKS_PER_MINUTE = 600000000L;
        public const long TICKS_PER_DAY = 864000000000L;
        public const long TICKS_PER_WEEK = 6048000000000L;
        public const int MILLISECS_PER_MINUTE = 60000;

        [Flags]
        public enum DayOfWeekBitField
        {
            SUNDAY      = (1 <<(int) DayOfWeek.Sunday),
            MONDAY      = (1 <<(int) DayOfWeek.Monday),
            TUESDAY     = (1 <<(int) DayOfWeek.Tuesday),
            WEDNESDAY   = (1 <<(int) DayOfWeek.Wednesday),
            THURSDAY    = (1 <<(int) DayOfWeek.Thursday),
            FRIDAY      = (1 <<(int) DayOfWeek.Friday),
            SATURDAY    = (1 <<(int) DayOfWeek.Saturday)
        }

        static public DayOfWeekBitField DOWToBitField( DayOfWeek dow )
        {
            return (DayOfWeekBitField) (1 << (int) dow);
        }

        // don't do this
        private AspenDate()
        {
        }

        static public int BaseMinutes
        {
            get
            {
                return (int) BASE_MINUTES;
            }
        }

        internal static DateTime
            NO_DATE
            = DateTime.MinValue;

        /// <summary>
        /// Must be declared before ParseFormats. Static initializers run in text order, and the
        /// pattern methods read this field.
        /// </summary>
        private static DateTimeFormatInfo _enUSDateTimeFormatInfo = new CultureInfo("en-US").DateTimeFormat;

        //
        // Semi NYSE hours (*boy* are these sloppy formatting wise!!)
        //
        public static DayOfWeekBitField WorkWeek =
            DayOfWeekBitField.MONDAY |
            DayOfWeekBitField.TUESDAY |
            DayOfWeekBitField.WEDNESDAY |
            DayOfWeekBitField.THURSDAY |
            DayOfWeekBitField.FRIDAY;

        /// <summary>
        /// The order matters only when the caller tries the formats in sequence. The first format
        /// that fits wins.
        /// </summary>
        public static String[] ParseFormats
            = {
                  ShorterDatePattern(),
                  TimeMonthDayYearPattern(),
                  MonthDayYearTimePattern(),
                  DateTimePickerFormat(),
                  ShortDatePattern(),
                  LongerTimeMonthDayYearPattern(),
                  LongerMonthDayYearTimePattern()
              };

        /// <summary>
        /// Counts weekdays only, with Saturday and Sunday moved back to the preceding Friday.
        /// </summary>
        static internal int getWeekDaysSince1900NoTZ( DateTime time )
        {
            // 
            // Get week days since 1900 for given 'time'
            // Time is not modified by local tz - should be a server or UTC time.
            // Normalizes weekend days to Friday because week days stop on Fridays.
            // Does not recognize business holidays.
            // Saturday gets considered same as Sunday.
            //
            time = time.Date;
            if (time.DayOfWeek == DayOfWeek.Saturday)
            {
                time = time.AddDays(-1);
            }
            else if (time.DayOfWeek == DayOfWeek.Sunday)
            {
                time = time.AddDays(-2);
            }
            // The tick constant is 693595 days * TICKS_PER_DAY, which is midnight of the base day.
            int days = (int) (( time.Ticks - 599266080000000000L /* 1/1/1900  */ ) / AspenDate.TICKS_PER_DAY);
            // Takes away 2 days for each full week. For days = 7: 14 / 7 = 2, rounded to even
            // stays 2, and the result is 5. For days = 6: 12 / 7 = 1, rounded to even is 0, and
            // the result stays 6.
            int dayMod7 = days * 2 / 7;
            dayMod7 = dayMod7 / 2 * 2;
            days -= dayMod7;

            return days;
        }

        static internal long getDateMinsSince1900( DateTime time ) // GMT
        {
            if (time == DateTime.MaxValue)
            {
                return MAX_MINS_SINCE_1900;
            }
            if (time == DateTime.MinValue)
            {
                return MIN_MINS_SINCE_1900;
            }
            // Counts from midnight of the base day, without the 600-minute shift of
            // getMinsSince1900.
            return time.Ticks / TICKS_PER_MINUTE - DATE_BASE_MINUTES;
        }

        /// <summary>
        /// MaxValue and MinValue map to the markers, so a real time at minute 0 is
        /// indistinguishable from MinValue on the way back.
        /// </summary>
        static internal long getMinsSince1900( DateTime time ) // GMT
        {
            if (time == DateTime.MaxValue)
            {
                return MAX_MINS_SINCE_1900;
            }
            if (time == DateTime.MinValue)
            {
                return MIN_MINS_SINCE_1900;
            }
            // Example: midnight of the base day gives 998776800 - 998777400 = -600.
            return time.Ticks / TICKS_PER_MINUTE - BASE_MINUTES;
        }

        static internal DateTime minsSince1900Factory( int minsSince1900 ) // GMT 
        {
            // 0 and 0x7fffffff are markers and are not converted to real times.
            if (minsSince1900 == MAX_MINS_SINCE_1900)
            {
                return DateTime.MaxValue;
            }
            if (minsSince1900 == MIN_MINS_SINCE_1900)
            {
                return DateTime.MinValue;
            }
          
            // as of .NET 3.5 some screwy web casts with extreme minsSince1900 values can 
            // generate invalid DateTime constructor params (the low end seems  to be about
            // minsSince1900 == -762602077 for an unknown set of time zone(s)). Checking for 
            // the high end seems prudent too.

            long ticks = (minsSince1900 + BASE_MINUTES) * HundredNanosPerSecond * 60L;
            // The multiplication is done in long arithmetic, so an extreme input cannot overflow
            // here. Out-of-range results clamp to the DateTime limits instead of throwing.
            if (ticks < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            if (ticks > DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }

            DateTime t = new DateTime(ticks);
            return t;
        }

        static internal DateTime minsSince1900Factory( long minsSince1900 ) // GMT 
        {
            if (minsSince1900 == MAX_MINS_SINCE_1900)
            {
                return DateTime.MaxValue;
            }
            if (minsSince1900 == MIN_MINS_SINCE_1900)
            {
                return DateTime.MinValue;
            }

            // as of .NET 3.5 some screwy web casts with extreme minsSince1900 values can 
            // generate invalid DateTime constructor params (the low end seems  to be about
            // minsSince1900 == -762602077 for an unknown set of time zone(s)). Checking for 
            // the high end seems prudent too.
            long ticks = ( minsSince1900 + BASE_MINUTES ) * HundredNanosPerSecond * 60L;
            if (ticks < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            if (ticks > DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }

            DateTime t = new DateTime(ticks);
            return t;
        }

        static internal DateTime
            minsSince1900Factory
            ( int minsSince1900,
              int seconds )
        {
            if (minsSince1900 == MAX_MINS_SINCE_1900)
            {
                return DateTime.MaxValue;
            }
            if (minsSince1900 == MIN_MINS_SINCE_1900)
            {
                return DateTime.MinValue;
            }

            // Like the overloads above, this one clamps the ticks before building the
            // DateTime.
            long ticks
                = ( minsSince1900 + BASE_MINUTES ) * 60L * HundredNanosPerSecond
                  + ( seconds * HundredNanosPerSecond );
            if (ticks < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            if (ticks > DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }

            DateTime t = new DateTime(ticks);
            return t;
        }

        /// <summary>
        /// At most 65535 days * 1440 = 94,371,840 minutes, which fits in an int. .Date removes the
        /// 10-hour shift that BASE_MINUTES adds.
        /// </summary>
        static internal DateTime daysSince1900Factory( int daysSince1900 )
        {
            int mins = daysSince1900 * ( 24 * 60 );
            return minsSince1900Factory(mins).Date;
        }

        static internal int getDaysSince1900( DateTime value )
        {
            if (value == DateTime.MaxValue)
            {
                return MAX_DAYS_SINCE_1900;
            }
            if (value == DateTime.MinValue)
            {
                return MIN_DAYS_SINCE_1900;
            }
            // The & wraps any count above 65535 back into 16 bits.
            return (int) (( ( value.Ticks / TICKS_PER_MINUTE - DATE_BASE_MINUTES ) / ( 24L * 60L ) ) & MAX_DAYS_SINCE_1900);
        }

        /// <summary>
        /// Finds the weekNum-th dayOfWeek of the month and steps back daysBefore days. A result
        /// that lands on a weekend is moved to the Friday before. Holidays are not considered.
        /// </summary>
        static internal DateTime
            BusinessDaysBefore
            ( int year,
              int month,
              DayOfWeek dayOfWeek,
              int weekNum,
              int daysBefore )
        {
            DateTime baseDate;
            baseDate = new DateTime(year,month,1);
            // Offset from the 1st of the month to the first matching weekday, in the range 0 to 6.
            int daysAfterMonthStart = (int)dayOfWeek - (int)baseDate.DayOfWeek;
            if (daysAfterMonthStart < 0)
            {
                daysAfterMonthStart += 7; // normalize
            }
            // weekNum is 1-based. Zero or negative values are treated as the first week.
            weekNum--;
            if (weekNum < 0) weekNum = 0;
            baseDate = baseDate.AddDays(weekNum*7 - daysBefore + daysAfterMonthStart);
            if (baseDate.DayOfWeek == DayOfWeek.Sunday)
            {
                baseDate = baseDate.AddDays(-2);
            }
            else if (baseDate.DayOfWeek == DayOfWeek.Saturday)
            {
                baseDate = baseDate.AddDays(-1);
            }
            return baseDate.Date;
        }

        public static DateTime TruncateToMinute(DateTime dt)
        {
            // Keeps the original date's Kind as Unspecified, because the DateTime constructor used
            // here sets no Kind.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour,dt.Minute,0);
        }

        public static long TicksSinceMinute(DateTime dt)
        {
            DateTime truncatedDate = AspenDate.TruncateToMinute(dt);
            return dt.Ticks - truncatedDate.Ticks;
        }

        internal static DateTime SetTickCount(DateTime dt, int tickCount)
        {
            return SetTickCount(dt,(long)tickCount);
        }

        internal static DateTime SetTickCount(DateTime dt, long tickCount)
        {
            // Replaces the seconds and sub-second part with tickCount ticks past the minute.
            return AspenDate.TruncateToMinute(dt).AddTicks(tickCount);
        }

        public static string DateTimePickerFormat()
        {
            DateTimeFormatInfo dateTimeFormat = _enUSDateTimeFormatInfo;
            return  dateTimeFormat.ShortDatePattern + " " + dateTimeFormat.ShortTimePattern;
        }

        public static string ShortMonthDayPattern()
        {
            string shortDate = _enUSDateTimeFormatInfo.ShortDatePattern;
            // Whichever of month and day comes first in the culture's short date decides the order
            // of the pattern.
            int monthIdx = shortDate.IndexOf('M');  // beginning of month
            int dayIdx = shortDate.IndexOf('d');    // beginning of day
            if (monthIdx < dayIdx)
            {
                return "MM/dd";
            }
            else
            {
                return "dd/MM";
            }
        }

        public static string TimePattern()
        {
            return "HH" + _enUSDateTimeFormatInfo.TimeSeparator + "mm";
        }

        /// <summary>
        /// Get US Time/Date format
        /// </summary>
        public static string TimeMonthDayYearPattern()
        {
            return TimePattern() + " " + ShorterDatePattern();
        }

        /// <summary>
        /// Get US Time/Date format like: 15:20 5/10/2008
        /// </summary>
        public static string LongerTimeMonthDayYearPattern()
        {
            return TimePattern() + " " + ShortDatePattern();
        }

        /// <summary>
        /// Get US Date/Time format
        /// </summary>
        public static string MonthDayYearTimePattern()
        {
            return ShorterDatePattern() + " " + TimePattern();
        }

        /// <summary>
        /// Get US Date/Time format
        /// </summary>
        public static string LongerMonthDayYearTimePattern()
        {
            return ShortDatePattern() + " " + TimePattern();
        }

        /// <summary>
        /// Get US date format.  Just month, day, and year, no time.
        /// </summary>
        public static string ShorterDatePattern()
        {
            DateTimeFormatInfo dateFormat = _enUSDateTimeFormatInfo;
            string shortUSDatePattern = dateFormat.ShortDatePattern;
            // Shortens four-digit years to two-digit years.
            return shortUSDatePattern.Replace("yyyy", "yy");
        }

        /// <summary>
        /// Get US date format.  Just month, day, and year, no time, and with four-
        /// digit years.
        /// </summary>
        public static string ShortDatePattern()
        {
            DateTimeFormatInfo dateFormat = _enUSDateTimeFormatInfo;
            return dateFormat.ShortDatePattern;
        }

        public static string YearPattern()
        {
            return "yyyy";
        }

        /// <summary>
        ///standard DateTime comparer
        /// </summary>
        public class DateTimeComparer : IComparer<DateTime>, IComparer
        {
            /// <summary>
            /// Returns -1 when either argument is not a DateTime, including when it is null.
            /// </summary>
            public int Compare(object obj1, object obj2)
            {
                try
                {
                    DateTime d1 = (DateTime) obj1;
                    DateTime d2 = (DateTime) obj2;
                    return Compare(d1,d2);
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            #region IComparer<DateTime> member

            public int Compare(DateTime x, DateTime y)
            {
                if (x.Ticks < y.Ticks)
                {
                    return -1;
                }
                if (x.Ticks > y.Ticks)
                {
                    return 1;
                }
                return 0;
            }

            #endregion
        }

        public static DateTimeComparer DTC
        {
            get { return dtc; }
        }

        // this guy is efficient, and you can create more of them
        // as necessary.
        private static DateTimeComparer
            dtc = new DateTimeComparer();

        /// <summary>
        /// The same count as getMinsSince1900, but with no marker handling and truncated to an int.
        /// </summary>
        internal static int convertDate(DateTime time)
        {
            long t = time.Ticks;
            int min = (int) ((t/60)/HundredNanosPerSecond - BASE_MINUTES);
            return min;
        }
    }
}
