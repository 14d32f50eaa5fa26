/*
 * Process-wide counters of bar conflations and flushes, plus a shared conflation rate in seconds.
 * GetStat turns the counts into per-second rates once more than a minute has passed since the
 * first event counted, then resets for a new window.
 */
using System;
using System.Threading;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    public class BarConflationAdmin
    {
        /// <summary>
        /// Defaults to 20 seconds; the property reads and writes it with Interlocked, so the 64-bit
        /// value is never torn.
        /// </summary>
        static long conflateRateInSec = 20;
        static long conflatedCounter = 0;
        static long flushedCounter = 0;
        static DateTime? startTime = null;
        const int STAT_INTERVAL_IN_SEC = 60;




        public static long ConflateRateInSec
        {
            get
            {
                return Interlocked.Read(ref conflateRateInSec);
            }
            set
            {
                Interlocked.Exchange(ref conflateRateInSec, value);
            }
        }

        public static void IncreaseConflate()
        {
            Interlocked.Increment(ref conflatedCounter);
            // The window opens at the first conflate or flush after a reset.
            if (startTime == null)
            {
                startTime = DateTime.Now;
            }
        }

        public static void IncreaseFlush()
        {
            Interlocked.Increment(ref flushedCounter);
            if (startTime == null)
            {
                startTime = DateTime.Now;
            }
        }

        public static string GetStat()
        {
            string ret = "";
            if (startTime != null)
            {
                double elapsedTime = (DateTime.Now - (DateTime)startTime).TotalSeconds;
                // Returns an empty string until over 60 seconds have passed; e.g. 1,200
                // conflations over 120 seconds reports 10 / secs.
                if (elapsedTime > STAT_INTERVAL_IN_SEC)
                {
                    double convRate = ((double)conflatedCounter / elapsedTime);
                    double flushRate = ((double)flushedCounter / elapsedTime);
                    ret = "Conflated = " + conflatedCounter.ToString() + " (" + convRate.ToString() + " / secs) ";
                    ret += "Flushed = " + flushedCounter.ToString() + " (" + flushRate.ToString() + " / secs) ";
                    // Clearing startTime and zeroing both counters starts the next window at the
                    // next event.
                    startTime = null;
                    Interlocked.Exchange(ref conflatedCounter, 0);
                    Interlocked.Exchange(ref flushedCounter, 0);
                }
            }
            return ret;
        }
    }
}
