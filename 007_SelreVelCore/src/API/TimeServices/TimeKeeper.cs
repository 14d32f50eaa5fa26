using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using SelreVel.Logging;

/**
	 * Assists in the administration of a DayDealer installation. 
	 * Factors in server-client timing delta
	 * All events (like pricing updates, trading, etc. are timestamped and run through the DD timekeeper
	 * <li> Knows UTC time </li>
	 * <li> Notified about every new minute  </li>
	 * <li> Provides server-client timing delta adjustments </li>
	 */

namespace SelreVel.Core.API.TimeServices {
    public class TimeKeeper : IAspenDisposable {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        CoreMain coreMain;
        TimeSpan delta = new TimeSpan(0);
        Timer timer;

        /// <summary>
        /// Unused; minutesBeforeReset below holds the same 30 minutes as a TimeSpan.
        /// </summary>
        const int MINUTES_BEFORE_RESET = 30;
        DateTime lastResetTime = DateTime.Now;
        TimeSpan minutesBeforeReset = new TimeSpan(30 * TimeSpan.TicksPerMinute);
        private DateTime myUtcNow = DateTime.UtcNow;
        private DateTime myLocalTime = DateTime.Now;
        private DateTime myOldMinute = AspenDate.TruncateToMinute(DateTime.UtcNow);

        //A vanilla linked list probably would have better peformance since this list is small.
        //This is a rare enough operation that the performance hit is probably negligable, but
        //an improvement that would make cleanup code easier is to use WeakReferences and whenever then are removed by garbage collector
        //the main application would garbage collect them.  The main benefit here is cleanliness of code since everything is GCd.
        /// <summary>
        /// dictionary of delegates
        /// </summary>
        ConcurrentDictionary<DQDelegate, DelegateQueue> interestedInTimeUpdates;
        TimerCallback timerDelegate;
        DQDelegate deregDel;
        DQDelegate regDel;
        internal TimeKeeper(CoreMain coreMain) {
            this.coreMain = coreMain;
            delta = new TimeSpan(0);
            this.interestedInTimeUpdates = new ConcurrentDictionary<DQDelegate, DelegateQueue>();
            this.timerDelegate = new TimerCallback(this.NotifyOfNewMinute);
            deregDel = new DQDelegate(this.DoDeregister);
            regDel = new DQDelegate(this.DoRegister);
        }

        internal void Init() {
           // The first callback fires at the next whole local second, then every 60 seconds. A
           // callback that falls within the same minute does nothing because checkSetTime sees no
           // change.
           this.timer = new Timer(this.timerDelegate, null, 1000-DateTime.Now.Millisecond, 60000);
        }

        public void Register(DQDelegate timekeeperDelegate, DelegateQueue ownQueue) {
            RegisterTimeArg rta = new RegisterTimeArg(timekeeperDelegate,ownQueue);
            // Threads are identified by name; calls already on the core queue thread run
            // immediately, and other threads marshal onto it.
            if (coreMain.CoreDQ.ThreadName == Thread.CurrentThread.Name) {
                DoRegister(this,rta);
            } else {
                coreMain.CoreDQ.Enqueue(this.regDel, this, rta);
            }
        }
        public void DoRegister(IAspenDisposable sender, object args) {
            RegisterTimeArg rta = args as RegisterTimeArg;
            // TryAdd ignores a delegate that is already registered, keeping its original queue.
            interestedInTimeUpdates.TryAdd(rta.TimeDelegate, rta.OwnQueue);
        }

        public void Deregister(DQDelegate timekeeperDelegate) {
            if (coreMain.CoreDQ.ThreadName == Thread.CurrentThread.Name) {
                DoDeregister(this, timekeeperDelegate);
            } else {
                coreMain.CoreDQ.Enqueue(this.deregDel, this, timekeeperDelegate);
            }
        }

        private void DoDeregister(IAspenDisposable sender, object args) {
            DQDelegate lkup = args as DQDelegate;
            DelegateQueue value;
            interestedInTimeUpdates.TryRemove(lkup, out value);
        }

        private bool checkSetTime() {
            // The server delta is applied before truncating, so minute boundaries follow server
            // time rather than the local clock.
            myUtcNow = DateTime.UtcNow + delta;
            myLocalTime = AspenTimeZoneInfo.ConvertFromUTC(AspenTimeZoneInfo.LocalTimeZone, UtcNow);
            DateTime oldMirror = myOldMinute;
            myOldMinute = AspenDate.TruncateToMinute(myUtcNow);
            // Minute truncation means callbacks that fire early or late within the same minute
            // report no new minute.
            return (myOldMinute != oldMirror);
        }

