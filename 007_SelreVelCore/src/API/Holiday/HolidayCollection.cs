using System;
using System.Collections.Generic;
using System.Text;

using SelreVel.Logging;

using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapServerResp;

namespace SelreVel.Core.API.Holiday
{
    /// <summary>
    /// Process-wide holiday store, filled by a stream of responses: one main header followed by one
    /// response per holiday list.
    /// </summary>
    public class HolidayCollection
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const int GLOBAL_HOLIDAYS = 1;
        private static HolidayCollection holidayCollection = new HolidayCollection();

        private Boolean globalHolidayState;
        private int countExpected;
        private IDictionary<int, HolidayInfo> holidayHash = new AGSortedDictionary<int, HolidayInfo>();
        private HolidayInfo[] printableInfoSet = null;

        public static HolidayCollection Instance
        {
            get
            {
                return holidayCollection;
            }
        }

        /// <summary>
        /// A set of HolidayInfo instances that can be iterated for printing or debugging
        /// </summary>
        public HolidayInfo[] HolidayIDSet
        {
            get
            {
                // Cached snapshot, cleared on every Add; returns null while no lists are stored.
                if (printableInfoSet == null)
                {
                    if (holidayHash != null && holidayHash.Count > 0)
                    {
                        ICollection<HolidayInfo> values = holidayHash.Values;
                        printableInfoSet = new HolidayInfo[values.Count];
                        values.CopyTo(printableInfoSet, 0);
                    }
                }
                return printableInfoSet;
            }
        }

        /// <summary>
        /// Returns 0 for the header, 1 once the expected count is reached, and otherwise 0 or -1.
        /// -1 means an index gap was seen, meaning the header's clear was missed.
        /// </summary>
        internal int Parse(GetHolidaysResp resp)
        {
            if (resp.IsMain)
            {
                // The header resets the store and records the expected count that the later Add
                // calls compare against.
                holidayCollection.holidayHash.Clear();
                holidayCollection.globalHolidayState = (resp.State == GLOBAL_HOLIDAYS);
                holidayCollection.countExpected = resp.Count;
                return 0;
            }

            HolidayInfo hInfo = new HolidayInfo(resp.HolidayName, resp.Dates, resp.Id);
            int returnCode = 0;

            if (resp.Index > holidayHash.Count)
            {
                // we haven't called clear at the very beginning, clear interrupted 
                log.Warn("Expecting HolidayInfo Index " + holidayHash.Count + ", receiving " + resp.Index + " [" + resp.HolidayName + "]");
                returnCode = -1;
            }

            if (!holidayCollection.Add(hInfo))
            {
                return returnCode;
            }
            return 1;
        }

        private Boolean Add(HolidayInfo hInfo)
        {
            printableInfoSet = null;
            // Dictionary.Add throws on a duplicate HolidayID, so a repeated list fails the parse.
            holidayHash.Add(hInfo.HolidayID, hInfo);
            // since we've updated the hash ourselves, count == countExpected is a true indication
            return holidayHash.Count == countExpected;
        }

        /// <summary>
        /// Get Holiday status for specific holiday type
        /// </summary>
        /// <param name="holidayID">A valud HolidayID</param>
        /// <param name="holidayDate">Date to be checked against holiday date storage</param>
        /// <returns>Return true if the given date is actually a holiday; otherwise, return false</returns>
        public Boolean isHoliday(int holidayID, DateTime holidayDate)
        {
            // In global mode every lookup is redirected to the list with ID 1, whatever ID is
            // passed.
            if (globalHolidayState)
            {
                holidayID = GLOBAL_HOLIDAYS;
            }

            HolidayInfo hInfo;
            if (holidayHash.TryGetValue(holidayID, out hInfo))
            {
                if (hInfo != null)
                {
                    if (hInfo.Contains(holidayDate))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // for printing and debug purpose
        private String getHolInfoStrings()
        {
            StringBuilder sb = new StringBuilder();
            IEnumerator<KeyValuePair<int, HolidayInfo>> it = holidayHash.GetEnumerator();
            while (it.MoveNext())
            {
                sb.Append("<" + it.Current.Key + "> ---> <" + it.Current.Value.ToString() + ">");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get a printable debug string of holiday info
        /// </summary>
        /// <returns>Return a printable debug string of holiday info</returns>
        public String ToFullString()
        {
            return "globalHolidayState = " + globalHolidayState.ToString() + ", countExpected = " + countExpected + ", lists = " + getHolInfoStrings();
        }

        public override string ToString()
        {
            // Deliberately empty; use ToFullString for the contents.
            return String.Empty;
        }
    }
}
