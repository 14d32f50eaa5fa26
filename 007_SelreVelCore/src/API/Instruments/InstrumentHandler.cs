/*
 * Lets a client look up instruments and QMacros by symbol, choose which quote fields to watch on
 * instruments, and receive change events through the InstEventHandler and QMacroEventHandler given
 * at construction. Lookups run synchronously against the cache handler or a new Continuation.
 * Registration and teardown run in Do* methods, which are either executed inline when the caller
 * is already on the core thread or queued on CoreMain.CoreDQ; instrument lookups use ownQueue
 * instead when one was supplied. Watch state lives in four dictionaries, and instruments learn of
 * this handler through AddInstHandler and AddInstFieldWatcher. Events are marshalled with
 * BeginInvoke to a Dispatcher taken from the caller argument, or invoked directly when there is
 * none.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;

using SelreVel.Logging;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.Main;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.BaseCache.Continuations;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Price;
using System.Windows.Threading;

namespace SelreVel.Core.API.Instruments
{
    public class InstrumentHandler : InstrumentHandlerI, IInstrumentWatcher, IAspenDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CoreMain      coreMain;
        private CacheMsgHandler cacheMsgHandler;

        /// <summary>
        /// Maps an instrument id to the bit set InstField.buildBitArray made from its watched
        /// fields. It is read through IInstrumentWatcher.GetInstFieldsBitArray, which returns null
        /// for ids not being watched.
        /// </summary>
        private IDictionary<int, BitArray>   idToBitFields;
        /// <summary>
        /// Holds the same field lists as idToBitFields but keyed by instrument object, so
        /// DoEndWatchingAll can reach every instrument that has this handler as a field watcher.
        /// </summary>
        private IDictionary<BaseInst, IQuoteField[]>    instToInstFields;
        /// <summary>
        /// Holds the instruments registered by DoFindInstrument, keyed by id. It is locked wherever
        /// used, and its writer DoFindInstrument may run on ownQueue instead of the core queue.
        /// </summary>
        private IDictionary<int, BaseInst>   watchedInstruments;
        private IDictionary<int, QMacro>     watchedQMacros;

        /// <summary>
        /// Taken from the caller argument. When it is null, events are raised on whichever thread
        /// runs the queued delegate.
        /// </summary>
        private Dispatcher dispatcher;

        private InstEventHandler   instEventHandler;
        private QMacroEventHandler qMacroEventHandler;

        /// <summary>
        /// Passed to the cache lookup in FindInstrumentNoUpdate; it starts true and only
        /// SetPresumeRealTime changes it.
        /// </summary>
        private bool presumeRealTime;

        
        /// <summary>
        /// Exposed through IInstrumentWatcher.InstrumentChangedDelegate and
        /// InstrumentHandlerI.QMacroChangedDelegate. Like the Do* delegates below, each is created
        /// once in the constructor and reused for every Enqueue.
        /// </summary>
        private DQDelegate            instrumentDelegate;
        private DQDelegate            qmacroDelegate;

        /// <summary>
        /// Set only by the five-argument constructor. When set, FindInstrument queues
        /// DoFindInstrument here instead of on CoreDQ.
        /// </summary>
        private DelegateQueue         ownQueue;

        private DQDelegate StartWatchingDelegate;
        private DQDelegate FindInstrumentDelegate;
        private DQDelegate FindQMacroDelegate;
        private DQDelegate EndWatchingDelegate;
        private DQDelegate EndWatchingQMacroDelegate;
        private DQDelegate EndWatchingAllDelegate;

        private bool isDisposed;

        /// <summary>
        /// Uses the CoreMain from UberMgr and no QMacro handler, so OnQMacroEvent drops every
        /// QMacro event for this handler.
        /// </summary>
        public InstrumentHandler(InstEventHandler instEventHandler, object caller)
            : this(UberMgr.Instance.CoreMain, instEventHandler, null, caller)
        {
        }
        public InstrumentHandler(InstEventHandler instEventHandler, QMacroEventHandler qMacroEventHandler, object caller)
            : this(UberMgr.Instance.CoreMain, instEventHandler, qMacroEventHandler, caller)            
        {
        }
        public InstrumentHandler(CoreMain coreMain, InstEventHandler instEventHandler, QMacroEventHandler qMacroEventHandler, DelegateQueue barQueue, object caller)
            : this(coreMain, instEventHandler, qMacroEventHandler, caller)            
        {
            this.ownQueue = barQueue;
        }

        public InstrumentHandler(CoreMain coreMain, InstEventHandler instEventHandler, QMacroEventHandler qMacroEventHandler, object caller)            
        {
            this.coreMain            = coreMain;
            this.instEventHandler    = instEventHandler;
            this.qMacroEventHandler  = qMacroEventHandler;
            // caller may be a Dispatcher itself or any WPF DispatcherObject, whose Dispatcher is
            // then used. Any other object, or null, leaves events unmarshalled.
            this.dispatcher          = caller as Dispatcher;

            this.presumeRealTime     = true;

            if (dispatcher == null && caller is DispatcherObject)
                dispatcher = ((DispatcherObject)caller).Dispatcher;

            watchedInstruments = new Dictionary<int, BaseInst>(); 
            idToBitFields    = new Dictionary<int, BitArray>();
            instToInstFields = new Dictionary<BaseInst, IQuoteField[]>();

            watchedQMacros   = new Dictionary<int, QMacro>();

            // The cache handler is captured once here; FindInstrumentNoUpdate, FindQMacro and
            // FindChainSymbol all query it.
            cacheMsgHandler = coreMain.MyCacheMsgHandler;

            instrumentDelegate = new DQDelegate(OnInstrumentEvent);
            qmacroDelegate     = new DQDelegate(OnQMacroEvent);

            StartWatchingDelegate       = new DQDelegate(DoStartWatching);
            FindInstrumentDelegate      = new DQDelegate(DoFindInstrument);
            FindQMacroDelegate          = new DQDelegate(DoFindQMacro);
            EndWatchingDelegate         = new DQDelegate(DoEndWatching);
            EndWatchingQMacroDelegate   = new DQDelegate(DoEndWatchingQMacro );
            EndWatchingAllDelegate      = new DQDelegate(DoEndWatchingAll);
        }

        DelegateQueue IInstrumentWatcher.OwnQueue
        {
            get { return ownQueue; }
        }

        /// <summary>
        /// True when Continuation.MatchSymbol recognises the symbol under conInfo; the parsed match
        /// is discarded.
        /// </summary>
        internal static bool IsContinuationSymbol(ConnectionInfo conInfo, string symbol)
        {
            Continuation.SymbologyType symbology = Continuation.SymbologyType.Unknown;
            Match match;

            return Continuation.MatchSymbol(conInfo, symbol, ref symbology, out match);
        }

        public bool PresumeRealTime()
        {
            return presumeRealTime;
        }

        public void SetPresumeRealTime(bool value)
        {
            presumeRealTime = value;
        }
        
        /// <summary>
        /// Null is ignored; any other argument must be a BaseInst or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void SetFlexRealTime(IInstrument instrument, bool flexRealTime)
        {
            if(instrument == null)
                return;

            ((BaseInst)instrument).FlexRealTime = flexRealTime;
        }

        /// <summary>
        /// Returns the lookup result at once. The instrument is linked to this handler and its
        /// first event raised only later, when FindInstrumentDelegate runs on ownQueue or, without
        /// one, on CoreDQ. Nothing is queued when the lookup returns null.
        /// </summary>
        public IInstrument FindInstrument(string symbol)
        {
            BaseInst baseInst = FindInstrumentNoUpdate(symbol);
            if(baseInst != null)
            {
                if(ownQueue == null)
                {
                    coreMain.CoreDQ.Enqueue(FindInstrumentDelegate, this, baseInst);
                }
                else
                {
                    ownQueue.Enqueue(FindInstrumentDelegate, this, baseInst);
                }
            }

            return baseInst;
        }

        private BaseInst FindInstrumentNoUpdate(string symbol)
        {
            // After disposal, and for a null, empty or blank symbol, null is returned.
            if(isDisposed)
                return null;

            if (symbol == null)
            {
                log.Warn("FindInstrument called with null symbol");
                return null;
            }

            // Surrounding whitespace is removed before matching, so " AB " and "AB" are looked up
            // the same way, and an all-blank symbol returns null.
            symbol = symbol.Trim();
            if (symbol.Length == 0)
                return null;

            Continuation.SymbologyType symbology = Continuation.SymbologyType.Unknown;
            Match match;

            BaseInst baseInst;

            // Continuation symbols bypass the cache: each call builds a new Continuation from the
            // match, so two lookups of the same continuation return different objects.
            if (Continuation.MatchSymbol(coreMain.ConInfo, symbol, ref symbology, out match))
            {
                Continuation continuation = new Continuation(coreMain, symbology);
                continuation.ParseMatch(match);
                baseInst = continuation;
            }
            else
            {
                baseInst = cacheMsgHandler.FindInstrument(symbol, presumeRealTime);
            }
            
            return baseInst;
        }

        /// <summary>
        /// Runs on the queue chosen in FindInstrument. It links this handler to the instrument and
        /// records it in watchedInstruments, replacing any entry with the same id. It then starts
        /// continuations watching and reports the current state as an event with an empty message.
        /// </summary>
        void DoFindInstrument(IAspenDisposable sender, object parms)
        {
            try
            {
                BaseInst baseInst = (BaseInst)parms;

                baseInst.AddInstHandler(this);
                lock (watchedInstruments)
                    watchedInstruments[baseInst.Id] = baseInst;

                InstEventArgs instArgs = new InstEventArgs(baseInst, baseInst.State, "");

                Continuation baseInstAsCont = baseInst as Continuation;
                if (baseInstAsCont != null)
                    baseInstAsCont.StartWatching();

                // The event is raised inline when there is no ownQueue or this thread carries the
                // ownQueue thread name; otherwise it is posted to ownQueue.
                if (ownQueue == null || ownQueue.ThreadName == Thread.CurrentThread.Name)
                    OnInstrumentEvent(this, instArgs);
                else
                    ownQueue.Enqueue(instrumentDelegate, this, instArgs);
            }
            catch (Exception ex)
            {
                // Any exception, such as parms not being a BaseInst, is logged and swallowed.
                log.Error(ex, ex);
            }
        }

        static public bool IsQMacroSymbol(string symbol)
        {
            return IsQMacroSymbol(UberMgr.Instance.CoreMain.ConInfo, symbol);
        }

        static public bool IsQMacroSymbol(ConnectionInfo conInfo, string symbol)
        {
            try
            {
                symbol = symbol.ToUpper();

                bool isQMacroBackStyleSymbol = false;

                int i = 0;
                for (; i < symbol.Length; i++)
                {
                    if (symbol[i] != '.')
                        break;
                }

                // Also false when only one character follows the leading dots: ".A" has i = 1 and
                // length 2, so i >= 1.
                if (i >= symbol.Length - 1)
                {
                    isQMacroBackStyleSymbol = false; //symbol must be all dots ...          
                } 
                else
                {
                    isQMacroBackStyleSymbol = i > 0 && symbol.IndexOf('.', i) > 0;  //there must be another dot
                }

                if (isQMacroBackStyleSymbol)
                    return isQMacroBackStyleSymbol;

                int k = 0;
                for (; k < symbol.Length; k++)
                {
                    if (symbol[k] != '@')
                        break;
                }

                // k == 0 means there is no leading @. The second test rejects all-@ symbols and
                // those with a single character after the leading @, such as "@X".
                if (k == 0 || k >= symbol.Length - 1)
                    return false;

                return symbol.IndexOf('@', k) > 0;  //there must be another @
            }
            catch (Exception ex)
            {
                log.Error(ex, ex);
                return false;
            }
        }

        public QMacro FindQMacro(string symbol)
        {
            return FindQMacro(symbol, false);
        }

        /// <summary>
        /// Unlike FindInstrument, the symbol is not trimmed, and the registration is always queued
        /// on CoreDQ even when an ownQueue exists. forceSearechToServer is passed straight to the
        /// cache lookup.
        /// </summary>
        public QMacro FindQMacro(string symbol, bool forceSearechToServer)
        {
            if (isDisposed)
                return null;

            if (String.IsNullOrWhiteSpace(symbol))
            {
                log.Warn("FindQMacro called with null symbol");
                return null;
            }
            
            QMacro qMacro = cacheMsgHandler.FindQMacro(symbol, forceSearechToServer);

            if (qMacro != null)
                coreMain.CoreDQ.Enqueue(FindQMacroDelegate, this, qMacro);

            return qMacro;
        }

        /// <summary>
        /// Follows the same flow as FindQMacro but uses the cache's chain-symbol lookup. A found
        /// QMacro is registered through DoFindQMacro and tracked in watchedQMacros like any other.
        /// </summary>
        public QMacro FindChainSymbol(string symbol)
        {
            if (isDisposed)
                return null;

            if (String.IsNullOrWhiteSpace(symbol))
            {
                log.Warn("FindChainSymbol called with null symbol");
                return null;
            }

            QMacro qMacro = cacheMsgHandler.FindChainSymbol(symbol);

            if (qMacro != null)
                coreMain.CoreDQ.Enqueue(FindQMacroDelegate, this, qMacro);

            return qMacro;
        }
        
        /*
         * This is called on core thread
         * 
         */
        void DoFindQMacro(IAspenDisposable sender, object parms)
        {
            // Links this handler to the QMacro and records it by id, replacing an earlier entry.
            // It then raises a STATE_CHANGED event at once, carrying the current state and
            // instrument list.
            try
            {
                QMacro qMacro = (QMacro)parms;

                qMacro.AddInstrumentHandler(this);
                watchedQMacros[qMacro.Id] = qMacro;

                QMacroEventArgs qMacroArgs = new QMacroEventArgs(QMacroEventArgs.ChangedVals.STATE_CHANGED, qMacro.State, qMacro, null, qMacro.Instruments, null, null);

                OnQMacroEvent(this, qMacroArgs);
            }
            catch (Exception ex)
            {
                log.Error(ex, ex);
            }
        }

        /// <summary>
        /// InStartWatching is set on the caller's thread before anything is queued, and
        /// DoStartWatching clears it after calling the instrument's StartWatching. On the core
        /// thread the work runs inline; otherwise it is queued on CoreDQ.
        /// </summary>
        public virtual void StartWatching(IInstrument inst, IQuoteField[] instFields)
        {
            if(inst == null)
                return;

            //to get status updates
            ((BaseInst)inst).InStartWatching = true;

            if (coreMain.OnCoreThread())
            {
                DoStartWatching(this, new StartWatchingParms(inst, instFields));
                return;
            }

            coreMain.CoreDQ.Enqueue(StartWatchingDelegate, this, new StartWatchingParms(inst, instFields));
        }

        /// <summary>
        /// With stopUpdate set, SendStopUpdatesAll runs synchronously on the caller's thread before
        /// the new watches are queued. Every key must be a BaseInst, or the cast in the loop throws
        /// before anything is queued.
        /// </summary>
        public virtual void StartWatching(IDictionary<IInstrument, IQuoteField[]> multiInstFields, bool stopUpdate)
        {
            if (multiInstFields == null)
                return;

            if (stopUpdate)
                coreMain.MyCacheMsgHandler.SendStopUpdatesAll();

            //to get status updates
            foreach (KeyValuePair<IInstrument, IQuoteField[]> keyValue in multiInstFields)
            {
                ((BaseInst)keyValue.Key).InStartWatching = true;
            }

            if (coreMain.OnCoreThread())
            {
                DoStartWatching(this, new StartWatchingParms(multiInstFields, stopUpdate));
                return;
            }

            coreMain.CoreDQ.Enqueue(StartWatchingDelegate, this, new StartWatchingParms(multiInstFields, stopUpdate));
        }

        /// <summary>
        /// Builds a snapshot of current values for the requested fields. It returns null for a
        /// non-Instrument, a null or empty field list, LookupInum 0, or state NOT_SET. Every
        /// element must be an InstField, or the loop cast throws. Fundamental fields are skipped
        /// when FundData is null, as are fields of none of the three kinds. Skipped fields leave
        /// null slots at the end: for three fields with one skipped, entries 0 and 1 are filled and
        /// entry 2 is null.
        /// </summary>
        public InstFieldUpdate[] GetRequiredFieldUpdate(IInstrument baseInst, IQuoteField[] instFields)
        {
            if(baseInst == null || !(baseInst is Instrument) || instFields == null)
                return null;

            Instrument inst = baseInst as Instrument;

            if(inst.LookupInum == 0 || inst.State == InstState.NOT_SET || instFields.Length == 0)
                return null;

            InstFieldUpdate[] instFieldUpdates = new InstFieldUpdate[instFields.Length];
            int index = 0;
            foreach (InstField instField in instFields)
            {
                if(instField.IsInstDataField)
                {
                    BaseFieldUpdate fieldUpdate = inst.GetUpdateField(instField);
                    instFieldUpdates[index++] = new InstFieldUpdate(instField, fieldUpdate);
                }
                else if(instField.IsFundamentalField)
                {
                    if(inst.FundData != null)
                    {
                        BaseFieldUpdate fieldUpdate = inst.GetUpdateField(instField);
                        instFieldUpdates[index++] = new InstFieldUpdate(instField, fieldUpdate);
                    }
                }
                else
                {
                    if(instField.IsBaseInstField)
                    {
                        BaseFieldUpdate fieldUpdate = inst.GetUpdateField(instField);
                        instFieldUpdates[index++] = new InstFieldUpdate(instField, fieldUpdate);
                    }
                }
            }

            return instFieldUpdates;
        }

        /// <summary>
        /// Runs on the core thread, inline or from CoreDQ. For each instrument it stores the field
        /// bit set and field list, registers this handler as a field watcher, starts the instrument
        /// watching and clears InStartWatching. Stored values overwrite earlier ones, so
        /// re-watching replaces the field set rather than adding to it. Single and multi requests
        /// are told apart by which member is non-null.
        /// </summary>
        void DoStartWatching(IAspenDisposable sender, object parms)
        {
            try
            {
                if(parms == null)
                    return;

                StartWatchingParms startWatchingParms = (StartWatchingParms)parms;

                if(startWatchingParms.Inst != null)
                {
                    BaseInst baseInst                 = (BaseInst)startWatchingParms.Inst;
                    idToBitFields[baseInst.Id]        = InstField.buildBitArray(startWatchingParms.InstFields);
                    instToInstFields[baseInst]        = startWatchingParms.InstFields;
                    baseInst.AddInstFieldWatcher(this);
                    baseInst.StartWatching();

                    baseInst.InStartWatching = false;
                }

                if(startWatchingParms.MultiInstFields != null)
                {
                    foreach(KeyValuePair<IInstrument, IQuoteField[]> keyValue in startWatchingParms.MultiInstFields)
                    {
                        BaseInst baseInst                 = (BaseInst)keyValue.Key;
                        idToBitFields[baseInst.Id]        = InstField.buildBitArray(keyValue.Value);
                        instToInstFields[baseInst]        = keyValue.Value;
                        baseInst.AddInstFieldWatcher(this);
                        baseInst.StartWatching();

                        baseInst.InStartWatching = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so instruments after the failing one in a multi
                // request are not started and keep InStartWatching set.
                log.Error(ex, ex);
            }
        }

        /// <summary>
        /// Needs a non-empty symbol and at least one field. When called on the core thread, field
        /// watching starts inline, before the DoFindInstrument that FindInstrument queued has run.
        /// </summary>
        public virtual IInstrument StartWatching(string symbol, IQuoteField[] instFields)
        {
            if (isDisposed)
                return null;

            if (String.IsNullOrEmpty(symbol))
            {
                log.Warn("StartWatching called with no symbol");
                return null;
            }

            if (instFields == null || instFields.Length == 0)
            {
                log.Warn("StartWatching called with no field");
                return null;
            }

            IInstrument inst = FindInstrument(symbol);

            if (inst != null)
            {
                StartWatching(inst, instFields);
            }

            return inst;
        }

        /// <summary>
        /// A single instrument is wrapped in a one-element list so both overloads share
        /// DoEndWatching.
        /// </summary>
        public virtual void EndWatching(IInstrument inst)
        {
            if (inst == null)
                return;

            if (coreMain.OnCoreThread())
            {
                DoEndWatching(this, new List<IInstrument>() { inst });
                return;
            }

            List<IInstrument> insts = new List<IInstrument>();
            insts.Add(inst);

            coreMain.CoreDQ.Enqueue(EndWatchingDelegate, this, insts);
        }

        public virtual void EndWatching(List<IInstrument> insts)
        {
            if (insts == null)
                return;

            if (coreMain.OnCoreThread())
            {
                DoEndWatching(this, insts);
                return;
            }

            coreMain.CoreDQ.Enqueue(EndWatchingDelegate, this, insts);
        }

        /// <summary>
        /// Undoes both registrations for each instrument: the handler link from DoFindInstrument
        /// and the field watch from DoStartWatching. The dictionary removals raise no error for
        /// instruments that were never added. Each entry must be a BaseInst, and an exception stops
        /// the loop, leaving later instruments registered.
        /// </summary>
        void DoEndWatching(IAspenDisposable sender, object parms)
        {
            try
            {
                if (parms == null)
                    return;

                List<IInstrument> insts = (List<IInstrument>)parms;

                foreach (BaseInst baseInst in insts)
                {
                    baseInst.RemoveInstHandler(this);
                    idToBitFields.Remove(baseInst.Id);
                    instToInstFields.Remove(baseInst);
                    lock (watchedInstruments)
                        watchedInstruments.Remove(baseInst.Id);

                    baseInst.RemoveInstFieldWatcher(this);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, ex);
            }
        }

        /// <summary>
        /// Always queued on CoreDQ, even when already on the core thread, unlike EndWatching.
        /// </summary>
        public void EndWatchingQMacro(QMacro qMacro)
        {
            if(qMacro == null)
                return;

            coreMain.CoreDQ.Enqueue(EndWatchingQMacroDelegate, this, qMacro);
        }

        /// <summary>
        /// The id entry is dropped before detaching from the QMacro; a QMacro that was never
        /// recorded raises no error in the removal.
        /// </summary>
        void DoEndWatchingQMacro(IAspenDisposable sender, object parms)
        {
            try
            {
                QMacro qMacro = (QMacro)parms;
                watchedQMacros.Remove(qMacro.Id);
                
                qMacro.RemoveInstrumentHandler(this);
            }
            catch (Exception ex)
            {
                log.Error(ex, ex);
            }
        }

        /// <summary>
        /// Runs inline on the core thread, otherwise queued on CoreDQ.
        /// </summary>
        public virtual void EndWatchingAll()
        {
            if (coreMain.OnCoreThread())
            {
                DoEndWatchingAll(this, null);
                return;
            }

            coreMain.CoreDQ.Enqueue(EndWatchingAllDelegate, this, null);
        }

        /// <summary>
        /// Also run from Dispose through EnqueueEvenIfDisposed. It detaches this handler from every
        /// found instrument, every field-watched instrument and every QMacro, then empties all four
        /// dictionaries. Separate passes are needed because an instrument can be found but not
        /// field-watched, or the reverse.
        /// </summary>
        void DoEndWatchingAll(IAspenDisposable sender, object parms)
        {
            try
            {
                lock (watchedInstruments)
                {
                    foreach (KeyValuePair<int, BaseInst> keyValue in watchedInstruments)
                    {
                        BaseInst baseInst = keyValue.Value;
                        baseInst.RemoveInstHandler(this);

                        if (log.IsDebugEnabled)
                            log.Debug("Removed InstHandler:" + baseInst);
                    }

                    watchedInstruments.Clear();
                }

                foreach (KeyValuePair<BaseInst, IQuoteField[]> keyValue in instToInstFields)
                {
                    BaseInst baseInst = keyValue.Key;
                    if (baseInst != null)
                    {
                        baseInst.RemoveInstFieldWatcher(this);

                        if (log.IsDebugEnabled)
                            log.Debug("Removed InstFieldWatcher:" + baseInst);
                    }
                }

                instToInstFields.Clear();
                idToBitFields.Clear();

                foreach (KeyValuePair<int, QMacro> keyValue in watchedQMacros)
                {
                    keyValue.Value.RemoveInstrumentHandler(this);
                }

                watchedQMacros.Clear();
            }
            catch (Exception ex)
            {
                // Failures here are logged as warnings, and an exception skips the remaining
                // steps, for example leaving QMacros linked.
                log.Warn("Error in DoEndWatchingAll:" + ex);
            }
        }

        DQDelegate IInstrumentWatcher.InstrumentChangedDelegate
        {
            get { return instrumentDelegate; }
        }

        /// <summary>
        /// Target of instrumentDelegate and called directly by DoFindInstrument. Events are dropped
        /// after disposal. With a dispatcher the handler is invoked asynchronously on its thread at
        /// Normal priority; otherwise it runs synchronously on the current thread.
        /// </summary>
        private void OnInstrumentEvent(IAspenDisposable sender, object parms)
        {
            if(isDisposed)
                return;

            InstEventArgs instArgs = (InstEventArgs)parms;

            if(log.IsDebugEnabled)
                log.Debug(instArgs);

            if (dispatcher != null)
                dispatcher.BeginInvoke(DispatcherPriority.Normal, instEventHandler, this, instArgs);
            else
                instEventHandler(this, instArgs);
        }

        DQDelegate InstrumentHandlerI.QMacroChangedDelegate
        {
            get { return qmacroDelegate; }
        }

        private void OnQMacroEvent(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
                return;

            // A handler built without a QMacroEventHandler drops QMacro events here.
            if (qMacroEventHandler == null)
                return;

            QMacroEventArgs qMacroArgs = (QMacroEventArgs)parms;

            if (log.IsDebugEnabled)
                log.Debug(qMacroArgs);

            if (dispatcher != null)
                dispatcher.BeginInvoke(DispatcherPriority.Normal, qMacroEventHandler, this, qMacroArgs);
            else
                qMacroEventHandler(this, qMacroArgs);
        }

        /// <summary>
        /// An unknown id yields null, meaning no field selection is recorded for that instrument;
        /// exceptions are logged and also yield null.
        /// </summary>
        BitArray IInstrumentWatcher.GetInstFieldsBitArray(int instId)
        {
            try
            {
                BitArray bitArray;
                return idToBitFields.TryGetValue(instId, out bitArray) ? bitArray : null;
            }
            catch (Exception ex)
            {
                log.Warn("Can't GetInstFieldsBitArray for instId:" + instId + " error:" + ex);
                return null;
            }
        }

        /// <summary>
        /// Carries either one instrument with its fields or a map of instruments to fields through
        /// the delegate queue, and DoStartWatching reads whichever is set. The map constructor
        /// leaves Inst and InstFields null.
        /// </summary>
        class StartWatchingParms
        {
            private IInstrument                   inst;
            private IQuoteField[]                 instFields;

            private IDictionary<IInstrument, IQuoteField[]> multiInstFields;
            private bool                          stopUpdate;

            internal StartWatchingParms(IInstrument inst, IQuoteField[] instFields)
            {
                this.inst             = inst;
                this.instFields       = instFields;

                this.multiInstFields  = null;
                this.stopUpdate       = false;
            }

            internal StartWatchingParms(IDictionary<IInstrument, IQuoteField[]> multiInstFields, bool stopUpdate)
            {
                this.multiInstFields = multiInstFields;
                this.stopUpdate = stopUpdate;
            }

            internal IInstrument Inst
            {
                get { return inst;}
            }

            internal IQuoteField[] InstFields
            {
                get { return instFields; }
            }

            internal IDictionary<IInstrument, IQuoteField[]> MultiInstFields
            {
                get { return multiInstFields;}
            }

            internal bool StopUpdate
            {
                get { return stopUpdate;}
            }
        }

        public virtual bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Marks the handler disposed first, so later lookups, StartWatching by symbol and event
        /// delivery return early. It then queues the teardown with EnqueueEvenIfDisposed so it
        /// still runs; the teardown is queued even when called on the core thread.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;

            coreMain.CoreDQ.EnqueueEvenIfDisposed(EndWatchingAllDelegate, this, null);
        }
    }
}
