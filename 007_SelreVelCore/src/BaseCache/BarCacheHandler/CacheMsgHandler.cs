/*
 * Caches instruments, quote macros and chain macros for the core and drives each one's lookup life
 * cycle against the server. FindInstrument, FindQMacro and FindChainSymbol create a cache entry on
 * first use and send a request. The Handle* methods later match server responses and notices back
 * to entries by local id or server inum, and move instruments between PENDING, FOUND, WATCHING,
 * STALE_DATA and NOT_FOUND. Periodic timers fire on pool threads and only enqueue delegates onto
 * coreMain.CoreDQ, so re-lookups, bar cache checks and polling run on the core thread. Historical
 * tick and bar requests stay in dictionaries keyed by the request until their batches complete and
 * are spliced into bar caches. News, Thai news, fixed-format and ticker traffic goes to registered
 * handlers through the same queue, and a per-minute callback fires session changes for instruments
 * whose next session has started.
 */
using SelreVel.Core.API.News;
using SelreVel.Core.API.ThaiNews;
using SelreVel.Core.Msg;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.FlexNetNotice;
using SelreVel.Core.Msg.TQExtRqst;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.Instruments.Legacy;
using SelreVel.Core.API.GlobalEvent;

using SelreVel.Core.API.XTicker;
using SelreVel.Core.API.FFPage;
using SelreVel.Core.API.TSC;
using System.Linq;

using SelreVel.Core.API.TimeServices;
using SelreVel.Logging;
using SelreVel.IO;

namespace SelreVel.Core.BaseCache.BarCacheHandler {

    /// <summary>
    /// Implements IAspenDisposable so that this object can be passed as the sender when it
    /// registers for global events and when it enqueues its own delegates on the core queue.
    /// </summary>
    internal class CacheMsgHandler : IAspenDisposable {
        /// <summary>
        /// One logger for the class. Debug messages are built only inside IsDebugEnabled checks, so
        /// their string concatenation costs nothing when debug logging is off.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed as the presumeRealTime argument when RequestFlexDefaultContracts looks up the
        /// flex default contracts.
        /// </summary>
        private const bool FALSE_4_RTD = true;

        private CoreMain coreMain;

        /// <summary>
        /// Outstanding quote macro requests, each paired with the builder that gathers the macro's
        /// multi-part response. SendGetQMacroRqst adds an entry. HandleQMacroResponse removes it
        /// when the response fails or when the builder reports the data complete.
        /// </summary>
        private IDictionary<QMacrosRqst, QMacroBuilder> qMacroSet;

        /// <summary>
        /// Every Instrument known to the cache. It is searched by symbol (FindSymbol), by local id
        /// (Find) and by server inum (FindServerInum). Wherever an instrument's inum changes,
        /// SwitchInums is called on this collection before the instrument's own state is set.
        /// </summary>
        private InstrumentCollection instCollection;

        /// <summary>
        /// Quote macros created through FindQMacro. The QMacro, QMacro option and XStat timers walk
        /// this collection to re-request them.
        /// </summary>
        private QMacroCollection qMacroCollection;

        /// <summary>
        /// Chain symbols created through FindChainSymbol. They are requested through
        /// SendSILSymbolRqst instead of a quote macro request, and no re-lookup timer walks this
        /// collection.
        /// </summary>
        private QMacroCollection chainMacroCollection;

        /// <summary>
        /// Batches for tick requests in flight, keyed by the request object itself.
        /// HandleGetTicksResponse finds a batch through resp.Rqst and removes it when the batch
        /// completes, when retries are exhausted, or when the server returns an error.
        /// </summary>
        private IDictionary<GetTicksRqst, GetTickRespBatch> getTicksRqsts;

        /// <summary>
        /// Same scheme as getTicksRqsts, but for bar requests (intraday and daily) handled by
        /// HandleGetBarsResponse.
        /// </summary>
        private IDictionary<GetBarsRqst, GetBarsRespBatch> getBarsRqsts;

        /// <summary>
        /// Instruments that keep receiving updates after they stopped being watched, once the time
        /// since their last access exceeds timeUntilStopUpdate. FlushStopUnwatchedSymbols sends
        /// stop-update requests for all of them and empties the list. A streaming contract response
        /// takes a symbol back out, and GetContractFromServer always asks for real time for a
        /// symbol that is still listed.
        /// </summary>
        private ConcurrentDictionary<String, Instrument> unwatchedSymbolList;

        /// <summary>
        /// The handler lists are created on the first registration of their kind, so each stays
        /// null until a handler of that kind registers.
        /// </summary>
        private List<NewsMessageHandler> newsMessageHandlers;
        private List<ThaiNewsHandler> thaiNewsHandlers;
        private List<FFHandler> ffMessageHandlers;

        /// <summary>
        /// Collects DTN news category responses until AddMessage reports the set complete. It is
        /// then set to null, so any category response arriving later is ignored.
        /// </summary>
        private DTNCategoryAccumulator dtnAccumulator;

        /// <summary>
        /// Created on the first RegisterXTickerHandler call, like the lists above.
        /// </summary>
        private List<XTickerHandler> xTickerHandlers;

        /// <summary>
        /// Scratch FlexMTab reused for every flex notice. In FlexMTab mode it receives a deep copy
        /// of the instrument's data before the update is built, so it holds valid data only until
        /// the next notice.
        /// </summary>
        private FlexMTab oldFlexData;

        /// <summary>
        /// Fires every 60000 ms, starting one minute after construction, and enqueues
        /// DoBarCacheCheck.
        /// </summary>
        private Timer barCacheCheckTimer;

        /// <summary>
        /// Fires every 250 ms after a 100 ms start delay and enqueues DoAspenWSPoll.
        /// </summary>
        private Timer aspenWSPollTimer;
        /// <summary>
        /// Each DQDelegate is built once and reused on every enqueue, so no delegate object is
        /// created per timer tick.
        /// </summary>
        private DQDelegate aspenWSPollDelegate;
        private DQDelegate BarCacheCheckDelegate;

        /// <summary>
        /// Re-lookup timers. Their periods come from GlobalConfig minute values converted by
        /// CfgValueInMillis, and InitiateReLookupTimers recreates them when onGlobalVariableChanged
        /// detects a different interval.
        /// </summary>
        private Timer notFoundLookupTimer;
        private Timer pseudoLookupTimer;
        private Timer qMacroLookupTimer;

        private Timer pseudoOptLookupTimer;
        private Timer qMacroOptLookupTimer;
        private Timer xStatLookupTimer;
        private Timer multiFindTimer;

        /// <summary>
        /// Core-thread work items for the re-lookup timers. They wrap the Do* methods, which in
        /// turn call the Inner* methods.
        /// </summary>
        private DQDelegate NotFoundLookupDelegate;
        private DQDelegate PseudoLookupDelegate;
        private DQDelegate QMacroLookupDelegate;

        private DQDelegate PseudoOptLookupDelegate;
        private DQDelegate QMacroOptLookupDelegate;
        private DQDelegate XStatLookupDelegate;
        private DQDelegate MultiFindDelegate;

        /// <summary>
        /// Compared with DateTime.UtcNow minus an unwatched instrument's LastAccessTime when a
        /// notice arrives. Past timeUntilComplain, a stale instrument logs an error. Past
        /// timeUntilStopUpdate, the instrument is put on unwatchedSymbolList.
        /// </summary>
        private TimeSpan timeUntilComplain;
        private TimeSpan timeUntilStopUpdate;

        /// <summary>
        /// Registered with GlobalEvents for GLOBAL_VARIABLES so that config changes reach
        /// onGlobalVariableChanged.
        /// </summary>
        private DQDelegate GlobalVariableChangedDelegate;
        /// <summary>
        /// Used by RequestHistorical to move a request onto the core queue when the caller is on
        /// another thread.
        /// </summary>
        private DQDelegate RqstHistoricalDelegate;

        /// <summary>
        /// Created with coreMain after the timers start and exposed through BarMon.
        /// </summary>
        private BarConflationMonitor barMon;
        internal BarConflationMonitor BarMon {
            get { return barMon; }
        }

        /// <summary>
        /// Registered with the TimeKeeper in the constructor so that NotifySessionChangedInsts runs
        /// once per new minute on the core queue.
        /// </summary>
        private DQDelegate MinuteChangedDelegate;
        /// <summary>
        /// Instruments waiting for a trade session change, grouped under their _nextSession time.
        /// Because SortedDictionary keeps its keys ascending, NotifySessionChangedInsts can stop at
        /// the first key later than the current minute.
        /// </summary>
        private SortedDictionary<DateTime, List<BaseInst>> sessionChangeInterestedInsts;

        /// <summary>
        /// Timer periods in milliseconds as last applied. MultiFindInterval is taken from config
        /// already in milliseconds, while the others are converted from minutes.
        /// CfgLookupTimersChanged compares these against the current config.
        /// </summary>
        private int NotFoundLookupInterval, 
                    PseudoLookupInterval, 
                    QMacroLookupInterval, 
                    PseudoOptLookupInterval, 
                    QMacroOptLookupInterval, 
                    XStatLookupInterval,
                    MultiFindInterval;
        /// <summary>
        /// Request id counter for time series requests. It is raised with Interlocked.Increment and
        /// cast to ushort, so ids run 1, 2, … 65535 and then wrap to 0.
        /// </summary>
        private int TQExtReqId;
        /// <summary>
        /// Collections and thresholds are set up before the timers start. The earliest timer
        /// callback fires 100 ms after creation and only enqueues work, so work queued before the
        /// constructor returns runs on the core thread.
        /// </summary>
        internal CacheMsgHandler(CoreMain coreMain) {
            this.coreMain = coreMain;

            instCollection = new InstrumentCollection();
            qMacroCollection = new QMacroCollection();
            chainMacroCollection = new QMacroCollection();

            qMacroSet = new ConcurrentDictionary<QMacrosRqst, QMacroBuilder>();
            getTicksRqsts = new ConcurrentDictionary<GetTicksRqst, GetTickRespBatch>();
            getBarsRqsts = new ConcurrentDictionary<GetBarsRqst, GetBarsRespBatch>();

            // TimeSpan(hours, minutes, seconds): a TimeUntilComplain of 5 gives 00:05:00. With
            // TimeUntilStopUpdateMins 2 and TimeUntilStopUpdateSecs 30, the next line gives
            // 00:02:30.
            timeUntilComplain = new TimeSpan(0, (int)coreMain.GlobalConfig.TimeUntilComplain, 0);
            timeUntilStopUpdate = new TimeSpan(0, (int)coreMain.GlobalConfig.TimeUntilStopUpdateMins, (int)coreMain.GlobalConfig.TimeUntilStopUpdateSecs);

            GlobalVariableChangedDelegate = new DQDelegate(onGlobalVariableChanged);
            // Registration uses this object as the owner, the same way the per-minute callback and
            // every enqueue in this class do.
            coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.GLOBAL_VARIABLES, GlobalVariableChangedDelegate);

            dtnAccumulator = new DTNCategoryAccumulator();

            oldFlexData = new FlexMTab();
            // This is a static field, so every FlexMTab instance, including oldFlexData, shares
            // this CoreMain.
            FlexMTab.coreMain = this.coreMain;

            unwatchedSymbolList = new ConcurrentDictionary<String, Instrument>();

            RqstHistoricalDelegate = new DQDelegate(onRequestHistorical);

            // Each Initiate* method disposes any timer it already holds before creating a new one,
            // so calling it again replaces the timer instead of adding a second one.
            InitiateBarCacheCheckTimer();

            InitiateReLookupTimers();
            InitiateAspenWSPollTimer();
            barMon = new BarConflationMonitor(this.coreMain);

            sessionChangeInterestedInsts = new SortedDictionary<DateTime, List<BaseInst>>();
			MinuteChangedDelegate = new DQDelegate(NotifySessionChangedInsts);
			// The TimeKeeper delivers minute changes through CoreDQ, so NotifySessionChangedInsts
			// runs on the core thread and receives a NewMinuteArgs as parms.
			coreMain.TimeKeeper.Register(MinuteChangedDelegate, coreMain.CoreDQ);
        }

