using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelreVel.Core.BaseCache.TimeSeries.BarDateCalc
{
    internal abstract class BaseBDC : IBarDateCalculator
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        protected List<InstrumentData> instDatas;
        protected DataRules dataRules;
        protected BarWidthVal barWidth;
        protected bool initializationSuccess;

        protected abstract bool UseSessions { get; }
        public abstract int BarCount(DateTime startDate, DateTime endDate);
        public abstract int BarsPerDay(DayOfWeek dow);
        public abstract DateTime BarOffset(DateTime refTime, int offset);


        protected BaseBDC(List<InstrumentData> instDatas, DataRules dataRules, BarWidthVal barWidth)
        {
            this.instDatas = instDatas;
            this.dataRules = dataRules;
            this.barWidth = barWidth;
            this.initializationSuccess = false;
        }
        protected bool IsWeekendOrHoliday(DateTime date)// ignores sessions, checks all instruments if dataRules.AllTimes==true
        {
            if (IsWeekend(date) || IsHoliday(date)) return true;
            return false;
        }
        protected bool IsWeekend(DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday) return true;
            return false;
        }
        protected bool IsHoliday(DateTime date)// ignores sessions, checks all instruments if dataRules.AllTimes==true
        {
            if (this.dataRules.AllTimes)
            {
                foreach (InstrumentData inst in instDatas)
                {
                    if (!HolidayCollection.Instance.isHoliday(inst.HolidayID, date)) return false;
                }
                return true;// all insts returned holidays for this date
            }
            foreach (InstrumentData inst in instDatas)
            {
                if (HolidayCollection.Instance.isHoliday(inst.HolidayID, date)) return true;
            }
            return false;// no insts returned holidays for this date
        }
        /// <summary>
        /// prunes continuous contracts from time bar series if they are identical to other contracts in the set.
        /// Assumes that the list is small.  O(n^2) if we remove one instrument for each comparison, and O(n^3) if 
        /// we remove none.  Therefore, if the list is large this will be quite slow (and we wouldn't of used the two-contract bar min and max abilities in that case
        /// anyway).
        /// </summary>
        private void PruneInstruments()
        {
            for (int l = instDatas.Count, i = 0; i < l - 1; i++)
            {
                // we let denseness depend upon the first pair in a series of identical pairs.  i.e.
                // 1,1,1 leads to 1 and 2,2 leads to 2
                // having 1,3,3 would lead to the result 1,3 because the 3s form their own series different
                // than 1.
                for (int k = i + 1; k < l; )
                {
                    if (IdenticalSessionsHolidays(instDatas[i], instDatas[k]))
                    {
                        instDatas.RemoveAt(k);
                        l--;
                    }
                    else
                    {
                        k++;
                    }
                }
            }
        }
        internal virtual bool Initialize()
        {
            // others may check more things, but if these aren't initialized, you can't do anything
            if (this.dataRules == null) return false;
            if (this.barWidth == null) return false;
            if (this.instDatas == null) return false;

            // remove any superfluous instruments.  Superfluous instruments are continuous contracts
            // that are identical to the others in the list.
            PruneInstruments();
            return true;
        }
        /// <summary>
        /// we must have exact matching in these categories because we're deriving a barndex count from time, and they need to be the same.
        /// duplicate instruments can be ignored at this level, but the bdc must do them specially b/c that process is inst-type specific.
        /// </summary>
        private bool IdenticalSessionsHolidays(InstrumentData inst1, InstrumentData inst2)
        {
            if (inst1.HolidayID != inst2.HolidayID) return false;
            if (!(UseSessions && this.dataRules.UserSession == null)) return true;
            // both instruments must have the same sessions (comparable sessions that is.. the dataRules may exclude some sess.)
            List<OpenCloseTime> openCloses1 = inst1.OpenCloseTimes;
            List<OpenCloseTime> openCloses2 = inst2.OpenCloseTimes;
            if (openCloses1.Count != openCloses2.Count) return false;
            for (int i = 0; i < openCloses1.Count; i++)
            {
                if (0 == ((int)this.dataRules.IncludedSessions & (1 << i))) continue;// we're not using this session so ignore it
                OpenCloseTime oc1 = openCloses1[i];
                OpenCloseTime oc2 = openCloses2[i];
                if (!oc1.Equals(oc2)) return false;// if any session is not equal, return false
            }
            return true;// all sessions obviously match
        }
        internal bool IsCompatible(List<InstrumentData> instdatas, DataRules dataRules, BarWidthVal barWidth)
        {
            if (instdatas == null || dataRules == null || barWidth == null) return false;
            if (!this.dataRules.Equals(dataRules)) return false;
            if (!this.barWidth.Equals(barWidth)) return false;

            // even if the instdatas are not identical they may be identical in the ways that matter to us
            // i.e. they may differ only in that they are front contracts vs. continuous contracts.
            foreach (InstrumentData inst in instdatas)
            {
                bool instIdentical = false;
                foreach (InstrumentData instdata in this.instDatas)
                {
                    if (IdenticalSessionsHolidays(inst, instdata))
                    {
                        instIdentical = true;
                        break;
                    }
                }
                if (!instIdentical) return false;
            }
            return true;// all instdatas are compatible
        }
    }
}
