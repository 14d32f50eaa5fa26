using System;
using System.Collections.Generic;
using System.Text;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// VOCVBuilder calculates a list of VOCV classes given a set of open close times for a given instrument. 
    /// </summary>
    internal class VOCVBuilder
    {
        private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cached windows always reach at least this many days past today, so requests for today or
        /// tomorrow need no rebuild.
        /// </summary>
        private const int MIN_VOCV_DAYS_IN_FUTURE = 2;

        /// <summary>
        /// Never assigned in the code shown, so it stays zero and ValidOpen starts at the session
        /// open unless the split time is later.
        /// </summary>
        private int beforeOpen;          // how far before the open to limit data that could be based on the previous trading session
        private int afterClose;          // how far after the close to limit data that could be based on the current trading session
        private TimeKeeper timeKeeper;   // used to find the current date/time
        private List<VOCV> vocvCache;    // cache of vocvs
        private ICollection<OpenCloseTime> openCloseTimes;
        private int holidayID;
        /// <summary>
        /// Derived in the constructor from the first two sessions by shifting the second one a full
        /// day (1440 minutes) earlier; null when that pattern is absent.
        /// </summary>
        private OpenCloseTime mondayEarlySession;   // If trading hours are 7pm - 4:15pm Eastern, Sunday evening and Monday both have special session entries 
        // ending at 16:15 so that price comparisons during the 17 intervals (18:00 - 18:15 through 19:45 - 20:00)
        // can compare with Monday instead of with Sunday
        private bool spansWeekend;

        /// <summary>
        /// VOCV Builder taking the legacy tz value: a tz greater than 50 is used as the <see cref="DayOfWeekMap"/>,
        /// otherwise Monday to Friday is assumed.
        /// </summary>
        internal VOCVBuilder(TimeKeeper timeKeeper, ICollection<OpenCloseTime> openCloseTimes, int holidayID, int tz)
            : this(timeKeeper, openCloseTimes, holidayID, tz > 50 ? (DayOfWeekMap)tz : DayOfWeekMap.MondayToFriday)
        {
        }

        private DayOfWeekMap dowMap = DayOfWeekMap.MondayToFriday;

        internal VOCVBuilder(TimeKeeper timeKeeper, ICollection<OpenCloseTime> openCloseTimes, int holidayID, DayOfWeekMap dowMap)
        {
            this.timeKeeper = timeKeeper;
            this.openCloseTimes = openCloseTimes;
            this.dowMap = dowMap;
            this.holidayID = holidayID;

            OpenCloseTime sundaySession = null;
            int sessionCount = 0;
            foreach (OpenCloseTime oct in openCloseTimes)
            {
                // An empty entry ends the list; only the entries before it count as sessions.
                if (oct.IsEmpty)
                    break;

                switch (sessionCount)
                {
                    case 0:
                        spansWeekend = SpansWeekend(oct);
                        sundaySession = oct;
                        break;
                    case 1:
                        if (sundaySession != null)
                        {
                            if (oct.OpenTimeMSM != 0 || oct.CloseTimeMSM != 0)
                            {
                                // Holds only when the second session lies within the first.
                                // Example: a second session 1140 to 1935 becomes -300 to 495 on
                                // Mondays.
                                if (sundaySession.OpenTimeMSM <= oct.OpenTimeMSM && sundaySession.CloseTimeMSM >= oct.CloseTimeMSM )
                                    mondayEarlySession = new OpenCloseTime(oct.OpenTimeMSM - (int)(TimeSpan.TicksPerDay / TimeSpan.TicksPerMinute), oct.CloseTimeMSM - (int)(TimeSpan.TicksPerDay / TimeSpan.TicksPerMinute), oct.TZ);
                            }
                        }
                        break;
                }

                sessionCount++;
            }
        }

        /// <summary>
        /// closing date of last entry in vocvCache, or DateTime.MinValue if vocvCache is null or empty
        /// </summary>
        private DateTime VocvRangeEnd
        {
            get
            {
                if (vocvCache == null || vocvCache.Count == 0)
                    return DateTime.MinValue;

                return vocvCache[vocvCache.Count - 1].Close.Date;
            }
        }

        /// <summary>
        /// opening date of first entry in vocvCache, or DateTime.MaxValue if vocvCache is null or empty
        /// </summary>
        private DateTime VocvRangeStart
        {
            get
            {
                if (vocvCache == null || vocvCache.Count == 0)
                    return DateTime.MaxValue;

                return vocvCache[0].Open.Date;
            }
        }

        /// <summary>
        /// Given an open past and a close past date, calculate all the VOCVs for elements that lie between those
        /// two dates.
        /// If some vocvs already exist from a previous call to this function, then this function will attempt 
        /// to reuse those.
        /// </summary>
        /// <param name="startDate">start date for which to calculate VOCVs</param>
        /// <param name="endDate">last date for which to calculate VOCVs</param>
        internal List<VOCV> GetVOCVs(DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = endDate.Date;
            DateTime currentDate = timeKeeper.UtcNow.Date;
            // Rebuilds from startDate whenever the cache no longer reaches two days past today,
            // replacing any earlier cache; it is not merged.
            if (currentDate.AddDays(MIN_VOCV_DAYS_IN_FUTURE).CompareTo(VocvRangeEnd) >= 0)
            {
                DateTime from, to;
                from = startDate;
                to = currentDate.AddDays(MIN_VOCV_DAYS_IN_FUTURE);
                // When startDate is on or after that horizon, the cache is left as it was.
                if (from.CompareTo(to) < 0)
                    vocvCache = BuildVOCVs(from, to);
            }

            // The cache is sliced only if it fully covers the request; otherwise the range is
            // built fresh and not cached.
            if (startDate.CompareTo(VocvRangeStart) >= 0 && endDate.CompareTo(VocvRangeEnd) <= 0) {
                int iFirstIndex;
                for (iFirstIndex = 0; iFirstIndex < vocvCache.Count; iFirstIndex++)
                    if (vocvCache[iFirstIndex].Open.Date >= startDate)
                        break;

                int iLastIndex;
                for (iLastIndex = vocvCache.Count - 1; iLastIndex >= 0; iLastIndex--)
                    if (vocvCache[iLastIndex].Close.Date <= endDate)
                        break;

                // If no window falls between the dates, iLastIndex can end below iFirstIndex and
                // GetRange throws.
                return new List<VOCV>(vocvCache.GetRange(iFirstIndex, iLastIndex - iFirstIndex + 1));
            }

            return BuildVOCVs(startDate, endDate);
        }

        /// <summary>
        /// Steps back to the previous trading day, skipping weekends and holidays, so the first
        /// requested session has a predecessor.
        /// </summary>
        private DateTime getTmpStartDate(DateTime startDate)
        {
            DateTime tmpStart = startDate.AddDays(-1);
            while (IsWeekendOrHoliday(tmpStart))
                tmpStart = tmpStart.AddDays(-1);

            return tmpStart;
        }

        /// <summary>
        /// Steps forward to the next trading day for the same reason: the last requested session
        /// needs a successor.
        /// </summary>
        private DateTime getTmpEndDate(DateTime endDate)
        {
            DateTime tmpEnd = endDate.AddDays(1);
            while (IsWeekendOrHoliday(tmpEnd))
                tmpEnd = tmpEnd.AddDays(1);

            return tmpEnd;
        }

        private List<VOCV> BuildVOCVs(DateTime startDate, DateTime endDate)
        {
            DateTime tmpStart = getTmpStartDate(startDate);
            DateTime tmpEnd = getTmpEndDate(endDate);

            // At least one window must be produced, or indexing openTimes[0] throws.
            AGSortedDictionary<DateTime, VOCV> vocvs = initVOCVs(tmpStart, tmpEnd);
            List<DateTime> openTimes = new List<DateTime>(vocvs.Keys);
            // Each pair of neighbouring windows is resolved in time order; the dictionary is keyed
            // and sorted by open time.
            VOCV previousVOCV = vocvs[openTimes[0]];
            int vocvCount = vocvs.Count;
            for (int i = 1; i < vocvCount; i++)
            {
                VOCV vocv = vocvs[openTimes[i]];
                setOpensAndCloses(previousVOCV, vocv);
                previousVOCV = vocv;
            }

            // strip off the temporary VOCVs
            vocvs.Remove(openTimes[0]);
            // The padding windows exist only to bound their neighbours; with one window both
            // removals hit the same key.
            vocvs.Remove(openTimes[openTimes.Count - 1]);

            return new List<VOCV>(vocvs.Values);
        }

        private void processSession(int openTimeMSM, int closeTimeMSM, int tz, IDictionary<DateTime, VOCV> myVocvs, DateTime tradeDate, int sesNum)
        {
            // Minutes since midnight are added to the trade date, so negative values fall on the
            // previous day; the time is then converted from tz to zone 11.
            DateTime open = AspenTimeZoneInfo.Convert(tz, 11, tradeDate.AddMinutes(openTimeMSM));
            DateTime close = AspenTimeZoneInfo.Convert(tz, 11, tradeDate.AddMinutes(closeTimeMSM));
            if (open.CompareTo(close) > 0)
                throw new Exception("Error: session open later than session close");

            VOCV v = new VOCV(DateTime.MinValue, DateTime.MinValue, open, close, DateTime.MinValue, DateTime.MinValue, tradeDate, sesNum);
            // Add throws on a duplicate open time, so two sessions must never open at the same
            // instant.
            myVocvs.Add(v.Open, v);
        }

        private AGSortedDictionary<DateTime, VOCV> initVOCVs(DateTime startDate, DateTime endDate)
        {
            AGSortedDictionary<DateTime, VOCV> ret = new AGSortedDictionary<DateTime, VOCV>();

            // The first later session that starts earlier or ends later than the first session is
            // taken as the weekend or special-day session.
            bool offsetOverlaps = false;
            bool specialEndsAfterLast = false;
            int offsetStart = 0;
            int offsetEnd = 0;
            int startMSM = 0;
            int endMSM = startMSM;
            int defaultTZ = startMSM;

            bool doSaturday = (dowMap & DayOfWeekMap.Saturday) == DayOfWeekMap.Saturday;
            bool doSunday = (dowMap & DayOfWeekMap.Sunday) == DayOfWeekMap.Sunday;

            int cnt = 0;
            foreach (OpenCloseTime oct in openCloseTimes)
            {
                if (oct.OpenTimeMSM < 0)
                    specialEndsAfterLast = true;

                if (cnt++ == 0)
                {
                    endMSM = oct.CloseTimeMSM;
                    startMSM = oct.OpenTimeMSM;
                }
                else
                {
                    if (oct.OpenTimeMSM < startMSM)
                        offsetOverlaps = true;

                    if (oct.CloseTimeMSM > endMSM)
                        offsetOverlaps = true;

                    if (offsetOverlaps)
                    {
                        offsetStart = oct.OpenTimeMSM;
                        offsetEnd = oct.CloseTimeMSM;
                        defaultTZ = oct.TZ;
                        break;
                    }
                }
            }
            // A weekend-spanning session with a negative open belongs to the next day, so one more
            // day is built to cover it.
            if (spansWeekend && specialEndsAfterLast)
                endDate = endDate.AddDays(1);

            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
            {
                bool inSpecialSession;
                bool isActive = IsActive(date, out inSpecialSession);

                int sessionNumber = 0;
                bool isSunday = (date.DayOfWeek == DayOfWeek.Sunday);
                bool isSaturday = (date.DayOfWeek == DayOfWeek.Saturday);
                bool isMonday = date.DayOfWeek == DayOfWeek.Monday;
                foreach (OpenCloseTime oct in openCloseTimes)
                {
                    int openTimeMSM = oct.OpenTimeMSM;
                    int closeTimeMSM = oct.CloseTimeMSM;
                    int tz = oct.TZ;

                    bool overridden = false;

                    // Enabled weekend days and holidays on non-trading days use only the override
                    // session when one exists, and skip the day if inactive.
                    if ((isSunday && doSunday || isSaturday && doSaturday) || inSpecialSession)
                    {
                        if (!isActive)
                            continue;

                        if (offsetOverlaps)
                        {
                            openTimeMSM = offsetStart;
                            closeTimeMSM = offsetEnd;
                            overridden = true;
                        }
                    }
                    else if (spansWeekend && oct.OpenTimeMSM < 0)
                    {
                        bool ignore;
                        if (!IsActive(date.AddDays(-1), out ignore))
                            continue;
                    }
                    else
                    {
                        if (!isActive)
                            continue;

                        if (isMonday && mondayEarlySession != null)
                        {
                            openTimeMSM = mondayEarlySession.OpenTimeMSM;
                            closeTimeMSM = mondayEarlySession.CloseTimeMSM;
                            tz = mondayEarlySession.TZ;
                        }
                    }

                    // Equal open and close on the first session means trading all day: 0 to 1439
                    // minutes. On later sessions it ends the day's list.
                    if (sessionNumber == 0 && openTimeMSM == closeTimeMSM)
                    {
                        openTimeMSM = 0;
                        closeTimeMSM = 24 * 60 - 1;
                        overridden = true;
                    }
                    else if (openTimeMSM == closeTimeMSM)
                    {
                        break;
                    }
                    processSession(openTimeMSM, closeTimeMSM, tz, ret, date, sessionNumber);
                    sessionNumber++;

                    // An override session replaces the day's list, so no further sessions are
                    // added that day.
                    if (overridden)
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Places the cut between two sessions nearer the next open when the gap is short. Despite
        /// the name, diffSecs holds minutes.
        /// </summary>
        private DateTime choose_split_time(DateTime close, DateTime nextOpen)
        {
            if (close >= nextOpen)
                return close;

            TimeSpan ts = nextOpen - close;
            long diffSecs = ts.Ticks / TimeSpan.TicksPerMinute;
            // Examples: a 40 minute gap cuts at 35, a 240 minute gap at 180, a 600 minute gap at
            // 300 minutes after close.
            if (diffSecs <= 60)
                diffSecs = (diffSecs * 7 + 7) / 8;
            else if (diffSecs <= 480)
                diffSecs = (diffSecs * 3 + 3) / 4;
            else
                diffSecs = (diffSecs + 1) / 2;

            return close.AddMinutes((double)diffSecs);
        }

        private void setOpensAndCloses(VOCV first, VOCV second)
        {
            DateTime close = first.Close;
            DateTime open = second.Open;
            // Overlapping sessions are rejected: input must be ordered and disjoint.
            if (open.CompareTo(close) < 0)
                throw new Exception("Error:  session overlap");

            if (open.Equals(close))
            {
                first.ValidClose = new DateTime(close.Ticks);
                first.AllDataValidClose = new DateTime(close.Ticks);
                second.ValidOpen = new DateTime(close.Ticks);
                second.AllDataValidOpen = new DateTime(close.Ticks);
            }
            else
            {
                DateTime splitTime = choose_split_time(close, open);
                first.AllDataValidClose = new DateTime(splitTime.Ticks);
                second.AllDataValidOpen = new DateTime(splitTime.Ticks);

                // Close plus afterClose, but never past the split point, so the two windows do not
                // overlap.
                first.ValidClose = close.AddMinutes(afterClose);
                if (first.ValidClose.CompareTo(splitTime) > 0)
                    first.ValidClose = new DateTime(splitTime.Ticks);

                second.ValidOpen = open.AddMinutes(beforeOpen);
                if (second.ValidOpen.CompareTo(splitTime) < 0)
                    second.ValidOpen = new DateTime(splitTime.Ticks);
            }
        }

        private bool IsActive(DateTime date, out bool special_session)
        {
            special_session = false;

            // A negative holidayID means no holiday calendar: no day counts as a holiday.
            bool holiday = holidayID >= 0 && API.Holiday.HolidayCollection.Instance.isHoliday(holidayID, date);
            if ( !DateTimeExtensionMethod.IsTradingDOW(date,dowMap) )
            {
                // On a non-trading weekday a listed holiday marks a special session day and is
                // treated as active; on a trading weekday a holiday closes it.
                special_session = holiday;
                return holiday;
            }
            else
                return !holiday;
        }

        private bool IsWeekendOrHoliday(DateTime date)
        {
            if ( !DateTimeExtensionMethod.IsTradingDOW(date,dowMap) )
            {
                return true;
            }

            if (holidayID < 0)
                return false;

            return API.Holiday.HolidayCollection.Instance.isHoliday(holidayID, date);
        }

        /// <summary>
        /// determine if OpenCloseTime falls before the end of a weekend.
        /// </summary>
        /// <param name="oct">open close time to check for weekend spanning</param>
        /// <returns>true if this session includes a trading session prior to the end of the trading weekend</returns>
        private bool SpansWeekend(OpenCloseTime oct)
        {
            // Only these time-zone codes can span a weekend: the session must open before midnight
            // and close before noon.
            if (oct.TZ == 22 || oct.TZ == 37 ||
                oct.TZ == 38 || oct.TZ == 21 || oct.TZ == 20)
            {
                const int NOON = 12 * 60; // noon
                if (oct.OpenTimeMSM < 0 && oct.CloseTimeMSM < NOON)
                    return true;
            }
            return false;
        }

        internal class VOCV
        {
            private DateTime allDataValidOpen;
            private DateTime validOpen;
            private DateTime open;
            private DateTime close;
            private DateTime validClose;
            private DateTime allDataValidClose;
            private DateTime tradeDate;
            private int sessionNumber;

            internal VOCV(DateTime allDataValidOpen, DateTime validOpen, DateTime open, DateTime close, DateTime validClose, DateTime allDataValidClose, DateTime tradeDate, int sessionNumber)
            {
                this.allDataValidOpen = allDataValidOpen;
                this.validOpen = validOpen;
                this.open = open;
                this.close = close;
                this.validClose = validClose;
                this.allDataValidClose = allDataValidClose;
                this.tradeDate = tradeDate;
                this.sessionNumber = sessionNumber;
            }

            internal DateTime AllDataValidOpen
            {
                get { return allDataValidOpen; }
                set { allDataValidOpen = value; }
            }

            internal DateTime ValidOpen
            {
                get { return validOpen; }
                set { validOpen = value; }
            }

            internal DateTime Open
            {
                get { return open; }
            }

            internal DateTime Close
            {
                get { return close; }
            }

            internal DateTime ValidClose
            {
                get { return validClose; }
                set { validClose = value; }
            }

            internal DateTime AllDataValidClose
            {
                get { return allDataValidClose; }
                set { allDataValidClose = value; }
            }

            internal DateTime TradeDate
            {
                get { return tradeDate; }
            }

            internal int SessionNumber
            {
                get { return sessionNumber; }
            }

            /// <summary>
            /// allData selects the split-point bounds; otherwise the tighter windows around open
            /// and close are used.
            /// </summary>
            internal DateTime SelectedValidOpen(bool allData)
            {
                if (allData)
                    return AllDataValidOpen;
                else
                    return ValidOpen;
            }

            internal DateTime SelectedValidClose(bool allData)
            {
                if (allData)
                    return AllDataValidClose;
                else
                    return ValidClose;
            }

            public override string ToString()
            {

                return "AO:" + AllDataValidOpen.ToString() + ", VO:" + ValidOpen.ToString() + ", OP:" + Open.ToString() +
                    ", CL:" + Close.ToString() + ", VC:" + ValidClose.ToString() + ", AC:" + AllDataValidClose.ToString() +
                    ", TD:" + TradeDate.ToString() + ", SN:" + SessionNumber.ToString();
            }
        }

    }

    /// <summary>
    /// A day of week map provides an integer mask that maps days of the week. 
    /// Each bit corresponds to a .NET <see cref="DayOfWeek"/> value, Sunday being bit zero.
    /// </summary>
    /// <remarks>
    /// The legacy convention is that tz is used to communicate this information.
    /// If tz is a number greater than 50 then the tz is used as a dow map.
    /// </remarks>
    [Flags]
    public enum DayOfWeekMap
    {
        Sunday = 0x01,
        Monday = 0x02,
        Tuesday = 0x04,
        Wednesday = 0x08,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40,
        MondayToFriday = Monday | Tuesday | Wednesday | Thursday | Friday,
        WeekDays = MondayToFriday,
        WeekEnds = Saturday | Sunday,
        ALL_WEEK_NO_SUNDAY = MondayToFriday | Saturday,
    }

    /// <summary>
    /// Extension methods for <see cref="DayOfWeekMap"/> and <see cref="DateTime.DayOfWeek"/>.
    /// </summary>
    public static class DateTimeExtensionMethod
    {
        /// <summary>
        /// Determine if a given date falls within the trading days of week given by <paramref name="dowMap"/>.
        /// The bits are interpreted as .NET <see cref="DayOfWeek"/> values, the lowest order bit being bit zero.
        /// 
        /// <pre>
        /// Day                 Bit           Mask
        /// ----------------    -------    -----------------------------
        /// Sunday              0              0x01(1)
        /// Monday              1              0x02(2)   
        /// Tuesday             2              0x04(4)       
        /// Wednesday           3              0x08(8)           
        /// Thursday            4              0x10(16)           
        /// Friday              5              0x20(32)          
        /// Saturday            6              0x40(64)        
        /// </pre>
        /// </summary>
        /// <param name="dt">date to consider</param>
        /// <param name="dowMap">trading days of week</param>
        /// <returns>boolean indicating if the day of week of the date is set in the map.</returns>
        /// <seealso cref="DayOfWeekMap"/>
        public static bool IsTradingDOW(this System.DateTime dt, DayOfWeekMap dowMap)
        {
            int dow = (int)dt.DayOfWeek;  //                 C# dt.DOW      DateTime.DayOfWeek   .NET DOW
                                          //                 ----------    -------------------  -------------
            dow = 1 << dow;               // Sunday              0             Sunday             0
                                          // Monday              1             Monday             1
                                          // Tuesday             2             Tuesday            2
                                          // Wednesday           3             Wednesday          3
                                          // Thursday            4             Thursday           4
                                          // Friday              5             Friday             5
                                          // Saturday            6             Saturday           6

            return ((int)dowMap & dow) == dow;
        }

        /// <summary>
        /// Create a 7 character day of week map representation, one character per day starting with Sunday,
        /// with '-' for the days that are not in the map.  Values of 128 and above are returned as a number.
        /// </summary>
        /// <param name="dowMap">day of week map</param>
        /// <returns>string representing the dow as 7 character string</returns>
        public static string ToDOWString(this DayOfWeekMap dowMap)
        {
            char[] chars = new char[] { 'S', 'M', 'T', 'W', 'T', 'F', 'S' };

            int tz = (int)dowMap;

            // Values below 128 fit the seven day bits; others are shown as the number.
            if (tz < 128)
            {
                int i = 0;
                int j = 1; // bits = 2^n
                while (i < 7)
                {
                    if ((tz & j) == 0)
                        chars[i] = '-';
                    i++;
                    j <<= 1;
                }
                return new string(chars);
            }
            return tz.ToString();
        }
    }
}