        /// <summary>
        /// Creates the per-minute bar cache check timer. Any earlier timer is disposed first so
        /// that only one timer drives DoBarCacheCheck.
        /// </summary>
        private void InitiateBarCacheCheckTimer() {
            TimerCallback barCacheCheckCallBack = new TimerCallback(BarCacheCheckEvent);
            BarCacheCheckDelegate = new DQDelegate(DoBarCacheCheck);
            if (barCacheCheckTimer != null) { barCacheCheckTimer.Dispose(); }
            barCacheCheckTimer = new Timer(barCacheCheckCallBack, null, 60000, 60000);
        }
        /// <summary>
        /// Timer callbacks run on thread-pool threads. A pool thread is named only if it has none
        /// yet, so it keeps the name of the first callback that ran on it. The catch keeps an
        /// exception from escaping the timer callback, where it would be unhandled on the pool
        /// thread.
        /// </summary>
        private void BarCacheCheckEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "BarCacheCheck"; }
                if (log.IsDebugEnabled) { log.Debug("got BarCacheCheckEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(BarCacheCheckDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Runs on the core thread and asks every cached instrument to check all of its bar widths,
        /// once a minute.
        /// </summary>
        private void DoBarCacheCheck(IAspenDisposable sender, Object parms) {
            foreach (var ins in instCollection.GetAllInsts()) {
                ins.CheckAllBarWidths();
            }
        }

        /// <summary>
        /// Sets up the 250 ms poll timer. As with the other timers, a previous instance is disposed
        /// before the new one is created.
        /// </summary>
        private void InitiateAspenWSPollTimer() {
            TimerCallback aspenWSPollCallBack = new TimerCallback(AspenWSPollEvent);
            aspenWSPollDelegate = new DQDelegate(DoAspenWSPoll);
            if (aspenWSPollTimer != null) { aspenWSPollTimer.Dispose(); }
            aspenWSPollTimer = new Timer(aspenWSPollCallBack, null, 100, 250);
        }
        /// <summary>
        /// Same pattern as BarCacheCheckEvent: name the pool thread once, log, and enqueue the work
        /// onto the core queue.
        /// </summary>
        private void AspenWSPollEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "AspenWSPoll"; }
                if (log.IsDebugEnabled) { log.Debug("got AspenWSPollEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(aspenWSPollDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Runs the web service poll on the core thread every time the 250 ms timer fires.
        /// </summary>
        private void DoAspenWSPoll(IAspenDisposable sender, Object parms) {
            coreMain.AspenWSPoll();
        }

        /// <summary>
        /// Converts minutes to milliseconds: 5 gives 300000. The product is an int, so the result
        /// stays in range only up to 35791 minutes.
        /// </summary>
        private int CfgValueInMillis(int val) {
            return val * 60000;
        }

        /// <summary>
        /// Returns true at the first interval that differs from the running one. The multi-find
        /// value is compared in raw milliseconds, with no conversion.
        /// </summary>
        private bool CfgLookupTimersChanged() {
            if (NotFoundLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.NotFoundLookupIntervalMinutes)) { return true; }
            if (PseudoLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.PseudoLookupIntervalMinutes)) { return true; }
            if (QMacroLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.QmacroLookupIntervalMinutes)) { return true; }
            if (PseudoOptLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.PseudoOptLookupIntervalMinutes)) { return true; }
            if (QMacroOptLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.QmacroOptLookupIntervalMinutes)) { return true; }
            if (XStatLookupInterval != CfgValueInMillis(coreMain.GlobalConfig.XstatsLookupIntervalMinutes)) { return true; }
            if (MultiFindInterval != coreMain.GlobalConfig.MultiFindIntervalMillis) { return true; }
            return false;
        }
        /// <summary>
        /// Builds the core-thread delegates and then replaces the lookup timers. Each timer's due
        /// time equals its period, so the first re-lookup happens one full period after start. A
        /// configured 0 gives due time and period 0, which makes a System.Threading.Timer fire once
        /// immediately and never again.
        /// </summary>
        private void InitiateReLookupTimers() {
            TimerCallback notFoundLookupCallBack = new TimerCallback(NotFoundInstrumentLookupEvent);
            TimerCallback pseudoLookupCallBack = new TimerCallback(PseudoInstrumentLookupEvent);
            TimerCallback qMacroLookupCallBack = new TimerCallback(QMacroLookupEvent);

            TimerCallback pseudoOptLookupCallBack = new TimerCallback(PseudoOptInstrumentLookupEvent);
            TimerCallback qMacroOptLookupCallBack = new TimerCallback(QMacroOptLookupEvent);
            TimerCallback xStatLookupCallBack = new TimerCallback(XStatLookupEvent);

            NotFoundLookupDelegate = new DQDelegate(DoNotFoundInstrument);
            PseudoLookupDelegate = new DQDelegate(DoPseudoInstrumentLookup);
            QMacroLookupDelegate = new DQDelegate(DoQMacroLookup);

            PseudoOptLookupDelegate = new DQDelegate(DoPseudoOptInstrumentLookup);
            QMacroOptLookupDelegate = new DQDelegate(DoQMacroOptLookup);
            XStatLookupDelegate = new DQDelegate(DoXStatLookup);
            MultiFindDelegate = new DQDelegate(DoMultiFind);

            if (notFoundLookupTimer != null) { notFoundLookupTimer.Dispose(); }
            if (pseudoLookupTimer != null) { pseudoLookupTimer.Dispose(); }
            if (qMacroLookupTimer != null) { qMacroLookupTimer.Dispose(); }
            if (pseudoOptLookupTimer != null) { pseudoOptLookupTimer.Dispose(); }
            if (qMacroOptLookupTimer != null) { qMacroOptLookupTimer.Dispose(); }
            if (xStatLookupTimer != null) { xStatLookupTimer.Dispose(); }
            if (multiFindTimer != null) { multiFindTimer.Dispose(); }

            // The intervals are stored before the timers are built from them, so
            // CfgLookupTimersChanged compares config against what is actually running.
            NotFoundLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.NotFoundLookupIntervalMinutes);
            PseudoLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.PseudoLookupIntervalMinutes);
            QMacroLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.QmacroLookupIntervalMinutes);

            PseudoOptLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.PseudoOptLookupIntervalMinutes);
            QMacroOptLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.QmacroOptLookupIntervalMinutes);
            XStatLookupInterval = CfgValueInMillis(coreMain.GlobalConfig.XstatsLookupIntervalMinutes);
            MultiFindInterval = coreMain.GlobalConfig.MultiFindIntervalMillis;

            notFoundLookupTimer = new Timer(notFoundLookupCallBack, null, NotFoundLookupInterval, NotFoundLookupInterval);
            pseudoLookupTimer = new Timer(pseudoLookupCallBack, null, PseudoLookupInterval, PseudoLookupInterval);
            qMacroLookupTimer = new Timer(qMacroLookupCallBack, null, QMacroLookupInterval, QMacroLookupInterval);

            pseudoOptLookupTimer = new Timer(pseudoOptLookupCallBack, null, PseudoOptLookupInterval, PseudoOptLookupInterval);
            qMacroOptLookupTimer = new Timer(qMacroOptLookupCallBack, null, QMacroOptLookupInterval, QMacroOptLookupInterval);
            xStatLookupTimer = new Timer(xStatLookupCallBack, null, XStatLookupInterval, XStatLookupInterval);
        }
        /// <summary>
        /// Same pattern as the other timer callbacks: the pool thread is named once, and any
        /// exception is logged instead of escaping the timer thread.
        /// </summary>
        private void NotFoundInstrumentLookupEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "NotFoundInstrument"; }
                if (log.IsDebugEnabled) { log.Debug("got NotFoundInstrumentLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(NotFoundLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Marshals the non-option pseudo instrument re-lookup onto the core queue.
        /// </summary>
        private void PseudoInstrumentLookupEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "PseudoInstrumentLookup"; }
                if (log.IsDebugEnabled) { log.Debug("got PseudoInstrumentLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(PseudoLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }
        /// <summary>
        /// Marshals the option pseudo instrument re-lookup onto the core queue.
        /// </summary>
        private void PseudoOptInstrumentLookupEvent (Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "PseudoOptLookup"; }
                if (log.IsDebugEnabled) { log.Debug("got PseudoOptInstrumentLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(PseudoOptLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }
        /// <summary>
        /// Marshals the non-option quote macro re-lookup onto the core queue.
        /// </summary>
        private void QMacroLookupEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "QMacroLookup"; }
                if (log.IsDebugEnabled) { log.Debug("got QMacroLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(QMacroLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }
        /// <summary>
        /// Marshals the option quote macro re-lookup onto the core queue.
        /// </summary>
        private void QMacroOptLookupEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "QMacroOpt"; }
                if (log.IsDebugEnabled) { log.Debug("got QMacroOptLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(QMacroOptLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }
        /// <summary>
        /// Marshals the XStat macro re-lookup onto the core queue.
        /// </summary>
        private void XStatLookupEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "XStatLookup"; }
                if (log.IsDebugEnabled) { log.Debug("got XStatLookupEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(XStatLookupDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Enqueues MultiFindDelegate onto the core queue, following the same pattern as the other
        /// timer callbacks.
        /// </summary>
        private void MultiFindEvent(Object state) {
            try {
                if (Thread.CurrentThread.Name == null) { Thread.CurrentThread.Name = "MultiFind"; }
                if (log.IsDebugEnabled) { log.Debug("got MultiFindEvent " + (state == null ? "" : state.ToString())); }

                /// Pass the processing of the event to the Cache thread
                coreMain.CoreDQ.Enqueue(MultiFindDelegate, this, null);

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// The Do* methods have the DQDelegate signature and forward to an Inner* method.
        /// HandleConnection calls the Inner* methods directly on reconnect.
        /// </summary>
        private void DoNotFoundInstrument(IAspenDisposable sender, Object parms) {
            InnerDoNotFoundInstrument();
        }
        /// <summary>
        /// Re-sends a symbol lookup for every NOT_FOUND instrument. SendGetSymbolRqst drops the
        /// request if a lookup is already outstanding or the connection is not validated or ready,
        /// so repeated ticks do not pile up requests.
        /// </summary>
        private void InnerDoNotFoundInstrument() {
            foreach (Instrument inst in instCollection.GetAllInsts()) {
                if (inst.IsNotFound) {
                    if (log.IsDebugEnabled) { log.Debug("Re-finding Not Found instrument: " + inst); }
                    SendGetSymbolRqst(inst.LookupSymbol, inst);
                }
            }
        }

        private void DoPseudoInstrumentLookup(IAspenDisposable sender, Object parms) {
            InnerDoPseudoInstrumentLookup();
        }
        /// <summary>
        /// Re-looks up pseudo instruments whose type is not an option. Options are left to the
        /// separate option timer, which has its own interval.
        /// </summary>
        private void InnerDoPseudoInstrumentLookup() {
            foreach (Instrument inst in instCollection.GetAllInsts()) {
                if (inst.IsPseudo && !inst.InstData.InstType.IsOpt) {
                   if (log.IsDebugEnabled) { log.Debug("Re-finding Non-option Pseudo instrument: " + inst); }
                   SendGetSymbolRqst(inst.LookupSymbol, inst);
                }
            }
        }
        private void DoPseudoOptInstrumentLookup(IAspenDisposable sender, Object parms) {
            InnerDoPseudoOptInstrumentLookup();
        }
        /// <summary>
        /// The option counterpart of InnerDoPseudoInstrumentLookup, driven by
        /// PseudoOptLookupInterval.
        /// </summary>
        private void InnerDoPseudoOptInstrumentLookup() {
            foreach (Instrument inst in instCollection.GetAllInsts()) {
                if (inst.IsPseudo && inst.InstData.InstType.IsOpt) {
                    if (log.IsDebugEnabled) { log.Debug("Re-finding Option Pseudo instrument: " + inst); }
                    SendGetSymbolRqst(inst.LookupSymbol, inst);
                }
            }
        }

        private void DoQMacroLookup(IAspenDisposable sender, Object parms) {
            InnerDoQMacroLookup();
        }
        /// <summary>
        /// Re-requests every macro without options. Each call to SendGetQMacroRqst creates a fresh
        /// request and builder in qMacroSet.
        /// </summary>
        private void InnerDoQMacroLookup() {
            foreach (QMacro qMacro in qMacroCollection.GetAllQMacros()) {
                if (!(qMacro.HasOptions)) {
                    if (log.IsDebugEnabled) { log.Debug("Re-finding Non-option QMacro: " + qMacro); }
                    SendGetQMacroRqst(qMacro.Symbol, qMacro);
                }
            }
        }
        private void DoQMacroOptLookup(IAspenDisposable sender, Object parms) {
            InnerDoQMacroOptLookup();
        }
        /// <summary>
        /// Re-requests macros that have options, on the QmacroOpt interval.
        /// </summary>
        private void InnerDoQMacroOptLookup() {
            foreach (QMacro qMacro in qMacroCollection.GetAllQMacros()) {
                if (qMacro.HasOptions) {
                    if (log.IsDebugEnabled) { log.Debug("Re-finding Option QMacro: " + qMacro); }
                    SendGetQMacroRqst(qMacro.Symbol, qMacro);
                }
            }
        }
        private void DoXStatLookup(IAspenDisposable sender, Object parms) {
            InnerDoXStatLookup();
        }
        /// <summary>
        /// XStat macros are also reached by one of the two loops above, depending on HasOptions.
        /// This loop gives them their own period through the XStat timer.
        /// </summary>
        private void InnerDoXStatLookup() {
            foreach (QMacro qMacro in qMacroCollection.GetAllQMacros()) {
                if (qMacro.IsXStat) {
                    if (log.IsDebugEnabled) { log.Debug("Re-finding XStat : " + qMacro); }
                    SendGetQMacroRqst(qMacro.Symbol, qMacro);
                }
            }
        }

        private void DoMultiFind(IAspenDisposable sender, Object parms) {

        }

        /// <summary>
        /// The timeout thresholds are always rebuilt. The lookup timers are rebuilt only when an
        /// interval actually changed, so an unrelated config change does not restart them and push
        /// back their next firing.
        /// </summary>
        private void onGlobalVariableChanged(IAspenDisposable sender, object parms) {
            timeUntilComplain = new TimeSpan(0, (int)coreMain.GlobalConfig.TimeUntilComplain, 0);
            timeUntilStopUpdate = new TimeSpan(0, (int)coreMain.GlobalConfig.TimeUntilStopUpdateMins, (int)coreMain.GlobalConfig.TimeUntilStopUpdateSecs);
            if (CfgLookupTimersChanged()) {
                InitiateReLookupTimers();
            }
        }

        /// <summary>
        /// Normalises the symbol with PreprocessSymbol, then finds or creates the instrument. An
        /// existing instrument is returned in whatever state it is in, and only a newly created one
        /// triggers a symbol lookup. If the lookup throws, the error is logged and the returned
        /// value can be null.
        /// </summary>
        internal Instrument FindInstrument(String symbol, bool presumeRealTime) {
            Instrument baseInst = null;
            bool isNewInst = false;
            symbol = PreprocessSymbol.Process(symbol);
            try {
                // Holding the collection lock across find-and-create means two callers asking for
                // one symbol get the same Instrument, and only one of them sees isNewInst.
                lock (instCollection) {
                    baseInst = instCollection.FindSymbol(symbol);

                    if (baseInst == null) {
                        baseInst = new Instrument(coreMain, symbol);
                        instCollection.Update(baseInst);
                        isNewInst = true;
                    } 

                }

            } catch (Exception e) { log.Error(e, e); } finally { }

            // The lookup is sent after the collection lock is released, and only by the caller
            // that created the entry.
            if (isNewInst) {
                SendGetSymbolRqst(symbol, baseInst);
            }

            return baseInst;
        }

        /// <summary>
        /// Sends a symbol lookup for baseInst under the instrument's own lock, so the
        /// outstanding-flag check and set cannot interleave between threads.
        /// FindInstRqstOutstanding stays true until HandleFindInstrumentResponse clears it, or
        /// until ApplyUpdate clears it before forcing a re-lookup.
        /// </summary>
        private void SendGetSymbolRqst(string symbol, Instrument baseInst) {
            lock (baseInst) {
                if (baseInst.FindInstRqstOutstanding) { return; }

                if (!coreMain.ConInfo.Validated) {
                    /// We can't send rqsts if we're not licensed.
                    return;
                }

                // FlexMTab default contracts are exempt from the Ready check, so they can be
                // looked up once the connection is validated but before it is ready.
                if (!coreMain.ConInfo.Ready && !FlexMTab.IsDefaultContract(symbol)) {
                    /// We can't send rqsts if not connected yet.
                    return;
                }

                // Before sending, the instrument is switched to inum 0 in the collection, marked
                // pending and has LookupInum cleared. Until the response assigns a new inum,
                // notices for the old inum no longer reach it, and StartWatching treats LookupInum
                // 0 as needing a lookup.
                instCollection.SwitchInums(baseInst, 0);
                baseInst.SetPending(symbol);

                baseInst.LookupInum = 0;
                // For a FreeClient with BATS lookup on, the wire symbol is upper-cased and gets
                // the 'B suffix: "ibm" becomes "IBM'B", and "IBM'B" stays as it is. SetPending
                // already received the unmodified symbol.
                if (UberMgr.Instance.BATSLookup && (UberMgr.Instance.ProductType == ProductType.FreeClient)) {
                    symbol = symbol.ToUpper();
                    if (!symbol.EndsWith("'B")) {
                        symbol = symbol + "'B";
                    }
                }
                // The request carries the instrument's local Id, which
                // HandleFindInstrumentResponse uses with instCollection.Find to match the reply.
                GetSymbolRqst rqst = new GetSymbolRqst(symbol, baseInst.Id);
                baseInst.FindInstRqstOutstanding = true;
                coreMain.CMSendMsgToServer(rqst);
            }
        }

        /// <summary>
        /// Same find-or-create pattern as FindInstrument, over qMacroCollection. With
        /// forceFindQMacro set, a request is sent even when the macro is already cached.
        /// </summary>
        internal QMacro FindQMacro(String symbol, bool forceFindQMacro = false) {
            QMacro baseInst = null;
            bool isNewInst = forceFindQMacro;
            symbol = PreprocessSymbol.Process(symbol);
            try {
                lock (qMacroCollection) {
                    baseInst = qMacroCollection.FindSymbol(symbol);
                    if (baseInst == null) {
                        baseInst = new QMacro(coreMain, symbol);
                        qMacroCollection.Update(baseInst);
                        isNewInst = true;
                    } 
               }
            } catch (Exception e) { log.Error(e, e); } finally {}

            if (isNewInst) {
                SendGetQMacroRqst(symbol, baseInst);
            }

            return baseInst;
        }

        /// <summary>
        /// No request is sent before the connection is ready. Otherwise each call adds a new
        /// request/builder pair to qMacroSet before the message goes out, so the entry is already
        /// there when the response arrives.
        /// </summary>
        private void SendGetQMacroRqst(string symbol, QMacro qMacro) {
            if (!coreMain.ConInfo.Ready) {
                /// We can't send rqsts if not connected yet.
                return;
            }

            QMacrosRqst qMacrosRqst = new QMacrosRqst(symbol, qMacro);
            qMacroSet.Add(qMacrosRqst, new QMacroBuilder(false));

            coreMain.CMSendMsgToServer(qMacrosRqst);
        }

        /// <summary>
        /// Unlike FindQMacro, the symbol is not preprocessed, and a SIL request is sent on every
        /// call, whether or not the macro was just created.
        /// </summary>
        internal QMacro FindChainSymbol(String symbol) {
            QMacro qMacro = null;
            try {
                lock (chainMacroCollection) {
                    qMacro = chainMacroCollection.FindSymbol(symbol);
                    if (qMacro == null) {
                        qMacro = new QMacro(coreMain, symbol);
                        chainMacroCollection.Update(qMacro);
                    } 
                }

            } catch (Exception e) { log.Error(e, e); } finally {}

            SendSILSymbolRqst(qMacro);
            return qMacro;
         }

        /// <summary>
        /// SendSILSymbolRqst sends a request to the core for a SIL symbol, 
        /// which the core then simply passes through to the server via the TQGet service.
        /// </summary>
        /// <param name="qMacro"></param>
        private void SendSILSymbolRqst(QMacro qMacro) {
            // The macro's Id, cast to ushort, is the request id. The symbol itself only chooses
            // the command below.
            String symbol = qMacro.Symbol;
            ushort reqId = (ushort)qMacro.Id;

            // map the special symbol versions to their proper values, 
            // otherwise default to the get last update time command
            String cmdType = null;
            switch (symbol) {
                case "GET_COLUMN_NAME!":
                    cmdType = "LOAD_COL_NAME_RTD";
                    break;
                case "GET_ALL_SYMBOLS!":
                    cmdType = "LOAD_ALL_SYMBOLS_RTD";
                    break;
                default:
                    cmdType = "GET_LAST_UPDATE_TIME";
                    break;
            }

            // cmdType is always one of the three constants above. The symbol is not placed in the
            // payload, so only reqId ties the request to the QMacro.
            String jsonData = "{\"__type\":\"CustomRequest:#LookupSymbol\",\"MsgType\":5,\"Data\":{\"CommandName\":\"" + cmdType + "\",\"Token\":\"abcd\"}}";

            SILSymbolRqst rqst = new SILSymbolRqst(reqId, jsonData);

            coreMain.CMSendMsgToServer(rqst);
        }

        /// <summary>
        /// Sends caller-built JSON to the time series service with the next id from TQExtReqId.
        /// Interlocked keeps the ids distinct even when callers are on different threads.
        /// </summary>
        internal void SendTimeSeriesSvcRqst(String jsonData) {
            var reqId = (ushort)Interlocked.Increment(ref TQExtReqId);

            var tsRqst = new TimeSeriesSvcRqst(reqId, jsonData);
            
            coreMain.CMQueueAndSendMsgToServer(tsRqst);
        }

        /// <summary>
        /// On success, the new inum is set in the collection before SetFound. On failure, the
        /// instrument goes through HandleBadGetConResponse, so it becomes NOT_FOUND when connected
        /// and stale otherwise. No contract request follows here.
        /// </summary>
        internal void HandleCreateContractResponse(CreateContractResp resp) {
            try {
                if (log.IsDebugEnabled) { log.Debug("Got CreateContractResponse"); }
                Instrument baseInst = (Instrument)(((CreateContractRqst)resp.Rqst).Inst);
                if (resp.wasSuccessful()) {
                    instCollection.SwitchInums(baseInst, resp.Inum);

                    baseInst.SetFound(resp.Inum);
                } else {
                    HandleBadGetConResponse(resp, baseInst);                  
                }
            } catch (Exception e) { log.Error("HandleCreateContractResponse error", e); }
        }


        /// <summary>
        /// Only failures are reported. The alert always uses the UNAUTHORIZED code, with the symbol
        /// and the server's error string, whatever error the server returned.
        /// </summary>
        internal void HandlePutContractResponse(PutContractResp resp) {
            try {
                if (log.IsDebugEnabled) { log.Debug("Got PutContractResponse"); }

                if (!resp.wasSuccessful()) {
                    Instrument baseInst = ((PutContractRqst)resp.Rqst).Inst;
                    AlertMsgEventArgs args = new AlertMsgEventArgs(AGError.AGErrorCode.UNAUTHORIZED, baseInst.LookupSymbol + " " + resp.errorString());
                    coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, args);
                    if (log.IsDebugEnabled) { log.Debug(args.Message + baseInst); }
                }
            } catch (Exception e) { log.Error("HandlePutContractResponse error", e); }
        }

        /// <summary>
        /// Matches the reply to the instrument through the InstId carried by the request. The
        /// outstanding flag is cleared before the success check, so a failed lookup can be retried
        /// later by the not-found timer.
        /// </summary>
        internal void HandleFindInstrumentResponse(SelreVel.Core.Msg.asapServerResp.GetSymbolResp resp) {
            try {
                GetSymbolRqst rqst = (GetSymbolRqst)resp.Rqst;
                int instId = rqst.InstId;
                Instrument baseInst = instCollection.Find(instId);

                if (baseInst == null) {
                    log.Warn("Internal error: Can't match response " + resp + " with outstanding request" + rqst);
                    return;
                }
                baseInst.FindInstRqstOutstanding = false;

                if (!resp.wasSuccessful()) {
                    HandleBadGetConResponse(resp, baseInst);
                    return;
                }
                // Only PENDING, NOT_FOUND and STALE_DATA accept a found symbol. The instrument
                // gets its inum and then a contract request, real time if it is still watched.
                switch (baseInst.State) {
                    case InstState.PENDING:
                    case InstState.NOT_FOUND:
                    case InstState.STALE_DATA:
                        instCollection.SwitchInums(baseInst, resp.Inum);
                        baseInst.SetFound(resp.Inum);
                        GetContractFromServer(baseInst, baseInst.StillWatching);
                        break;
                    case InstState.FOUND:
                    case InstState.WATCHING:
                        log.Error("Internal error, bad state transtion from " + baseInst.State + " to symbol found");
                        break;
                    default:
                        log.Error("Internal error, Unknown state " + baseInst.State + " Inst:" + baseInst);
                        break;
                } //End switch on State
            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Decides how to begin or refresh a watch from the current state. PENDING and NOT_FOUND
        /// need a symbol lookup first, and GetConRqstNeeded marks that a contract request is still
        /// owed.
        /// </summary>
        internal void StartWatching(Instrument baseInst) {
            try {
                switch (baseInst.State) {
                    case InstState.PENDING:
                    case InstState.NOT_FOUND:
                        baseInst.GetConRqstNeeded = true;
                        SendGetSymbolRqst(baseInst.LookupSymbol, baseInst);
                        break;
                    case InstState.FOUND:
                    case InstState.STALE_DATA:
                        if (baseInst.GetConRqstNeeded) {
                            // LookupInum is 0 after SendGetSymbolRqst reset it, so without an inum
                            // the symbol must be looked up before a contract can be requested.
                            if (baseInst.LookupInum == 0) {
                                SendGetSymbolRqst(baseInst.LookupSymbol, baseInst);
                            } else {
                                GetContractFromServer(baseInst, true); //only real time updates need to reset the timer
                            }
                        }
                        break;
                    case InstState.WATCHING: //Watching can get a new RealTime value
                        // An already watched instrument is re-requested if the server's
                        // auto-update differs from FlexRealTime, if the last request's mode
                        // differs, or if a request was flagged. For example, an instrument watched
                        // delayed (LastGetConRealtime false) whose FlexRealTime turns true gets a
                        // new real-time request.
                        if ((baseInst.ServerAutoUpdate != baseInst.FlexRealTime)
                                || (baseInst.LastGetConRealtime != baseInst.FlexRealTime)
                                || baseInst.GetConRqstNeeded) {
                            if (baseInst.LookupInum == 0) {
                                SendGetSymbolRqst(baseInst.LookupSymbol, baseInst);
                            } else {
                                GetContractFromServer(baseInst, true); //only real time updates need to reset the timer
                            }
                        }
                        break;
                    default:
                        log.Error("Internal error, Unknown state " + baseInst.State + " Inst:" + baseInst);
                        break;
                } //End switch on State
            } catch (Exception e) { log.Error(e, e); }
        }

        internal bool HandleFindMultipleResponse(FindMultipleResp findMultipleResp) {
            return true;
        }

        /// <summary>
        /// Returns true when the request is finished (answered or abandoned) and false when a retry
        /// has been sent on the same request. The other response handlers that return bool use the
        /// same convention.
        /// </summary>
        internal bool HandleGetContractResponse(GetContractResp resp) {
            try {
                GetContractRqst rqst = (GetContractRqst)resp.Rqst;
                int instId = rqst.InstId;
                Instrument baseInst = instCollection.Find(instId);

                if (baseInst == null) {
                    log.Warn("Internal error: Can't match response " + resp + " with outstanding request" + rqst);
                    return true;
                }
                
                // SYSTEM_REJECT with service code 0 is treated as a packet timeout. The same
                // request object is re-sent after ResetTimer until CanReRequest says no, and a
                // fundamentals request is sent again with it.
                if ((resp.SystemRetCode == (byte)SystemRetCode.SYSTEM_REJECT) && (resp.ServiceRetCode == 0)) {
                    /// Packet timeout, re-send request
                    bool giveUp = !rqst.CanReRequest();
                    log.Warn("GetContractRqst timeout, re" + (!giveUp ? "try" : "move") + ": SeqNUM=" + rqst.Seqnum + " " + baseInst);
                    if (!giveUp) {
                        rqst.ResetTimer(coreMain);
                        coreMain.CMSendMsgToServer(rqst);
                        // ? idea is to kick off the fundamentals rqst again.  ? 
                        StartWatchFundamentals(baseInst);
                    }
                    return giveUp;
                }

                // The outstanding flag is cleared only after the timeout branch, so a request
                // being retried still counts as outstanding for GetContractFromServer.
                baseInst.GetConRqstOutstanding = false;

                // If another contract request was flagged while this one was in flight, a new
                // request goes out and this response's data is not applied.
                if (baseInst.GetConRqstNeeded) {
                    /// Additional rqst was received while busy, retry again now that the outstanding is done.
                    GetContractFromServer(baseInst, baseInst.StillWatching); //switch on the stored value of streaming
                    return true;
                }

                if (!resp.wasSuccessful()) {
                    HandleBadGetConResponse(resp, baseInst);
                    return true;

                }

                // BuildInstrument turns the response into instrument data. The current InstData is
                // passed as oldData, so ApplyContractUpdate can compare the previous values with
                // the new ones.
                InstrumentData fieldInst = resp.BuildInstrument();
                baseInst.Trend = null; //repopulate trend on next request
                ApplyContractUpdate(baseInst, fieldInst, baseInst.InstData, resp.IsAutoUpdateSet);
            } catch (Exception e) { log.Error(e, e); }
            return true;
        }
    

        /// <summary>
        /// Same flow as HandleGetContractResponse. After the contract is applied, the flex notice
        /// carried in the response is also run through HandleFlexContractUpdateNotice with
        /// conResponse true.
        /// </summary>
        internal bool HandleGetFlexContractResponse(FlexGetConResp resp) {
            try {
                GetContractRqst rqst = (GetContractRqst)resp.Rqst;
                int instId = rqst.InstId;
                Instrument baseInst = instCollection.Find(instId);

                if (baseInst == null) {
                    log.Warn("Internal error: Can't match response " + resp + " with outstanding request" + rqst);
                    return true;
                }

                if ((resp.SystemRetCode == (byte)SystemRetCode.SYSTEM_REJECT) && (resp.ServiceRetCode == 0)) {
                    /// Packet timeout, re-send request
                    bool giveUp = !rqst.CanReRequest();
                    log.Warn("GetFlexContractRqst timeout, re" + (!giveUp ? "try" : "move") + ": SeqNUM=" + rqst.Seqnum + " " + baseInst);
                    if (!giveUp) {
                        rqst.ResetTimer(coreMain);
                        coreMain.CMSendMsgToServer(rqst);
                        // ? idea is to kick off the fundamentals rqst again.  ? 
                        StartWatchFundamentals(baseInst);
                    }
                    return giveUp;
                }

                baseInst.GetConRqstOutstanding = false;

                if (baseInst.GetConRqstNeeded) {
                    /// Additional rqst was received while busy, retry again now that the outstanding is done.
                    GetContractFromServer(baseInst, baseInst.StillWatching); //switch on the stored value of streaming
                    return true;
                }

                if (!resp.wasSuccessful()) {
                    HandleBadGetConResponse(resp, baseInst);
                    return true;

                }

                InstrumentData fieldInst = resp.BuildInstrument();
                baseInst.Trend = null; //repopulate trend on next request
                ApplyContractUpdate(baseInst, fieldInst, baseInst.InstData, resp.IsAutoUpdateSet);

                HandleFlexContractUpdateNotice(resp.getNotice(), true);
            } catch (Exception e) { log.Error(e, e); }
            return true;
        }

        /// <summary>
        /// Applies a contract snapshot and picks the next state. An update for a WATCHING
        /// instrument only updates data. PENDING or NOT_FOUND is forced to FOUND first. A pseudo
        /// instrument is linked to the real instrument for the server inum. Finally stateTran
        /// chooses WATCHING (1), STALE_DATA (-1) or no change (0).
        /// </summary>
        private void ApplyContractUpdate(Instrument baseInst, InstrumentData instData, InstrumentData oldData, bool isAutoUpdate) {
            Instrument inst = null;
            int stateTran = 0; //none by default

            // A real instrument that already has a nonzero server inum must receive data for the
            // same inum. A mismatch is logged and the update is dropped.
            if (!baseInst.IsPseudo && baseInst.InstData.ServerInum != instData.ServerInum && baseInst.InstData.ServerInum != 0) {
                log.Error("Got inum mismatch in HandleGetContractResp(), baseInst = " + baseInst.InstData.ServerInum + ", instData = " + instData.ServerInum);
                return;
            }

            baseInst.ServerAutoUpdate = isAutoUpdate;
            if (log.IsDebugEnabled) { log.Debug("Got instrument: " + instData.FullToString); }
            switch (baseInst.State) {
                case InstState.PENDING:
                case InstState.NOT_FOUND: /// Hit when server sends down unauthorized Quote 
                    log.Warn("Illegal op: HandleGetContractResponse serverInum:" + instData.ServerInum + " " + baseInst);
                    instCollection.SwitchInums(baseInst, instData.ServerInum);
                    baseInst.SetFound(instData.ServerInum);
                    break;
                case InstState.WATCHING:
                    /// Already in watch state, only the data is updated
                    ApplyUpdateAllInstruments(baseInst, instData, oldData, false);
                    return;
                default:
                    break;
            }

            // A pseudo instrument's data is shared with the real instrument for the same server
            // inum, which is found or created here. The two are related in both directions, so
            // later updates to either are copied to the other.
            if (baseInst.IsPseudo) {
                // we are only interested in quote data, if we get some trades and sales data for a pseudo we ignore it.
                try {
                    lock (instCollection) {
                        inst = instCollection.FindServerInum(instData.ServerInum);

                        if (inst == null) {
                            inst = new Instrument(coreMain, instData.Symbol);
                            inst.LookupInum = instData.ServerInum;
                            instCollection.Update(inst);
                        }
                        inst.ServerAutoUpdate = true;
                        baseInst.AddRelatedInst(inst);
                        inst.AddRelatedInst(baseInst);
                    }
                } catch (Exception e) { log.Error(e, e); }
            }

            // A streaming response takes the symbol off unwatchedSymbolList, so
            // FlushStopUnwatchedSymbols does not stop updates the server has just started.
            if (baseInst.ServerAutoUpdate) {
                if (unwatchedSymbolList != null) {
                    Instrument ignore; // Just grab first instrument - assume the related instruments are actually the same..
                    unwatchedSymbolList.TryRemove(baseInst.Symbol, out ignore);
                }
                stateTran = 1;
            } else {
                // A snapshot without server auto-update is final for a delayed instrument. For a
                // real-time instrument it marks the data stale, and while still watched a new
                // real-time contract request goes out at once through StartWatching.
                if (!baseInst.FlexRealTime) {
                    stateTran = 1; //just move to watch state
                } else {
                    stateTran = -1; //set stale and recall over timer
                }

                if (baseInst.StillWatching && baseInst.FlexRealTime) {
                    baseInst.GetConRqstNeeded = true;
                    StartWatching(baseInst);
                }
            }

            ApplyUpdateAllInstruments(baseInst, instData, oldData, baseInst.ServerAutoUpdate);
            // The linked real instrument of a pseudo is always marked watching, since its
            // ServerAutoUpdate was set to true above.
            if (inst != null) {
                inst.SetWatching();
            }
            if (stateTran == 1) {
                baseInst.SetWatching();
            } else if (stateTran == -1) {
                baseInst.SetStaleData(null, false, false);
            }
        }

        /// <summary>
        /// Pushes one update to baseInst and to every related instrument, with the same old data
        /// and transition flag.
        /// </summary>
        private void ApplyUpdateAllInstruments(Instrument baseInst, InstrumentData instData, InstrumentData oldData, bool transitionedToReal) {
            ApplyUpdate(baseInst, instData, oldData, transitionedToReal);
            if (baseInst.RelatedInsts != null) {
                foreach (Instrument relatedInst in baseInst.RelatedInsts) {
                    ApplyUpdate(relatedInst, instData, oldData, transitionedToReal);
                }
            }
        }

        /// <summary>
        /// A real instrument whose LookupInum differs from the update's inum does not take the
        /// data. Both it and any instrument already holding the new inum get their outstanding flag
        /// cleared and are looked up again. Pseudo instruments skip this check because they receive
        /// another instrument's inum. Inums are logged in hex, so 255 prints as 0xff.
        /// </summary>
        private void ApplyUpdate(Instrument existingInst, InstrumentData updateInstFields, InstrumentData oldData, bool transitionedToReal) {
            if (!existingInst.IsPseudo && existingInst.LookupInum != updateInstFields.ServerInum) {
                Instrument replacementInst = instCollection.FindServerInum(updateInstFields.ServerInum);
                int replacementId = replacementInst == null ? 0 : replacementInst.Id;
                log.Error("Bad Inum, old=0x" + Convert.ToString(existingInst.LookupInum, 16) + " sym:" +
                    existingInst.Symbol + ", id:" + existingInst.Id + " vs. new=0x" + Convert.ToString(updateInstFields.ServerInum, 16) +
                    " sym:" + updateInstFields.Symbol + ", id=" + replacementId);
                if (replacementInst != null) {
                    replacementInst.FindInstRqstOutstanding = false;
                    /// Rerequest when the network comes back up (assuming it goes down)
                    SendGetSymbolRqst(replacementInst.Symbol, replacementInst);
                    log.Warn("Re-requesting:" + replacementInst);
                }
                existingInst.FindInstRqstOutstanding = false;
                /// Rerequest when the network comes back up (assuming it goes down)
                SendGetSymbolRqst(existingInst.Symbol, existingInst);
                log.Warn("Re-requesting:" + existingInst);
            } else {
                existingInst.ApplyInstUpdate(updateInstFields, oldData, transitionedToReal, true);
            }
        }

        /// <summary>
        /// While connected, a failed response makes the instrument NOT_FOUND with a localised
        /// reason, plus the server's error text when resp is not null. While disconnected, it keeps
        /// its data and only becomes stale.
        /// </summary>
        private void HandleBadGetConResponse(BaseServerSynchResp resp, Instrument baseInst) {
            if (coreMain.Connected) {
                AGError err = AGError.GetErrorObj(AGError.AGErrorCode.SYM_NOT_FOUND);
                String reason = baseInst.LookupSymbol + " " + err.LocalizedString + (resp == null ? "" : ":" + resp.errorString());
                baseInst.SetNotFound(baseInst.LookupSymbol, reason);
                if (log.IsDebugEnabled) { log.Debug(reason + baseInst); }
            } else {
                /// Expect that we can still get data when not connected.
                baseInst.SetStaleData(null, true, true);
            }
        }

        /// <summary>
        /// Needs a positive LookupInum. The fundamentals request is sent with true here, and
        /// SendStopUpdatesRqst sends the same request with false.
        /// </summary>
        internal void StartWatchFundamentals(Instrument inst) {
            // If the inst is configured to not watch fundamentals, don't send a request
            if (!inst.WatchingFundamentals) { return; }
            
            if (inst.LookupInum > 0) {
                GetFund rqst = new GetFund(inst.LookupInum, BTSearchType.Equal, true);
                coreMain.CMQueueAndSendMsgToServer(rqst);
                if (log.IsDebugEnabled) { log.Debug("Sending rqst " + rqst); }
            }

        }

        /// <summary>
        /// Sends a contract request, at most one per mode at a time. Real time is forced on for
        /// symbols on unwatchedSymbolList and forced off when FlexRealTime is off. A request goes
        /// out when none is outstanding or when the mode differs from the outstanding one, and only
        /// while connected. For example, with a delayed request outstanding and FlexRealTime true,
        /// a call with realTime true sends a second, real-time request.
        /// </summary>
        private void GetContractFromServer(Instrument baseInst, bool realTime) {
            if (unwatchedSymbolList.ContainsKey(baseInst.Symbol)) { realTime = true; }
            bool isAutoUpdate = false;
            bool newRealTime = realTime && baseInst.FlexRealTime; //fixed Real == false || flex Streaming == false set to not watching
            bool needRequest = (!baseInst.GetConRqstOutstanding) || (newRealTime != baseInst.LastGetConRealtime);
            realTime = newRealTime;
            if (needRequest && coreMain.Connected) {
                // Sending consumes the pending GetConRqstNeeded flag and records the mode, which
                // StartWatching and the next call compare against.
                baseInst.GetConRqstNeeded = false;
                baseInst.LastGetConRealtime = realTime;
                GetContractRqst rqst = new GetContractRqst(baseInst.LookupInum, isAutoUpdate, realTime, baseInst.Id);
                baseInst.GetConRqstOutstanding = true;
                coreMain.CMQueueAndSendMsgToServer(rqst);
                if (log.IsDebugEnabled) { log.Debug("Sending getCon rqst " + rqst); }
                StartWatchFundamentals(baseInst);
            }
        }

        /// <summary>
        /// Collects a quote macro's response parts through its builder. A successful response for
        /// an unknown request is logged, and a failed one is ignored. A failure removes the request
        /// and, only while the connection is ready, marks the macro not found. When the builder is
        /// complete, each listed symbol is resolved through FindInstrument, which also starts
        /// lookups for new ones, and the macro's instrument list is replaced.
        /// </summary>
        internal void HandleQMacroResponse(QMacroResp resp) {
            QMacrosRqst rqst = (QMacrosRqst)resp.Rqst;
            QMacroBuilder builder = null;
            qMacroSet.TryGetValue(rqst, out builder);
            if (builder == null) {
                if (resp.wasSuccessful()) {
                    log.Error("Unexpected QMacro response " + resp.Seqnum + " " + resp);
                }
                return;
            }
            if (!resp.wasSuccessful()) {
                qMacroSet.Remove(rqst);
                AGError err = AGError.GetErrorObj(AGError.AGErrorCode.SYM_NOT_FOUND);
                String reason = rqst.MacroSymbol + " " + err.LocalizedString + ":" + resp.errorString();
                if (log.IsDebugEnabled) { log.Debug(reason); }
                if (coreMain.ConInfo.Ready) {
                    rqst.MyQMacro.SetNotFound(reason);
                }
                return;
            }
            if (builder.AddData(resp)) {
                List<String> symbolList;
                // Option-list macros produce QMacroOptList entries, and only their symbols are
                // kept here.
                if (builder.IsOptList) {
                    List<QMacroOptList> optLists = builder.GetOptList();
                    symbolList = new List<String>(optLists.Count);
                    foreach (QMacroOptList optList in optLists) {
                        symbolList.Add(optList.Symbol);
                    }
                } else {
                    symbolList = builder.GetSymbolList();
                }
                List<IInstrument> instruments = new List<IInstrument>(symbolList.Count);
                foreach (String symbol in symbolList) {
                    // Blank symbols are logged and skipped, so the replacement list can be shorter
                    // than the builder's list.
                    if (String.IsNullOrWhiteSpace(symbol)) {
                        log.Error("Null symbol from qmacro response: " + resp + " builder: " + builder);
                    } else {
                        Instrument baseInst = FindInstrument(symbol, rqst.MyQMacro.PresumeRealTime);
                        if (baseInst == null) {
                            log.Error("Can't find instrument " + symbol + " from qmacro response: " + resp + " builder: " + builder);
                        } else {
                            instruments.Add(baseInst);
                        }
                    }
                }

                rqst.MyQMacro.ReplaceInstruments(instruments);
                qMacroSet.Remove(rqst);
            }
        }

        /// <summary>
        /// Clears each cached default contract and finds or creates its instrument. StillWatching
        /// is set on each one, so later contract requests for it ask for real time.
        /// </summary>
        internal void RequestFlexDefaultContracts() {
            for (int i=0; i < FlexMTab.DefaultContractNames.Length; i++) {
                FlexMTab.DefaultCons tempCong = FlexMTab.DefaultContractNames[i];
                tempCong.contract = null;
				Instrument baseInst = FindInstrument(tempCong.symbol, FALSE_4_RTD); 
				/// Think about it - if we are looking for the flex-default symbols, 
				/// Then we need to make sure they don't come back real-time, would lead to bogus fast ticks.
				if (!baseInst.FindInstRqstOutstanding) {
					// For a newly created entry, FindInstrument has already sent a lookup and set
					// FindInstRqstOutstanding. This call covers existing entries with no lookup
					// outstanding.
					SendGetSymbolRqst(tempCong.symbol, baseInst);
				}

                baseInst.StillWatching = true;
            }
        }

        /// <summary>
        /// A flex notice expands into single-contract notices, each matched to an instrument by
        /// server inum. An error on one notice is logged and the loop moves on. printDiff stays
        /// false, so diffs are logged only at debug level.
        /// </summary>
        internal void HandleFlexContractUpdateNotice(FlexContractUpdateNotice notice, bool conResponse) {
            List<FlexSingleContractNotice> singleNotices = notice.getNotices(coreMain.FlexMtab, conResponse, coreMain.FlexLargeVol);
            bool printDiff = false;

            foreach (FlexSingleContractNotice singleNotice in singleNotices) {
                try {
                    Instrument baseInst = instCollection.FindServerInum(singleNotice.getInum());

                    if (baseInst == null) {
                        log.Error("Got HandleFlexContractUpdateNotice, can't find Instrument!");
                        continue;
                    }

                    if (!UpdateInstrumentFromFlexNotice(baseInst, singleNotice, printDiff)) {
                        continue;
                    }

                    if (log.IsDebugEnabled) { log.Debug("Last = " + baseInst.InstData.Last); }
                } catch (Exception e) { log.Error(e, e); }
            }
        }

        /// <summary>
        /// Legacy counterpart of HandleFlexContractUpdateNotice for a single packed contract
        /// notice, matched by server inum.
        /// </summary>
        internal void HandleContractUpdateNotice(ContractUpdateNotice notice) {
            try {
                Instrument baseInst = instCollection.FindServerInum(notice.Inum);

                if (baseInst == null) {
                    log.Error("Got ContractUpdateNotice, can't find Instrument!");
                    return;
                }

                if (!UpdateInstrumentFromNotice(baseInst, notice)) {return;}

                if (log.IsDebugEnabled) { log.Debug("Last = " + baseInst.InstData.Last); }

            } catch (Exception e) { log.Error(e, e); }
        }

        /// <summary>
        /// Stops server updates by the data's ServerInum, and also stops fundamentals (GetFund with
        /// false) for instruments that watch them.
        /// </summary>
        private void SendStopUpdatesRqst(Instrument inst) {
            StopUpdatesRqst rqst = new StopUpdatesRqst(new Int32[] { inst.InstData.ServerInum });
            coreMain.CMSendMsgToServer(rqst);
            if (inst.WatchingFundamentals) {
                GetFund fundRqst = new GetFund(inst.LookupInum, BTSearchType.Equal, false);
                coreMain.CMQueueAndSendMsgToServer(fundRqst);
            }
        }

        /// <summary>
        /// Stops updates for every PENDING, FOUND or WATCHING instrument and clears
        /// ServerAutoUpdate. A later StartWatching on a WATCHING instrument with FlexRealTime true
        /// then sees the mismatch and sends a new request.
        /// </summary>
        internal void SendStopUpdatesAll() {
            IEnumerator<Instrument> iter = instCollection.GetAllInsts().GetEnumerator();
            while (iter.MoveNext()) {
                Instrument baseInst = iter.Current;
                switch (baseInst.State) {
                    case InstState.PENDING:
                    case InstState.FOUND:
                    case InstState.WATCHING:
                        SendStopUpdatesRqst(baseInst);
                        baseInst.ServerAutoUpdate = false;
                        break;
                    case InstState.NOT_FOUND:
                        break;
                    case InstState.STALE_DATA:
                        break;
                    default:
                        log.Error("SendStopUpdatesAll: " + baseInst.LookupSymbol + " has unexpected state: " + baseInst.State);
                        break;
                }
            }
        }

        /// <summary>
        /// Collects the conflation objects of watched or stale instruments that reached their
        /// interval. With forceFlushAndClear set, every one still being conflated is also included.
        /// </summary>
        internal List<BarConflation> GetConflatedBarInsts(bool forceFlushAndClear) {
            IEnumerator<Instrument> iter = instCollection.GetAllInsts().GetEnumerator();
            List<BarConflation> instList = new List<BarConflation>();
            while (iter.MoveNext()) {
                Instrument baseInst = iter.Current;
                switch (baseInst.State) {
                    case InstState.WATCHING:
                    case InstState.STALE_DATA:
                        if (baseInst.barConflation.ReachConflateInterval() || (forceFlushAndClear && baseInst.barConflation.IsBeingConflated)) {
                            instList.Add(baseInst.barConflation);
                        }
                        break;
                    default:
                        break;
                }
            }
            return instList;
        }

        /// <summary>
        /// Applies one flex notice to an instrument and returns true only if the update took
        /// effect. When the instrument is no longer watched, the check against the access-time
        /// thresholds runs first, before any validity check.
        /// </summary>
        private bool UpdateInstrumentFromFlexNotice(Instrument baseInst, FlexSingleContractNotice notice, bool printDiff) {
            if (!baseInst.StillWatching) {
                if (baseInst.IsStale && (DateTime.UtcNow - baseInst.LastAccessTime > timeUntilComplain)) {
                    log.Error("Got update for STALE inst <" + baseInst.LookupSymbol + ">");
                    log.Error("Now: " + coreMain.TimeKeeper.UtcNow.ToLongTimeString() + ", lastAccess: " + baseInst.LastAccessTime.ToLongTimeString());
                }
                if (DateTime.UtcNow - baseInst.LastAccessTime > timeUntilStopUpdate && unwatchedSymbolList != null) {
                    unwatchedSymbolList.AddOrUpdate(baseInst.Symbol, baseInst,
                        (string key, Instrument oldBaseInst) => { return baseInst; });
                }
            }

            try {
                InstrumentData instFields = baseInst.InstData;

                // Pending, not-found and no-data instruments have no server contract the notice
                // could update.
                if (baseInst.IsNotFound || baseInst.IsPending || (instFields is NoDataInstrument)) {
                    log.Warn("Got contract update notice on non-real instrument: " + baseInst);
                    return false;
                }
                if ((instFields == null) || (instFields.ServerInum == 0)) {
                    log.Warn("Got contract update notice with no instFields: " + baseInst);
                    return false;
                }

                InstrumentData oldData = null;
                InstrumentData updateInstFields = null;

                // In FlexMTab mode, the pre-update values are deep-copied into oldFlexData, so
                // oldData is a separate snapshot rather than the same object as instFields.
                if (coreMain.FlexMtab) {
                    oldFlexData.deepCopy(instFields as FlexMTab, true);
                    oldData = oldFlexData;
                } else {
                    oldData = instFields;
                }

                if (notice is FlexPriceNotice) {
                    updateInstFields = instFields.UpdateFromFlexPriceNotice((FlexPriceNotice)notice, coreMain.ConInfo.ConnectedServerInfo);
                } else if (notice is FlexExtendedNotice) {
                    updateInstFields = instFields.UpdateFromFlexExtendedNotice((FlexExtendedNotice)notice, coreMain.FlexLargeVol);
                } else {
                    log.Warn("Got unknown contract update type: " + notice);
                    return false;
                }
				// A null update means the notice could not be applied to the current data, so a
				// full real-time contract request is sent instead.
				if (updateInstFields == null) {
                    GetContractFromServer(baseInst, true);
                    return false;
                }

                if (printDiff || log.IsDebugEnabled) {
                    // Note : method has side effect of printing diffs to log file.
                    InstrumentDiffer.printExhaustiveDiff(oldData, updateInstFields);
                }

                // The built update must keep the instrument's current server inum. Otherwise it is
                // logged and dropped.
                if (baseInst.InstData.ServerInum != updateInstFields.ServerInum) {
                    log.Error("Got inum mismatch in notice: " + Convert.ToString(baseInst.LookupInum, 16) + ", " + Convert.ToString(baseInst.InstData.ServerInum, 16) + ", " + Convert.ToString(updateInstFields.ServerInum, 16));
                    return false;
                }

                // If ApplyInstUpdate rejects the update, the instrument is marked stale and a
                // real-time contract is requested. This happens only on the first rejection, since
                // a STALE_DATA instrument skips it.
                if (!baseInst.ApplyInstUpdate(updateInstFields, oldData, false, false)) {
                    if (baseInst.State != InstState.STALE_DATA) {
                        /// Update not applicable, check if REAL instrument is available
                        baseInst.SetStaleData("Stale", true, true);
                        GetContractFromServer(baseInst, true);  /// Always real time in this context...
                    }
                    return false;
                }

                // Related instruments receive the same update, and their own ApplyInstUpdate
                // results do not change the return value.
                if (baseInst.RelatedInsts != null) {
                    foreach (BaseInst relInst in baseInst.RelatedInsts) {
                        ((Instrument)relInst).ApplyInstUpdate(updateInstFields, oldData, false, false);
                    }
                }
                return true;

            } catch (Exception e) { log.Error("Can't update " + baseInst.LookupSymbol + " from ContractUpdateNotice :" + e); return false; }

        }

        /// <summary>
        /// Marks every listed instrument stale, sends its stop-update request, then empties the
        /// list.
        /// </summary>
        internal void FlushStopUnwatchedSymbols() {
            if (unwatchedSymbolList != null && unwatchedSymbolList.Count > 0) {
                foreach (Instrument baseInst in unwatchedSymbolList.Values) {
                    baseInst.SetStaleData("Stale", false, false);
                    SendStopUpdatesRqst(baseInst);
                }
                unwatchedSymbolList.Clear();
            }
        }

        /// <summary>
        /// Legacy counterpart of UpdateInstrumentFromFlexNotice. InstData is cast to
        /// LegacyInstrument, so any other data type raises an exception that the catch logs,
        /// returning false. Here oldData is the same object as instFields.
        /// </summary>
        private bool UpdateInstrumentFromNotice(Instrument baseInst, ContractUpdateNotice notice) {
            if (!baseInst.StillWatching) {
                if (baseInst.IsStale && (DateTime.UtcNow - baseInst.LastAccessTime > timeUntilComplain)) {
                    log.Error("Got update for STALE inst <" + baseInst.LookupSymbol + ">");
                    log.Error("Now: " + coreMain.TimeKeeper.UtcNow.ToLongTimeString() + ", lastAccess: " + baseInst.LastAccessTime.ToLongTimeString());
                }
                if (DateTime.UtcNow - baseInst.LastAccessTime > timeUntilStopUpdate && unwatchedSymbolList != null) {
                    unwatchedSymbolList.AddOrUpdate(baseInst.Symbol, baseInst,
                        (string key, Instrument oldBaseInst) => { return baseInst; });
                }
            }

            try {
                InstrumentData instFields = baseInst.InstData;

                if (baseInst.IsNotFound || baseInst.IsPending || (instFields is NoDataInstrument)) {
                    log.Warn("Got contract update notice on non-real instrument: " + baseInst);
                    return false;
                }
                if ((instFields == null) || (instFields.ServerInum == 0)) {
                    log.Warn("Got contract update notice with no instFields: " + baseInst);
                    return false;
                }

                InstrumentData oldData = instFields;
                InstrumentData updateInstFields = ((LegacyInstrument)instFields).UpdateFromNotice(notice.PackedCon, notice.PackedLen, notice.Checksum);

                if (log.IsDebugEnabled) {
                    InstrumentDiffer.printExhaustiveDiff(instFields, updateInstFields);
                }
                if (baseInst.InstData.ServerInum != updateInstFields.ServerInum) {
                    log.Error("Got inum mismatch in notice: " + Convert.ToString(baseInst.LookupInum, 16) + ", " + Convert.ToString(baseInst.InstData.ServerInum, 16)
                        + ", " + Convert.ToString(updateInstFields.ServerInum, 16));
                    return false;
                }

                if (!baseInst.ApplyInstUpdate(updateInstFields, oldData, false, false)) {
                    if (baseInst.State != InstState.STALE_DATA) {
                        /// Update not applicable, check if REAL instrument is available
                        baseInst.SetStaleData("Stale", true, true);
                        GetContractFromServer(baseInst, true);  /// Always real time in this context...
                    }
                    return false;
                }

                if (baseInst.RelatedInsts != null) {
                    foreach (BaseInst relInst in baseInst.RelatedInsts) {
                        ((Instrument)relInst).ApplyInstUpdate(updateInstFields, oldData, false, false);
                    }
                }
                return true;

            } catch (Exception e) { log.Error("Can't update " + baseInst.LookupSymbol + " from ContractUpdateNotice :" + e); return false; }
      
        }
        /// <summary>
        /// The notice's DbID selects which stale history to request again: 0 for ticks, 1 for
        /// intraday, 2 for daily. Notices for unknown inums are dropped.
        /// </summary>
        internal void HandleHistoricalUpdateNotice(HistoricalUpdateNotice notice) {
            try {
                Instrument baseInst = instCollection.FindServerInum(notice.Inum);
                if (baseInst == null) {
                    /// We may be getting a tick or a daily update for a contract that isn't described to us..
                    return;
                }

                if (notice.DbID == 0) {
                    baseInst.ReRequestStaleTicks();

                } else if (notice.DbID == 1) {
                    baseInst.ReRequestStaleIntraday();

                } else if (notice.DbID == 2) {
                    baseInst.ReRequestStaleDaily();

                } else {
                    log.Error("HistoricalUpdateNotice, bad db_id <" + notice.DbID + ">");
                }
            } catch (Exception e) { log.Error(e, e); }
        }

        internal void HandleSymbolChangeNotice(SymbolChangeNotice notice) {
            // Only a DELETE whose old and new inums are equal and nonzero is acted on. The
            // instrument is switched to inum 0 and marked not found.
            if (notice.OpType == SymbolChangeNotice.OperationType.DELETE && notice.OldInum == notice.NewInum && notice.OldInum != 0) {
                Instrument baseInst = instCollection.FindServerInum(notice.OldInum);
                if (baseInst == null) {
                    log.Warn("Instrument not found for symbol change notice " + notice);
                    return;
                }
                if (log.IsDebugEnabled) { log.Debug("Symbol Change notice: " + notice + " setting not found contract: " + baseInst); }
                instCollection.SwitchInums(baseInst, 0);
                baseInst.SetNotFound(baseInst.LookupSymbol, baseInst.LookupSymbol + " Deleted on server");
                return;
            }
            /// In theory, we could re-request all instruments dependent on this change.  In practice, we don't have an efficient dependancy infrastructure to make this work.
            /// Most applications will have attempted field lookups on symbols - our cache of those fields is dependant on the instrument inum, however, so we just can't handle symbol changes.
            /// Need more sophisticated field cache an session management to support symbol changes in any real generality.
            if (log.IsDebugEnabled) { log.Debug("Unhandled symbol change notice " + notice); }
        }

        internal InstrumentCollection InstCollection {
            get { return instCollection; }
        }

        /// <summary>
        /// On disconnect, every PENDING, FOUND or WATCHING instrument becomes STALE_DATA with the
        /// invariant CONNECTION_LOST text, which puts it in the set RerequestInsts looks up again.
        /// </summary>
        internal void ResetInsts() {
            IEnumerator<Instrument> iter = instCollection.GetAllInsts().GetEnumerator();
            String staleReason = AGError.GetErrorObj(AGError.AGErrorCode.CONNECTION_LOST).InvariantString;
            while (iter.MoveNext()) {
                Instrument baseInst = iter.Current;
                switch (baseInst.State) {
                    case InstState.PENDING:
                    case InstState.FOUND:
                    case InstState.WATCHING:
                        baseInst.SetStaleData(staleReason, false, true);
                        break;
                    case InstState.NOT_FOUND:
                        break;
                    case InstState.STALE_DATA:
                        break;
                    default:
                        log.Error("ResetInsts: " + baseInst.LookupSymbol + " has unexpected state: " + baseInst.State);
                        break;
                }
            }
            /// This is required to kill off the session changers..
            System.GC.Collect();
        }

        /// <summary>
        /// After ResetInsts, every formerly active instrument is STALE_DATA, so reconnecting sends
        /// a fresh lookup for each pending, stale or not-found one. Found or watching instruments
        /// are logged as unexpected, except flex default contracts.
        /// </summary>
        private void RerequestInsts() {
            IEnumerator<Instrument> iter = instCollection.GetAllInsts().GetEnumerator();
            if (log.IsDebugEnabled) { log.Debug("RerequestInsts Start"); }
            while (iter.MoveNext()) {
                Instrument baseInst = iter.Current;
                switch (baseInst.State) {
                    case InstState.PENDING:
                    case InstState.STALE_DATA:
                    case InstState.NOT_FOUND:
                        SendGetSymbolRqst(baseInst.LookupSymbol, baseInst);
                        break;
                    default:
                        if (!FlexMTab.IsDefaultContract(baseInst.LookupSymbol)) {
                            log.Error("RerequestInsts: " + baseInst.LookupSymbol + " has unexpected state: " + baseInst.State);
                        }
                        break;
                }
            }
            if (log.IsDebugEnabled) { log.Debug("RerequestInsts End"); }
        }

        /// <summary>
        /// On reconnect, RerequestInsts runs first. The timer re-lookups then run immediately
        /// instead of waiting a period. Instruments already looked up by RerequestInsts are skipped
        /// by SendGetSymbolRqst because their lookup is outstanding. The setup file is read again
        /// only when server file storage is in use.
        /// </summary>
        internal void HandleConnection(bool isConnected) {
            if (!isConnected) {
                ResetInsts();
            } else {
                RerequestInsts();

                InnerDoNotFoundInstrument();
                InnerDoPseudoInstrumentLookup();
                InnerDoQMacroLookup();

                InnerDoPseudoOptInstrumentLookup();
                InnerDoQMacroOptLookup();
                InnerDoXStatLookup();

                if (FileSystemManager.ServerFileStorage) {
                    coreMain.GlobalConfig.readSetupFile();
                }
            }
        }

        /// <summary>
        /// Any exception from the audit is logged and reported as a failed audit (false).
        /// </summary>
        internal bool doAudit() {
            try {
                return instCollection.auditSymbolsAndInums();
            } catch (Exception e) {
                log.Error("Caught " + e, e);
                return false;
            }
        }
        /// <summary>
        /// Dumps the instrument and macro collections, time series counters, and this handler's own
        /// handler counts.
        /// </summary>
        internal void dumpTables() {
            instCollection.dumpTables();
            qMacroCollection.dumpTables();
            TimeSeriesCache.dumpCounters();
            dumpLocalInfo();
        }

        /// <summary>
        /// Raises the log level to INFO so the dump lines are written, and restores the previous
        /// level in finally even if logging fails.
        /// </summary>
        private void dumpLocalInfo() {
            try {
                LogManager.SetLogLevel(this, LogLevel.INFO);
                log.Info("DUMP BEGIN CACHE MSG HANDLER COLLECTION FIELDS");
                
                log.Info("DUMP NEWS HANDLER COUNT " + (newsMessageHandlers == null ? 0 : newsMessageHandlers.Count));
                log.Info("DUMP THAI NEWS HANDLER COUNT " + (thaiNewsHandlers == null ? 0 : thaiNewsHandlers.Count));
                log.Info("DUMP FFPAGE HANDLER COUNT " + (ffMessageHandlers == null ? 0 : ffMessageHandlers.Count));
                log.Info("DUMP XTICKER HANDLER COUNT " + (xTickerHandlers == null ? 0 : xTickerHandlers.Count));

                log.Info("DUMP END CACHE MSG HANDLER COLLECTION FIELDS");
            } catch (Exception e) {
                log.Error("Error in DumpTables", e);
            } finally {
                LogManager.RestoreLogLevel(this);
            }
        }

        /// <summary>
        /// Runs the request immediately on the core thread; otherwise it is queued so that bar
        /// requests always run there.
        /// </summary>
        internal void RequestHistorical(RequestBarArgs rqst) {
            if (coreMain.OnCoreThread()) {
                onRequestHistorical(this, rqst);
            } else {
                coreMain.CoreDQ.Enqueue(RqstHistoricalDelegate, this, rqst);
            }
        }
        /// <summary>
        /// A null parameter is ignored. Each request type maps to one sender, and any other type
        /// does nothing.
        /// </summary>
        private void onRequestHistorical(IAspenDisposable sender, object param) {
            if (param != null) {
                RequestBarArgs rqst = (RequestBarArgs)param;
                if (rqst.Type == RequestBarArgs.RqstType.BarsBack) {
                    RequestBarsBack(rqst.Inst, rqst.RefBarTime, rqst.NumBars, rqst.BarWidth, rqst.RequestID);
                } else if (rqst.Type == RequestBarArgs.RqstType.BarsFwd) {
                    RequestBarsForward(rqst.Inst, rqst.RefBarTime, rqst.NumBars, rqst.BarWidth, rqst.RequestID);
                } else if (rqst.Type == RequestBarArgs.RqstType.StartEnd) {
                    SendGetBarsRqst(rqst.Inst, rqst.StartTime, rqst.EndTime, rqst.BarWidth, rqst.RequestID);
                }
            }
        }
        /// <summary>
        /// Requests ticks backwards from refBarTime. An instrument that is not watched gets a
        /// real-time contract request first, but pending or not-found instruments are refused. Only
        /// TIME_AND_SALES and ZERO_MINUTE are accepted, and any other width throws.
        /// </summary>
        internal void RequestBarsBack(Instrument inst, DateTime refBarTime, int numBars, BaseInst.PrimitiveBarWidth barWidth, int requestID) {
            if (log.IsDebugEnabled) { log.Debug("RequestBarsBack:" + inst.Symbol + " tm:" + refBarTime + ", num:" + numBars + ", pbw:" + barWidth); }
            if (!inst.IsWatching) {
                if (inst.IsPending || inst.IsNotFound) {
                    log.Warn("Can't send bar request for pending inst " + inst);
                    return;
                }
                GetContractFromServer(inst, true);
            }
            BarWidthVal bwVal;
            GetTicksRqst rqst = null;
            // The flags start at 16. BID is added when the trade rules lack BIDTRD, and ASK when
            // they lack ASKTRD. For example, rules with only BIDTRD give 16 | ASK.
            UInt32 tradeRuleFlags = 16;
            InstEnums.TradeRules tr = inst.InstData.TradeRules;
            if ((tr & InstEnums.TradeRules.BIDTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.BID;
            }
            if ((tr & InstEnums.TradeRules.ASKTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.ASK;
            }
            if (barWidth == SelreVel.Core.BaseCache.Instruments.BaseInst.PrimitiveBarWidth.TIME_AND_SALES) {
                // Time and sales always uses the plain 16 flags and DateTime.MinValue as the other
                // time bound, without the trade-rule additions.
                rqst = new GetTicksRqst(inst.LookupInum, refBarTime, DateTime.MinValue, 2048, 30, 16, inst.Id, requestID);
                bwVal = BarWidthVal.TimeAndSalesBarWidth;
            } else if (barWidth == SelreVel.Core.BaseCache.Instruments.BaseInst.PrimitiveBarWidth.ZERO_MINUTE) {
                rqst = new GetTicksRqst(inst.LookupInum, refBarTime, DateTime.MinValue, 2048, 30, tradeRuleFlags, inst.Id, requestID);
                bwVal = BarWidthVal.ZeroMinuteBarWidth;
            } else {
                //Not yet supported
                throw new Exception("Unable to request bars for bar width " + barWidth);
            }
            // The batch is told how many bars are wanted and, with true, that the request runs
            // backwards. It is stored under the request before sending, so the first response can
            // find it.
            GetTickRespBatch tickBatch = new GetTickRespBatch(coreMain, rqst, bwVal, (UInt32)numBars, true);
            getTicksRqsts.Add(rqst, tickBatch);

            coreMain.CMQueueAndSendMsgToServer(rqst);
        }
        /// <summary>
        /// Forward version of RequestBarsBack, with the same state checks and flags. The batch is
        /// created with false for the forward direction.
        /// </summary>
        internal void RequestBarsForward(Instrument inst, DateTime refBarTime, int numBars, BaseInst.PrimitiveBarWidth barWidth, int requestID) {
            if (log.IsDebugEnabled) { log.Debug("RequestBarsForward:" + inst.Symbol + " tm:" + refBarTime + ", num:" + numBars + ", pbw:" + barWidth); }
            if (!inst.IsWatching) {
                if (inst.IsPending || inst.IsNotFound) {
                    log.Warn("Can't send bar request for pending inst " + inst);
                    return;
                }
                GetContractFromServer(inst, true);
            }
            BarWidthVal bwVal;
            GetTicksRqst rqst = null;
            UInt32 tradeRuleFlags = 16;
            InstEnums.TradeRules tr = inst.InstData.TradeRules;
            if ((tr & InstEnums.TradeRules.BIDTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.BID;
            }
            if ((tr & InstEnums.TradeRules.ASKTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.ASK;
            }

            if (barWidth == SelreVel.Core.BaseCache.Instruments.BaseInst.PrimitiveBarWidth.TIME_AND_SALES) {
                // Time and sales forward requests end one day past the time keeper's current UTC
                // time, and zero-minute requests use DateTime.MaxValue.
                DateTime nextDay = coreMain.TimeKeeper.UtcNow.AddDays(1);
                rqst = new GetTicksRqst(inst.LookupInum, refBarTime, nextDay, 2048, 30, 16, inst.Id, requestID);
                bwVal = BarWidthVal.TimeAndSalesBarWidth;
            } else if (barWidth == SelreVel.Core.BaseCache.Instruments.BaseInst.PrimitiveBarWidth.ZERO_MINUTE) {
                rqst = new GetTicksRqst(inst.LookupInum, refBarTime, DateTime.MaxValue, 2048, 30, tradeRuleFlags, inst.Id, requestID);
                bwVal = BarWidthVal.ZeroMinuteBarWidth;
            } else {
                //Not yet supported
                throw new Exception("Unable to request bars for bar width " + barWidth);
            }
            GetTickRespBatch tickBatch = new GetTickRespBatch(coreMain, rqst, bwVal, (UInt32)numBars, false);
            getTicksRqsts.Add(rqst, tickBatch);

            coreMain.CMQueueAndSendMsgToServer(rqst);
        }

        /// <summary>
        /// Requests history between two times for a primitive bar width. Tick-based widths go to
        /// getTicksRqsts and bar widths to getBarsRqsts. Unsupported widths are only logged.
        /// </summary>
        internal void SendGetBarsRqst(Instrument inst, DateTime startTime, DateTime endTime, BaseInst.PrimitiveBarWidth barWidth, int requestID) {
            if (!inst.IsWatching) {
                if (inst.IsPending || inst.IsNotFound) {
                    log.Warn("Can't send bar request for pending inst " + inst);
                    return;
                }
                GetContractFromServer(inst, true);
            }

            UInt32 tradeRuleFlags = 16;
            InstEnums.TradeRules tr = inst.InstData.TradeRules;
            if ((tr & InstEnums.TradeRules.BIDTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.BID;
            }
            if ((tr & InstEnums.TradeRules.ASKTRD) == 0) {
                tradeRuleFlags = tradeRuleFlags | (uint)RetFlags.ASK;
            }

            if (barWidth.Equals(BaseInst.PrimitiveBarWidth.TIME_AND_SALES)) {

                GetTicksRqst rqst = new GetTicksRqst(inst.LookupInum, startTime, endTime, 2048, 30, 16, inst.Id, requestID);
                GetTickRespBatch tickBatch = new GetTickRespBatch(coreMain, rqst, BarWidthVal.TimeAndSalesBarWidth);
                getTicksRqsts.Add(rqst, tickBatch);
                coreMain.CMQueueAndSendMsgToServer(rqst);

            } else if (barWidth.Equals(BaseInst.PrimitiveBarWidth.ZERO_MINUTE)) {

                // Zero-minute requests ignore endTime and always run to DateTime.MaxValue.
                GetTicksRqst rqst = new GetTicksRqst(inst.LookupInum, startTime, DateTime.MaxValue, 2048, 30, tradeRuleFlags, inst.Id, requestID);
                GetTickRespBatch tickBatch = new GetTickRespBatch(coreMain, rqst, BarWidthVal.ZeroMinuteBarWidth);
                getTicksRqsts.Add(rqst, tickBatch);
                coreMain.CMQueueAndSendMsgToServer(rqst);

            } else if (barWidth.Equals(BaseInst.PrimitiveBarWidth.ONE_MINUTE)) {

                GetTicksRqst rqst = new GetTicksRqst(inst.LookupInum, startTime, endTime, 2048, 30, tradeRuleFlags, inst.Id, requestID);
                GetTickRespBatch tickBatch = new GetTickRespBatch(coreMain, rqst, BarWidthVal.OneMinuteBarWidth);
                getTicksRqsts.Add(rqst, tickBatch);
                // An explicit end time is extended by one minute: 10:00 becomes 10:01.
                // DateTime.MaxValue is left alone because adding to it would throw.
                if (rqst.EndTime != DateTime.MaxValue) { rqst.EndTime = rqst.EndTime.AddMinutes(1); }
                coreMain.CMQueueAndSendMsgToServer(rqst);

            } else if (barWidth.Equals(BaseInst.PrimitiveBarWidth.INTRADAY)) {

                // The intraday width comes from coreMain.ServerIntradayBarWidth. The end time is
                // pushed out by the server's intraday bar width, so with 5 minutes, 15:00 becomes
                // 15:05.
                GetBarsRqst rqst = new GetBarsRqst(inst.LookupInum, 250, startTime, endTime, (uint)coreMain.ServerIntradayBarWidth, inst.Id, requestID);
                if (rqst.EndTime != DateTime.MaxValue) { rqst.EndTime = rqst.EndTime.AddMinutes(coreMain.ConInfo.ConnectedServerInfo.IDayBarWidth); }
                GetBarsRespBatch barBatch = new GetBarsRespBatch(coreMain, rqst, inst.InstData.HolidayID);
                getBarsRqsts.Add(rqst, barBatch);
                coreMain.CMQueueAndSendMsgToServer(rqst);

            } else if (barWidth.Equals(BaseInst.PrimitiveBarWidth.DAILY)) {

                // The daily timeframe depends on FlexLargeVol. The bar response handler treats
                // only SHORTVOL_DAILY as daily.
                GetBarsRqst rqst = new GetBarsRqst(inst.LookupInum, 250, startTime, endTime, coreMain.FlexLargeVol ? (uint)S_TIMEFRAME.LARGEVOL_DAILY : (uint)S_TIMEFRAME.SHORTVOL_DAILY, inst.Id, requestID);
                GetBarsRespBatch barBatch = new GetBarsRespBatch(coreMain, rqst, inst.InstData.HolidayID);
                getBarsRqsts.Add(rqst, barBatch);
                coreMain.CMQueueAndSendMsgToServer(rqst);
                if (log.IsDebugEnabled) { log.Debug("Sending getBarsRqst:" + rqst + " dailyCache:" + inst.DailyCache); }
            } else {
                log.Warn("Unsupported bar width " + barWidth);
            }
        }

        /// <summary>
        /// On UNAUTHORIZED_CHART, the instrument records permission flag 1 for daily requests and 2
        /// for others, drops unauthorised cached bars and notifies its handlers with
        /// CHART_UNAUTHORIZED.
        /// </summary>
        private bool isUnauthorizedChartRqst(int serviceRetCode, Instrument instrument, bool requestDaily) {
            if (serviceRetCode == (int) AGError.AGErrorCode.UNAUTHORIZED_CHART) {
                // The unauthorized chart return code indicates
                // 1. that the user does not have permission to receive a daily chart for this symbol, and
                // 2. that the user does not have permission to receive an intra-day chart for this symbol.
                // Consequently, we look at request to determine what to clear in the instrument.
                if (requestDaily) {
                    instrument.addChartPermission(1);
                } else {
                    instrument.addChartPermission(2);
                }
                instrument.pruneUnauthorizedBarCache();
                instrument.NotifyInstHandlers("CHART_UNAUTHORIZED");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles one bar response part and returns true when the request is finished. A timeout
        /// is retried only when the batch is known, clearing the batch first. System and service
        /// errors remove the request and mark it fulfilled. On success, the chart permission flag
        /// is cleared, and complete batches are either continued from the next start time or
        /// spliced into the instrument and its related instruments.
        /// </summary>
        internal bool HandleGetBarsResponse(GetBarsResp resp) {
            GetBarsRqst rqst = (GetBarsRqst)resp.Rqst;
            Instrument baseInst = instCollection.Find(rqst.InstID);
            GetBarsRespBatch barBatch = null;
            bool found = getBarsRqsts.TryGetValue(rqst, out barBatch);
            if ((resp.SystemRetCode == (byte)SystemRetCode.SYSTEM_REJECT) && (resp.ServiceRetCode == 0) && found) {
                /// Packet timeout, re-send request
                bool giveUp = !rqst.CanReRequest();
                // The upper 16 bits of RequestID are logged: a RequestID of 0x00030005 logs
                // ReqId=3.
                log.Warn("GetBarsRqst timeout, re" + (!giveUp ? "try" : "move") + ": SeqNUM=" + rqst.Seqnum + " ReqId=" + (UInt16)(rqst.RequestID >> 16) + " " + baseInst);
                if (!giveUp) {
                    rqst.ResetTimer(coreMain);
                    barBatch.Clear();
                    coreMain.CMSendMsgToServer(rqst);
                } else {
                    getBarsRqsts.Remove(rqst);
                }
                return giveUp; 
            }
            if (resp.SystemRetCode != (int)SystemRetCode.OK) {
                log.Info("System return code  = " + BaseServerSynchResp.systemRetCodeToString(resp.SystemRetCode) + " " + baseInst);
                if (found) {
                    getBarsRqsts.Remove(rqst);
                }
                baseInst.BarRequestFulfilled(rqst.RequestID);
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, baseInst);
                }
                return true;
            }
            if (resp.ServiceRetCode != (int)AGError.AGErrorCode.OK) {
                log.Info("Service return code = " + BaseServerSynchResp.serviceRetCodeToString(resp.ServiceRetCode) + " " + baseInst);
                if (found) {
                    getBarsRqsts.Remove(rqst);
                }
                baseInst.BarRequestFulfilled(rqst.RequestID);
                if (isUnauthorizedChartRqst(resp.ServiceRetCode, baseInst, rqst.BarWidth == (uint)S_TIMEFRAME.SHORTVOL_DAILY)) {
                    // return didn't get an error, send back success
                    return true;
                }
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, baseInst);
                }
                return true;
            }
            // Values are "sticky" so only need it set if chart permission was not granted
            baseInst.clearChartPermission(rqst.BarWidth == (uint)S_TIMEFRAME.SHORTVOL_DAILY ? (byte)1 : (byte)2);
            // A response with no tracked batch, for example one whose request was already removed,
            // is treated as finished.
            try {
                if (!found) {
                    return true;
                }
                bool isDaily = rqst.BarWidth == (uint)S_TIMEFRAME.SHORTVOL_DAILY;
                barBatch.AddGetBarsResp(resp, isDaily);
                if (barBatch.IsCompletedBatch()) {
                    barBatch.UpdateBarCache();
                    if (log.IsDebugEnabled) { log.Debug(barBatch); }
                    // When the server has more data, the same request is re-sent from the batch's
                    // next start time, and false keeps it open.
                    if (barBatch.MoreDataOnServer()) {
                        DateTime newEnd = barBatch.GetNextStartTime();
                        if (log.IsDebugEnabled) { log.Debug("GetBarsResponse Completed batch - requesting more: " + resp + " from StartTime:" + newEnd); }
                        rqst.StartTime = newEnd;
                        coreMain.CMSendMsgToServer(rqst);
                    } else {
                        //OK, we're done
                        BarCache barCache = barBatch.BatchBarCache;
                        // An empty result is not spliced, but the request is still pruned, removed
                        // and fulfilled below.
                        if (barCache.Count > 0) {
                            baseInst.SpliceBarCache(barCache, barBatch.StartTime, barBatch.EndTime, rqst.RequestID);
                            if (baseInst.RelatedInsts != null) {
                                foreach (Instrument relInst in baseInst.RelatedInsts) {
                                    // Before each related instrument's splice, the newest bar is
                                    // replaced with its AddAdjustmentFactory(0) result in the
                                    // shared batch cache.
                                    barCache.ReplaceBar(barCache.NewestBar.AddAdjustmentFactory(0), barCache.NewestIndex);
                                    relInst.SpliceBarCache(barCache, barBatch.StartTime, barBatch.EndTime, rqst.RequestID);
                                }
                            }
                        }
                        baseInst.pruneUnauthorizedBarCache();
                        if (log.IsDebugEnabled) { log.Debug("GetBarsResponse Completed batch " + resp + ", numBars: " + barCache.Count); }
                        getBarsRqsts.Remove(rqst);
                        baseInst.BarRequestFulfilled(rqst.RequestID);
                        return true;
                    }
                } else {
                    if (log.IsDebugEnabled) { log.Debug("GetBarsResponse Not completed " + resp); }
                    // An incomplete batch keeps waiting for more parts, and CheckSetTimer resets
                    // the request timer only then.
                    rqst.CheckSetTimer(coreMain, -1); /// Only reset the timer when more bars are coming;
                }
            } catch (Exception e) {
                log.Error("Error in GetBarsResponse for inst:" + baseInst, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tick counterpart of HandleGetBarsResponse with the same return convention. It always
        /// clears chart permission flag 2. A batch continues or finishes only when it is both
        /// complete and final; otherwise false keeps the request open.
        /// </summary>
        internal bool HandleGetTicksResponse(GetTicksResp resp) {
            GetTicksRqst rqst = (GetTicksRqst)resp.Rqst;
            Instrument baseInst = instCollection.Find(rqst.InstID);
            GetTickRespBatch tickBatch = null;
            bool found = getTicksRqsts.TryGetValue(rqst, out tickBatch);
            if ((resp.SystemRetCode == (byte)SystemRetCode.SYSTEM_REJECT) && (resp.ServiceRetCode == 0) && found) {
                /// Packet timeout, re-send request
                bool giveUp = !rqst.CanReRequest();
                log.Warn("GetTicksRqst timeout, re" + (!giveUp ? "try" : "move") + ": SeqNUM=" + rqst.Seqnum + " ReqId=" + (UInt16)(rqst.RequestID >> 16) + " " + baseInst);
                if (!giveUp) {
                    rqst.ResetTimer(coreMain);
                    tickBatch.Clear();
                    coreMain.CMSendMsgToServer(rqst);
                } else {
                    getTicksRqsts.Remove(rqst);
                }
                return giveUp; 
            }
            if (resp.SystemRetCode != (int)SystemRetCode.OK) {
                log.Info("System return code  = " + BaseServerSynchResp.systemRetCodeToString(resp.SystemRetCode) + " " + baseInst);
                if (found) {
                    getTicksRqsts.Remove(rqst);
                }
                baseInst.BarRequestFulfilled(rqst.RequestID);
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, baseInst);
                }
                return true;
            }
            if (resp.ServiceRetCode != (int)AGError.AGErrorCode.OK) {
                log.Info("Service return code = " + BaseServerSynchResp.serviceRetCodeToString(resp.ServiceRetCode) + " " + baseInst);
                if (found) {
                    getTicksRqsts.Remove(rqst);
                }
                baseInst.BarRequestFulfilled(rqst.RequestID);
                if (isUnauthorizedChartRqst(resp.ServiceRetCode, baseInst, false)) {
                    // return didn't get an error, send back success
                    return true;
                }
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, baseInst);
                }
                return true;
            }
            // Values are "sticky" so only need it set if chart permission was not granted
            baseInst.clearChartPermission(2);
            try {
                if (!found) {
                    return true;
                }


                tickBatch.Add(resp, coreMain.FlexLargeVol);
                if (log.IsDebugEnabled) {
                    log.Debug("tickBatch:" + tickBatch);
                }
                if (tickBatch.IsCompletedBatch()) {
                    tickBatch.UpdateBarCache();
                    if (log.IsDebugEnabled) { log.Debug(tickBatch); }
                    if (tickBatch.IsFinal) {
                        if (tickBatch.MoreDataOnServer()) {
                            // A continuation resumes at both the next start time and the next
                            // block reported by the batch.
                            rqst.StartTime = tickBatch.GetNextStartTime();
                            rqst.StartBlock = tickBatch.NextBlock;
                            coreMain.CMSendMsgToServer(rqst);
                        } else {
                            //OK, we're done
                            BarCache barCache = tickBatch.BatchBarCache;
                            if (barCache.Count > 0) {
                                baseInst.SpliceBarCache(barCache, tickBatch.FirstTime, tickBatch.LastTime, rqst.RequestID);
                                if (baseInst.RelatedInsts != null) {
                                    foreach (Instrument relInst in baseInst.RelatedInsts) {
                                        barCache.ReplaceBar(barCache.NewestBar.AddAdjustmentFactory(0), barCache.NewestIndex);
                                        relInst.SpliceBarCache(barCache, tickBatch.FirstTime, tickBatch.LastTime, rqst.RequestID);
                                    }
                                }
                            }
                            baseInst.pruneUnauthorizedBarCache();
                            getTicksRqsts.Remove(rqst);
                            baseInst.BarRequestFulfilled(rqst.RequestID);
                            return true;
                        }
                    }
                } else {
                    rqst.CheckSetTimer(coreMain, -1); /// Only reset the timer when more bars are coming..
                }
            } catch (Exception e) {
                log.Error("Error in GetTicksResponse for inst:" + baseInst, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing is sent for an empty tick list or when the connection lacks the EditData
        /// feature. Otherwise ApplyTicksInitRqst may split the ticks into several messages.
        /// </summary>
        internal void SendApplyTicksRqst(Instrument inst, List<BaseBar> ticks) {
            if (ticks == null || ticks.Count == 0) { return; }
            if (!coreMain.ConInfo.Features.EditData) { 
                return; 
            }


            /// First pack the ticks up into initRqst messages
            IList<BaseClientSynchRqst> rqsts = ApplyTicksInitRqst.GetApplyTicksMessages(inst.InstData.ServerInum, ticks);

            /// Then send the rqsts off to the server
            foreach (BaseClientSynchRqst rqst in rqsts) {
                coreMain.CMSendMsgToServer(rqst);
            }
        }

        /// <summary>
        /// The instrument is found by the request's inum. Failures are logged, and SYM_NOT_FOUND
        /// also marks the instrument not found.
        /// </summary>
        internal void HandleApplyTicksResponse(BaseServerSynchResp resp) {
            ApplyTicksInitRqst rqst = (ApplyTicksInitRqst)resp.Rqst;
            Int32 inum = rqst.Inum;
            Instrument inst = instCollection.FindServerInum(inum);
            if (resp.wasSuccessful()) {
                log.Info("Tick edit successful:" + inst);
            } else {
                log.Warn("Tick edit not successful for rqst: " + rqst + ", error:" + resp.errorString() + ", " + inst);
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, inst);
                }
            }
        }

        /// <summary>
        /// Bar edit counterpart of SendApplyTicksRqst, with the same empty-input and EditData
        /// checks, for bar width bw.
        /// </summary>
        internal void SendApplyBarsRqst(Instrument inst, List<ApplyBarsDataRqst.PackedBar> packedBars, int bw) {
            if (packedBars == null || packedBars.Count == 0) { return; }
            if (!coreMain.ConInfo.Features.EditData) { 
                return; 
            }

            /// First pack the ticks up into initRqst messages
            ICollection<BaseClientSynchRqst> rqsts = ApplyBarsInitRqst.GetApplyBarsMessages(inst.InstData.ServerInum, packedBars, bw);

            /// Then send the rqsts off to the server
            foreach (BaseClientSynchRqst rqst in rqsts) {
                coreMain.CMSendMsgToServer(rqst);
            }
        }

        /// <summary>
        /// Sends a single packed bar, which may still produce more than one message.
        /// </summary>
        internal void SendApplyBarsRqstSingle(Instrument inst, ApplyBarsDataRqst.PackedBar packedBar, int bw) {
            if (packedBar == null) { return; }
            if (!coreMain.ConInfo.Features.EditData) { 
                return; 
            }

            /// First pack the ticks up into initRqst messages
            ICollection<BaseClientSynchRqst> rqsts = ApplyBarsInitRqst.GetApplyBarsMessagesSingle(inst.InstData.ServerInum, packedBar, bw);

            /// Then send the rqsts off to the server
            foreach (BaseClientSynchRqst rqst in rqsts) {
                coreMain.CMSendMsgToServer(rqst);
            }
        }

        /// <summary>
        /// Same handling as HandleApplyTicksResponse, but for bar edits.
        /// </summary>
        internal void HandleApplyBarsResponse(BaseServerSynchResp resp) {
            ApplyBarsInitRqst rqst = (ApplyBarsInitRqst)resp.Rqst;
            Int32 inum = rqst.Inum;
            Instrument inst = instCollection.FindServerInum(inum);
            if (resp.wasSuccessful()) {
                log.Info("Bar edit successful for: " + inst);
            } else {
                log.Warn("Bar edit not successful for rqst: " + rqst + ", error:" + resp.errorString() + ", " + inst);
                if (resp.ServiceRetCode == (int)AGError.AGErrorCode.SYM_NOT_FOUND) {
                    /// This condition should only occur in a bozo situation - ie requesting bars for inum that 
                    /// didn't pass the CreateFromLookup gate. 
                    HandleBadGetConResponse(resp, inst);
                }
            }
        }


        /// <summary>
        /// Registering the same handler twice has no effect.
        /// </summary>
        internal void RegisterFFHandler(FFHandler ffMessageHandler) {
            if (ffMessageHandlers == null) {
                ffMessageHandlers = new List<FFHandler>();
                ffMessageHandlers.Add(ffMessageHandler);
            } else if (!ffMessageHandlers.Contains(ffMessageHandler)) {
                ffMessageHandlers.Add(ffMessageHandler);
            }
        }

        /// <summary>
        /// Unknown handlers and a list that was never created are logged, not thrown.
        /// </summary>
        internal void DeregisterFFHandler(FFHandler ffMessageHandler) {
            if (ffMessageHandlers == null) {
                log.Error("Unable to deregister fixed format handler; handlers never initialized");
            } else if (ffMessageHandlers.Contains(ffMessageHandler)) {
                ffMessageHandlers.Remove(ffMessageHandler);
            } else {
                log.Error("Unable to deregister fixed format handler, handler not recognized");
            }
        }

        /// <summary>
        /// Every registered handler gets the notice, each through its own delegate on the core
        /// queue.
        /// </summary>
        internal void HandleFFNotice(BaseServerNotice notice) {
            foreach (var handler in ffMessageHandlers) {
                coreMain.CoreDQ.Enqueue(handler.FFNoticeDelegate, this, notice);
            }
        }

        /// <summary>
        /// Delivered only to the first handler whose ID matches the request's HandlerID.
        /// </summary>
        internal void HandleFFResponse(BaseServerSynchResp resp) {
            BaseFFRqst rqst = (BaseFFRqst)resp.Rqst;
            foreach (var handler in ffMessageHandlers) {
                if (handler.ID == rqst.HandlerID) {
                    coreMain.CoreDQ.Enqueue(handler.FFResponseDelegate, this, resp);
                    break;
                }
            }
        }
        
        /// <summary>
        /// The notice is wrapped once, using the connected server's feed, and the same update
        /// object is queued for every handler.
        /// </summary>
        internal void HandleObjectNotice(ObjectNotice notice) {
            FFObjectUpdate ffou = new FFObjectUpdate(notice, coreMain.ConInfo.ConnectedServerInfo.Feed); 

            foreach (var handler in ffMessageHandlers) {
                coreMain.CoreDQ.Enqueue(handler.FFObjectDelegate, this, ffou);
            }
        }

        /// <summary>
        /// Client data responses are always forwarded to the client data handler. The return value
        /// says whether this was the last part: a synced write request's own isFinal overrides the
        /// response's.
        /// </summary>
        internal bool HandleCDResponse(BaseServerSynchResp resp) {

            // common processing for client data responses - just pass them to the client data manager
            BaseClientDataRqst rqst = (BaseClientDataRqst)resp.Rqst;

            coreMain.CoreDQ.Enqueue(coreMain.ClientDataHandler.CDResponseDelegate, this, resp);

            // determine if the response is from the last rqst and can clear it out
            bool done = ((ClientDataResp)resp).isFinal();
            if (rqst is ClientDataSyncedWriteRqst) {
                done = ((ClientDataSyncedWriteRqst)rqst).isFinal();
            }
            return done;
        }

        /// <summary>
        /// TQClientID encodes the service state: -1 closed, -2 open request sent, positive for the
        /// id the server assigned. An open is sent only from -1 while connected and ready, and -2
        /// blocks a second open.
        /// </summary>
        internal void DoTQOpenService(ThaiNewsHandler thaiNewsHandler) {
            // Status values need to be checked to account for closing and reconnecting
            if (thaiNewsHandler.TQClientID == -1 && coreMain.Connected && coreMain.ConInfo.Ready) {
                TQOpenServiceRqst rqst = new TQOpenServiceRqst(coreMain.ConInfo.Login);
                ThaiNewsRqst tqNewsRqst = new ThaiNewsRqst(rqst.Data, (int)TQNewsMessageBase.MessageIds.OPEN_SERVICE_RQST, thaiNewsHandler);

                coreMain.CMSendMsgToServer(tqNewsRqst);
                // marking the client id so we cannot send again
                thaiNewsHandler.TQClientID = -2;
            }
        }

        /// <summary>
        /// Only an open service (positive id) is closed. The id returns to -1 even when
        /// disconnected, so a later open is allowed.
        /// </summary>
        internal void DoTQCloseService(ThaiNewsHandler thaiNewsHandler) {
            if (thaiNewsHandler.TQClientID > 0) {
                if (coreMain.Connected && coreMain.ConInfo.Ready) {
                    TQCloseServiceRqst rqst = new TQCloseServiceRqst(thaiNewsHandler.TQClientID);
                    ThaiNewsRqst tqNewsRqst = new ThaiNewsRqst(rqst.Data, (int)TQNewsMessageBase.MessageIds.OPEN_SERVICE_RQST, thaiNewsHandler);

                    coreMain.CMSendMsgToServer(tqNewsRqst);
                }
                // mark this so we only close it once
                thaiNewsHandler.TQClientID = -1;
            }
        }

        /// <summary>
        /// After registration, the service is opened right away if possible. If not connected, the
        /// id stays -1 until DoTQOpenService is called again.
        /// </summary>
        internal void RegisterThaiNewsHandler(ThaiNewsHandler thaiNewsHandler) {
            if (thaiNewsHandlers == null) {
                thaiNewsHandlers = new List<ThaiNewsHandler>();
                thaiNewsHandlers.Add(thaiNewsHandler);
            } else if (!thaiNewsHandlers.Contains(thaiNewsHandler)) {
                thaiNewsHandlers.Add(thaiNewsHandler);
            }
            DoTQOpenService(thaiNewsHandler);
        }

        /// <summary>
        /// The service is closed only for a handler that was actually registered.
        /// </summary>
        internal void DeregisterThaiNewsHandler(ThaiNewsHandler thaiNewsHandler) {
            if (thaiNewsHandlers == null) {
                log.Error("Unable to deregister Thai news handler; handlers never initialized");
            } else if (thaiNewsHandlers.Contains(thaiNewsHandler)) {
                thaiNewsHandlers.Remove(thaiNewsHandler);
                DoTQCloseService(thaiNewsHandler);
            } else {
                log.Error("Unable to deregister Thai news handler, handler not recognized");
            }
        }

        /// <summary>
        /// Headline notices go only to the handler whose client id matches. Any other notice type
        /// goes to every Thai news handler.
        /// </summary>
        internal void HandleThaiNewsNotice(ThaiNewsNotice notice) {
            TQHeadlineNotice headlineNotice = TQNewsMessageBase.factory(notice.getNoticeData()) as TQHeadlineNotice;
            if (headlineNotice != null) {
                int clientID = headlineNotice.ClientID;
                foreach (var handler in thaiNewsHandlers) {
                    if (clientID == handler.TQClientID) {
                        coreMain.CoreDQ.Enqueue(handler.NewsNoticeDelegate, this, notice);
                        break;
                    }
                }
            } else {
                foreach (var handler in thaiNewsHandlers) {
                    coreMain.CoreDQ.Enqueue(handler.NewsNoticeDelegate, this, notice);
                }
            }
        }

        /// <summary>
        /// Finds the handler by the request's HandlerID. A failed open request resets that handler
        /// to -1 so it can open again. On success, an open response records the server's client id,
        /// a close response is not forwarded, and any other response is forwarded. The return value
        /// is false only for a story EOF response whose signal bit is clear.
        /// </summary>
        internal bool HandleThaiNewsResponse(BaseServerSynchResp resp) {
            ThaiNewsRqst rqst = resp.Rqst as ThaiNewsRqst;
            ThaiNewsHandler rqstHandler = null;
            foreach (var handler in thaiNewsHandlers) {
                if (rqst.HandlerID == handler.ID) {
                    rqstHandler = handler;
                    break;
                }
            }

            if (!resp.wasSuccessful()) {
                log.Warn("Bad Response to " + resp.Rqst);
                if (rqst != null && rqstHandler != null && rqst.TQMsg.getMessageType() == (int)TQNewsMessageBase.MessageIds.OPEN_SERVICE_RQST) {
                    rqstHandler.TQClientID = -1;
                }
                return true;
            }

            if (rqstHandler != null) {
                // Can always pass a response on to the handler, since they were waiting for results
                ThaiNewsResp tqNewsResp = (ThaiNewsResp)resp;
                TQNewsMessageBase responseObj = TQNewsMessageBase.factory(tqNewsResp.getResponseData());

                // do special processing on back of an open service response to set client ID, etc
                if (responseObj.getMessageType() == (int)TQNewsMessageBase.MessageIds.OPEN_SERVICE_RESP) {
                    TQOpenServiceResp tqOpenSvcResp = (TQOpenServiceResp)responseObj;
                    // The client id from the open response is what HandleThaiNewsNotice matches
                    // headline notices against.
                    rqstHandler.TQClientID = tqOpenSvcResp.ClientID;
                    coreMain.CoreDQ.Enqueue(rqstHandler.NewsResponseDelegate, this, resp);
                } else if (responseObj.getMessageType() != (int)TQNewsMessageBase.MessageIds.CLOSE_SERVICE_RESP) {
                    //dont send a close response to the handler, they should never get it
                    coreMain.CoreDQ.Enqueue(rqstHandler.NewsResponseDelegate, this, resp);
                }
                // returning false on an end of file means we wait for a signal bit in the response
                return responseObj.getMessageType() != (int)TQNewsMessageBase.MessageIds.HEADER_STORY_EOF_RESP || tqNewsResp.SignalBit;
            }

            // Couldn't match with handler, unless we stop sending across node disconnect message
            // that the client is disconnected, just consume message
            return true;
        }


        /// <summary>
        /// Duplicate registrations are ignored, as for the other handler kinds.
        /// </summary>
        internal void RegisterXTickerHandler(XTickerHandler xTickerHandler) {
            if (xTickerHandlers == null) {
                xTickerHandlers = new List<XTickerHandler>();
                xTickerHandlers.Add(xTickerHandler);
            } else if (!xTickerHandlers.Contains(xTickerHandler)) {
                xTickerHandlers.Add(xTickerHandler);
            }
        }

        internal void DeregisterXTickerHandler(XTickerHandler xTickerHandler) {
            if (xTickerHandlers == null) {
                log.Error("Unable to deregister xticker handler; handlers never initialized");
            } else if (xTickerHandlers.Contains(xTickerHandler)) {
                xTickerHandlers.Remove(xTickerHandler);
            } else {
                log.Error("Unable to deregister xticker handler, handler not recognized");
            }
        }

        /// <summary>
        /// Broadcasts the notice to every ticker handler through the core queue.
        /// </summary>
        internal void HandleXTickerNotice(BaseServerNotice notice) {
            foreach (var handler in xTickerHandlers) {
                coreMain.CoreDQ.Enqueue(handler.XTickerNoticeDelegate, this, notice);
            }
        }

        /// <summary>
        /// Routes the response to the handler whose ID matches the request.
        /// </summary>
        internal void HandleXTickerResponse(BaseServerSynchResp resp) {
            GetXTickerRqst rqst = (GetXTickerRqst)resp.Rqst;
            foreach (var handler in xTickerHandlers) {
                if (handler.ID == rqst.HandlerID) {
                    coreMain.CoreDQ.Enqueue(handler.XTickerResponseDelegate, this, resp);
                    break;
                }
            }
        }

        /// <summary>
        /// Same routing as HandleXTickerResponse, for predefined ticker requests and their own
        /// delegate.
        /// </summary>
        internal void HandlePredefXTickerResponse(BaseServerSynchResp resp) {
            GetPredefXTicker rqst = (GetPredefXTicker)resp.Rqst;
            foreach (var handler in xTickerHandlers) {
                if (handler.ID == rqst.HandlerID) {
                    coreMain.CoreDQ.Enqueue(handler.PredefXTickerResponseDelegate, this, resp);
                    break;
                }
            }
        }

        /// <summary>
        /// SetNewsWatchRqst(true) is sent when the handler list is first created. Later handlers
        /// are only added to the list.
        /// </summary>
        internal void RegisterNewsHandler(NewsMessageHandler newsMessageHandler) {
            if (newsMessageHandlers == null) {
                newsMessageHandlers = new List<NewsMessageHandler>();
                newsMessageHandlers.Add(newsMessageHandler);
                SetNewsWatchRqst nwRqst = new SetNewsWatchRqst(true);
                coreMain.CMSendMsgToServer(nwRqst);
            } else if (!newsMessageHandlers.Contains(newsMessageHandler)) {
                newsMessageHandlers.Add(newsMessageHandler);
            }
        }

        /// <summary>
        /// Removing the last news handler sends SetNewsWatchRqst(false).
        /// </summary>
        internal void DeregisterNewsHandler(NewsMessageHandler newsMessageHandler) {
            if (newsMessageHandlers == null) {
                log.Error("Unable to deregister news handler; handlers never initialized");
            } else if (newsMessageHandlers.Contains(newsMessageHandler)) {
                newsMessageHandlers.Remove(newsMessageHandler);
                // Must have at least 1 news handler watching, so send out message to stop watching
                // if no more news handlers are registered. Alternative is to check capabilities before
                // registering new news handler.
                if (newsMessageHandlers.Count == 0) {
                    SetNewsWatchRqst nwRqst = new SetNewsWatchRqst(false);
                    coreMain.CMSendMsgToServer(nwRqst);
                }
            } else {
                log.Error("Unable to deregister news handler, handler not recognized");
            }
        }

        internal void HandleNewsNotice(BaseServerNotice notice) {
            foreach (var handler in newsMessageHandlers) {
                coreMain.CoreDQ.Enqueue(handler.NewsNoticeDelegate, this, notice);
            }
        }

        /// <summary>
        /// Routes a news response to the handler whose ID matches the request.
        /// </summary>
        internal void HandleNewsResponse(BaseServerSynchResp resp) {
            if (resp is SetNewsWatchResp) { return; } // these get sent to all news handlers, so no need to send it here
            BaseNewsRqst rqst = (BaseNewsRqst)resp.Rqst;
            foreach (NewsMessageHandler handler in newsMessageHandlers) {
                if (handler.ID == rqst.HandlerID) {
                    coreMain.CoreDQ.Enqueue(handler.NewsResponseDelegate, this, resp);
                    break;
                }
            }
        }

        /// <summary>
        /// An unsuccessful response is logged and still passed to the accumulator. When AddMessage
        /// reports completion, every category is added to the factory, the load is finished, and
        /// the accumulator is dropped.
        /// </summary>
        internal void HandleDTNCategoriesResp (GetDTNNewsCategoriesResp resp ) {
            if (!resp.wasSuccessful()) log.Warn("Bad DTN News Category response");

            if (dtnAccumulator != null && dtnAccumulator.AddMessage(resp)) {
                foreach (var category in dtnAccumulator.Categories) {
                    NewsMessageHandler.NewsCategoryFactory.AddCategory(category);
                }
                NewsMessageHandler.NewsCategoryFactory.FinishLoad();
                // No longer need the dtnAccumulator
                dtnAccumulator = null;
            }
        }

        /// <summary>
        /// Applies fundamentals only to a found instrument whose server inum matches the data. The
        /// same data is then applied to each related instrument, and any exception is logged with
        /// the symbol.
        /// </summary>
        private void FundamentalUpdate(FundamentalData fund, Instrument inst, String updateOrResponse) {
            try {
                InstrumentData instFields = inst.InstData;
                if (inst.IsNotFound || inst.IsPending) {
                    log.Warn("Got fundamental " + updateOrResponse + " on non-real instrument: " + inst);
                    return;
                }
                if ((instFields == null) || (instFields.ServerInum == 0)) {
                    log.Warn("Got fundamental " + updateOrResponse + " with no instFields: " + inst);
                    return;
                }

                if (instFields.ServerInum != fund.Inum) {
                    log.Error("Got inum mismatch in notice: " + Convert.ToString(inst.LookupInum, 16) + ", " + Convert.ToString(instFields.ServerInum, 16) + ", "
                        + Convert.ToString(fund.Inum, 16));
                    return;
                }

                inst.ApplyFundamentalUpdate(fund);

                if (inst.RelatedInsts != null) {
                    foreach (BaseInst relInst in inst.RelatedInsts) {
                        ((Instrument)relInst).ApplyFundamentalUpdate(fund);
                    }
                }
            } catch (Exception e) { log.Error("Can't update " + inst.LookupSymbol + " from " + updateOrResponse + " :" + e); }
        }
        /// <summary>
        /// Failed responses are dropped. The data is decoded as legacy fundamentals and matched by
        /// its own inum.
        /// </summary>
        internal void HandleGetFundResponse(GetFundResp resp) {
            if (log.IsDebugEnabled) { log.Debug("Fund resp " + resp); }

            if (!resp.wasSuccessful()) {
                log.Info("unsuccessful fund response");
                return;
            }

            FundamentalData fund = new LegacyFundamentalData(resp.Data);
            Instrument baseInst = instCollection.FindServerInum(fund.Inum);
            if (baseInst == null) {
                log.Warn("Fund response to unknown contract " + fund + " resp " + resp);
                return;
            }
            FundamentalUpdate(fund, baseInst, "response");
        }

        /// <summary>
        /// Same path as HandleGetFundResponse, but for unsolicited update notices.
        /// </summary>
        internal void HandleFundNotice(FundNotice notice) {
            if (log.IsDebugEnabled) { log.Debug("Fund notice " + notice); }
            FundamentalData fund = new LegacyFundamentalData(notice.DataBytes);

            Instrument baseInst = instCollection.FindServerInum(fund.Inum);
            if (baseInst == null) {
                log.Warn("Fund notice to unknown contract " + fund + " notice " + notice);
                return;
            }
            FundamentalUpdate(fund, baseInst, "update notice");
        }

        /// <summary>
        /// Looks up the list under the instrument's current _nextSession, so this must run before
        /// that value changes or the entry is not found. An emptied list is removed, except under
        /// DateTime.MinValue.
        /// </summary>
        internal void RemoveSessionChangeInst(BaseInst inst) {
            List<BaseInst> instList;

            if (sessionChangeInterestedInsts.TryGetValue(inst._nextSession, out instList)) {
                instList.Remove(inst);

                // clean up if this is empty, but never remove the boundry condition of MinValue 
                if (instList.Count == 0 && inst._nextSession > DateTime.MinValue) {
                    sessionChangeInterestedInsts.Remove(inst._nextSession);
                }
            }
        }
        /// <summary>
        /// Creates the list for the instrument's _nextSession on demand and never stores one
        /// instrument twice under the same key.
        /// </summary>
        internal void AddSessionChangeInst(BaseInst inst) {
            List<BaseInst> instList;

            if (!sessionChangeInterestedInsts.TryGetValue(inst._nextSession, out instList)) {
                sessionChangeInterestedInsts.Add(inst._nextSession, instList = new List<BaseInst>());
            }
            if (!instList.Contains(inst)) {
                instList.Add(inst);
            }
        }
        /// <summary>
        /// For each new minute, calls SendTradeSession on every instrument whose session key is at
        /// or before that minute. SendTradeSession can change the dictionary, which makes the
        /// enumerator throw InvalidOperationException. The catch then starts a fresh pass from the
        /// smallest key. A pass ends at the first later key or at the end.
        /// </summary>
        private void NotifySessionChangedInsts(IAspenDisposable sender, Object parms) {
            NewMinuteArgs nma = parms as NewMinuteArgs;
            // An empty dictionary skips the loop.
            bool done = sessionChangeInterestedInsts.Count > 0;

            // this is a little odd, but simply iterating through the sessionChangeInterestedInsts
            // causes it to break because it gets updated in real time during the session change
            while (done) {
                SortedDictionary<DateTime, List<BaseInst>>.Enumerator barger = sessionChangeInterestedInsts.GetEnumerator();
                try {
                    while (done = barger.MoveNext()) {
                        KeyValuePair<DateTime, List<BaseInst>> kvp = barger.Current;
                        List<BaseInst> instList = kvp.Value;
                        // Keys are ascending, so the first key after NewMinute ends the pass. With
                        // keys 09:30 and 16:00 and a new minute of 09:30, only the 09:30 list is
                        // processed.
                        if (kvp.Key <= nma.NewMinute) {
                            int iter = 0;
                            while (iter < instList.Count) {
                                BaseInst inst = instList[iter];
                                inst.SendTradeSession();
                                // If SendTradeSession removed the instrument, the next one has
                                // moved into this slot, so the index advances only when the same
                                // instrument is still there.
                                if (iter < instList.Count && inst == instList[iter]) {
                                    ++iter;
                                }
                            }
                        } else {
                            done = false;
                            break;
                        }
                    }
                } catch (InvalidOperationException) {
                    barger.Dispose();
                }
            }
        }

        private bool isDisposed = false;
        public bool IsDisposed {
            get { return isDisposed; }
        }

        /// <summary>
        /// Dispose only sets the flag that IsDisposed reports.
        /// </summary>
        public void Dispose() {
            isDisposed = true;
        }
    } //End of CacheMsgHandler
} //End of namespace