        private void NotifyOfNewMinute(object state) {
            if (!checkSetTime()) {
                return;
            }
            if (Thread.CurrentThread.Name == null) {
                Thread.CurrentThread.Name = "TimeKeeper";
            }
            if (coreMain.Connected) {
                coreMain.DisplayTime(this.UtcNow);
            }
            if (interestedInTimeUpdates.Count > 0) {
                NewMinuteArgs nma = new NewMinuteArgs(this.UtcNow);

                foreach (var tk in interestedInTimeUpdates) {
                    DQDelegate del = tk.Key;
                     // A null queue means the subscriber registered without its own queue, so the
                     // event goes to the core queue instead.
                     DelegateQueue privateQueue  = tk.Value; //shortcut to get this out quickly
                     if (privateQueue != null) {
                         privateQueue.Enqueue(del, this, nma);
                     } else {//EnQueueTime.... used to push time messages to core dq for timekeeper operations.
                         coreMain.CoreDQ.Enqueue(del, this, nma);
                     }
                }
            }

            // Local wall-clock time controls the 30-minute resync interval, independent of the
            // server delta.
            if (DateTime.Now - lastResetTime > this.minutesBeforeReset) {
                lastResetTime = DateTime.Now;
                sendGetServerTimeRqst();
            }
        }

        public DateTime UtcNow {
            get { return this.myUtcNow; }
        }

        public DateTime LocalNow {
            get { return this.myLocalTime;}
        }

        public DateTime DisplayNow {
            get { return AspenTimeZoneInfo.ConvertFromUTCToDisplay(this.UtcNow);}
        }

        private void sendGetServerTimeRqst() {
            GetServerTimeRqst serverTimeRequest = new GetServerTimeRqst(0);
            coreMain.CMSendMsgToServer(serverTimeRequest);
        }
        /// <summary>
        /// Adjusts the delta to the server time and realigns the minute timer
        /// </summary>
        /// <param name="serverTimeAsUTC"></param>
        /// <param name="forceAcceptUpdate"></param>
        internal void SetDelta(DateTime serverTimeAsUTC, bool forceAcceptUpdate) {
            DateTime ourTime = DateTime.UtcNow;
            TimeSpan newDelta = serverTimeAsUTC - ourTime;
            bool minuteRollOver = (AspenDate.TruncateToMinute(serverTimeAsUTC) > this.myOldMinute);
            // Without forceAcceptUpdate, only a larger delta is accepted, so the synced clock
            // never moves backwards from a server reply.
            bool deltaIncreased = (forceAcceptUpdate || newDelta > this.delta);
            if (minuteRollOver || deltaIncreased) {
                if (deltaIncreased) {
                    if (log.IsDebugEnabled) {
                        log.Debug("Setting delta from " + this.delta.ToString() + " to " + newDelta.ToString());
                    }
                    this.delta = newDelta;
                }
                NotifyOfNewMinute(null);
                // Realigns the timer to fire just after the next server minute boundary. For
                // example, at 12.250 s the first due time is 47 × 1000 + 750 = 47750 ms.
                int obligatoryTimerChange = (60 - (serverTimeAsUTC.Second) - 1);
                int subMinuteChange = (1000 - serverTimeAsUTC.Millisecond);
                this.timer.Change(((obligatoryTimerChange) * 1000) + subMinuteChange, 60000);
            }
        }

        public bool IsDisposed {
            get { return isDisposed; }
        }
        private bool isDisposed;

		#region IDisposable Members

        public void Dispose() {
            // Only sets the flag; the timer keeps running and subscribers stay registered.
            this.isDisposed = true;
        }

		#endregion

    }

    internal class RegisterTimeArg {
        private DQDelegate _timeDelegate;
        private DelegateQueue _ownQueue;
        public RegisterTimeArg (DQDelegate timeDelegate, DelegateQueue ownQueue) {
        _timeDelegate = timeDelegate;
        _ownQueue = ownQueue;
        }
        public DelegateQueue OwnQueue {get { return _ownQueue; } }
        public DQDelegate TimeDelegate {get { return _timeDelegate; } }
    }
}
