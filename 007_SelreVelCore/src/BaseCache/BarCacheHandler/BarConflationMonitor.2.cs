/*
 * ConflationIntervalEvent exposes a DQDelegate callback that, given a list of BarConflation items,
 * flushes those whose conflation interval has been reached, and skips the work once the sender
 * reports itself disposed. MultiFindBatchElement gathers distinct instruments for one batched
 * request, remembering when the last one was added, whether the request was sent, and its isFind,
 * realTime and getFund flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using System.Collections;
using SelreVel.Core.API.BarCaches;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    class ConflationIntervalEvent : IAspenDisposable
    {
        BarConflationMonitor _barMon;
        internal DQDelegate FlushConflationDelegate;


        private ConflationIntervalEvent()
        {
        }

        internal ConflationIntervalEvent(BarConflationMonitor barMon)
        {
            this._barMon= barMon;
            this.FlushConflationDelegate = new DQDelegate(ProcessConflationOnCoreThreadCallback);
        }

        /// <summary>
        /// Treats the work item as List&lt;BarConflation&gt;; items whose interval has not been
        /// reached are left untouched for a later call.
        /// </summary>
        public void ProcessConflationOnCoreThreadCallback(IAspenDisposable sender, object workitem)
        {
            List<BarConflation> spotlist = workitem as List<BarConflation>;
            if ((_barMon != null) && (!sender.IsDisposed))
            {
                foreach (BarConflation sp in spotlist)
                {
                    if (sp.ReachConflateInterval())
                    {
                        sp.FlushConflation();
                    }
                }
            }
        }
        bool isDisposed;
        public bool IsDisposed
        {
            get { return isDisposed; }
        }
        /// <summary>
        /// Only sets the flag that callers check; nothing is released.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
        }

    }

    internal class MultiFindBatchElement
    {
        DateTime lastAddTime;
        bool realTime, getFund;
        bool rqstSent;
        bool isFind;

        IList<Instruments.Instrument> instrumentSet;

        /// <summary>
        /// Duplicate instruments are ignored, but the add time is refreshed anyway, so even a
        /// duplicate add moves LastAddTime forward.
        /// </summary>
        internal void addInstrument(Instruments.Instrument inst)
        {
            if (!instrumentSet.Contains(inst))
                instrumentSet.Add(inst);
            lastAddTime = DateTime.Now;
        }

        /// <summary>
        /// A batch always starts with its first instrument and with no request sent.
        /// </summary>
        internal MultiFindBatchElement(Instruments.Instrument firstInstrument, bool isFind, bool realTime, bool getFund)
        {
            instrumentSet = new List<Instruments.Instrument>();
            instrumentSet.Add(firstInstrument);
            lastAddTime = DateTime.Now;
            rqstSent = false;
            this.realTime = realTime;
            this.isFind = isFind;
            this.getFund = getFund;
        }

        internal bool RealTime
        {
            get { return realTime; }
        }

        internal bool GetFund
        {
            get { return getFund; }
        }

        internal bool RequestSent
        {
            get { return rqstSent; }
            set { rqstSent = value; }
        }

        internal DateTime LastAddTime
        {
            get { return lastAddTime; }
        }

        internal IList<Instruments.Instrument> InstrumentSet
        {
            get { return instrumentSet; }
        }

        internal bool IsFind
        {
            get { return isFind; }
        }
    }
}
