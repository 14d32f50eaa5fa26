/*
 * Holds one named holiday list: an ID, a name and its dates. The dates are kept sorted by calendar
 * day, so membership can be found by binary search. The constructor copies and sorts the dates,
 * and Contains searches them with the same day-only comparer. The read-only properties and
 * ToString expose the list for display and logging.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.Holiday
{
    [System.ComponentModel.TypeConverter(typeof(LocalizableTypeConverter))]
    public class HolidayInfo
    {
        private string listName;
        /// <summary>
        /// Kept sorted by HolidayComparer from construction on, and Contains depends on that order.
        /// Several dates on the same day are all kept.
        /// </summary>
        private List<DateTime> dates = new List<DateTime>();
        private int holidayID;

        /// <summary>
        /// Copies every entry of dates, so later changes to the caller's array don't reach this
        /// object. A null array throws at dates.Length.
        /// </summary>
        public HolidayInfo(string listName, DateTime[] dates, int holidayID)
        {
            this.listName = listName;
            for (int i = 0; i < dates.Length; i++)
            {
                this.dates.Add(dates[i]);
            }
            // Contains passes this same comparer to BinarySearch, and the search is only valid on
            // a list sorted this way. Any other order would make it miss dates that are present.
            this.dates.Sort(new HolidayComparer());
            this.holidayID = holidayID;
        }

        [LocalizableCategory("Holiday ID", typeof(HolidayInfo))]
        [LocalizableDescription("HolidayID.Description", typeof(HolidayInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int HolidayID
        {
            get { return holidayID; }
        }

        [LocalizableCategory("Holiday ID", typeof(HolidayInfo))]
        [LocalizableDescription("ListName.Description", typeof(HolidayInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public string ListName
        {
            get { return listName; }
        }

        [LocalizableCategory("Holiday ID", typeof(HolidayInfo))]
        [LocalizableDescription("HolidayDates.Description", typeof(HolidayInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public DateTime[] HolidayDates
        {
            // ToArray builds a new array on each call, so callers can't reorder or change the
            // stored list through it.
            get { return dates.ToArray(); }
        }

        /// <summary>
        /// Orders dates by year, then month, then day only, so the time of day is ignored. For
        /// example, 5 March 10:00 and 5 March 18:30 compare as equal.
        /// </summary>
        private class HolidayComparer : IComparer<DateTime>
        {
            int IComparer<DateTime>.Compare(DateTime date1, DateTime date2)
            {
                // coompare year
                if (date1.Year < date2.Year)
                {
                    return -1;
                }
                else if (date1.Year > date2.Year)
                {
                    return 1;
                }

                // compare month
                if (date1.Month < date2.Month)
                {
                    return -1;
                }
                else if (date1.Month > date2.Month)
                {
                    return 1;
                }

                // compare day
                if (date1.Day < date2.Day)
                {
                    return -1;
                }
                else if (date1.Day > date2.Day)
                {
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// True when any stored date falls on the same calendar day as date, whatever its time of
        /// day.
        /// </summary>
        public Boolean Contains(DateTime date)
        {
            return dates.BinarySearch(date, new HolidayComparer()) >= 0;
        }

        private string getDateString()
        {
            StringBuilder sb = new StringBuilder();
            // MinValue has year 1, so the first date normally starts a new line. Each later change
            // of year starts another line.
            DateTime prev = DateTime.MinValue;
            foreach (DateTime d in dates)
            {
                if (d.Year != prev.Year)
                {
                    sb.Append("\n");
                }
                sb.Append(" " + d.ToShortDateString());
                prev = d;
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return "listName = " + ListName + ", holidayID = " + HolidayID.ToString() + ", dates = " + getDateString();
        }
    }
}
