/*
 * Stores one named holiday list as dates sorted by calendar day, so that Contains can
 * binary-search it. The constructor copies the dates and sorts them with HolidayComparer, and
 * Contains searches with the same comparer. This keeps the ordering and the lookup consistent, and
 * both ignore time of day.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;


namespace AM.SelreVel.Core.API.Holiday
{
    public class HolidayInfo
    {
        private string listName;
        private int holidayID;
        /// <summary>
        /// Kept sorted by year, month and day from construction on; duplicate dates are kept.
        /// </summary>
        private List<DateTime> dates = new List<DateTime>();


        public HolidayInfo(string listName, DateTime[] dates, int holidayID)
        {
            this.listName = listName;
            // dates must not be null, since its Length is read at once.
            for (int i = 0; i < dates.Length; i++)
            {
                this.dates.Add(dates[i]);
            }
            this.dates.Sort(new HolidayComparer());

            this.holidayID = holidayID;
        }

        /// <summary>
        /// Orders by year, then month, then day, and returns 0 for two values on the same day even
        /// when their times differ.
        /// </summary>
        private class HolidayComparer : IComparer<DateTime>
        {
            int IComparer<DateTime>.Compare(DateTime date1, DateTime date2)
            {
                if (date1.Year < date2.Year)
                {
                    return -1;
                }
                else
                {
                    if (date1.Year > date2.Year)
                    {
                        return 1;
                    }
                    else
                    {
                        if (date1.Month < date2.Month)
                        {
                            return -1;
                        }
                        else
                        {
                            if (date1.Month > date2.Month)
                            {
                                return 1;
                            }
                            else
                            {
                                if (date1.Day < date2.Day)
                                {
                                    return -1;
                                }
                                else
                                {
                                    if (date1.Day > date2.Day)
                                    {
                                        return 1;
                                    }
                                    else
                                    {
                                        return 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        public int HolidayID
        {
            get { return holidayID; }
        }

        public string ListName
        {
            get { return listName; }
        }

        public DateTime[] HolidayDates
        {
            // Returns a new array on each call, so callers cannot change the stored list through
            // it.
            get { return dates.ToArray<DateTime>(); }
        }

        public bool Contains(DateTime date)
        {
            // BinarySearch needs the list sorted by this same comparer; a stored day at midnight
            // matches a query for that day at any later time.
            return (this.dates.BinarySearch(date, new HolidayComparer()) >= 0);
        }

        private string getDateString()
        {
            StringBuilder str = new StringBuilder();
            DateTime prevDate = DateTime.MinValue;
            foreach (DateTime date in dates)
            {
                // prevDate starts in year 1, so the first date normally begins with a line break,
                // and each change of year starts a new line; ToShortDateString follows the current
                // culture.
                if (date.Year != prevDate.Year)
                    str.Append("\n");
                str.Append(" " + date.ToShortDateString());
                prevDate = date;
            }
            return str.ToString();
        }

        public override string ToString()
        {
            return "listName = " + this.ListName + ", holidayID = " + this.HolidayID + ", dates = " + getDateString();
        }
    }
}
