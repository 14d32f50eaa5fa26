using System;
using System.Collections.Generic;
using System.Text;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.API.Holiday;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;
using SelreVel.Core.API.Util;

namespace AM.SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// Builds one VOCV per trading session from a fixed set of daily session times, skipping
    /// weekends and holidays, and keeps a cache that is rebuilt whenever it covers fewer than two
    /// days past now.
    /// </summary>
    public class VOCVBuilder
    {
        private const int MIN_VOCV_DAYS_IN_FUTURE = 2;
        private List<VOCV> vocvCache = null;
        private ICollection<OpenCloseTime> openCloseTimes;
        private int beforeOpen = 0,
                  afterClose = 0;
        private int holidayID;
        private OpenCloseTime mondayEarlySession = null;

        /// <summary>
        /// When exactly two sessions are given and the first contains the second, a copy of the
        /// second shifted back one day (1440 minutes) is added as an extra Monday session; for
        /// example 1020..960 on the previous day becomes -420..-480 relative to Monday midnight.
        /// </summary>
        internal VOCVBuilder(ICollection<OpenCloseTime> openCloseTimes, int holidayID)
        {
            this.openCloseTimes = openCloseTimes;

            if (openCloseTimes.Count == 2)
            {
                IEnumerator<OpenCloseTime> en = openCloseTimes.GetEnumerator();
                if (en.MoveNext())
                {
                    OpenCloseTime first = en.Current;
                    if (en.MoveNext())
                    {
                        OpenCloseTime second = en.Current;

                        if (first.OpenTimeMSM <= second.OpenTimeMSM && first.CloseTimeMSM >= second.CloseTimeMSM)
                        {
                            mondayEarlySession = new OpenCloseTime(second.OpenTimeMSM - 1440,
                                second.CloseTimeMSM - 1440, second.TZ);
                        }
                    }
                }
            }

            this.holidayID = holidayID;
        }

        // what dates are covered by the cache
        private DateTime VocvRangeEnd
        {
            get
            {
                // An empty cache reports MinValue as its end, so the rebuild test in GetVOCVs
                // always fires.
                if (vocvCache == null || vocvCache.Count == 0)
                    return DateTime.MinValue;

                VOCV last_vocv = vocvCache[vocvCache.Count - 1];
                return last_vocv.Close.Date;
            }
        }
        private DateTime VocvRangeStart
        {
            get
            {
                // An empty cache reports MaxValue as its start, so no request can take the cached
                // path.
                if (vocvCache == null || vocvCache.Count == 0)
                    return DateTime.MaxValue;

                VOCV first_vocv = vocvCache[0];
                return first_vocv.Open.Date;
            }
        }

        // the main API function
        internal List<VOCV> GetVOCVs(DateTime startDate, DateTime endDate)
        {
            // Only whole days are compared below, so times of day on the inputs are dropped.
            startDate = startDate.Date;
            endDate = endDate.Date;
            // Local machine time, not New York time, decides whether the cache is stale.
            DateTime now = DateTime.Now;

            // if the end date is today we will need to rebuild the cache every minute or so
            // so we'll rebuild it in advance
            if (now.AddDays(MIN_VOCV_DAYS_IN_FUTURE) >= VocvRangeEnd)
                vocvCache = BuildVOCVs(startDate, now.AddDays(MIN_VOCV_DAYS_IN_FUTURE));     // always building from startDate, not the start of the cache

            List<VOCV> everything = null;
            
            // When the cache does not cover the whole range, a fresh list is built and the cache
            // is left as it is.
            if (startDate >= VocvRangeStart && endDate <= VocvRangeEnd) // this is the happy path, when the cache covers all asked-for days
            {
                int found_start = 0;
                for (; found_start < vocvCache.Count; found_start++)
                {
                    VOCV vocv = vocvCache[found_start];
                    if (vocv.Open.Date >= startDate)
                        break;
                }

                int found_end = vocvCache.Count - 1;
                for (; found_end >= 0; found_end--)
                {
                    VOCV vocv = vocvCache[found_end];
                    if (vocv.Close.Date <= endDate)
                        break;
                }

                // The result is a copy, so callers can change the list without touching the cache.
                everything = new List<VOCV>(vocvCache.GetRange(found_start, found_end - found_start + 1));
            }

            if (everything == null) // we need to build new VOCVs, either because this range wasn't covered or there were no sessions for a whole day
                everything = BuildVOCVs(startDate, endDate);

            return everything;
        }

        // Go back a day, counting back from startDate as many days as need to be considered holidays
        // (None of these holidays will be requested, so we can save some time by ignoring these holidays.)
        private DateTime getTmpStartDate(DateTime startDate)
        {
            // The day before startDate must be a trading day, because BuildVOCVs drops that day's
            // first session, which needs a neighbour on both sides.
            DateTime tmp_startDate = startDate.AddDays(-1);
            // This loops forever if every earlier day is a weekend or holiday.
            while (IsWeekendOrHoliday(tmp_startDate))
            {
                tmp_startDate = tmp_startDate.AddDays(-1);
            }
            return tmp_startDate;
        }

        // Go forward a day, counting forward from endDate as many days as need to be considered holidays
        // (None of these holidays will be requested, so we can save some time by ignoring these holidays.)
        private DateTime getTmpEndDate(DateTime endDate)
        {
            // The mirror of getTmpStartDate: the day after endDate must be a trading day whose
            // last session gets dropped.
            DateTime tmp_endDate = endDate.AddDays(1);
            while (IsWeekendOrHoliday(tmp_endDate))
            {
                tmp_endDate = tmp_endDate.AddDays(1);
            }
            return tmp_endDate;
        }


        // determine all the VOCVs for trading days
        private List<VOCV> BuildVOCVs(DateTime startDate, DateTime endDate)
        {
            // One trading day is padded onto each end so every session kept has a session on each
            // side to split the gap against.
            DateTime tmp_startDate = getTmpStartDate(startDate);
            DateTime tmp_endDate = getTmpEndDate(endDate);

            // create the uncomplete VOCVs in order - these have all their fields except the ValidOpen/ValidClose edges filled in
            AGSortedDictionary<DateTime, VOCV> myVocvs = initVOCVs(tmp_startDate, tmp_endDate);

            // convert SortedDictionary<DateTime, VOCV> (a read_only structure) to a List<DateTime>
            List<DateTime> tradeDates = new List<DateTime>(myVocvs.Keys);
            
            // the first VOCV is invalid - the outside edges of it were never set - you need the next day to set it
            // (when indexing myVocvs[tradeDates[indx]], then indx is the index of tradeDates, which is not the same as the index of myVocvs)
            VOCV col_vocv = myVocvs[tradeDates[0]];
            // A single session in the padded range makes tradeDates[cnt - 1] the same key as
            // tradeDates[0], and an empty range throws on tradeDates[0].
            int cnt = myVocvs.Count; // cache the size, because we know that it won't change
            
            // go through all the days
            for (int i = 1; i < cnt; i++)
            {
                VOCV order_vocv = myVocvs[tradeDates[i]];
                // Each adjacent pair is processed once, in order of open time, so each VOCV gets
                // its open edges from its predecessor and its close edges from its successor.
                setOpensAndCloses(col_vocv, order_vocv);
                col_vocv = order_vocv;
            }

            // the first one and the last one are not yet valid, as the last days' open needs the next day, and the first needs the previous day
            myVocvs.Remove(tradeDates[0]);
            myVocvs.Remove(tradeDates[cnt - 1]);
            
            // initVOCVs returns everything we need, but we only want the days in the range startDate -> endDate, so we make the new list
            List<VOCV> everything = new List<VOCV>(myVocvs.Values);
            return everything;
        }

        private void processSession(int openTimeMSM, int closeTimeMSM, int tz, IDictionary<DateTime, VOCV> myVocvs, DateTime tradeDate, int sesNum)
        {
            // convert whatever hours were being used into NY
            DateTime new_open  = AspenTimeZoneInfo.Convert(tz, 11, tradeDate.AddMinutes(openTimeMSM));
            DateTime new_close = AspenTimeZoneInfo.Convert(tz, 11, tradeDate.AddMinutes(closeTimeMSM));

            if (new_open > new_close)
                throw new Exception("Error: session open later than session close");

            VOCV order_day = new VOCV(DateTime.MinValue, DateTime.MinValue,
                                      new_open, new_close,
                                      DateTime.MinValue, DateTime.MinValue,
                                      tradeDate, sesNum);
            // Sessions are keyed by New York open time, so two sessions that open at the same
            // instant make Add throw.
            myVocvs.Add(order_day.Open, order_day);
        }

        // make new VOCVS for each day in all the days given
        private AGSortedDictionary<DateTime, VOCV> initVOCVs(DateTime startDate, DateTime endDate)
        {
            AGSortedDictionary<DateTime, VOCV> myVocvs = new AGSortedDictionary<DateTime, VOCV>();
            // go through all the days
            for (DateTime day = startDate; day <= endDate; day = day.AddDays(1))
            {
                if (IsWeekendOrHoliday(day)) // skip weekend and holiday trading days (in histories, these trading days must have at least one tick inside)
                    continue;

                int ses_num = 0;
                // The Monday session goes first and takes session number 0, so the rule below that
                // checks for ses_num == 0 never treats a Monday session as the all-day case.
                if (day.DayOfWeek == DayOfWeek.Monday && mondayEarlySession != null)
                {
                    int openTimeMSM = mondayEarlySession.OpenTimeMSM;
                    int closeTimeMSM = mondayEarlySession.CloseTimeMSM;
                    processSession(openTimeMSM, closeTimeMSM, mondayEarlySession.TZ, myVocvs, day, ses_num);
                    ses_num++;
                }

                // go through all the sessions in the one day
                foreach (OpenCloseTime session in openCloseTimes)
                {
                    int openTimeMSM = session.OpenTimeMSM;
                    int closeTimeMSM = session.CloseTimeMSM;

                    // With a Monday session configured, only the first configured session is
                    // processed each day.
                    bool doBreak = mondayEarlySession != null;
                    
                    // A first session whose open equals its close stands for a whole-day session,
                    // 00:00 to 23:59, and nothing after it is used that day.
                    if (ses_num == 0 && openTimeMSM == closeTimeMSM)
                    {
                        // Sat, Sun, Holiday -
                        // some instruments have entries in the history file for Sat, Sun, and holiday, but no trades
                        // (these instruments all have weekend and holiday sessions that open and close at the same time)
                        openTimeMSM = 0;
                        closeTimeMSM = 1439;   // 24h
                        doBreak = true;
                    }
                    else if (openTimeMSM == closeTimeMSM)
                    {
                        // if we did not start the day with a 24h day, then the first session should never have
                        // the same open and closed time:  if it's a weekend down there, nothing can be accessed
                        break;
                    }
                    
                    processSession(openTimeMSM, closeTimeMSM, session.TZ, myVocvs, day, ses_num);
                    ses_num++;
                    if (doBreak)
                        break;
                }
            }
            return myVocvs;
        }

        /// <summary>
        /// Determine which time in the middle of the market closure or reopening to use as the dividing time, 
        /// where the all-data (not just valid) session closed.
        /// Overnight and Over-the-weekend sessions should be longer (with empty data) than a regular halt.
        /// </summary>
        /// <param name="close">close of session</param>
        /// <param name="nextOpen">open of the next session</param>
        /// <returns></returns>
        private DateTime choose_split_time(DateTime close, DateTime nextOpen)
        {
            // Sessions that touch or overlap are split at the close.
            if (close >= nextOpen)
                return close;

            TimeSpan diff = nextOpen - close;
            long diffMin = diff.Ticks / TimeSpan.TicksPerMinute;
            
            // The gap is split nearer the next open the shorter it is: 7/8 of the way for up to
            // 1h, 3/4 for up to 8h, half beyond that, rounded up. For example, a 40-minute gap
            // gives (40*7+7)/8 = 35 minutes after the close, and a 16h overnight gap gives 480
            // minutes after the close.
            if (diffMin <= 60)                  // less than 1h
                diffMin = (diffMin * 7 + 7) / 8;
            else
                if (diffMin <= 8 * 60)          // less than 8h
                diffMin = (diffMin * 3 + 3) / 4;
            else
                diffMin = (diffMin + 1) / 2;    // more than 8h
            
            return close.AddMinutes(diffMin);
        }

        /// <summary>
        /// Determine the valid open for one VOCV and the valid close for the previous VOCV.
        /// Either the first one may be null or the second one may be null.
        /// The VOCVs open' and close' fields were determined already in initVOCVs()
        /// </summary>
        /// <param name="first">the VOCV with the earlier trading day</param>
        /// <param name="second">the VOCV with the later  trading day</param>
        private void setOpensAndCloses(VOCV first, VOCV second)
        {
            DateTime first_vocv_close = first.Close;
            DateTime second_vocv_open = second.Open;

            // Sessions sorted by open time must not overlap across the boundary, so an open
            // earlier than the previous close throws.
            if (second_vocv_open.CompareTo(first_vocv_close) < 0)
            {
                throw new Exception("Error:  session overlap");
            }
            
            // Back-to-back sessions share a single boundary instant for all four edges.
            if (second_vocv_open.Equals(first_vocv_close))
            {
                /// all data valid close and open are the same, close is open if they are the same
                /// inside
                first.ValidClose   = new DateTime(first_vocv_close.Ticks);
                first.AllDataValidClose = new DateTime(first_vocv_close.Ticks);
                second.ValidOpen   = new DateTime(first_vocv_close.Ticks);
                second.AllDataValidOpen = new DateTime(first_vocv_close.Ticks);
            }
            else
            {
                // some nonequal time in the middle
                DateTime split_time = choose_split_time(first_vocv_close, second_vocv_open);

                first.AllDataValidClose = new DateTime(split_time.Ticks);
                second.AllDataValidOpen = new DateTime(split_time.Ticks);

                // outside edges
                first.ValidClose = first_vocv_close.AddMinutes(afterClose);
                // The valid close is capped at the split time, so it never reaches into the next
                // session's data window.
                if (first.ValidClose.CompareTo(split_time) > 0)   // after close can't be after the second open
                    first.ValidClose = new DateTime(split_time.Ticks);

                second.ValidOpen = second_vocv_open.AddMinutes(beforeOpen);
                // When beforeOpen is 0 this is never true, because the open is always later than
                // the split.
                if (second.ValidOpen.CompareTo(split_time) < 0)
                    second.ValidClose = new DateTime(split_time.Ticks);
            }
        }

        private bool IsWeekendOrHoliday(DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                return true;

            // A negative holidayID means no holiday calendar, so only Saturday and Sunday are
            // skipped.
            if (holidayID < 0)
                return false;

            return HolidayCollection.Instance.isHoliday(holidayID, date);
        }

        // Valid Open, Open, Close, Valid Close, Trade Date, and Session Number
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
                get
                {
                    return allDataValidOpen;
                }
                set
                {
                    allDataValidOpen = value;
                }
            }
            internal DateTime ValidOpen
            {
                get
                {
                    return validOpen;
                }
                set
                {
                    validOpen = value;
                }
            }
            internal DateTime Open
            {
                get
                {
                    return open;
                }
            }
            internal DateTime Close
            {
                get
                {
                    return close;
                }
            }
            internal DateTime ValidClose
            {
                get
                {
                    return validClose;
                }
                set
                {
                    validClose = value;
                }
            }
            internal DateTime AllDataValidClose
            {
                get
                {
                    return allDataValidClose;
                }
                set
                {
                    allDataValidClose = value;
                }
            }
            internal DateTime TradeDate
            {
                get
                {
                    return tradeDate;
                }
            }            
            internal int SessionNumber
            {
                get
                {
                    return sessionNumber;
                }
            }

            /// <summary>
            /// Picks the all-data edge or the tighter valid edge.
            /// </summary>
            internal DateTime SelectedValidOpen(bool allData)
            {
                return allData ? AllDataValidOpen : ValidOpen;
            }
            internal DateTime SelectedValidClose(bool allData)
            {
                return allData ? AllDataValidClose : ValidClose;
            }

            public override string ToString()
            {
                return "AO:" + AllDataValidOpen.ToString() + ", VO:" + ValidOpen.ToString() +
                       ", OP:" + Open.ToString() + ", CL:" + Close.ToString() +
                       ", VC:" + ValidClose.ToString() + ", AC:" + AllDataValidClose.ToString() +
                       ", TD:" + TradeDate.ToString() + ", SN:" + SessionNumber.ToString();
            }
        }
    }
}
