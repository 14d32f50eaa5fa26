/*
 * Keeps the shared core of a cached market instrument: lookup state, instrument and fundamental
 * data, and three watcher lists, one each for state handlers, field watchers and bar cache
 * watchers. State moves through SetPending, SetNotFound, SetFound, SetWatching and SetStaleData,
 * and each of these notifies state handlers only when the state actually changes. Field watchers
 * register a bit mask of fields, and the union of all masks decides whether fundamentals and
 * session-change tracking are started. Each change is intersected with each watcher's mask before
 * GetUpdateField turns the raw instrument values into typed updates. Bar cache events are filtered
 * by chart permission and by an in-queue flag on daily and intraday caches, and trade date and
 * trading session are recomputed from session open/close data. Every notification is enqueued, on
 * the watcher's own queue if it has one and otherwise on the core queue, rather than called
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Linq;
using System.Reflection;
using System.Threading;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Exchange;
using SelreVel.Core.API.Currencies;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.BarCacheHandler;
using static SelreVel.Core.Msg.asapClientRqst.ApplyBarsDataRqst;
using SelreVel.Core.Util;
using SelreVel.Logging;
using SelreVel.Core.API.Holiday;

namespace SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// base of instrument classes for the various CacheMgrs.
    /// Not expected to be used by CacheMgr consumers
    /// This code is common to the various CacheMgr classes, while the subclasses
    /// manage the actual caches.
    /// </summary>
    abstract internal class BaseInst : IInstrument, IAspenDisposable
    {
        #region members
        /// <summary>
        /// Equal to Int32.MinValue; used here as the cache id of the VOCV-changed event, which is
        /// not tied to any one bar cache.
        /// </summary>
        internal const int BAD_ID = -2147483648;
        /// <summary>
        /// Shared across all instruments; the constructor increments before using the value, so the
        /// first instance gets Id 2 and each later instance gets the next integer.
        /// </summary>
        private static volatile int NextInstId = 1;

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by every instrument, so bar request ids are spread across all instruments;
        /// NextBarRequestId keeps only the low 15 bits of it.
        /// </summary>
        private static volatile int barRequestID = 0;

        /// <summary>
        /// The source of the time keeper, connection and feed info, the core dispatch queue and the
        /// message handler used for session-change registration.
        /// </summary>
        protected CoreMain coreMain;
        protected TimeKeeper timeKeeper;
        /// <summary>
        /// Volatile so readers of State and the Is* properties see the latest value without a lock;
        /// writes go through SetState under lock(this).
        /// </summary>
        protected volatile InstState instState;
        /// <summary>
        /// Replaced as a whole by SetPending and SetNotFound with a placeholder NoDataInstrument,
        /// so readers either see the old object or the new one.
        /// </summary>
        protected volatile InstrumentData instData;
        protected volatile FundamentalData fundData;

        private int id;
        protected volatile string lookupSymbol = String.Empty;
        /// <summary>
        /// Only overwritten by SetNotFound when a non-empty description is given, so an earlier
        /// reason survives a later call without one.
        /// </summary>
        protected volatile string notFoundReason = String.Empty;
        /// <summary>
        /// Rebuilt from the current instData's open/close times, holiday id and trading days
        /// whenever the placeholder data is swapped in; CalcTradeDate reads session opens from it.
        /// </summary>
        protected VOCVBuilder vocvBuilder;

        /// <summary>
        /// Receives state-change notifications only; the list is locked on itself, and these
        /// handlers are not counted by anyWatchers.
        /// </summary>
        private List<IInstrumentWatcher> instHandlers;
        /// <summary>
        /// Receives field updates filtered by each watcher's bit mask for this Id; guarded by
        /// locking the list itself, and CalcWatchedInstFields relies on the caller holding that
        /// lock.
        /// </summary>
        private List<IInstrumentWatcher> instFieldWatchers;
        /// <summary>
        /// Guarded by barWatcherObj, not by the list, so every access to it must take
        /// barWatcherObj.
        /// </summary>
        private List<IBarCacheWatcher> barCacheWatchers;
        protected object barWatcherObj = new object();
        /// <summary>
        /// Guards only the inStartWatching and isFlexRealTime flags; state transitions lock this
        /// instead.
        /// </summary>
        private Object lockState = new Object();
    
        /// <summary>
        /// Set when any field or bar watcher is added and cleared only when both of those lists are
        /// empty after a removal.
        /// </summary>
        private bool stillWatching;
        private bool isFlexRealTime;
        /// <summary>
        /// UTC time, refreshed on state sets, on removals, and by anyWatchers when watchers remain.
        /// </summary>
        private DateTime lastAccessTime;

        //we remeber what we goggling for to make maintaineing instfieldwatcher subs easier
        protected InstField[] currentlyWatchedInstFields;
        /// <summary>
        /// The OR of every field watcher's mask, rebuilt by CalcWatchedInstFields; it stays null
        /// when no watcher returns a mask.
        /// </summary>
        protected BitArray currentlyWatchedBitArray;
        /// <summary>
        /// Set once by CheckWatchingFundamentals when a watched field is fundamental; nothing in
        /// this class clears it.
        /// </summary>
        protected bool watchingFundamentals;

        // timer is started by CalcAndSendTradeDate.
        // when timer event occurs, recalc and send trade date.
        // do not lock tradeDate before start the TradeDateTimer, it cause dead lock.
        private System.Threading.Timer tradeDateTimer = null;
        /// <summary>
        /// Both delegates are created once in the constructor, so every timer and every queued
        /// recalculation reuses the same instances.
        /// </summary>
        private System.Threading.TimerCallback tradeDateTimerDelegate;
        private DQDelegate tradeDateCalcDelegate;

        // below are for whether we send the hist request or not.
        // the permission is used in multi-log and collab.
        // when symbol passive and marked as eHistClose
        // then BarCacheStorage already saved the info. but CacheMgr hasnt got that instrument.
        // so record permission here and check in DoSendBarCacheChanged.
        // this options mean never send the hist request for the symbol.

        internal const byte PERM_CHART_ENABLE_ALL = 0x0000;
        /// <summary>
        /// Bit flags: the value 0x0003 has both disable bits and is what isDisableAllHistorical
        /// tests for.
        /// </summary>
        internal const byte PERM_CHART_DISABLE_DAILY = 0x0001;
        internal const byte PERM_CHART_DISABLE_INTRADAY = 0x0002;
        protected byte historicalChartPermission = PERM_CHART_ENABLE_ALL;

        /// <summary>
        /// True if in the process of setting up watching of insts.  This control
        /// evenhandling of main loop when source of the queue is from other threads
        /// </summary>
        private bool inStartWatching = false;
        /// <summary>
        /// Both accessors take lockState, so a write from one thread is seen by a read on another.
        /// </summary>
        internal bool InStartWatching
        {
            get
            {
                lock (lockState)
                {
                    return inStartWatching;
                }
            }
            set
            {
                lock (lockState)
                {
                    inStartWatching = value;
                }
            }
        }

        protected BarConflation _barConflation;

        /// <summary>
        /// The numeric order matters: DoSendBarCacheChanged casts an array index to this enum, so
        /// slot 0 is TIME_AND_SALES, 3 is INTRADAY and 4 is DAILY. MIN_WIDTH_1M aliases ONE_MINUTE
        /// and MAX_BAR_WIDTH aliases MAX_PBW.
        /// </summary>
        internal enum PrimitiveBarWidth { TIME_AND_SALES = 0, ZERO_MINUTE, ONE_MINUTE, INTRADAY, DAILY, MAX_PBW, MIN_WIDTH_1M = ONE_MINUTE, MAX_BAR_WIDTH = MAX_PBW };

        static private readonly DateTime dtAnyDay = DateTime.Now.Date;

        /// <summary>
        /// Lookup table for exchange and source fields when the exchange number is 35 on the
        /// COMSTOCK feed; the raw field value is the index, index 0 yields an empty string, and an
        /// index past the end yields StringField.Gap.
        /// </summary>
        private string[] LME_MM = new string[] { "", "AIGI", "AMTL", "BARC", "BILL", "BRAN", "CARR", "CHSE", "CLRS", "DBAG", "EDFM", "FMAT", "ARON", "KOCH", "MAQR", "MERL", "MGAA", "MDTL", "MBUA", "MSDW", "NMRS", "BACH", "BHHK", "REFO", "WOLF", "MOCC", "SOGM", "SBNK", "SDUK", "TRIL", "AKb", "PKb", "1AR", "2AR", "1PR", "2PR" };

        /// <summary>
        /// Number of slots in the default Trend value, each starting as EMPTY.
        /// </summary>
        internal const int MAX_DIRECTION_SET = 8;

        internal BarConflation barConflation
        {
            get
            {
                return _barConflation;
            }
        }

        /// <summary>
        /// Days of history to request per bar width: T&amp;S and zero-minute 1, one-minute 30,
        /// intraday 240, daily 800; MAX_PBW and any other value fall through to 14.
        /// </summary>
        internal static int RequestDaysBack(PrimitiveBarWidth width)
        {
            switch (width)
            {
                case PrimitiveBarWidth.TIME_AND_SALES:
                case PrimitiveBarWidth.ZERO_MINUTE:
                    return 1;
                case PrimitiveBarWidth.ONE_MINUTE:
                    return 30;
                case PrimitiveBarWidth.INTRADAY:
                    return 240;
                case PrimitiveBarWidth.DAILY:
                    return 800;
            }
            return 14;  // arbitrary
        }

        #endregion members

        #region constructor / startup

        /// <summary>
        /// Starts with an empty lookup symbol; the instrument begins PENDING with placeholder data
        /// either way.
        /// </summary>
        protected BaseInst(CoreMain coreMain) : this(coreMain, "")
        {            
        }

        /// <summary>
        /// Order matters: timeKeeper must be set before SetPending, because SetPending builds the
        /// VOCVBuilder with it.
        /// </summary>
        protected BaseInst(CoreMain coreMain, string lookupSymbol)
        {
            this.coreMain = coreMain;
            this.timeKeeper = coreMain.TimeKeeper;
            id = Interlocked.Increment(ref NextInstId);
            instHandlers = new List<IInstrumentWatcher>();
            instFieldWatchers = new List<IInstrumentWatcher>();
            barCacheWatchers = new List<IBarCacheWatcher>();

            // Local calendar date until CalcTradeDate replaces it with the session-derived date;
            // the first calculation compares against this value to decide whether to notify.
            tradeDate = DateTime.Now.Date;
            tradeDateTimerDelegate = TradeDateTimerEvent;
            tradeDateCalcDelegate = DoTradeDateCalc;
            // SetPending is virtual, so an override in a subclass runs here before that subclass's
            // constructor body has run.
            SetPending(lookupSymbol);
            // Set after SetPending, so real-time flexibility starts enabled regardless of what
            // SetPending does.
            isFlexRealTime = true;
        }

        #endregion constructor / startup

        #region pre/post data arrive

        /// <summary>
        /// Returns an id in 1..32767 and never 0, so 0 can stand for no request on the receiving
        /// side.
        /// </summary>
        protected ushort NextBarRequestId()
        {
            ushort reqID;
            do
            {
                // Example: a counter value of 32768 masks to 0, so the loop increments again to
                // 32769 and returns 1; values past Int32.MaxValue wrap negative but still mask
                // into range.
                reqID = (ushort)(Interlocked.Increment(ref barRequestID) & 0x7FFF);
            }
            while (reqID == 0);
            return reqID;
        }


        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// Symbol used in look up.  During an instrument lookup, this will be the symbol that was typed in,
        /// or derived from a ric
        /// </summary>
        public virtual String LookupSymbol
        {
            get
            {
                return lookupSymbol;
            }
        }

        /// <summary>
        /// If true, it is ok to SATI with the underlying data feed, it is ok to disregared minBars
        /// and fetch as much data as we can squeeze from our historical source.  IF false, the data
        /// request were made as a result of series creation or otherwise do not wish to take chances--
        /// request bars per min bars as specified.
        /// </summary>
        internal virtual bool FlexRealTime
        {
            get
            {
                lock (lockState)
                {
                    return isFlexRealTime;
                }
            }
            set
            {
                lock (lockState)
                {
                    isFlexRealTime = value;
                }
            }
        }

        /// <summary>
        /// the cachemgrstate of the instrument
        /// </summary>
        public InstState State
        {
            get { return instState; }
        }

        /// <summary>
        /// if instrument is found to be not found, why it was not found
        /// </summary>
        public string NotFoundReason
        {
            get { return notFoundReason; }
        }

        /// <summary>
        /// extracted form the looked up symbol
        /// </summary>
        public string SymbolExt
        {
            // Parsed on every read from Symbol, the connected feed and instData; before the
            // instrument is found, these use the placeholder NoDataInstrument values.
            get { return SymbolParser.GetSymbolExtension(Symbol,coreMain.ConInfo.ConnectedServerInfo.Feed,
                instData.InstType, instData.EquityMonthCodes, instData.Exchange); }
        }

        /// <summary>
        /// extracted from the looked up symbol
        /// </summary>
        public string SymbolBase
        {
            get { return SymbolParser.GetSymbolBase(Symbol, coreMain.ConInfo.ConnectedServerInfo.Feed , instData.InstType); }
        }

        /// <summary>
        /// extracted from the looked up symbol
        /// </summary>
        public string ExpMonth
        {
            get
            {
                return SymbolParser.GetExpirationMonth(Symbol, coreMain.ConInfo.ConnectedServerInfo.Feed,
                    instData.InstType, instData.EquityMonthCodes, instData.Exchange);
            }
        }


        //needed public for clone comparisons in unit test
        public virtual InstrumentData InstData
        {
            get { return instData; }
        }

        /// <summary>
        /// Current trade date according to the symbols currently open trading session.
        /// </summary>
        protected DateTime tradeDate;
        /// <summary>
        /// Changed only by CalcTradeDate; watchers learn of changes through the TRADE_DATE field
        /// update sent by SendTradeDate.
        /// </summary>
        public DateTime TradeDate
        {
            get
            {
                return tradeDate;
            }
        }

        /// <summary>
        /// this is called before 'set great tick or trade record' when start watch or when any open-close record changed
        /// this should be call under minpulsate / never lock timer
        /// if timer not exist, new trade date is same, do nothing
        /// if timer exist, and callback time is out, while new trade date is diff, send the date.
        /// </summary>
        protected void CalcAndSendTradeDate()
        {
            // CalcTradeDate always re-arms the timer, even when it returns false; the notification
            // is sent only when the date moved.
            if( CalcTradeDate() )                
                SendTradeDate();
        }

        /// <summary>
        /// it depends on when we start watch the sym, get the serverinfo
        /// since the sym is watched for a while, trade date will be changed with next sess start time
        /// </summary>
        protected bool watchingTradeDate = false;

        /// <summary>
        /// calc trade date and timer, return if the sym trade date is changed.
        /// </summary>
        /// <returns></returns>
        bool CalcTradeDate()
        {
            // get the previous, current, and next session date

            DateTime minDate = timeKeeper.UtcNow.Date.AddDays(-3);
            // Window of UTC dates from three days back to two days ahead, wide enough to hold the
            // previous, current and next session-zero entries.
            DateTime maxDate = timeKeeper.UtcNow.Date.AddDays(2);

            List<VOCVBuilder.VOCV> vocvs = vocvBuilder.GetVOCVs(minDate, maxDate);

            // Falls back to today's UTC date when no session-zero entry has opened yet.
            DateTime currentTradeDate = timeKeeper.UtcNow.Date;
            int curBuilderVal = 0;
            // Walks entries in list order and keeps the last session-zero entry that has already
            // opened; it stops at the first one still in the future. For example, with opens at
            // Mon 22:00 and Tue 22:00 and the time Tue 10:00, the Monday entry's trade date is
            // chosen.
            for (int numVocv = 0; numVocv < vocvs.Count; ++numVocv)
            {
                VOCVBuilder.VOCV vocv = vocvs[numVocv];
                if (vocv.SessionNumber == 0)
                {
                    if (vocv.AllDataValidOpen <= timeKeeper.UtcNow)
                    {
                        curBuilderVal = numVocv;
                        currentTradeDate = vocv.TradeDate;
                    }
                    else
                        break;
                }
            }

            // Caps the timer at one day ahead when no later session open is found.
            DateTime nextSessionDateTime = timeKeeper.UtcNow.AddDays(1);
            // Starts just after the chosen entry and takes the first session-zero entry whose open
            // is after the current trade date's midnight, keeping the earlier of that open and the
            // one-day cap.
            for (int numVocv = curBuilderVal + 1; numVocv < vocvs.Count; ++numVocv)
            {
                VOCVBuilder.VOCV vocv = vocvs[numVocv];
                if (vocv.SessionNumber == 0 && vocv.AllDataValidOpen > currentTradeDate)
                {
                    if (vocv.AllDataValidOpen < nextSessionDateTime)
                        nextSessionDateTime = vocv.AllDataValidOpen;
                    break;
                }
            }

            // trade date timer & the calback method.
            if (tradeDateTimer != null)
            {
                // Each call replaces the previous timer, so at most one trade-date timer is
                // pending per instrument.
                tradeDateTimer.Dispose();
            }
            TimeSpan tsNext = new TimeSpan(nextSessionDateTime.Ticks - timeKeeper.UtcNow.Ticks);
            // A period of -1 ms makes this a one-shot timer; it fires once at the next session
            // open, and the recalculation then arms a new one.
            tradeDateTimer = new System.Threading.Timer(tradeDateTimerDelegate, null, tsNext, TimeSpan.FromMilliseconds(-1));

            // if trade date is changed, return true.
            if (currentTradeDate != tradeDate)
            {
                tradeDate = currentTradeDate;
                return true;
            }

            return false;
        }

        void SendTradeDate()
        {
            // The single TRADE_DATE update is built once and shared by every watcher that receives
            // it.
            InstFieldUpdate[] tradeDateFieldUpdate = new InstFieldUpdate[1];
            BaseFieldUpdate updateField = GetUpdateField(InstField.TRADE_DATE);
            tradeDateFieldUpdate[0] = new InstFieldUpdate(InstField.TRADE_DATE, updateField);
            BitArray tradeDateFieldUpdateBits = InstField.buildBitArray(tradeDateFieldUpdate);

            // Every watcher whose fields include TRADE_DATE is notified.
            lock (instFieldWatchers)
            {
                foreach (IInstrumentWatcher watcher in instFieldWatchers)
                {
                    BitArray watchedFields = watcher.GetInstFieldsBitArray(this.Id);
                    // The watcher's mask is cloned so that the And below does not change the array
                    // the watcher owns.
                    BitArray fieldsOfInterest = watchedFields == null ? null : (BitArray)watchedFields.Clone();
                    if (fieldsOfInterest != null)
                    {
                        fieldsOfInterest.And(tradeDateFieldUpdateBits);
                        InstField[] interestingFields = InstField.getInstFields(fieldsOfInterest);
                        if (interestingFields.Length > 0)
                        {
                            // Only the first field of the intersection is checked; because the
                            // update mask holds just TRADE_DATE, the intersection is either empty
                            // or that single field.
                            InstField instField = (InstField)interestingFields[0];
                            if (InstField.TRADE_DATE.Equals(instField))
                            {
                                if (watcher.OwnQueue == null)
                                    coreMain.CoreDQ.Enqueue(watcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, tradeDateFieldUpdate, String.Empty));
                                else
                                    watcher.OwnQueue.Enqueue(watcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, tradeDateFieldUpdate, String.Empty));
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread; it does not compute anything here but posts
        /// DoTradeDateCalc to the core queue, so the recalculation runs on that queue's thread.
        /// </summary>
        private void TradeDateTimerEvent(object state)
        {
            try
            {
                // Names the pool thread only if it has no name yet, because a thread's name can be
                // set once.
                if (System.Threading.Thread.CurrentThread.Name == null)
                    System.Threading.Thread.CurrentThread.Name = "TradeDateTimerEvent";

                if (log.IsDebugEnabled)
                    log.Debug("got TradeDateTimerEvent " + (state != null ? state.ToString() : null));

                // calc and send trade date.
                coreMain.CoreDQ.Enqueue(tradeDateCalcDelegate, this, null);
            }
            catch (Exception e)  // dont let things go uncaught
            {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Queue callback for the timer: recalculates, re-arms the timer and notifies if the date
        /// changed; exceptions are logged so they do not escape into the queue.
        /// </summary>
        private void DoTradeDateCalc(IAspenDisposable sender, Object parms)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.Debug("got DoTradeDateCalc ");

                // calc and send trade date.
                CalcAndSendTradeDate();
            }
            catch (Exception e)  // dont let things go uncaught
            {
                log.Error(e, e);
            }
        }                
        
        /// <summary>
        /// State is pending
        /// </summary>
        internal bool IsPending
        {
            get
            {   
                return State == InstState.PENDING;
            }
        }
        /// <summary>
        /// State is Not Found
        /// </summary>
        internal bool IsNotFound
        {
            get
            {
                return State == InstState.NOT_FOUND;
            }
        }

        /// <summary>
        /// State is Watching
        /// </summary>
        internal bool IsWatching
        {
            get
            {
                return State == InstState.WATCHING;
            }
        }
        internal bool IsStale { get { return State == InstState.STALE_DATA; } }

        internal virtual FundamentalData FundData
        {
            get { return fundData; }
        }

        internal bool WatchingFundamentals
        {
            get { return watchingFundamentals; }
        }

        internal CoreMain CoreMain
        {
            get
            {
                return coreMain;
            }
        }

        #endregion pre/post data arrive

        #region minor synchronization

        /// <summary>
        /// True when any bar or field watcher remains, and only then refreshes lastAccessTime;
        /// state handlers do not count.
        /// </summary>
        protected bool anyWatchers()
        {
            if ((NumBarCacheWatchers == 0 && NumInstFieldWatchers == 0)) return false;
            lastAccessTime = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// true if this inst is being watched by any clients
        /// </summary>
        internal virtual bool StillWatching
        {
            get
            {
                return stillWatching;
            }
            set
            {
                stillWatching = value;
            }
        }

        #endregion minor synchronization

        #region state sets

        /// <summary>
        /// set to previously unlookedup state
        /// </summary>
        internal virtual void SetPending(String lookupSymbol)
        {
            // Replaces data and builder before SetState, so handlers notified of PENDING already
            // see the placeholder data.
            lock (this)
            {
                this.lookupSymbol = lookupSymbol;
                instData = new NoDataInstrument(lookupSymbol, "");
                fundData = new NoFundData(lookupSymbol);
                // Built from InstData, which now returns the placeholder just assigned, so
                // session-derived values are recomputed from empty data.
                vocvBuilder = new VOCVBuilder(timeKeeper, InstData.OpenCloseTimes, InstData.HolidayID, InstData.TradingDOWs);
                SetState(InstState.PENDING, null);
            }
        }


        /// <summary>
        /// set instrument to not found state
        /// </summary>
        internal virtual void SetNotFound(String lookupSymbol, String description)
        {
            lock (this)
            {
                // An empty or null description keeps the earlier reason, but the placeholder below
                // still receives the given description.
                if (description != null && description.Length > 0) notFoundReason = description;
                this.lookupSymbol = lookupSymbol;
                instData = new NoDataInstrument(lookupSymbol, description);
                fundData = new NoFundData(lookupSymbol);
                vocvBuilder = new VOCVBuilder(timeKeeper, InstData.OpenCloseTimes, InstData.HolidayID, InstData.TradingDOWs);
                SetState(InstState.NOT_FOUND, description);
            }
        }

        /// <summary>
        /// set instrument as being found
        /// </summary>
        internal virtual void SetFound(int serverInum)
        {
            lock (this)
            {
                // Only placeholder objects take the server instrument number; real data objects
                // already loaded are left untouched.
                if (instData is NoDataInstrument) ((NoDataInstrument)instData).SetInum(serverInum);
                if (fundData is NoFundData) ((NoFundData)fundData).SetInum(serverInum);
                SetState(InstState.FOUND, null);
                // Runs after the state is FOUND, so fundamentals are requested only once the
                // instrument exists on the server and a fundamental field is watched.
                CheckWatchingFundamentals();
            }
        }

        /// <summary>
        /// set instrument cache is watching and BarCacheWatchers can receive updates
        /// </summary>
        internal virtual void SetWatching()
        {
            lock (this)
            {
                // SetState itself skips notification if the instrument is already WATCHING.
                SetState(InstState.WATCHING, null);
            }
        }

        /// <summary>
        /// Place instrument into Stale state.
        /// </summary>
        /// <param name="message"></param>
        internal virtual void SetStaleData(String message, bool clearMemNow = true, bool promptDeleteBarCache = true)
        {
            lock (this)
            {
                SetState(InstState.STALE_DATA, message);
            }
        }

        /// <summary>
        /// change the state and notify the instrument handlers if it differs from the current one
        /// </summary>
        internal void SetState(InstState state, String message)
        {
            // Handlers are notified only on a real transition; setting the same state twice sends
            // nothing but still refreshes lastAccessTime.
            if (instState != state)
            {
                if (log.IsDebugEnabled)
                    log.Debug("BaseInst.SetState [" + Symbol + "] " + instState.ToString() + "=>" + state.ToString());
                instState = state;
                NotifyInstHandlers(message);
            }
            lastAccessTime = DateTime.UtcNow;
        }

        #endregion state sets

        #region handler add/send

        /// <summary>
        /// SuspendBarWatch is true if no one is watching the bar cache, if true, data
        /// can not be added to the cache.
        /// </summary>
        internal bool SuspendBarWatch
        {
            // True whenever the bar watcher count is zero.
            get
            {
                return (NumBarCacheWatchers <= 0);
            }
        }

        /// <summary>
        /// add watcher for cache statechange notification
        /// </summary>
        internal void AddInstHandler(IInstrumentWatcher instHandler)
        {
            lock (instHandlers)
            {
                // Adding the same handler twice keeps one entry, so it receives each notification
                // once.
                if (!instHandlers.Contains(instHandler)) instHandlers.Add(instHandler);
            }
        }

        /// <summary>
        /// remove a IInstrumentWatcher previously added under AddInstrumentWatcher
        /// </summary>
        internal bool RemoveInstHandler(IInstrumentWatcher instHandler)
        {
            int i;
            lock (instHandlers)
            {
                i = instHandlers.IndexOf(instHandler);
                // Removes only the first match; the return value tells the caller whether the
                // handler was registered.
                if (i >= 0) instHandlers.RemoveAt(i);
            }
            return i >= 0;
        }

        /// <summary>
        /// return number of instrument handlers handlers
        /// </summary>
        internal int NumInstHandlers()
        {
            lock (instHandlers)
            {
                return instHandlers.Count;
            }
        }

        /// <summary>
        /// dequeue instrumentchanged notification to all instrument watchers
        /// </summary>
        internal void NotifyInstHandlers(String message)
        {
            // One args object, built with the state current at call time, is shared by every
            // handler's queued callback.
            InstEventArgs args = new InstEventArgs(this, State, message);
            lock (instHandlers)
            {
                foreach (IInstrumentWatcher watcher in instHandlers)
                {

                    if (watcher.OwnQueue == null)
                        coreMain.CoreDQ.Enqueue(watcher.InstrumentChangedDelegate, args.BaseInst, args);
                    else
                        watcher.OwnQueue.Enqueue(watcher.InstrumentChangedDelegate, args.BaseInst, args);
                }
            }
        }

        #endregion handler add/send

        #region instfield add/changed

        /// <summary>
        /// we need subscription methods so we can call the underlying instrument data provider to alert our caller
        /// to changes in files that are not bar cache UNLESS we are called by bar caches to give us updates like
        /// last or bate
        /// </summary>
        private void CheckWatchingFundamentals()
        {
            // Starts fundamentals at most once, and only when a watched field list exists and
            // contains a fundamental field.
            if (watchingFundamentals) return;
            if (currentlyWatchedInstFields == null) return;
            foreach (InstField field in currentlyWatchedInstFields)
            {
                if (field.IsFundamentalField)
                {
                    watchingFundamentals = true;
                    StartWatchingFundamentals();
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the union mask from scratch. Callers hold the instFieldWatchers lock, since
        /// this iterates the list without taking it.
        /// </summary>
        private void CalcWatchedInstFields()
        {
            currentlyWatchedBitArray = null;
            currentlyWatchedInstFields = null;
            foreach (IInstrumentWatcher watcher in instFieldWatchers)
            {
                BitArray fields = watcher.GetInstFieldsBitArray(this.Id);
                if (fields == null) continue;
                // Cloned because Or mutates its target, and the first clone becomes the union
                // itself.
                fields = (BitArray)fields.Clone();
                if (currentlyWatchedBitArray == null)
                {
                    currentlyWatchedBitArray = fields;
                }
                else
                {
                    currentlyWatchedBitArray.Or(fields);
                }
            }
            if (currentlyWatchedBitArray != null)
            {
                currentlyWatchedInstFields = InstField.getInstFields(currentlyWatchedBitArray);
                CheckWatchingFundamentals();
                // Registers with the session-change handler when either session field is watched
                // and unregisters otherwise; with no masks at all, the current registration is
                // left as it is.
                if (currentlyWatchedBitArray[InstField.TRADE_SESSION.Id] || currentlyWatchedBitArray[InstField.NEXT_SESSION.Id])
                    coreMain.MyCacheMsgHandler.AddSessionChangeInst(this);
                else
                    coreMain.MyCacheMsgHandler.RemoveSessionChangeInst(this);
            }
        }

        /// <summary>
        /// called when a new instrewatcher is added.  This will make sure the new watcher has all current
        /// screen values filled in
        /// </summary>
        /// <param name="instWatcher">new instwatcher</param>
        private void SendInitialUpdate(IInstrumentWatcher instWatcher)
        {
            
            // Sends the current value of every field in the new watcher's mask in one update, so
            // it does not wait for the next change; no mask means nothing is sent.
            BitArray bitsToUpdate = instWatcher.GetInstFieldsBitArray(this.Id);
            if (bitsToUpdate == null)
            {
                return;
            }

            InstField[] fieldsToUpdate = InstField.getInstFields(bitsToUpdate);
            InstFieldUpdate[] fieldUpdates = new InstFieldUpdate[fieldsToUpdate.Length];
            
            int fieldUpdatesIndex = 0;
            // send a trade date update upon every time symbol is first being watch
            foreach (InstField field in fieldsToUpdate)
            {
                // The first time any watcher asks for TRADE_DATE, CalcTradeDate starts the timer;
                // its return value is ignored because this update already carries the date.
                if (field.Equals(InstField.TRADE_DATE) && !watchingTradeDate)
                {
                    watchingTradeDate = true;
                    CalcTradeDate();
                }

                BaseFieldUpdate updateField = GetUpdateField(field);
                fieldUpdates[fieldUpdatesIndex++] = new InstFieldUpdate(field, updateField);
            }

            if (instWatcher.OwnQueue == null)
                coreMain.CoreDQ.Enqueue(instWatcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, fieldUpdates, ""));
            else
                instWatcher.OwnQueue.Enqueue(instWatcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, fieldUpdates, ""));

        }

        /// <summary>
        /// add watcher for cache statechange notification
        /// </summary>
        internal virtual void AddInstFieldWatcher(IInstrumentWatcher instWatcher)
        {
            lock (instFieldWatchers)
            {
                // Dedupes the watcher but still recalculates the union, since the watcher's mask
                // for this Id may have changed.
                if (!instFieldWatchers.Contains(instWatcher)) instFieldWatchers.Add(instWatcher);
                stillWatching = true;
                CalcWatchedInstFields();
            }
            // Runs after the lock is released, and builds field values outside the watcher-list
            // lock.
            SendInitialUpdate(instWatcher);
        }

        /// <summary>
        /// remove a IInstFieldWatcher previously added under AddInstFieldWatcher
        /// </summary>
        internal virtual bool RemoveInstFieldWatcher(IInstrumentWatcher instWatcher)
        {
            int i;
            lock (instFieldWatchers)
            {
                i = instFieldWatchers.IndexOf(instWatcher);
                // The union is recomputed only when a watcher was actually removed.
                if (i >= 0)
                {
                    instFieldWatchers.RemoveAt(i);
                    CalcWatchedInstFields();
                }
            }
            // Runs whether or not anything was removed; the instrument stops counting as watched
            // once neither field nor bar watchers remain.
            if (!anyWatchers())
                stillWatching = false;
            lastAccessTime = DateTime.UtcNow;

            return i >= 0;
        }

        internal int NumInstFieldWatchers
        {
            get
            {
                lock (instFieldWatchers)
                {
                    return instFieldWatchers.Count;
                }
            }
        }

        #endregion instfield add/changed

        #region datafeed Get

        /// <summary>
        /// True for last-trade fields: last, bate, the eight last prices, tick volumes and tick
        /// times, and last exchange. Every other field returns false.
        /// </summary>
        protected bool checkFlat(InstField instField)
        {
            switch (instField.InstFieldVal)
            {
                case InstField.Vals.BATE:
                case InstField.Vals.LAST:
                case InstField.Vals.LAST_TIME:
                case InstField.Vals.LAST_PRICE1:
                case InstField.Vals.LAST_PRICE2:
                case InstField.Vals.LAST_PRICE3:
                case InstField.Vals.LAST_PRICE4:
                case InstField.Vals.LAST_PRICE5:
                case InstField.Vals.LAST_PRICE6:
                case InstField.Vals.LAST_PRICE7:
                case InstField.Vals.LAST_PRICE8:
                case InstField.Vals.LAST_TICKVOL:
                case InstField.Vals.LAST_TICKVOL1:
                case InstField.Vals.LAST_TICKVOL2:
                case InstField.Vals.LAST_TICKVOL3:
                case InstField.Vals.LAST_TICKVOL4:
                case InstField.Vals.LAST_TICKVOL5:
                case InstField.Vals.LAST_TICKVOL6:
                case InstField.Vals.LAST_TICKVOL7:
                case InstField.Vals.LAST_TICKVOL8:
                case InstField.Vals.LAST_TICKTIME1:
                case InstField.Vals.LAST_TICKTIME2:
                case InstField.Vals.LAST_TICKTIME3:
                case InstField.Vals.LAST_TICKTIME4:
                case InstField.Vals.LAST_TICKTIME5:
                case InstField.Vals.LAST_TICKTIME6:
                case InstField.Vals.LAST_TICKTIME7:
                case InstField.Vals.LAST_TICKTIME8:
                case InstField.Vals.LAST_EXCH:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A feed value equal to Instrument.NoNum becomes AspenPrice.Gap; any other value becomes a
        /// price at the given scale.
        /// </summary>
        private SelreVel.Core.API.Price.AspenPrice priceFactory(int feedPrice, SelreVel.Core.API.Price.AspenScale scale)
        {
            SelreVel.Core.API.Price.AspenPrice p = SelreVel.Core.API.Price.AspenPrice.Gap;
            if ((int)feedPrice != Instrument.NoNum) p = new SelreVel.Core.API.Price.AspenPrice((int)feedPrice, scale);

            return p;
        }

        /// <summary>
        /// extracted from feeds - too many tables to put center into
        /// </summary>
        private StringField GetMarketCenter()
        {
            // Stays "Unknown" for DTN or COMSTOCK codes that have no name below.
            string mktCenter = "Unknown";

            if (coreMain.ConInfo.ConnectedServerInfo.Feed == AspenFeed.DTN || coreMain.ConInfo.ConnectedServerInfo.Feed == AspenFeed.COMSTOCK)
            {
                // Uppercased first, so lower-case codes map the same; a space maps to an empty
                // string.
                switch (char.ToUpper((char)InstData.MarketCenter))
                {
                    case 'A': mktCenter = "AMEX"; break;
                    case 'B': mktCenter = "Boston"; break;
                    case 'C':
                        // The same code 'C' names a different center depending on whether the
                        // exchange number is 40.
                        if (InstData.Exchange == 40)
                            mktCenter = "CBOE";
                        else
                            mktCenter = "Cincinnati";
                        break;
                    case 'D': mktCenter = "OMDF/ADF"; break;
                    case 'E': mktCenter = "Market Independent"; break;
                    case 'F': break;
                    case 'G': break;
                    case 'H': break;
                    case 'I': mktCenter = "Intl Sec Xchg"; break;
                    case 'J': break;
                    case 'K': break;
                    case 'L': break;
                    case 'M': mktCenter = "Chicago/Midwest"; break;
                    case 'N': mktCenter = "NYSE"; break;
                    case 'O': mktCenter = "OTC Bulletin Board"; break;
                    case 'P': mktCenter = "Pacific Options"; break;
                    case 'Q': mktCenter = "NASDAQ"; break;
                    case 'R': break;
                    case 'S': mktCenter = "NASDAQ Small CAP"; break;
                    case 'T': mktCenter = "NASDAQ"; break;
                    case 'U': break;
                    case 'V': break;
                    case 'W': mktCenter = "CBOE"; break;   // WWWW must be normalized to CBOE
                    case 'X': mktCenter = "Philadelphia"; break;
                    case ' ': mktCenter = ""; break;
                }
            }
            else
            {
                // Other feeds show the raw market center code as a one-character string.
                mktCenter = new string((char)InstData.MarketCenter, 1);
            }
            return new StringField(mktCenter);
        }

        private DirectionField _trend = null;
        /// <summary>
        /// evaluate the last 0 transaction prices and strain out '*'s
        /// </summary>
        public DirectionField Trend
        {
            get
            {
                // Created lazily with MAX_DIRECTION_SET EMPTY slots, so a read before any
                // assignment returns eight empty directions rather than null.
                if (_trend == null)
                    _trend = new DirectionField(Enumerable.Repeat(DirectionField.Direction.EMPTY, MAX_DIRECTION_SET).ToArray());
                return this._trend;
            }
            set
            {
                this._trend = value;
            }
        }

        /// <summary>
        /// -1 until UpdateTradeSession runs, and also the value for instruments without session
        /// data.
        /// </summary>
        private int _tradeSession = -1;
        internal DateTime _nextSession = DateTime.MinValue;

        /// <summary>
        /// Returns the 1-based number of the session open now, 0 when none is open, or -1 without
        /// data; nextSession receives the UTC time of the next boundary, which is the current
        /// session's close or the next session's open.
        /// </summary>
        int CalcTradeSession(out DateTime nextSession )
        {
            nextSession = DateTime.MinValue;
            if (instData == null || instData is NoDataInstrument) return -1;
            List<OpenCloseTime> openCloseTimes = instData.OpenCloseTimes;
            if (openCloseTimes == null || openCloseTimes.Count == 0) return -1;

            int nSessions = 0;

            // Sessions are counted up to the first empty entry or one with both open and close at
            // 0; later entries are ignored.
            for (int idx = 0; idx < openCloseTimes.Count; ++idx)
            {
                if (openCloseTimes[idx].IsEmpty ||
                    (openCloseTimes[idx].OpenTimeMSM == 0 && openCloseTimes[idx].CloseTimeMSM == 0))
                {
                    break;
                }
                ++nSessions;
            }
            if (nSessions == 0) return -1;

            // All session times are minutes since midnight in the first session's time zone, so
            // the current time is converted into that zone before comparing.
            DateTime timeNow = AspenTimeZoneInfo.ConvertFromUTC( openCloseTimes[0].TZInfo , timeKeeper.UtcNow);
            DateTime currentDate = timeNow.Date;
            int nCurrentTimeMSM = timeNow.Hour * 60 + timeNow.Minute;

            int nTradingDOWs = instData.TradingDOWs;
            int nHolidayID = instData.HolidayID;

            // Values of 50 or less are replaced with the default map 62.
            DayOfWeekMap tradingDOWs = (DayOfWeekMap)(nTradingDOWs > 50 ? nTradingDOWs : 62);
            
            // always reset to openCloseTimes[0].TZInfo!
            // openCloseTimes[] must be in consistence with TZInfo of start sess [0]!
            
            // 3 cases where the openCloseTimes overlaps start of day.
            // case 3:  endSess#1.open < 00:00 < endSess#1.close 
            // case 2:  28 <= nSessions AND session#1.open = session#2.open, session#2.close < session#1.close
            //          next.open > cur.open && next.close > next.open
            bool bCase3SessOverlap2Sessions = nSessions > 1 &&
                (openCloseTimes[1].OpenTimeMSM != 0 || openCloseTimes[1].CloseTimeMSM != 0) &&
                openCloseTimes[0].OpenTimeMSM <= openCloseTimes[1].OpenTimeMSM &&!(openCloseTimes[0].CloseTimeMSM < openCloseTimes[1].CloseTimeMSM) ;
            // Case 3 needs at least two sessions, a non-empty second one, and a first session that
            // opens no later than the second and closes no earlier. Case 1 is a single session
            // with a negative open, meaning it opens on the previous day.
            bool bCase1SessStartPrevDay = nSessions == 1 && openCloseTimes[0].OpenTimeMSM < 0;
            // Case 2 is several sessions, not case 3, with the first one opening on the previous
            // day; the next flag adds that this first session closes after midnight.
            bool bCase2SessOverlap1Sess = !bCase3SessOverlap2Sessions && nSessions > 1 && openCloseTimes[0].OpenTimeMSM < 0;
            bool bCase2SessHasSundayStartPrevDay = bCase2SessOverlap1Sess && openCloseTimes[0].CloseTimeMSM > 0;

            int nCurSessionNum = 0; // session open today/now
            int nNextSessionNum = 0; // next open session
            // Starts at a full day, so the first upcoming open found always replaces it and later
            // ones replace it only if they open earlier.
            int nNextMSM = values.MIN_PER_DAY;

            // Today's sessions are examined only on a trading day that is not a holiday for this
            // instrument's holiday id.
            if (DateTimeExtensionMethod.IsTradingDOW(timeNow, tradingDOWs) && !HolidayCollection.Instance.isHoliday(nHolidayID, timeNow))
            {
                // The loop ends at the first session that contains the current time.
                for (int session = 0; nCurSessionNum == 0 && session < nSessions; ++session)
                {
                    // session fit current day?
                    int nOpenMSM = openCloseTimes[session].OpenTimeMSM;
                    // A negative open is wrapped to the previous evening only for the first
                    // session in case 2; otherwise the session is treated as open from midnight.
                    if (nOpenMSM < 0)
                        nOpenMSM = session == 0 & bCase2SessOverlap1Sess ? nOpenMSM + values.MIN_PER_DAY : 0;
                    int nCloseMSM = openCloseTimes[session].CloseTimeMSM;
                    if (nCloseMSM < 0)
                        nCloseMSM += values.MIN_PER_DAY;
                    // A close earlier than the open is taken to run until midnight.
                    if (nCloseMSM < nOpenMSM)
                        nCloseMSM = values.MIN_PER_DAY;

                    // is the time before start ?
                    // then must get the next open time, because open time may not in order.
                    if (nCurrentTimeMSM < nOpenMSM)
                    {
                        // new time is smaller than the previous one?
                        if (nOpenMSM < nNextMSM)
                        {
                            // Example: opens at 570 and 480 with the time at 400 leave session 2
                            // as next, because 480 is the earlier open.
                            nNextSessionNum = session + 1;
                            nNextMSM = nOpenMSM;
                        }
                    }
                    else if (nCurrentTimeMSM < nCloseMSM)
                    {
                        // Example: a session of 570 to 960 with the time at 600 makes it session
                        // 1, and the boundary is then today at minute 960 in the exchange zone.
                        nCurSessionNum = session + 1;
                        nNextSessionNum = 0; // reset
                        // A session that runs to midnight closes on the next date, so the boundary
                        // date moves forward one day.
                        if (nCloseMSM == values.MIN_PER_DAY)
                            currentDate = timeNow.Date.AddDays(1);
                        // get the end sess time, nNextMSM is set outside
                    }
                }
            }

            // see if open time is pass mid night, and cur time is
            // the previous time, check if previous day can trade.
            if (nCurSessionNum == 0 & bCase2SessHasSundayStartPrevDay)
            {
                // Covers the span after midnight of a first session that opened the evening
                // before; that applies only if yesterday was a trading, non-holiday day.
                DateTime prevDate = timeNow.AddDays(-1);
                if (DateTimeExtensionMethod.IsTradingDOW(prevDate, tradingDOWs) && !HolidayCollection.Instance.isHoliday(nHolidayID, prevDate))
                {
                    // THE FIRST SESSION: 02:40 - 00:00...
                    int nOpenMSM = openCloseTimes[0].OpenTimeMSM + values.MIN_PER_DAY;
                    int nCloseMSM = openCloseTimes[0].CloseTimeMSM;
                    // When the close is earlier than the shifted open, the window checked today
                    // becomes midnight to the close.
                    if (nCloseMSM < nOpenMSM)
                        nOpenMSM = 0;

                    // is the period overlap this day?
                    if (nCurrentTimeMSM >= nOpenMSM && nCurrentTimeMSM < nCloseMSM)
                    {
                        nCurSessionNum = 1;
                        nNextSessionNum = 0; 
                    }
                }
            }

            // Time is out of current day/session range?  Find start of next possible day/session
            if (nCurSessionNum == 0 && (bCase1SessStartPrevDay || bCase3SessOverlap2Sessions))
            {
                // Example: a single session from -360 to 960 at 19:00 (minute 1140), before a
                // trading day, gives an open of 1080 and a close of 1440, so session 1 is current
                // and the boundary becomes tomorrow at 960, which is 16:00.
                DateTime nextDate = timeNow.AddDays(1);
                if (DateTimeExtensionMethod.IsTradingDOW(nextDate, tradingDOWs) && !HolidayCollection.Instance.isHoliday(nHolidayID, nextDate))
                {
                    currentDate = nextDate.Date;
                    // Case 1 uses its only session; case 3 uses the second session, with its open
                    // moved onto this evening's scale by adding a day.
                    int nOpenMSM = openCloseTimes[bCase1SessStartPrevDay ? 0 : 1].OpenTimeMSM + values.MIN_PER_DAY;
                    int nCloseMSM = openCloseTimes[bCase1SessStartPrevDay ? 0 : 1].CloseTimeMSM;
                    // don't care about second session, in case3, second session is common today one.
                    if (nCloseMSM < 0)
                        nCloseMSM += values.MIN_PER_DAY;
                    else
                        nCloseMSM = values.MIN_PER_DAY;

                    // The open here is on the +1 day scale, so the current minute is compared
                    // against the evening start of tomorrow's session.
                    if (nCurrentTimeMSM < nOpenMSM)
                    {
                        // get the next open time (the start of the reopen day)
                        nNextSessionNum = bCase1SessStartPrevDay ? 1 : 2;
                    }
                    else if (nCurrentTimeMSM < nCloseMSM)
                    {
                        // we have the session that our timedate falls into
                        nCurSessionNum = bCase1SessStartPrevDay ? 1 : 2;
                    }
                    else if (nCurrentTimeMSM >= nCloseMSM && bCase3SessOverlap2Sessions)
                    {
                        // two cases here... where we are just before the next days boundary, or just after it.
                        // get the next open time
                        nNextSessionNum = 1;
                    }
                }
            }

            // set the minute of next time
            if (nCurSessionNum > 0 || nNextSessionNum > 0)
            {
                // The boundary is the raw close of the current session or the raw open of the next
                // one; a negative value is wrapped only in case 2.
                nNextMSM = nCurSessionNum > 0 ? openCloseTimes[nCurSessionNum - 1].CloseTimeMSM : openCloseTimes[nNextSessionNum - 1].OpenTimeMSM;
                if (nNextMSM < 0 && bCase2SessOverlap1Sess)
                    nNextMSM += values.MIN_PER_DAY;
            }
            else
            {
                // from later day, get the first session as session num1
                do
                {
                    // Moves forward from the current date to the first trading, non-holiday day
                    // and takes that day's first open as the next boundary.
                    currentDate = currentDate.AddDays(1);
                } while (!DateTimeExtensionMethod.IsTradingDOW(currentDate, tradingDOWs) || HolidayCollection.Instance.isHoliday(nHolidayID, currentDate));

                // In case 3 a Monday uses the second session's open; otherwise case 2 uses the
                // second session and the rest use the first.
                nNextMSM = bCase3SessOverlap2Sessions && currentDate.DayOfWeek == System.DayOfWeek.Monday ?
                    openCloseTimes[1].OpenTimeMSM : openCloseTimes[(bCase2SessOverlap1Sess) ? 1 : 0].OpenTimeMSM;
            }

            // The chosen date plus the boundary minutes is local to the first session's time zone
            // and is converted to UTC here.
            nextSession = AspenTimeZoneInfo.ConvertToUTC(openCloseTimes[0].TZInfo, currentDate.AddMinutes(nNextMSM));

            return nCurSessionNum;
        }

        // called when start watch, and when session changed
        void UpdateTradeSession()
        {
            // Called on every read of TradeSession and NextSession, so each read recomputes the
            // sessions.
            int nNewCur;
            DateTime nNewNext;
            nNewCur = CalcTradeSession(out nNewNext);
            if (_tradeSession != nNewCur)
            {
                // Re-registers with the session-change handler only when the session number
                // changed; when it did not, the stored next-session time is left unchanged.
                this.coreMain.MyCacheMsgHandler.RemoveSessionChangeInst(this);
                _tradeSession = nNewCur;
                _nextSession = nNewNext;
                this.coreMain.MyCacheMsgHandler.AddSessionChangeInst(this);
            }
        }

        public int TradeSession
        {
            get
            {
                UpdateTradeSession();
                return this._tradeSession;
            }
        }

        public DateTime NextSession
        {
            get
            {
                UpdateTradeSession();
                return this._nextSession;
            }
        }

        internal void SendTradeSession()
        {
            // Marks both session fields as changed; each watcher gets only those of the two that
            // it watches.
            BitArray bitUpdates = new BitArray(InstField.InstFieldCount, false);
            bitUpdates[InstField.TRADE_SESSION.Id] = bitUpdates[InstField.NEXT_SESSION.Id] = true;
            NotifyChangedInstFields(bitUpdates);
        }

        private SelreVel.Core.API.Price.FullTick ComputeFullTick(InstField field)
        {
            TimeAndSalesTick tick;

            // Prices use the instrument's main scale. LAST reads the instrument's own last trade,
            // and LAST_PRICE1..8 read the matching stored tick.
            AspenScale scale = AspenScale.scaleFactory(InstData.Scale);

            switch (field.InstFieldVal)
            {
                case InstField.Vals.LAST:
                    return new SelreVel.Core.API.Price.FullTick(priceFactory((int)instData.Last, scale), instData.Bate, instData.LastSize);
                case InstField.Vals.LAST_PRICE1:
                    tick = instData.LastTick1;
                    break;
                case InstField.Vals.LAST_PRICE2:
                    tick = instData.LastTick2;
                    break;
                case InstField.Vals.LAST_PRICE3:
                    tick = instData.LastTick3;
                    break;
                case InstField.Vals.LAST_PRICE4:
                    tick = instData.LastTick4;
                    break;
                case InstField.Vals.LAST_PRICE5:
                    tick = instData.LastTick5;
                    break;
                case InstField.Vals.LAST_PRICE6:
                    tick = instData.LastTick6;
                    break;
                case InstField.Vals.LAST_PRICE7:
                    tick = instData.LastTick7;
                    break;
                case InstField.Vals.LAST_PRICE8:
                    tick = instData.LastTick8;
                    break;
                default:
                    log.Error("Unexpected full tick for field " + field);
                    // Any other field is logged and returns a gap price with the last bate and
                    // size 0.
                    return new SelreVel.Core.API.Price.FullTick(SelreVel.Core.API.Price.AspenPrice.Gap, AspenBate.LastBate, 0);
            }
            return new SelreVel.Core.API.Price.FullTick(priceFactory((int)tick.Price, scale), tick.Bate, tick.Size);
        }

        private bool IsTODField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                // calculated timestamps with no intervening exchange
                case InstField.Vals.BID_TOD:
                case InstField.Vals.BID_TOD2:
                case InstField.Vals.BID_TOD3:
                case InstField.Vals.BID_TOD4:
                case InstField.Vals.BID_TOD5:
                case InstField.Vals.BID_TOD6:
                case InstField.Vals.BID_TOD7:
                case InstField.Vals.ASK_TOD:
                case InstField.Vals.ASK_TOD2:
                case InstField.Vals.ASK_TOD3:
                case InstField.Vals.ASK_TOD4:
                case InstField.Vals.ASK_TOD5:
                case InstField.Vals.ASK_TOD6:
                case InstField.Vals.ASK_TOD7:
                case InstField.Vals.TRADE_TOD:
                // calculated values, not an adjustment
                case InstField.Vals.BEST_BID_TIME:
                case InstField.Vals.BEST_ASK_TIME:
                // minutes since midnight==>adjust by tz
                case InstField.Vals.OPEN_TIME:
                case InstField.Vals.OPEN_TIME1:
                case InstField.Vals.OPEN_TIME2:
                case InstField.Vals.OPEN_TIME3:
                case InstField.Vals.OPEN_TIME4:
                case InstField.Vals.CLOSE_TIME:
                case InstField.Vals.CLOSE_TIME1:
                case InstField.Vals.CLOSE_TIME2:
                case InstField.Vals.CLOSE_TIME3:
                case InstField.Vals.CLOSE_TIME4:
                    return true;
                default:
                    int fieldVal = (int)field.InstFieldVal;
                    // Apart from the named fields, raw field values 503 through 505 and 512
                    // through 514 also count as time-of-day fields.
                    return (fieldVal >= 503 && fieldVal <= 505) || (fieldVal >= 512 && fieldVal <= 514);
            }
        }

        /// <summary>
        /// The named time-of-day fields get no time zone adjustment, while every other field,
        /// including the numeric ranges above, is adjusted.
        /// </summary>
        private bool IsTZAdjustField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                case InstField.Vals.BID_TOD:
                case InstField.Vals.BID_TOD2:
                case InstField.Vals.BID_TOD3:
                case InstField.Vals.BID_TOD4:
                case InstField.Vals.BID_TOD5:
                case InstField.Vals.BID_TOD6:
                case InstField.Vals.BID_TOD7:
                case InstField.Vals.ASK_TOD:
                case InstField.Vals.ASK_TOD2:
                case InstField.Vals.ASK_TOD3:
                case InstField.Vals.ASK_TOD4:
                case InstField.Vals.ASK_TOD5:
                case InstField.Vals.ASK_TOD6:
                case InstField.Vals.ASK_TOD7:
                case InstField.Vals.TRADE_TOD:
                case InstField.Vals.BEST_BID_TIME:
                case InstField.Vals.BEST_ASK_TIME:
                case InstField.Vals.OPEN_TIME:
                case InstField.Vals.OPEN_TIME1:
                case InstField.Vals.OPEN_TIME2:
                case InstField.Vals.OPEN_TIME3:
                case InstField.Vals.OPEN_TIME4:
                case InstField.Vals.CLOSE_TIME:
                case InstField.Vals.CLOSE_TIME1:
                case InstField.Vals.CLOSE_TIME2:
                case InstField.Vals.CLOSE_TIME3:
                case InstField.Vals.CLOSE_TIME4:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// These fields are already calendar dates, so GetUpdateField builds them directly instead
        /// of through the time-of-day path.
        /// </summary>
        public static bool IsDateField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                // these are today's date at midnight: this is to say, no timezone corrections
                case InstField.Vals.EXPIRE:
                case InstField.Vals.UPDOC:
                case InstField.Vals.TRADE_DATE:
                    return true;
            }
            return false;
        }
        

        /// <summary>
        /// given a gratuitous integer into the system, convert it to the representative type
        /// </summary>
        internal BaseFieldUpdate GetUpdateField(InstField field)
        {
            // Any exception while reading or converting a field is caught below and turned into
            // AspenPrice.Gap, so callers always get a value.
            BaseFieldUpdate returnVal;
            try
            {

                // Option fields are not read at all and always report a gap.
                if (field.IsOptField)
                {
                    returnVal = AspenPrice.Gap;
                    return returnVal;
                }
                switch (field.UpdateFieldType)
                {
                    case BaseFieldUpdate.FieldType.ASPEN_PRICE:
                        int priceVal = (int)field.GetFieldFromInstrument(this);
                        AspenScale scale = null;
                        // Strike, VWAP and multiplier each have their own scale; every other price
                        // field uses the instrument's main scale.
                        if (field.InstFieldVal == InstField.Vals.STRIKE)
                        {
                            scale = AspenScale.scaleFactory((InstEnums.ScaleFactors)InstData.StrikeScale);
                        }
                        else if (field.InstFieldVal == InstField.Vals.VWAP)
                        {
                            scale = AspenScale.scaleFactory(InstData.VWAPScale);
                        }
                        else if (field.InstFieldVal == InstField.Vals.MULTIPLIER)
                        {
                            scale = AspenScale.scaleFactory(InstData.MultScale);
                        }
                        else
                        {
                            scale = AspenScale.scaleFactory(InstData.Scale);
                        }

                        // These two fields are stored as an offset from BidAskBase. MaxBidAskDelta
                        // maps to 0, and NoNum is kept so it becomes a gap. Example: base 12345
                        // with offset 5 gives 12350, while base 2000000 at two digits with offset
                        // 3 gives 300 + 2000000 = 2000300.
                        if (field.InstFieldVal == InstField.Vals.FUTURE_ASK5PRICE ||
                            field.InstFieldVal == InstField.Vals.FUTURE_BID5PRICE)
                        {
                            if (priceVal == Instrument.MaxBidAskDelta)
                            {
                                priceVal = 0;
                            }
                            else if (priceVal != InstEnums.NoNum)
                            {
                                if (this.InstData.BidAskBase >= 1000000)
                                {
                                    priceVal = (int)(priceVal * Math.Pow(10, scale.NumDigits)) + this.InstData.BidAskBase;
                                }
                                else
                                {
                                    priceVal += this.InstData.BidAskBase;
                                }
                            }
                        }

                        returnVal = priceFactory(priceVal, scale);
                        break;
                    case BaseFieldUpdate.FieldType.BATE:
                        returnVal = new BateField((AspenBate)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.BOOLEAN:
                        returnVal = new BooleanField((Boolean)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.COLOR:
                        returnVal = new ColorField((Color)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.DIRECTION:
                        if (InstField.Vals.TREND == field.InstFieldVal)
                            returnVal = this.Trend;
                        else
                            returnVal = new DirectionField((DirectionField.Direction)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.DOUBLE:
                        returnVal = new DoubleField((float)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.FULLTICK:
                        returnVal = ComputeFullTick(field);
                        break;
                    case BaseFieldUpdate.FieldType.INSTRUMENT_TYPE:
                        returnVal = new InstTypeField((InstrumentType)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.INT:
                        object intVal = field.GetFieldFromInstrument(this);
                        switch (field.InstFieldVal)
                        {
                            case InstField.Vals.INST_TYPE:
                                returnVal = new IntField(((InstrumentType)intVal).Type);
                                break;
                            case InstField.Vals.STATUS:
                                // The low five bits are the status, and any higher flag forces the
                                // value to 0. Example: 0x05 gives 5, 0x23 gives IntField(0), and 0
                                // gives IntField.Gap.
                                int statusFlags = (int)intVal & ~0x001F;
                                int statusValue = (int)intVal & 0x001F;
                                if (statusFlags != 0) statusValue = 0;
                                returnVal = (statusFlags == 0 && statusValue == 0) ? IntField.Gap : new IntField(statusValue);
                                break;
                            case InstField.Vals.SUB_EXCHANGE:
                                returnVal = new IntField((byte)intVal);
                                break;
                            default:
                                returnVal = new IntField((int)intVal);
                                break;
                        }
                        break;
                    case BaseFieldUpdate.FieldType.LONG:
                        returnVal = new LongField((long)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.MULTIPRICE:
                        returnVal = AspenPrice.Gap;
                        break;
                    case BaseFieldUpdate.FieldType.SCALE:
                        returnVal = AspenScale.scaleFactory((InstEnums.ScaleFactors)field.GetFieldFromInstrument(this));
                        break;
                    case BaseFieldUpdate.FieldType.STRING:
                        switch (field.InstFieldVal)
                        {
                            case InstField.Vals.SYMBOL:
                                returnVal = new StringField(this.Symbol);
                                break;
                            case InstField.Vals.LSYMBOL:
                                returnVal = new StringField(this.lookupSymbol);
                                break;
                            case InstField.Vals.DESCRIPTION:
                                returnVal = new StringField(this.Description);
                                break;
                            case InstField.Vals.SYMBOL_EXT:
                                returnVal = new StringField(this.SymbolExt);
                                break;
                            case InstField.Vals.SYMBOL_BASE:
                                returnVal = new StringField(this.SymbolBase);
                                break;
                            case InstField.Vals.EXP_MONTH:
                                returnVal = new StringField(this.ExpMonth);
                                break;
                            case InstField.Vals.MARKET_CENTER:
                                returnVal = GetMarketCenter();
                                break;
                            case InstField.Vals.CURRENCY_TYPE:
                                returnVal = new StringField(Currency.FindCurrencyByID((Currency.CurrencyID) field.GetFieldFromInstrument(this)).FullName);
                                break;
                            case InstField.Vals.CONDITION:
                                // A zero condition is a gap; any other value is shown as its
                                // single character.
                                int iCond = (int)field.GetFieldFromInstrument(this);
                                if (iCond == 0)
                                    returnVal = StringField.Gap;
                                else
                                    returnVal = new StringField(char.ToString((char)iCond));
                                break;
                            case InstField.Vals.BID_EXCH:
                            case InstField.Vals.ASK_EXCH:
                            case InstField.Vals.TRADE_EXCH:
                            case InstField.Vals.LAST_EXCH:
                            case InstField.Vals.BEST_BID_SOURCE:
                            case InstField.Vals.BEST_ASK_SOURCE:
                                int tmp = (int)field.GetFieldFromInstrument(this);
                                // Exchange number 35 on the COMSTOCK feed uses the LME_MM table;
                                // every other case shows the raw value as one character.
                                if (InstData.Exchange == 35 && coreMain.ConInfo.ConnectedServerInfo.Feed == AspenFeed.COMSTOCK)
                                {
                                    if (tmp < LME_MM.Length)
                                        returnVal = new StringField(LME_MM[tmp]);
                                    else
                                        returnVal = StringField.Gap;
                                }
                                else
                                    returnVal = new StringField(char.ToString((char)tmp));
                                break;
                            case InstField.Vals.EXCHANGE:
                                int tmpnbr = (int)field.GetFieldFromInstrument(this);
                                // An exchange number missing from the collection is shown as
                                // "Unknown" followed by the number, rather than failing.
                                ExchangeInfo exchnginfo = ExchangeCollection.Instance.GetExchangeInfo(tmpnbr);
                                if (exchnginfo == null)
                                    returnVal = new StringField("Unknown " + tmpnbr);
                                else
                                    returnVal = new StringField(exchnginfo.Name);
                                break;
                            case InstField.Vals.EXCHDESC:
                                tmpnbr = (int)field.GetFieldFromInstrument(this);
                                exchnginfo = ExchangeCollection.Instance.GetExchangeInfo(tmpnbr);
                                if (exchnginfo == null)
                                    returnVal = new StringField("Unknown " + tmpnbr);
                                else
                                    returnVal = new StringField(exchnginfo.Description);
                                break;
                            default:
                                returnVal = new StringField((string)field.GetFieldFromInstrument(this));
                                break;
                        }
                        break;
                    case BaseFieldUpdate.FieldType.TIME:
                        if (IsTODField(field))
                        {
                            int tod = (int)field.GetFieldFromInstrument(this);
                            // Time-of-day values use the first session's zone, or UTC when there
                            // are no sessions, and are anchored to today's local date.
                            OpenCloseTime session = instData.OpenCloseTimes.Count > 0 ? instData.OpenCloseTimes[0] : OpenCloseTime.Empty;
                            AspenTimeZoneInfo tzInfo = session.IsEmpty ? AspenTimeZoneInfo.UTCTimeZone : session.TZInfo;
                            returnVal = TimeField.TimeFieldFactory(tod, tzInfo, IsTZAdjustField(field), DateTime.Now.Date, this.instData.HolidayID, instData.TradingDOWs);
                        }
                        else if (IsDateField(field))
                        {
                            // these are expiration and update dates, should they be tzadjusted?
                            returnVal = new TimeField((DateTime)field.GetFieldFromInstrument(this), true);
                        }
                        else
                        {
                            DateTime lastUTCTime = (DateTime)field.GetFieldFromInstrument(this);
                            // 864000000000 ticks is 24 hours: values no more than a day old get
                            // false as the second argument, and older ones get true.
                            if ((timeKeeper.UtcNow.Ticks - lastUTCTime.Ticks) <= 864000000000)
                            {
                                returnVal = new TimeField(lastUTCTime, false);
                            }
                            else
                            {
                                returnVal = new TimeField(lastUTCTime, true);
                            }
                        }
                        break;
                    case BaseFieldUpdate.FieldType.SPLIT_INFO:
                        returnVal = new SplitInfoField((SplitInfo)field.GetFieldFromInstrument(this));
                        break;
                    default:
                        log.Error("Unexpected BaseFieldUpdate type " + field.UpdateFieldType);
                        returnVal = AspenPrice.Gap;
                        break;
                }
            }
            catch (Exception e)
            {
                // something wrong
                log.Error("Exception mapping update to field type " + "field=" + field +
                            " exception:", e);
                returnVal = AspenPrice.Gap;
            }
            return returnVal;
        }


        /// <summary>
        /// equate the InstFieldUpdates with the corresponding InstField's representing the pertinent field indicies in caller,
        /// make an inst change notification and dequeue to that particular observer.
        /// </summary>
        protected void NotifyChangedInstFields(BitArray changedFields)
        {
            // Holds the watcher-list lock while building values, so watchers cannot be added or
            // removed during a notification round.
            lock (instFieldWatchers)
            {
                foreach (IInstrumentWatcher watcher in instFieldWatchers)
                {
                    BitArray fieldsOfInterest = watcher.GetInstFieldsBitArray(this.Id);
                    if (fieldsOfInterest != null)
                    {
                        // The caller's changed mask is cloned for each watcher, because And would
                        // otherwise shrink it before the next watcher is checked.
                        BitArray intersectedFields = (BitArray)changedFields.Clone();
                        intersectedFields.And(fieldsOfInterest);
                        InstField[] interestingFields = InstField.getInstFields(intersectedFields);

                        if (interestingFields.Length > 0)
                        {
                            InstFieldUpdate[] changes = new InstFieldUpdate[interestingFields.Length];

                            // define the update upon return in pertinence to the BaseFieldUpdater, y'all
                            int interestingFieldsIndex = 0;
                            foreach (InstField field in interestingFields)
                            {
                                // Values are built separately for each watcher, so each queued
                                // event gets its own update objects read at that moment.
                                BaseFieldUpdate updateField = GetUpdateField(field);

                                changes[interestingFieldsIndex++] = new InstFieldUpdate(field, updateField);
                            }
                            if (watcher.OwnQueue == null)
                                coreMain.CoreDQ.Enqueue(watcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, changes, ""));
                            else
                                watcher.OwnQueue.Enqueue(watcher.InstrumentChangedDelegate, this, new InstEventArgs(this, this.State, changes, ""));
                        }
                    }
                }
            }
        }

        #endregion datafeed Get

        #region bar add/changed

        /// <summary>
        /// Add a BarCacheWatcher for bar cache state change notification
        /// </summary>
        /// <param name="tsc"></param>
        internal virtual void AddBarCacheWatcher(IBarCacheWatcher tsc)
        {
            // Dedupes the watcher and marks the instrument as watched even if it was already
            // registered.
            lock (barWatcherObj)
            {
                if (!barCacheWatchers.Contains(tsc)) barCacheWatchers.Add(tsc);
                stillWatching = true;
            }
        }

        /// <summary>
        /// remove a IBarCacheWatcher previously added under AddBarCacheWatcher
        /// </summary>
        internal virtual bool RemoveBarCacheWatcher(IBarCacheWatcher tsc)
        {
            lock (barWatcherObj)
            {
                int i = barCacheWatchers.IndexOf(tsc);
                if (i >= 0) barCacheWatchers.RemoveAt(i);
                // Counts both bar and field watchers, so removing the last bar watcher keeps
                // stillWatching true while field watchers remain.
                if (!anyWatchers())
                    stillWatching = false;
                lastAccessTime = DateTime.UtcNow;
                return i >= 0;
            }
        }

        /// <summary>
        /// number of BarCacheWatchers currently watching
        /// </summary>
        internal int NumBarCacheWatchers
        {
            get
            {
                lock (barWatcherObj)
                {
                    return barCacheWatchers.Count;
                }
            }
        }

        /// <summary>
        /// Replaces every permission bit at once; addChartPermission and clearChartPermission
        /// change only the given bits.
        /// </summary>
        internal void setChartPermission(byte chartPermission)
        { this.historicalChartPermission = chartPermission; }

        /// <summary>
        /// chagne temporarily by op mode is the action that make sense
        /// </summary>
        /// <param name="chartPermission"></param>
        internal void addChartPermission(byte chartPermission)
        { this.historicalChartPermission |= chartPermission; }

        /// <summary>
        /// Example: with both bits set (0x03), clearing PERM_CHART_DISABLE_DAILY leaves 0x02, so
        /// only intraday history stays disabled.
        /// </summary>
        internal void clearChartPermission(byte chartPermission)
        { this.historicalChartPermission &= (byte) ~chartPermission; }
        
        /// <summary>
        /// True only when every bit of the option is set; an option of 0 is always true.
        /// </summary>
        internal bool checkChartPermission(byte chartOption)
        {
            return (this.historicalChartPermission & chartOption) == chartOption; }

        internal bool isDisableAllHistorical()
        {
            byte option = (byte)(SelreVel.Core.BaseCache.Instruments.BaseInst.PERM_CHART_DISABLE_DAILY |
                SelreVel.Core.BaseCache.Instruments.BaseInst.PERM_CHART_DISABLE_INTRADAY);
            return (this.historicalChartPermission & option) == option;
        }

        /// <summary>
        /// Maps each width to the daily or intraday disable bit; with no bit set, every width is
        /// allowed.
        /// </summary>
        internal bool isDisableHistorical(PrimitiveBarWidth barWidth)
        {
            // PERM_CHART_ENABLE_ALL is 0, so no disable bit set means every width is permitted.
            if (this.historicalChartPermission == PERM_CHART_ENABLE_ALL)
                return false;

            if (barWidth == PrimitiveBarWidth.DAILY)
                return checkChartPermission(PERM_CHART_DISABLE_DAILY);
            else if (barWidth == PrimitiveBarWidth.INTRADAY || barWidth == PrimitiveBarWidth.ONE_MINUTE || barWidth == PrimitiveBarWidth.TIME_AND_SALES || barWidth == PrimitiveBarWidth.ZERO_MINUTE)
                return checkChartPermission(PERM_CHART_DISABLE_INTRADAY);
            // Any value past DAILY counts as disabled here.
            return true;

        }

        protected void SendBarCacheChanged(BarCacheEventArgs[] args)
        {
            // Checked here and again in DoSendBarCacheChanged, because that method is internal and
            // can be called directly.
            if (isDisableAllHistorical())
            {
                return;
            }
            DoSendBarCacheChanged(args);
        }

        internal void DoSendBarCacheChanged(BarCacheEventArgs[] args)
        {
            if (isDisableAllHistorical())
            {
                return;
            }

            // Starts at -1 so the first array slot becomes TIME_AND_SALES; for example, a
            // five-entry array covers widths 0 to 4, ending with DAILY, and null slots are
            // skipped.
            int pbw = -1;
            foreach (BarCacheEventArgs arg in args)
            {
                PrimitiveBarWidth barCache = (PrimitiveBarWidth)(++pbw);
                // An event passes unless its width is disabled or it is a plain change on a daily
                // or intraday cache that is already queued, which stops repeat notifications from
                // piling up.
                if ( !isDisableHistorical(barCache) && arg != null && (arg.ChangedVal != default(BarCacheEventArgs.ChangedVals) || 
                     arg.CurBarCache == null || !arg.CurBarCache.InQueue ||
                     (barCache != PrimitiveBarWidth.DAILY && barCache != PrimitiveBarWidth.INTRADAY)))
                {
                    lock (barWatcherObj)
                    {
                        foreach (IBarCacheWatcher bcw in barCacheWatchers)
                        {
                            if (bcw.RequiresBarWidth(barCache))
                            {
                                if (log.IsDebugEnabled)
                                {
                                    String logString = String.Format("DoSendBarCacheChanged {0} {1} {2} tsc:{3} CurBarCache:{4}", 
                                        InstData.Symbol, barCache.ToString(), arg.ChangedVal.ToString(), bcw.WaitRequestSatisfied ? "Wait" : "Ready",
                                        arg.CurBarCache == null ? "NULL" : arg.CurBarCache.InQueue ? "InQueue" : "OutQueue");
                              
                                    log.Debug(logString);
                                }

                                // Watchers still waiting for a request get every event; satisfied
                                // watchers get only non-default changes other than NEW_BAR_ADDED.
                                if (!bcw.WaitRequestSatisfied || 
                                    (arg.ChangedVal != default(BarCacheEventArgs.ChangedVals) && arg.ChangedVal != BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED))
                                {
                                    // For daily and intraday caches, InQueue is cleared by a
                                    // non-default change and set by a plain change or
                                    // NEW_BAR_ADDED, and this happens once for each watcher that
                                    // receives the event.
                                    if (arg.CurBarCache != null && (barCache == PrimitiveBarWidth.DAILY || barCache == PrimitiveBarWidth.INTRADAY))
                                    {
                                        if (arg.CurBarCache.InQueue)
                                        {
                                            if (arg.ChangedVal != default(BarCacheEventArgs.ChangedVals))
                                                arg.CurBarCache.InQueue = false;
                                        }
                                        else
                                        {
                                            if (arg.ChangedVal == default(BarCacheEventArgs.ChangedVals) || arg.ChangedVal == BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED)
                                                arg.CurBarCache.InQueue = true;
                                        }
                                    }
                                    if (bcw.OwnQueue == null)
                                        // need to make callback without locks on *this* in place!
                                        coreMain.CoreDQ.Enqueue(bcw.BarCacheChangedDelegate, this, arg);
                                    else
                                        bcw.OwnQueue.Enqueue(bcw.BarCacheChangedDelegate, this, arg);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void SendVOCVChanged()
        {
            lock (barWatcherObj)
            {
                if (barCacheWatchers.Count == 0) return;
                if (isDisableAllHistorical())
                {
                    return;
                }


                // A single event with no cache goes to every bar watcher, whatever widths they
                // need.
                BarCacheEventArgs args = new BarCacheEventArgs(BAD_ID, BarCacheEventArgs.ChangedVals.VOCV_CHANGED, null);
                foreach (IBarCacheWatcher bcw in barCacheWatchers)
                {
                    if (bcw.OwnQueue == null)
                        // need to make callback without locks on *this* in place!
                        coreMain.CoreDQ.Enqueue(bcw.BarCacheChangedDelegate, this, args);
                    else
                        bcw.OwnQueue.Enqueue(bcw.BarCacheChangedDelegate, this, args);
                }
            }
        }

        /// <summary>
        /// True as soon as one bar watcher needs the width; false when there are none.
        /// </summary>
        protected bool WatchingBarWidth(PrimitiveBarWidth barWidth)
        {
            lock (barWatcherObj)
            {
                foreach (IBarCacheWatcher tsc in barCacheWatchers)
                {
                    if (tsc.RequiresBarWidth(barWidth)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a width to the cache supplied by the subclass; MAX_PBW or any other value is logged
        /// and returns null.
        /// </summary>
        internal BarCache GetBarCache(PrimitiveBarWidth pbw)
        {
            switch (pbw)
            {
                case PrimitiveBarWidth.DAILY:
                    return DailyCache;
                case PrimitiveBarWidth.INTRADAY:
                    return IntradayCache;
                case PrimitiveBarWidth.ONE_MINUTE:
                    return OneMinuteCache;
                case PrimitiveBarWidth.TIME_AND_SALES:
                    return TimeAndSalesCache;
                case PrimitiveBarWidth.ZERO_MINUTE:
                    return ZeroMinuteCache;
                default:
                    log.Error("Unexpected primitive bar width:" + pbw);
                    return null;
            }
        }

        #endregion bar add/changed

        /// <summary>
        /// last time this instrument was accessed
        /// </summary>
        internal DateTime LastAccessTime
        {
            get
            {
                return lastAccessTime;
            }
        }

        #region abstracts
        public abstract String Symbol
        {
            get;
        }

        public abstract String Description
        {
            get;
        }

        internal abstract VOCVBuilder VOCVBuild
        {
            get;
        }

        internal abstract void StartWatching();
        internal abstract void StartWatchingFundamentals();
        internal abstract void SendApplyTickRqst(TimeAndSalesTick tick);

        internal abstract void SendApplyTicksRqst(List<BaseBar> ticks);
        internal abstract void SendApplyBarsRqst(List<PackedBar> packedBars, int bw);
        internal abstract void SendApplyBarsRqstSingle(PackedBar packedBar, int bw);
        internal abstract int RequestBars(IBarCacheWatcher tsc, DateTime startTime, DateTime endTime, PrimitiveBarWidth barWidth);

        /// <summary>
        /// BarWindow methods NEED either here or somewhere in basecachemgr, since they access BaseCacheMgr's packaged
        /// level _instruments array :-(
        /// </summary>
        /// <param name="tsc"></param>
        /// <param name="barWindowState"></param>
        /// <returns></returns>
        internal abstract int RequestBarWindow(IBarCacheWatcher tsc, BarWindowState barWindowState, PrimitiveBarWidth barWidth);
        internal abstract void ClearPreviousBarRequests(IBarCacheWatcher tsc);

        internal abstract BarCache TimeAndSalesCache
        {
            get;
        }

        internal abstract BarCache ZeroMinuteCache
        {
            get;
        }

        internal abstract BarCache OneMinuteCache
        {
            get;
        }

        internal abstract BarCache IntradayCache
        {
            get;
        }

        internal abstract BarCache DailyCache
        {
            get;
        }

        #endregion abstracts

        #region util
        /// <summary>
        /// Identity is the unique Id alone, so two objects are equal only if they are the same
        /// instrument instance, and the hash code matches that.
        /// </summary>
        public override bool Equals(object obj)
        {
            BaseInst binst = obj as BaseInst;
            return binst != null && binst.Id == this.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        public override String ToString()
        {
            // Description is abstract, so the subclass's value decides whether the description
            // part is appended.
            return "Id=" + Id + ", Sym=" + LookupSymbol + ", State=" + State + (String.IsNullOrEmpty(Description) ? String.Empty : ", Desc=" + Description);
        }

        bool isDisposed = false;
        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }

        /// <summary>
        /// Only marks the instance disposed, so repeated calls do nothing; subclasses that override
        /// it can release their own resources.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            this.isDisposed = true;
        }
        #endregion util
    }
}
