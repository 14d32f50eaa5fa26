using System;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.BarCaches;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Constain the conflated results for all bar widths on one instrument.
    /// Keep track for how long the results has been conflated and push the 
    /// result out when the conflation rate reaches out
    /// </summary>
    internal class BarConflation : IDisposable
    {
        private BaseInst m_inst = null;   //Keep a reference to the associated instrument

        /// <summary>
        /// Set at the first withheld change and left alone until ClearConflation, so the wait
        /// counts from the oldest pending change, not the latest.
        /// </summary>
        private DateTime? m_startConflate = null;  // Start time of the conflation
                                        //null means no change to be conflated
        private BarCacheEventArgs[] m_barConflates = null; //contain the conflated results
                                        // on starts conflating
        private bool disposedValue = false; // To detect redundant calls

        private BarConflation() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inst">associated instrument</param>
        internal BarConflation(BaseInst inst)
        {
            m_inst = inst;
            m_barConflates = null;  // No bar conflation yet
        }

        internal Boolean IsBeingConflated
        {
            get
            {
                lock (this)
                {
                    return m_startConflate.HasValue;
                }
            }
        }

        /// <summary>
        /// Check if has been conflated long enough to push it out
        /// </summary>
        /// <returns>true - if the conflated interval reaches, otherwise, false</returns>
        internal Boolean ReachConflateInterval()
        {
            lock (this)
            {
                if (m_startConflate.HasValue)
                {
                    TimeSpan timeSpend = DateTime.Now - m_startConflate.Value;
                    // The test is strictly greater, so with a rate of 2 a change withheld exactly
                    // 2.0 seconds ago is not yet due. It uses local DateTime.Now, so a clock
                    // change alters the wait.
                    return timeSpend.TotalSeconds > BarConflationAdmin.ConflateRateInSec;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// For debugging purpose to display the conflate time interval
        /// </summary>
        /// <param name="msg">message to be displayed before the conflate time interval</param>
        internal void PrintConflateInterval(string msg)
        {
            lock (this)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " : " + msg
                + ", conflationInterval  for " + m_inst.LookupSymbol
                + ", conflatedTime = "
                + (m_startConflate.HasValue ? (DateTime.Now - m_startConflate.Value).TotalSeconds : 0.0).ToString ());
            }
        }

        /// <summary>
        /// Return the conflated object for the specified bar width
        /// </summary>
        /// <param name="barWidth">Selected bar width</param>
        /// <returns>Return the conflate object for the specified width if any or null</returns>
        internal BarCacheEventArgs GetConflatedBar(BaseInst.PrimitiveBarWidth barWidth)
        {
            // Widths below MIN_WIDTH_1M are primitive and never stored, so they return null.
            if (m_barConflates == null || barWidth < BaseInst.PrimitiveBarWidth.MIN_WIDTH_1M ||
                barWidth >= BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH)
            {
                return null;
            }
            return m_barConflates[(int)barWidth];
        }

        /// <summary>
        /// Set or flush the conflation flat on the new bar changes
        /// </summary>
        /// <param name="barArgs">bar changes array at each bar width</param>
        /// <returns>true - when the new bar changes should be pushed out immediately</returns>
        internal bool SetOrFlushConflation(BarCacheEventArgs[] barArgs)
        {
            if(barArgs == null)
            {
                return false;   // always push out null (nothing changed) imediately 
            }
            BarCacheEventArgs[] newConflatedBars = new BarCacheEventArgs[(int)BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH];
            bool hadConflation = false;   // true when the conflation interval has been reached
            bool startConflate = false;   // Determine if any bar changes to be conflated

            bool pushChangesOut = true;     // determine if new bar changes should be pushed out immediately
            // Decided once before the loop so every width in this batch sees the same answer.
            if (ReachConflateInterval ())
            {
                hadConflation = true;
            }
            for ( int i = 0; i < (int) BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH; i++)
            {
                if (i < (int)BaseInst.PrimitiveBarWidth.MIN_WIDTH_1M)
                {
                    newConflatedBars[i] = null;     //primitive bar should not be here.
                    // Any primitive change makes the method return false, whatever the other
                    // widths hold.
                    if (barArgs[i] != null)
                    {
                        pushChangesOut = false;   // Primitive bar could not be conflated
                    }
                }
                else if (barArgs[i] == null)
                {
                    // Widths with no new change carry their pending value forward.
                    if (m_barConflates != null && m_barConflates[i] != null)
                    {
                        newConflatedBars[i] = m_barConflates[i];   // keep the old conflation
                    }
                    // nothing changed no need to check the conflation interval
                    continue;
                }
                else if (barArgs[i].ChangedVal == BarCacheEventArgs.ChangedVals.NO_CHANGE)
                {
                    // A NO_CHANGE update replaces any pending one for this width and is taken out
                    // of barArgs, so the caller does not send it.
                    newConflatedBars[i] = barArgs[i];      // keep the new bar unchanged
                    barArgs[i] = null;   // remove it from push list
                    startConflate = true;
                }
                else if ((barArgs[i].ChangedVal == BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED) ||
                    (barArgs[i].ChangedVal == BarCacheEventArgs.ChangedVals.REPLACE))
                {
                    // if no conflation interval reaches yet
                    if (!hadConflation)
                    {
                        // if not reaching conflation interval then push out the old conflation and assign new to be conflated
                        SendBarCacheUpdate(i, m_barConflates != null ? m_barConflates[i] : null);
                        // removed it from push list since we don't want to push out the previous conflation (not matter it is empty or not)
                        newConflatedBars[i] = null;  
                    }
                    pushChangesOut = false;   // the new bar change should be conflated - no immediately push to avoid the delay to push next new conflation
                }
                else    // other debug purpose not coming here
                {
                    pushChangesOut = false;
                }
            }
            lock (this)
            {
                // set the start time if any changes to be conflated
                if (startConflate && !m_startConflate.HasValue)
                {
                    // Only the first pending change sets the start; later ones do not extend it.
                    m_startConflate = DateTime.Now;
                }
                //clear the old conflated list
                ClearBarReference();
                //record the new conflation for next iteration
                m_barConflates = newConflatedBars;
            }
            // The flush runs after the new array is stored, so a due flush also sends this batch's
            // NO_CHANGE bars.
            if (hadConflation)
            {
                FlushConflation();// previous conflate times/interval reaches, flush it
            }
            // This is false whenever a primitive, NEW_BAR_ADDED, REPLACE or unknown change was
            // seen; null input also returns false.
            return pushChangesOut;

        }

        /// <summary>
        /// clear the reference to previous bar changes in the conflation list
        /// </summary>
        private void ClearBarReference()
        {
            if (m_barConflates != null)
            {
                for (int i = 0; i < (int)BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH; i++)
                {
                    // Nulls each slot as well as the field, dropping every reference to the event
                    // args.
                    m_barConflates[i] = null;
                }
                m_barConflates = null;
            }
        }

        /// <summary>
        /// clear the references to the previous bar changes as well as the start conflation time
        /// </summary>
        internal void ClearConflation()
        {
            lock (this)
            {
                m_startConflate = null;
                ClearBarReference();
            }
        }

        /// <summary>
        /// Send the conflated bar changes
        /// </summary>
        internal void FlushConflation()
        {
            if (IsBeingConflated)
            {
                SendBarCacheChanged(m_barConflates);
                ClearConflation();
            }
        }

        private void SendBarCacheChanged(BarCacheEventArgs[] barArgs)
        {
            if (barArgs == null)
            {
                return ;
            }
            // Subscribers run while this lock is held, so another thread calling into this object
            // waits until they return. m_inst must be an Instrument or the cast throws.
            lock (this)
            {
                ((Instrument)m_inst).DoSendBarCacheChanged(barArgs);
            }
        }

        private void SendBarCacheUpdate(int barWidth, BarCacheEventArgs barArg)
        {
            if (barArg == null || barWidth < 0 || barWidth >= (int)BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH)
            {
                return;
            }
            // Full-width array with only one slot set, the shape SendBarCacheChanged takes.
            BarCacheEventArgs[] barArgs = new BarCacheEventArgs[(int)BaseInst.PrimitiveBarWidth.MAX_BAR_WIDTH];
            barArgs[barWidth] = barArg;
            SendBarCacheChanged(barArgs);
            return;
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // Guarded so repeated Dispose calls clear only once.
            if (!disposedValue)
            {
                ClearConflation();
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        ~BarConflation()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
