namespace SelreVel.Core.TimeServices
{
    using System;
    using System.Collections.Generic;

    using SelreVel.Core.Util;

    /// <summary>
    /// Daylight-saving ranges for one time zone key, with the offset applied while DST is in
    /// effect.
    /// </summary>
    internal sealed class AspenSummerTime
    {
        private int key;
        private int offset;
        private List<DateTimePair> dates;
        private bool isDatesListNonDST;

        internal AspenSummerTime(int key, int offset)
        {
            this.dates = new List<DateTimePair>();
            this.key = key;
            this.isDatesListNonDST = false;
            this.offset = offset;
            // A negative offset means the added ranges are the standard-time periods; the sign is
            // stored in the flag and the offset kept positive.
            if (offset < 0)
            {
                isDatesListNonDST = true;
                this.offset = -offset;
            }
        }

        /// <summary>
        /// Method: addDateRange
        /// Adds a date range to the time zone
        /// 
        /// Input parameters:
        /// start - the starting daye of the range
        /// end - the ending date of the range
        /// </summary>
        internal void addDateRange(DateTime start, DateTime end)
        {
            DateTimePair pair = new DateTimePair(start, end);
            this.dates.Add(pair);
        }

        /// <summary>
        /// Method: isDST
        /// Determines if the input time lies in one of the ranges of this time zone
        /// 
        /// Input Parameters:
        /// time - the time to compare with
        /// 
        /// Returns true if time lies in one of the date ranges of this time zone, 
        /// false if otherwise; the result is inverted when the ranges list non-DST periods
        /// </summary>
        internal bool isDST(DateTime time)
        {
            // Both range ends are inclusive and compared by raw ticks, so DateTime.Kind is
            // ignored; the first matching range decides the result.
            foreach (DateTimePair pair in this.dates)
            {
                if (pair.StartDate.Ticks <= time.Ticks)
                {
                    if (pair.EndDate.Ticks >= time.Ticks)
                    {
                        if (isDatesListNonDST)
                        {
                            return (false);
                        }
                        return (true);
                    }
                }
            }

            if (isDatesListNonDST)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Method: summerAdjustment
        /// Determines if the input time should receive and adjustment, and returns
        /// 
        /// Input Parameters:
        /// time - the time to compare with
        /// 
        /// Returns the amount of time to adjust if the time is in daylight saving time for this time
        /// zone, and 0 if otherwise
        /// </summary>
        internal int summerAdjustment(DateTime time)
        {
            if (isDST(time))
            {
                return (this.offset);
            }
            return (0);
        }
    }
}
