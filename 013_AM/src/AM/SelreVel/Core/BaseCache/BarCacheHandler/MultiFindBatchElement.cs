/*
 * Collects instruments into one pending grouped request. The realTime, getFund and isFind flags
 * are fixed when the element is created with its first instrument. Each add refreshes lastAddTime,
 * and the caller sets RequestSent once the group has gone out.
 */
using AM.SelreVel.Core.BaseCache.Instruments;
using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    class MultiFindBatchElement
    {
        private DateTime lastAddTime;
        private bool realTime;
        private bool getFund;
        private bool rqstSent;
        private bool isFind;
        private IList<Instrument> instrumentSet;

        internal MultiFindBatchElement(Instrument firstInstrument, bool isFind, bool realTime, bool getFund)
        {
            instrumentSet = new List<Instrument>();
            instrumentSet.Add(firstInstrument);
            // Local clock time. It is refreshed on every add, so it tracks the most recent
            // addition rather than when the group was created.
            lastAddTime = DateTime.Now;
            rqstSent = false;
            this.realTime = realTime;
            this.isFind = isFind;
            this.getFund = getFund;
        }

        internal bool RealTime
        {
            get
            {
                return realTime;
            }
        }

        internal bool GetFund
        {
            get
            {
                return getFund;
            }
        }

        internal bool RequestSent
        {
            get
            {
                return rqstSent;
            }
            set
            {
                rqstSent = value;
            }
        }

        internal DateTime LastAddTime
        {
            get
            {
                return lastAddTime;
            }
        }

        internal IList<Instrument> InstrumentSet
        {
            get
            {
                return instrumentSet;
            }
        }

        internal bool IsFind
        {
            get
            {
                return isFind;
            }
        }

        internal void addInstrument(Instrument inst)
        {
            // Contains uses Instrument equality, so a repeated instrument is skipped. The add time
            // is still refreshed.
            if (!instrumentSet.Contains(inst))
            {
                instrumentSet.Add(inst);
            }
            lastAddTime = DateTime.Now;
        }
    }
}
