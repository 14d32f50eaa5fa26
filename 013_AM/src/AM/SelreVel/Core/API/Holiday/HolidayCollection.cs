/*
 * Holds holiday date lists keyed by holiday ID, filled from a sequence of GetHolidaysResp messages
 * and queried by isHoliday. A main response starts a new load: it clears the lists and records
 * whether the global list applies and how many lists to expect. Each later response adds one
 * HolidayInfo, and Parse returns true once the expected count is reached. Parse always writes to
 * the shared Instance, whichever object it is called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AM.SelreVel.Core.API.Util;
using SelreVel.Core.API.Util;
using AM.SelreVel.Core.Msg.asapServerResp;


namespace AM.SelreVel.Core.API.Holiday
{
    public class HolidayCollection
    {
        private bool globalHolidayState = false;
        private int countExpected = 0;
        /// <summary>
        /// Keyed by holiday ID; filled only through Add and emptied at the start of each load.
        /// </summary>
        private IDictionary<int, HolidayInfo> holidayHash = new AGSortedDictionary<int, HolidayInfo>();
        public HolidayCollection() { }
        private static HolidayCollection holidayCollection = new HolidayCollection();
        private const int GLOBAL_HOLIDAYS = 1;
        /// <summary>
        /// Cached array of the lists, built lazily by HolidayIDSet and cleared by each Add.
        /// </summary>
        private HolidayInfo[] printableInfoSet;


        public static HolidayCollection Instance
        {
            get { return holidayCollection; }
        }

        public HolidayInfo[] HolidayIDSet
        {
            get
            {
                // Returns null rather than an empty array when no lists are loaded.
                if (printableInfoSet == null && holidayHash != null && holidayHash.Count > 0)
                {
                    ICollection<HolidayInfo> values = holidayHash.Values;
                    printableInfoSet = new HolidayInfo[values.Count];
                    values.CopyTo(printableInfoSet, 0);
                }
                return printableInfoSet;
            }
        }


        internal bool Parse(GetHolidaysResp resp)
        {
            if (resp.IsMain) // first of the list
            {
                holidayCollection.holidayHash.Clear();
                holidayCollection.globalHolidayState = (resp.State == 1);
                holidayCollection.countExpected = resp.Count;
                return false; // GetHolidaysResp is no listname, since listname was fouind in the secondary HReq
            }
            // Example: a main response with Count 3 followed by three list responses makes Parse
            // return false for the main response and for the first two lists, then true for the
            // third.
            return holidayCollection.Add(new HolidayInfo(resp.HolidayName, resp.Dates, resp.Id));
        }

        private bool Add(HolidayInfo hInfo)
        {
            printableInfoSet = null;
            holidayHash.Add(hInfo.HolidayID, hInfo);
            if (holidayHash.Count == countExpected)
                return true;
            return false;
        }



        /// <summary>
        /// Returns false when the list is missing or null or the date is not in it. With
        /// globalHolidayState set, every ID is replaced by list 1, so isHoliday(7, d) checks list
        /// 1.
        /// </summary>
        public bool isHoliday(int holidayID, DateTime holidayDate)
        {
            // Checking HolidayID
            if (globalHolidayState) // global Holidays
                holidayID = GLOBAL_HOLIDAYS; // 1
            if (holidayHash.ContainsKey(holidayID))
            {
                HolidayInfo hInfo = holidayHash[holidayID];
                if (hInfo != null)
                    return hInfo.Contains(holidayDate);
            }
            return false;
        }


        private string getHolInfoStrings()
        {
            StringBuilder str = new StringBuilder();
            IEnumerator<KeyValuePair<int, HolidayInfo>> hashItems = holidayHash.GetEnumerator();
            while (hashItems.MoveNext())
            {
                str.Append("<" + hashItems.Current.Key + "> ---> <" + hashItems.Current.Value.ToString() + ">");
            }
            return str.ToString();
        }

        public string ToFullString()
        {
            return "globalHolidayState = " + globalHolidayState + ", countExpected = " + countExpected + ", lists = " + getHolInfoStrings();
        }

        /// <summary>
        /// Returns an empty string; ToFullString gives the state and every list.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
