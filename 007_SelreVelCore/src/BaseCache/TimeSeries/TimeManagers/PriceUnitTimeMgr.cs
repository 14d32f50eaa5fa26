using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.Core.BaseCache.TimeSeries.TimeManagers
{
    /// <summary>
    /// Time manager for price unit bars: its times come from the times of the given bar sets rather
    /// than from a fixed grid.
    /// </summary>
    internal class PriceUnitTimeMgr : TimeManager
    {
        List<List<PriceUnitBar>> barSet;
        internal PriceUnitTimeMgr(BarWindowState barWindowState, BarWidthVal barWidthVal, TimeKeeper timeKeeper, List<List<PriceUnitBar>> barSet)
            : base(barWindowState, barWidthVal, timeKeeper)
        {
            this.barSet = barSet;
        }

        protected override void InitializeCurrentTicks()
        {
            // Gathers twice BarsBack times and then keeps only the newest barBack of them.
            int barBack = BarsBack * 2;
            BuildAllTimes(barBack);

            while (timeArray.Count > barBack)
            {
                timeArray.RemoveAt(0);
            }
        }

        protected override void InitializeHistoricalTicks()
        {
            int barBack = BarsBack * 2;
            BuildAllTimes(barBack);

            int midpt = RefBarIndex;
            // Drops the oldest times so that at most barBack times remain up to and including the
            // reference bar.
            int remove = midpt + 1 - barBack;
            if (remove > 0)
            {
                timeArray.RemoveRange(0, remove);
                ClearRefBarCache();
            }

            midpt = RefBarIndex;
            // Keeps only BarsForward times after the reference bar.
            remove = timeArray.Count - (midpt + BarsForward + 1);
            if (remove > 0)
            {
                timeArray.RemoveRange(midpt + BarsForward + 1, remove);
            }
        }

        protected override int ProcessNewTick(DateTime updateTime)
        {
            // Since this is a time of last CurBar
            // handling is same as that of live bars
            if (timeArray.Count == 0)
            {
                timeArray.Add(updateTime);
                return 0;
            }

            int index = timeArray.BinarySearch(updateTime);
            if (index >= 0)
            {
                return index;
            }

            if (updateTime < timeArray[0])
            {
                // This scenario should not occur
                //  As soon as we start getting
                // messages we will always be buildign
                // the live bar
                return int.MinValue;
            }

            index = ~index;
            if (index == timeArray.Count)
            {
                // If we are collecting barsBack bars past the resident bar for forecast
                if (RefBarTime != DateTime.MaxValue &&
                    (timeArray.Count - (RefBarIndex + 1)) >= BarsForward)
                {
                    return int.MinValue;
                }

                //Hope this is not that often. Would end up in O(n^2)
                timeArray.Add(updateTime);
            }
            else
            {
                timeArray.Insert(index, updateTime);
            }

            return index;
        }

        private void BuildAllTimes()
        {
            foreach (List<PriceUnitBar> beneathBars in barSet)
            {
                if (beneathBars != null && beneathBars.Count != 0)
                {
                    foreach (PriceUnitBar beneathBar in beneathBars)
                    {
                        if (!timeArray.Contains(beneathBar.Time))
                            timeArray.Add(beneathBar.Time);
                    }
                }
            }
            timeArray.Sort(SelreVel.Core.API.TimeServices.AspenDate.DTC);
            barSet = null;
        }
        /// <summary>
        /// Takes up to barbacks of the newest distinct times from each set and merges them, and
        /// clears barSet, so this can run only once.
        /// </summary>
        private void BuildAllTimes(int barbacks)
        {
            foreach (List<PriceUnitBar> beneathBars in barSet)
            {
                if (beneathBars != null && beneathBars.Count != 0)
                {
                    List<DateTime> beneathBarSet = beneathBars.Select(item => item.Time).Distinct<DateTime>().ToList<DateTime>();
                    beneathBarSet.Sort(SelreVel.Core.API.TimeServices.AspenDate.DTC);
                    int indexdiff = (barbacks >= beneathBarSet.Count) ? 0 : (beneathBarSet.Count - barbacks);
                    for (int i = indexdiff; i < beneathBarSet.Count; i++)
                    {
                        if (!timeArray.Contains(beneathBarSet[i]))
                        {
                            timeArray.Add(beneathBarSet[i]);
                        }
                    }
                }
            }
            // With one set the times were added in order already; several sets need a merge sort.
            if (barSet.Count > 1) timeArray.Sort(SelreVel.Core.API.TimeServices.AspenDate.DTC);
            barSet = null;
        }
    }
}
