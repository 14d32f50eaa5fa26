using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Runs a timer while conflation is enabled and queues flushes of conflated instruments on
    /// CoreDQ.
    /// </summary>
    internal class BarConflationMonitor
    {
        /// <summary>
        /// Timer intervals are in milliseconds, so 5000 is five seconds.
        /// </summary>
        private const int REVIEW_RATE_IN_SEC = 5000; // Review the conflation interval
                                                     // per 5 second
        private CoreMain m_coreMain = null; // Reference to core main
        private Boolean m_enableConflate = false; // Conflate or not

        private System.Timers.Timer m_reviewTimer = null;  // The monitor start with the timer

        private ConflationIntervalEvent m_conflateEvent = null;   // The related core event

        internal CoreMain coreMain
        {
            get
            {
                return m_coreMain;
            }
        }

        /// <summary>
        /// Return the flag for enable or disable conflating bars for all instruments
        /// </summary>
        /// <returns>true - conflate bar, false - no conflatiing bar and review all bars and push it out</returns>
        internal Boolean EnableConflate
        {
            get
            {
                lock (this)
                {
                    return m_enableConflate;
                }
            }
            set
            {
                lock (this)
                {
                    if (value != m_enableConflate)
                    {
                        if (!value)
                        {
                            // Pending bars are flushed before the flag is cleared.
                            FlushConflatedAll();
                        }
                        else if (BarConflationAdmin.ConflateRateInSec <= 0)
                        {
                            m_enableConflate = false;
                            return;
                        }
                        m_enableConflate = value;
                        if (m_enableConflate)
                        {
                            // Only one timer exists at a time. It is disposed on disable and made
                            // again on the next enable.
                            if (m_reviewTimer == null)
                            {
                                m_reviewTimer = new System.Timers.Timer(REVIEW_RATE_IN_SEC);
                                m_reviewTimer.Elapsed += new ElapsedEventHandler(OnMonitorConflatedInterval);
                                m_reviewTimer.AutoReset = true;
                                // Elapsed fires on a thread-pool thread, so the handler only
                                // queues the flush on CoreDQ.
                                m_reviewTimer.Enabled = true;
                            }
                        }
                        else if (m_reviewTimer != null)
                        {
                            m_reviewTimer.Dispose();
                            m_reviewTimer = null;
                        }
                    }
                }
            }
        }

        private BarConflationMonitor() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="core">Reference to CoreMain</param>
        internal BarConflationMonitor(CoreMain core)
        {
            m_coreMain = core;
            // One event object is reused for every enqueue.
            m_conflateEvent = new ConflationIntervalEvent(this);    // Keep the reference here in order to reuse it
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BarConflationMonitor()
        {
            if (m_reviewTimer != null)
            {
                m_reviewTimer.Dispose();
                m_reviewTimer = null;
            }
        }

        /// <summary>
        /// Check the cache content for the conflation that exceeds the conflation interval
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnMonitorConflatedInterval(Object source, ElapsedEventArgs e)
        {
            if (m_conflateEvent != null)
            {
                List<BarConflation> insts = coreMain.MyCacheMsgHandler.GetConflatedBarInsts(false);  // don't need to clear first, we clear it on each iteration per instrument.
                if (insts != null && insts.Count > 0)
                {
                    // Nothing is queued when the list is null or empty.
                    coreMain.CoreDQ.Enqueue(m_conflateEvent.FlushConflationDelegate, m_conflateEvent, insts);
                }
            }
        }

        /// <summary>
        /// Flush out all conflated bar changes
        /// </summary>
        internal void FlushConflatedAll()
        {
            if (m_conflateEvent != null)
            {
                List<BarConflation> insts = coreMain.MyCacheMsgHandler.GetConflatedBarInsts(true);  // Flush it
                if (insts != null && insts.Count > 0)
                {
                    coreMain.CoreDQ.Enqueue(m_conflateEvent.FlushConflationDelegate, m_conflateEvent, insts);
                }
            }
        }
    }
}
