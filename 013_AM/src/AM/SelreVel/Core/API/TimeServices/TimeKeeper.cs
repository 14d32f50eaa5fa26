using System.Threading;
using AM.SelreVel.Core.Msg.asapClientRqst;

namespace AM.SelreVel.Core.API.TimeServices
{
    /// <summary>
    /// This class keeps an overridable instance of current time.
    /// It's designed so that the caller doesn't have to invoke
    /// a separate timer to get callbacks once a minute.
    /// </summary>
    public class TimeKeeper
    {
        // every half hour
        const int MINUTES_BEFORE_RESET = 30;
        // Some variables that need to be calculated just once.

        private Timer timer;
        private System.TimeSpan delta;
        private System.DateTime lastResetTime = System.DateTime.Now;
        private System.TimeSpan minutesBeforeReset = new System.TimeSpan(0, MINUTES_BEFORE_RESET, 0);

        private System.DateTime myUtcNow = System.DateTime.UtcNow;
        private System.DateTime myLocalTime = System.DateTime.Now;
        /// <summary>
        /// Keeps a server-corrected clock. delta is added to the system UTC time, and the clock is
        /// refreshed on a timer.
        /// </summary>
        internal TimeKeeper()
        {
            // start with no delta; we'll update this when we receive a server message
            delta = new System.TimeSpan(0);
            timerDelegate = new TimerCallback(NotifyOfNewMinute);
        }

        internal void Init()
        {
            // The first tick comes at the next whole second, and later ticks every 60 s. Init must
            // run before SetDelta, which calls timer.Change.
            timer = new Timer(timerDelegate, null, 1000 - System.DateTime.Now.Millisecond, 60000);
        }

        private System.DateTime myOldMinute =
            AspenDate.TruncateToMinute(System.DateTime.UtcNow);

        /// <summary>
        /// Refreshes the cached times. Returns true only when the UTC minute differs from the one
        /// last seen.
        /// </summary>
        private bool checkSetTime()
        {
            myUtcNow = System.DateTime.UtcNow + delta;
            // Must follow the update of myUtcNow, because it reads UtcNow.
            myLocalTime = AspenTimeZoneInfo.ConvertFromUTC(AspenTimeZoneInfo.LocalTimeZone, this.UtcNow);

            System.DateTime oldMinute = myOldMinute;
            myOldMinute = AspenDate.TruncateToMinute(myUtcNow);
            return myOldMinute != oldMinute;
        }

        TimerCallback timerDelegate;

        private void NotifyOfNewMinute(object state)
        {

            // Ticks within the same minute do nothing more.
            if (!checkSetTime())
            {
                return;
            }

            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "TimeKeeper";
            }

            // perodically reset time...
            if (System.DateTime.Now - lastResetTime > this.minutesBeforeReset)
            {
                lastResetTime = System.DateTime.Now;
                sendGetServerTimeRqst();
            }
        }

        /// <summary>
        /// current UTC time
        /// </summary>
        public System.DateTime UtcNow
        {
            get { return myUtcNow; }
        }

        /// <summary>
        /// the current time in the local tz
        /// </summary>
        public System.DateTime LocalNow
        {
            get { return myLocalTime; }
        }

        public System.DateTime DisplayNow
        {
            get
            {
                return AspenTimeZoneInfo.ConvertFromUTCToDisplay(this.UtcNow);
            }
        }

        private void sendGetServerTimeRqst()
        {
            new GetServerTimeRqst(0);
        }

        internal void SetDelta(System.DateTime serverTimeAsUTC, bool forceAcceptUpdate)
        {
            System.DateTime myUtcTime = System.DateTime.UtcNow;
            System.TimeSpan serverDelta = serverTimeAsUTC - myUtcTime;
            System.DateTime serverMinute = AspenDate.TruncateToMinute(serverTimeAsUTC);
            bool deltaChangedMinute = serverMinute > myOldMinute;
            // The delta only grows unless the update is forced, so the latest server time seen is
            // kept.
            bool deltaGreater = forceAcceptUpdate || serverDelta > delta;
            if (deltaChangedMinute || deltaGreater)
            {
                if (deltaGreater)
                {
                    // be pessimistic about accepting the latest update as the
                    // best delta
                    delta = serverDelta;
                }
                this.NotifyOfNewMinute(null);

                
                // Milliseconds left until the next server minute. Example: at 15.200 s, 44 * 1000
                // + 800 = 44800 ms.
                int timerOffset = ( 60 - serverTimeAsUTC.Second - 1 ) * 1000 + 1000 - serverTimeAsUTC.Millisecond;
                timer.Change(timerOffset,60000);
            }
        }
    }
}
