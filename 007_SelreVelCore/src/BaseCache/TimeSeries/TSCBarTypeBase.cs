/*
 * Abstract base for one bar type's part of a time series cache. It records which series
 * descriptors each instrument carries, registers itself as a bar-cache watcher on each instrument,
 * and keeps the parent's bar date calculator in step with the set of watched instruments. Time
 * zone, holiday and connection events arrive on a core thread and are re-posted to the parent's
 * delegate queue, or handled directly when there is no queue. Minute ticks from the TimeKeeper are
 * registered on that same queue and drive new-bar checks. Adding, removing or initializing
 * instruments updates the maps first, then may recompute the calculator, then calls one of the
 * subclass's rebuild hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.BarDateCalc;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;


namespace SelreVel.Core.BaseCache.TimeSeries
{
    /// <summary>
    /// Acts as the IBarCacheWatcher for every instrument it registers, so instruments call back
    /// through the explicit interface members near the end of the class.
    /// </summary>
    internal abstract class TSCBarTypeBase : IBarCacheWatcher, IDisposable
    {
        protected static readonly Logging.ILog log = Logging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returned by GetInstEntries for unknown instruments, so callers never get null and no
        /// array is allocated on each miss.
        /// </summary>
        private static readonly InstEntry[] EmptyInstEntries = new InstEntry[0];

        internal bool enableTSE;

        protected TimeSeriesCache tscParent;
        protected bool isDisposed = false;
        /// <summary>
        /// Starts true and is set true again by InstrumentRemoved once the last instrument is gone.
        /// </summary>
        protected bool isCleared = true;

        /// <summary>
        /// The key set is the set of instruments this object has registered; InitBarDateCalculator
        /// reads it and DeregisterInstrument removes from it. Each list is kept free of duplicates
        /// by checking Contains before adding.
        /// </summary>
        internal IDictionary<BaseInst, List<TSCSeries>> instToSeries;
        /// <summary>
        /// Written only through UpdateInstEntries and cleared per instrument on deregistration.
        /// </summary>
        private IDictionary<BaseInst, InstEntry[]> instToInstEntries;
        /// <summary>
        /// Entries are created lazily by getBarTypeCounters and dropped on deregistration.
        /// </summary>
        protected IDictionary<BaseInst, BarTypeCounters> instToBarTypeCounters;

        /// <summary>
        /// Handed to instruments as IBarCacheWatcher.BarCacheChangedDelegate and wraps the subclass
        /// handler directly, unlike the three global-event delegates, which go through the
        /// FromCoreThread forwarders.
        /// </summary>
        private DQDelegate BarCacheDelegate;
        private DQDelegate TimeZoneInfoDelegate;
        private DQDelegate HolidayInfoDelegate;
        private DQDelegate ConnectionInfoChangedDelegate;
        private DQDelegate MinuteChangedDelegate;

        /// <summary>
        /// Copied from the parent at construction and possibly null; when it is null, global events
        /// run on whatever thread raised them.
        /// </summary>
        private DelegateQueue ownQueue;

        internal abstract void BarWindowChanged();
        internal abstract void DataRulesChanged();
        /// <summary>
        /// RebuildAll follows changes to the instrument set or calculator; RebuildData follows
        /// series added to known instruments; SendDataReplaceUpdate follows removals that left
        /// every instrument with a series.
        /// </summary>
        protected abstract void RebuildAll();
        protected abstract void RebuildData();
        protected abstract void ClearTimeManager();
        protected abstract void SendDataReplaceUpdate();

        /// <summary>
        /// Returns null when no new bar has started; otherwise CheckForNewBar forwards the args to
        /// the parent.
        /// </summary>
        protected abstract DataEventArgs CheckNewBar();

        /// <summary>
        /// Lets RequiresBarWidth also claim zero-minute bars in addition to PrimitiveBW.
        /// </summary>
        protected abstract bool RequiresZeroMinute { get; }
        protected abstract bool WaitRequestOutstanding { get; }
        protected abstract BaseInst.PrimitiveBarWidth PrimitiveBW { get; }

        protected abstract void OnBarCacheChanged(IAspenDisposable sender, object parms);
        protected abstract void OnHolidayInfoChanged(IAspenDisposable sender, object parms);
        protected abstract void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms);
        protected abstract void OnConnectionInfoChanged(IAspenDisposable sender, object parms);


        /// <summary>
        /// Registration with global events and the TimeKeeper happens here, so an instance receives
        /// events as soon as it exists; Dispose undoes both registrations.
        /// </summary>
        protected TSCBarTypeBase(TimeSeriesCache tscParent)
        {
            this.tscParent = tscParent;
            // Must be read before TimeKeeper.Register below, which receives it as the queue for
            // minute ticks.
            ownQueue = tscParent.OwnQueue;
            enableTSE = false;

            instToSeries = new Dictionary<BaseInst, List<TSCSeries>>();
            instToInstEntries = new Dictionary<BaseInst, InstEntry[]>();
            instToBarTypeCounters = new Dictionary<BaseInst, BarTypeCounters>();

            BarCacheDelegate = new DQDelegate(OnBarCacheChanged);

            TimeZoneInfoDelegate = new DQDelegate(OnTimeZoneInfoChangedFromCoreThread);
            CoreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.TIMEZONE, TimeZoneInfoDelegate);

            HolidayInfoDelegate = new DQDelegate(OnHolidayInfoChangedFromCoreThread);
            CoreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.HOLIDAYS, HolidayInfoDelegate);

            ConnectionInfoChangedDelegate = new DQDelegate(OnConnectionInfoChangedFromCoreThread);
            CoreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.CONNECTION, ConnectionInfoChangedDelegate);

            MinuteChangedDelegate = new DQDelegate(OnMinuteChange);
            TimeKeeper.Register(MinuteChangedDelegate, ownQueue);

            // The maps are still empty here, so the call takes its early exit: the parent's
            // calculator becomes null and BarDateCalcChanged is true only if a calculator existed
            // before.
            InitBarDateCalculator();
        }


        /// <summary>
        /// These properties read through to the parent on every access, so they always reflect its
        /// current settings.
        /// </summary>
        public CoreMain CoreMain
        {
            get
            {
                return tscParent.CoreMain;
            }
        }

        public DataRules TSCDataRules
        {
            get
            {
                return tscParent.TSCDataRules;
            }
        }

        public BarWidthVal BarWidth
        {
            get
            {
                return tscParent.BarWidth;
            }
        }

        public BarWindowState BarWindow
        {
            get
            {
                return tscParent.BarWindow;
            }
        }

        public TimeKeeper TimeKeeper
        {
            get
            {
                return tscParent.CoreMain.TimeKeeper;
            }
        }


        /// <summary>
        /// Returns the stored array for a known instrument, or the shared empty array otherwise.
        /// </summary>
        internal InstEntry[] GetInstEntries(BaseInst inst)
        {
            InstEntry[] instEntries;
            if (!instToInstEntries.TryGetValue(inst, out instEntries))
            {
                return EmptyInstEntries;
            }
            return instEntries;
        }

        /// <summary>
        /// Inserts or replaces the entry; the caller's array reference itself is stored.
        /// </summary>
        protected void UpdateInstEntries(BaseInst inst, InstEntry[] instEntries)
        {
            if (instToInstEntries.ContainsKey(inst))
            {
                instToInstEntries[inst] = instEntries;
            }
            else
            {
                instToInstEntries.Add(inst, instEntries);
            }
        }

        /// <summary>
        /// A not-a-number marker becomes AspenPrice.Gap, a scaleable descriptor applies the scale,
        /// and otherwise the integer is used as a plain double; for example 12345 with a
        /// non-scaleable descriptor gives 12345.0.
        /// </summary>
        internal static AspenPrice BuildAspenPrice(int price, TSCDescriptor descriptor, AspenScale scale)
        {
            if (InstEnums.IsNotANumber(price))
            {
                return AspenPrice.Gap;
            }
            else if (descriptor.IsScaleable)
            {
                return new AspenPrice(price, scale);
            }
            else
            {
                return new AspenPrice((double)price);
            }
        }

        /// <summary>
        /// Same three branches as BuildAspenPrice, but yields a double: NaN for the marker, the
        /// scaled value, or the raw integer.
        /// </summary>
        internal static double ScalePrice(int price, TSCDescriptor descriptor, AspenScale scale)
        {
            if (InstEnums.IsNotANumber(price))
            {
                return double.NaN;
            }
            else if (descriptor.IsScaleable)
            {
                AspenPrice aspenPrice = new AspenPrice(price, scale);
                return aspenPrice.DoubleValue;
            }
            else
            {
                return price;
            }
        }


        /// <summary>
        /// Used both for new instruments and to re-register known ones when a DOT_TICK descriptor
        /// is added or removed, so AddBarCacheWatcher and StartWatching can be called more than
        /// once for one instrument.
        /// </summary>
        private void RegisterInstrument(BaseInst inst)
        {
            if (log.IsDebugEnabled)
                log.Debug("RegisterInstrument called");
            inst.AddBarCacheWatcher(this);
            inst.StartWatching();
        }

        /// <summary>
        /// The base class returns false; subclasses may override it.
        /// </summary>
        internal virtual bool SaveExternalLastTSEBar(TSEExtendBar tseBar)
        {
            return false;
        }

        /// <summary>
        /// Returns true only when a new calculator was built and initialized. It sets
        /// BarDateCalcChanged whenever the calculator is replaced or dropped, and leaves it
        /// untouched when an existing compatible calculator is kept.
        /// </summary>
        internal bool InitBarDateCalculator(BaseInst VOCVChangedInst = null)
        {
            bool ret = false;

            if (VOCVChangedInst != null)
            {
                int waitCtr = 0;
                // Sleeps 1, 2, 3 and 4 ms in turn, blocking the caller for at most 10 ms, while
                // waiting for the changed instrument to report IsWatching.
                while (!VOCVChangedInst.IsWatching && (waitCtr < 4))
                {
                    Thread.Sleep(++waitCtr);
                }
            }

            if ((instToSeries == null) || (instToSeries.Count == 0))
            {
                // True only when a calculator existed and is now being dropped.
                tscParent.BarDateCalcChanged = tscParent.BarDateCalc != null;
                tscParent.BarDateCalc = null;
                return ret;
            }

            // Only instruments currently watching contribute; non-watching keys stay in
            // instToSeries but are ignored here.
            List<InstrumentData> watchingInstDatas = new List<InstrumentData>();

            foreach (BaseInst baseInst in instToSeries.Keys)
            {
                if (baseInst.IsWatching)
                {
                    watchingInstDatas.Add(baseInst.InstData);
                }
            }

            if (watchingInstDatas.Count == 0)
            {
                tscParent.BarDateCalcChanged = tscParent.BarDateCalc != null;
                tscParent.BarDateCalc = null;
                return ret;
            }

            // A compatible existing calculator is kept, the result is false, and the changed flag
            // is left as it was.
            if ((tscParent.BarDateCalc != null) &&
                ((BaseBDC)(tscParent.BarDateCalc)).IsCompatible(watchingInstDatas, TSCDataRules, BarWidth))
            {
                return ret;
            }

            // The chained assignment sets both the flag and the result to true before a calculator
            // is built.
            ret = tscParent.BarDateCalcChanged = true;
            if (BarWidth.isDaily)
            {
                tscParent.BarDateCalc = new DailyBDC(watchingInstDatas, TSCDataRules, BarWidth);
            }
            else if (BarWidth.IsIntraDay)
            {
                tscParent.BarDateCalc = new IntraDayBDC(watchingInstDatas, TSCDataRules, BarWidth, TimeKeeper);
            }
            else
            {
                // A bar width that is neither daily nor intraday leaves no calculator, returns
                // false, and still leaves BarDateCalcChanged true.
                tscParent.BarDateCalc = null;
                ret = false;
            }

            // If Initialize fails, the new calculator is discarded and false is returned, while
            // BarDateCalcChanged stays true.
            if ((tscParent.BarDateCalc != null) && !((BaseBDC)(tscParent.BarDateCalc)).Initialize())
            {
                tscParent.BarDateCalc = null;
                log.Error("Failed to initialize barDateCalculator");
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// The foreach casts each IInstrument to BaseInst and skips nulls. Known instruments get
        /// the new descriptors merged in, or replacing the old ones when appendDescriptors is
        /// false. Unknown instruments get a fresh list and are registered. Any new instrument leads
        /// to a recalculated calculator plus RebuildAll; a DOT_TICK on a known instrument leads to
        /// RebuildAll; otherwise RebuildData runs.
        /// </summary>
        internal void InstrumentDescriptorsAdded(IInstrument[] insts, TSCDescriptor[] descriptors, bool appendDescriptors)
        {
            if (log.IsDebugEnabled)
                log.Debug("InstrumentDescriptorsAdded called");

            bool resetBarDateCalc = false;
            bool reRegisterInstrument = false;

            foreach (BaseInst inst in insts)
            {
                if (inst == null)
                {
                    continue;
                }

                List<TSCSeries> tscSeriesForInst;
                if (instToSeries.TryGetValue(inst, out tscSeriesForInst))
                {
                    if (!appendDescriptors)
                    {
                        // The list is emptied in place, so the same list object stays in
                        // instToSeries.
                        tscSeriesForInst.Clear();
                    }

                    for (int i = 0; i < descriptors.Length; i++)
                    {
                        TSCSeries tscs = new TSCSeries(descriptors[i]);
                        // List.Contains uses TSCSeries equality, so a series that matches one
                        // already present is not added again.
                        if (!tscSeriesForInst.Contains(tscs))
                        {
                            tscSeriesForInst.Add(tscs);
                        }

                        // This triggers re-registration even when a matching series was already
                        // present.
                        if (descriptors[i].Equals(TSCDescriptor.DOT_TICK))
                        {
                            reRegisterInstrument = true;
                            RegisterInstrument(inst);
                        }
                    }
                }
                else
                {
                    // A new instrument changes the watched set, so the calculator is recomputed
                    // after the loop.
                    resetBarDateCalc = true;
                    ReplaceInstrumentDescriptors(inst, descriptors);
                    RegisterInstrument(inst);
                }
            }

            if (resetBarDateCalc)
            {
                InitBarDateCalculator();
                RebuildAll();
            }
            else if (reRegisterInstrument)
            {
                RebuildAll();
            }
            else
            {
                RebuildData();
            }
        }

        /// <summary>
        /// For each descriptor, at most the first matching series is removed. Instruments left with
        /// no series are deregistered, and the others are re-registered if DOT_TICK was among the
        /// descriptors.
        /// </summary>
        internal void InstrumentDescriptorsRemoved(IInstrument[] insts, TSCDescriptor[] descriptors)
        {
            if (log.IsDebugEnabled)
                log.Debug("InstrumentDescriptorsRemoved called");

            bool foundAnInstrument = false;
            bool removedLastSeriesForAnInstrument = false;

            foreach (BaseInst inst in insts)
            {
                if ((inst == null) || !instToSeries.ContainsKey(inst))
                {
                    continue;
                }

                foundAnInstrument = true;

                List<TSCSeries> tscSeriesForInst = instToSeries[inst];

                bool hasDotTickSeries = false;

                foreach (TSCDescriptor tscDescriptor in descriptors)
                {
                    foreach (TSCSeries tscSeries in tscSeriesForInst)
                    {
                        if (tscSeries.Descriptor.Equals(tscDescriptor))
                        {
                            tscSeriesForInst.Remove(tscSeries);
                            // Breaking right after Remove ends the enumeration before the modified
                            // list is read again, which would otherwise throw.
                            break;
                        }
                    }

                    // Set whenever DOT_TICK is among the descriptors, whether or not the
                    // instrument actually had that series.
                    if (tscDescriptor.Equals(TSCDescriptor.DOT_TICK))
                    {
                        hasDotTickSeries = true;
                    }
                }

                if (tscSeriesForInst.Count == 0)
                {
                    removedLastSeriesForAnInstrument = true;
                    DeregisterInstrument(inst);
                }
                else if (hasDotTickSeries)
                {
                    RegisterInstrument(inst);
                }
            }

            // Nothing is rebuilt when none of the given instruments were known.
            if (foundAnInstrument)
            {
                if (removedLastSeriesForAnInstrument)
                {
                    InitBarDateCalculator();
                    RebuildAll();
                }
                else
                {
                    SendDataReplaceUpdate();
                }
            }
        }

        /// <summary>
        /// Recomputes the calculator first, then deregisters. isCleared is set once the map is
        /// empty, before RebuildAll runs.
        /// </summary>
        internal void InstrumentRemoved(BaseInst inst)
        {
            InitBarDateCalculator();
            DeregisterInstrument(inst);
            if (instToSeries.Count == 0)
            {
                isCleared = true;
            }
            RebuildAll();
        }

        /// <summary>
        /// Same order as the single-instrument overload, with deregistration applied to each
        /// instrument in the list.
        /// </summary>
        internal void InstrumentRemoved(List<IInstrument> insts)
        {
            InitBarDateCalculator();

            foreach (BaseInst inst in insts)
            {
                DeregisterInstrument(inst);
            }

            if (instToSeries.Count == 0)
            {
                isCleared = true;
            }
            RebuildAll();
        }

        /// <summary>
        /// Only instToSeries is cleared here; instToBarTypeCounters and instToInstEntries keep
        /// their existing contents. Each instrument's series list is replaced and the instrument
        /// registered before one calculator recomputation and one RebuildAll.
        /// </summary>
        internal void InitializeWithInstruments(IDictionary<BaseInst, List<TSCDescriptor>> instToDescriptors)
        {
            instToSeries.Clear();

            foreach (BaseInst inst in instToDescriptors.Keys)
            {
                ReplaceInstrumentDescriptors(inst, instToDescriptors[inst].ToArray());
                RegisterInstrument(inst);
            }

            InitBarDateCalculator();
            RebuildAll();
        }

        /// <summary>
        /// Same steps as the overload above; the foreach casts each IInstrument key to BaseInst.
        /// </summary>
        internal void InitializeWithInstruments(IDictionary<IInstrument, List<TSCDescriptor>> instToDescriptors)
        {
            instToSeries.Clear();

            foreach (BaseInst inst in instToDescriptors.Keys)
            {
                ReplaceInstrumentDescriptors(inst, instToDescriptors[inst].ToArray());
                RegisterInstrument(inst);
            }

            InitBarDateCalculator();
            RebuildAll();
        }

        /// <summary>
        /// Does nothing after Dispose or for null. Otherwise it removes the instrument from all
        /// three maps, calls ClearTimeManager when the last instrument leaves, and detaches this
        /// watcher.
        /// </summary>
        private void DeregisterInstrument(BaseInst inst)
        {
            if (isDisposed || (inst == null) || (instToSeries == null))
                return;

            if (log.IsDebugEnabled)
                log.Debug("DeregisterInstrument called");

            instToSeries.Remove(inst);
            instToBarTypeCounters.Remove(inst);
            instToInstEntries.Remove(inst);

            if (instToSeries.Count == 0)
            {
                ClearTimeManager();
            }

            inst.RemoveBarCacheWatcher(this);
        }

        /// <summary>
        /// Builds a new list without duplicates and stores it, replacing any previous list object,
        /// unlike the in-place Clear in InstrumentDescriptorsAdded.
        /// </summary>
        private void ReplaceInstrumentDescriptors(BaseInst inst, TSCDescriptor[] tscDescriptors)
        {
            List<TSCSeries> tscSeriesList = new List<TSCSeries>();
            foreach (TSCDescriptor tscDescriptor in tscDescriptors)
            {
                TSCSeries tscSeries = new TSCSeries(tscDescriptor);
                if (!tscSeriesList.Contains(tscSeries))
                {
                    tscSeriesList.Add(tscSeries);
                }
            }

            if (instToSeries.ContainsKey(inst))
            {
                instToSeries[inst] = tscSeriesList;
            }
            else
            {
                instToSeries.Add(inst, tscSeriesList);
            }
        }

        /// <summary>
        /// Registered with the TimeKeeper on ownQueue in the constructor, so it runs on that queue.
        /// </summary>
        protected void OnMinuteChange(IAspenDisposable sender, object parms)
        {
            log.Debug("DoMinuteChange() called");
            CheckForNewBar();
        }

        /// <summary>
        /// Events are sent only when the subclass reports that a new bar has started.
        /// </summary>
        protected virtual void CheckForNewBar()
        {
            DataEventArgs deArgs = CheckNewBar();
            if (deArgs != null)
            {
                tscParent.SendDataEventToStudiesAndParent(deArgs);
            }
        }

        /// <summary>
        /// True for this bar type's own primitive width, and also for ZERO_MINUTE when the subclass
        /// sets RequiresZeroMinute.
        /// </summary>
        bool IBarCacheWatcher.RequiresBarWidth(BaseInst.PrimitiveBarWidth barWidth)
        {
            if (PrimitiveBW.Equals(barWidth))
                return true;
            if (BaseInst.PrimitiveBarWidth.ZERO_MINUTE.Equals(barWidth) && RequiresZeroMinute)
                return true;
            return false;
        }

        /// <summary>
        /// Passes the subclass's WaitRequestOutstanding through unchanged.
        /// </summary>
        bool IBarCacheWatcher.WaitRequestSatisfied
        {
            get
            {
                return WaitRequestOutstanding;
            }
        }

        DQDelegate IBarCacheWatcher.BarCacheChangedDelegate
        {
            get
            {
                return BarCacheDelegate;
            }
        }

        DelegateQueue IBarCacheWatcher.OwnQueue
        {
            get
            {
                return ownQueue;
            }
        }

        /// <summary>
        /// Wraps the subclass handler in a new delegate and queues it with the same sender and
        /// parms so it runs on the cache's queue; the next two forwarders follow the same pattern.
        /// </summary>
        private void OnHolidayInfoChangedFromCoreThread(IAspenDisposable sender, object parms)
        {
            if (ownQueue != null)
            {
                ownQueue.Enqueue(new DQDelegate(OnHolidayInfoChanged), sender, parms);
            }
            else
            {
                OnHolidayInfoChanged(sender, parms);
            }
        }

        private void OnTimeZoneInfoChangedFromCoreThread(IAspenDisposable sender, object parms)
        {
            if (ownQueue != null)
            {
                ownQueue.Enqueue(new DQDelegate(OnTimeZoneInfoChanged), sender, parms);
            }
            else
            {
                OnTimeZoneInfoChanged(sender, parms);
            }
        }

        private void OnConnectionInfoChangedFromCoreThread(IAspenDisposable sender, object parms)
        {
            if (ownQueue != null)
            {
                ownQueue.Enqueue(new DQDelegate(OnConnectionInfoChanged), sender, parms);
            }
            else
            {
                OnConnectionInfoChanged(sender, parms);
            }
        }

        /// <summary>
        /// Repeated calls return early. Once isDisposed is set, DeregisterInstrument also becomes a
        /// no-op.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;

            TimeKeeper.Deregister(MinuteChangedDelegate);
            CoreMain.GlobalEvents.DeregisterAll(this);
        }


        /// <summary>
        /// Four plain per-instrument counters. Only zeroCounters resets them, and the setters store
        /// values as given.
        /// </summary>
        internal class BarTypeCounters
        {
            private int dailyCounter;
            private int intraDayCounter;
            private int oneMinuteCounter;
            private int zeroMinuteCounter;

            internal BarTypeCounters()
            {
            }

            internal void zeroCounters()
            {
                dailyCounter = 0;
                intraDayCounter = 0;
                oneMinuteCounter = 0;
                zeroMinuteCounter = 0;
            }

            internal int DailyCounter
            {
                get
                {
                    return dailyCounter;
                }
                set
                {
                    dailyCounter = value;
                }
            }

            internal int IntraDayCounter
            {
                get
                {
                    return intraDayCounter;
                }
                set
                {
                    intraDayCounter = value;
                }
            }

            internal int OneMinuteCounter
            {
                get
                {
                    return oneMinuteCounter;
                }
                set
                {
                    oneMinuteCounter = value;
                }
            }

            internal int ZeroMinuteCounter
            {
                get
                {
                    return zeroMinuteCounter;
                }
                set
                {
                    zeroMinuteCounter = value;
                }
            }

        }

        /// <summary>
        /// Creates and stores counters on first request, so repeated calls for the same instrument
        /// return the same object.
        /// </summary>
        protected BarTypeCounters getBarTypeCounters(BaseInst baseInst)
        {
            BarTypeCounters counters;

            if (!instToBarTypeCounters.TryGetValue(baseInst, out counters))
            {
                counters = new BarTypeCounters();
                instToBarTypeCounters.Add(baseInst, counters);
            }
            return counters;
        }


        /// <summary>
        /// Resets existing counters in place; instruments without counters do not get any here.
        /// </summary>
        protected void zeroBarTypeCounters()
        {
            foreach (BarTypeCounters tbc in instToBarTypeCounters.Values)
            {
                tbc.zeroCounters();
            }
        }
    }
}
