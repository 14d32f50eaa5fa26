/*
 * Keeps one instrument's lookup state, session times, field change notices and bar caches, and
 * routes bar requests from chart watchers to a bar cache builder. A request is answered at once
 * when the builder already holds the bars; otherwise it joins a FIFO queue, and the watcher is
 * recorded under the request id. The queue is drained in order when a builder is created in
 * SetWatching, when the first request arrives, and after each BarRequestFulfilled. State changes
 * to not found or stale empty the queue and the id map, and either drop the builder or empty its
 * caches. Paths here that hold both locks take the instance lock before barBuildObj.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.TimeSeries;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.API.Main;
using static SelreVel.Core.Msg.asapClientRqst.ApplyBarsDataRqst;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Price;
using SelreVel.Core.BaseCache.Instruments.Legacy;

namespace SelreVel.Core.BaseCache.Instruments
{
    class Instrument : BaseInst
    {
        /// <summary>
        /// Sets bits 29 and 31, giving the mask 0xA0000000.
        /// </summary>
        private const uint PSEUDO_INUM_MASK = 5u << 29;

        /// <summary>
        /// Server inum for this instrument; zero after SetNotFound. Its setter also marks the
        /// instrument as pseudo.
        /// </summary>
        private int lookupInum;
        /// <summary>
        /// Instruments linked to this one, created on the first AddRelatedInst; a pseudo instrument
        /// reads its auto-update flag from entry 0.
        /// </summary>
        private List<Instrument> relatedInsts;
        /// <summary>
        /// Bar requests the builder could not answer at once, kept in arrival order; the head is
        /// the one being worked on.
        /// </summary>
        private ConcurrentQueue<QueuedRequest> queuedRequests;
        /// <summary>
        /// Maps a queued request id to the watcher that asked for it, so the result can be routed
        /// back; an entry is removed once its result is delivered or it is cancelled.
        /// </summary>
        private ConcurrentDictionary<int, IBarCacheWatcher> queuedTSCs;
        private bool serverAutoUpdate;
        private bool findInstRqstOutstanding;
        /// <summary>
        /// Set whenever the instrument goes pending, not found or stale, or gains a watcher while
        /// not watching and with no request outstanding.
        /// </summary>
        private bool getConRqstNeeded;
        private bool getConRqstOutstanding;
        private bool lastGetConRealtime;
        private bool isPseudoInst;

        /// <summary>
        /// Null until SetWatching and after SetNotFound, or after SetStaleData when asked to drop
        /// it; every bar cache getter returns null while it is null.
        /// </summary>
        private BarCacheBuilder _barCacheBuilder;
        /// <summary>
        /// Upper bound for NextCycleCount before it wraps to zero.
        /// </summary>
        private const int MAX_CYCLE_COUNT = 65535;
        /// <summary>
        /// Each access takes barBuildObj; Monitor locks are re-entrant, so this also works inside
        /// the lock(barBuildObj) blocks below.
        /// </summary>
        private BarCacheBuilder barCacheBuilder
        {
            get { lock (barBuildObj) { return _barCacheBuilder; } }
            set { lock (barBuildObj) { _barCacheBuilder = value; } }
        }

        /// <summary>
        /// Guards the builder, the request queue and the id map, which are touched together when
        /// requests are queued, answered or cancelled.
        /// </summary>
        private object barBuildObj = new object();

        /// <summary>
        /// Only the queues and bar conflation are created here; no builder exists until SetWatching
        /// runs.
        /// </summary>
        internal Instrument(CoreMain coreMain, string lookupSymbol)
            : base(coreMain, lookupSymbol)
        {
            this.queuedRequests = new ConcurrentQueue<QueuedRequest>();
            this.queuedTSCs = new ConcurrentDictionary<int, IBarCacheWatcher>();
            this._barConflation = new BarConflation(this);
        }

        public override string LookupSymbol
        {
            get
            {
                return base.LookupSymbol;
            }
        }
        public override string Symbol
        {
            get { return this.instData.Symbol; }
        }

        public override string Description
        {
            get { return this.instData.Description; }
        }

        internal bool IsPseudo
        {
            get { return this.isPseudoInst; }
        }

        /// <summary>
        /// Because int &amp; uint is done as long, a negative inum sign-extends and always matches
        /// bit 31. Example: 0x20000001 gives true through bit 29, while 0x00001234 gives false.
        /// </summary>
        internal static bool IsPseudoInum(int inum)
        {
            return (inum & PSEUDO_INUM_MASK) > 0;
        }

        internal override void SetPending(string lookupSymbol)
        {
            // Uses the instance lock, so this state change cannot run at the same time as
            // SetFound, SetWatching or the watcher add and remove methods.
            lock (this)
            {
                base.SetPending(lookupSymbol);
                getConRqstNeeded = true;
            }
        }

        internal override void SetNotFound(string lookupSymbol, string description)
        {
            lock (this)
            {
                base.SetNotFound(lookupSymbol, description);
                // Takes the instance lock first and barBuildObj second, the same order that
                // SetWatching and SetStaleData use.
                lock (this.barBuildObj)
                {
                    QueuedRequest tossMe;
                    while (this.queuedRequests.TryDequeue(out tossMe)) ;
                    this.queuedTSCs.Clear();
                    // Dropping the builder makes the next SetWatching build fresh caches.
                    this.barCacheBuilder = null;
                }
                this.lookupInum = 0;
                this.serverAutoUpdate = false;
                this.findInstRqstOutstanding = false;
                this.getConRqstNeeded = true;
                this.getConRqstOutstanding = false;
                this.watchingFundamentals = false;
                // Removes this instrument from each related instrument's list, then forgets its
                // own list, so the link is cut on both sides.
                if (this.relatedInsts != null)
                {
                    foreach (Instrument inst in this.relatedInsts)
                    {
                        inst.RemoveRelatedInst(this);
                    }
                    this.relatedInsts = null;
                }
            }
        }

        internal override void SetFound(int serverInum)
        {
            lock (this)
            {
                base.SetFound(serverInum);
                // Goes through the LookupInum setter, so a server inum carrying a pseudo bit marks
                // this instrument as pseudo.
                this.LookupInum = serverInum;
            }
        }

        internal override void SetWatching()
        {
            lock (this)
            {
                base.SetWatching();
                lock (this.barBuildObj)
                {
                    // A builder is created only once, so repeated SetWatching calls keep the
                    // existing caches.
                    if (this.barCacheBuilder == null)
                    {
                        this.barCacheBuilder = new BarCacheBuilder(coreMain, this);
                        this.barCacheBuilder.CreateAllBarCache();
                        // Requests queued while there was no builder are now sent to the new one,
                        // in their original order.
                        this.SendQueuedMessage();
                    }
                }
            }
        }

        internal override void SetStaleData(string message, bool clearMemNow = true, bool promptDeleteBarCache = true)
        {
            bool removedBarCache = false;
            lock (this)
            {
                // Only the message is passed on to the base method; the two flags are handled
                // here.
                base.SetStaleData(message);
                this.serverAutoUpdate = false;
                this.findInstRqstOutstanding = false;
                this.getConRqstNeeded = true;
                this.getConRqstOutstanding = false;
                this.watchingFundamentals = false;
                lock (this.barBuildObj)
                {
                    QueuedRequest tossMe;
                    while (this.queuedRequests.TryDequeue(out tossMe)) ;
                    this.queuedTSCs.Clear();
                    if (this.barCacheBuilder != null)
                    {
                        // When true the builder is dropped and SetWatching will build a new one.
                        // When false it stays, but its caches are emptied.
                        if (promptDeleteBarCache)
                        {
                            this.barCacheBuilder = null;
                        }
                        else
                        {
                            this.barCacheBuilder.RemoveAllBarCache();
                        }
                        removedBarCache = true;
                    }
                }
            }
            // GC.Collect runs after the locks are released, and only if a cache was really dropped
            // or emptied.
            if (removedBarCache && clearMemNow)
            {
                GC.Collect();
            }
        }

        internal static int NoNum { get { return InstEnums.NoNum; } }
        internal static long NoNumLong { get { return InstEnums.NoNumLong; } }
        internal static int SkipNum { get { return InstEnums.SkipNum; } }
        internal static int MinNum { get { return InstEnums.MinNum; } }
        /// <summary>
        /// Int16.MaxValue, which is 32767.
        /// </summary>
        internal static int MaxBidAskDelta { get { return Int16.MaxValue; } }

        /// <summary>
        /// With no builder there is nothing to check, so the audit reports success.
        /// </summary>
        internal bool AuditBarCache()
        {
            lock (barBuildObj)
            {
                if (this.barCacheBuilder != null)
                {
                    return this.barCacheBuilder.Audit(this);
                }
            }
            return true;
        }

        /// <summary>
        /// Brings the builder's caches in line with the watch state. It creates every cache while
        /// watching and not suspended, and removes them all otherwise. It does nothing when there
        /// is no builder.
        /// </summary>
        internal void CheckAllBarWidths()
        {
            lock (barBuildObj)
            {
                if (this.barCacheBuilder == null)
                {
                    return;
                }
                if (this.IsWatching && !this.SuspendBarWatch)
                {
                    this.barCacheBuilder.CreateAllBarCache();
                }
                else
                {
                    this.barCacheBuilder.RemoveAllBarCache();
                }
            }
        }

        internal int LookupInum
        {
            get { return this.lookupInum; }
            // The pseudo flag is only ever set here, never cleared, so once a pseudo inum is
            // assigned the instrument stays pseudo.
            set
            {
                this.lookupInum = value;
                if (IsPseudoInum(value))
                {
                    this.isPseudoInst = true;
                }
            }
        }

        #region BarCacheWatcher methods

        internal override VOCVBuilder VOCVBuild
        {
            get { return this.vocvBuilder; }
        }

        internal override void AddBarCacheWatcher(IBarCacheWatcher tsc)
        {
            lock (this)
            {
                base.AddBarCacheWatcher(tsc);
                // After the base method records the watcher, the caches are brought in line. If
                // the instrument is not yet watching and no request is outstanding, a new one is
                // flagged as needed.
                this.CheckAllBarWidths();
                if (!this.IsWatching && !this.GetConRqstOutstanding)
                {
                    this.GetConRqstNeeded = true;
                }
            }
        }
        internal override bool RemoveBarCacheWatcher(IBarCacheWatcher tsc)
        {
            lock (this)
            {
                // The base result is passed back unchanged. This watcher's queued requests are
                // cancelled before the caches are brought in line.
                bool lastWatcher = base.RemoveBarCacheWatcher(tsc);
                this.ClearPreviousBarRequests(tsc);
                this.CheckAllBarWidths();
                return lastWatcher;
            }
        }

        /// <summary>
        /// Not locked. Duplicates are ignored by reference or Equals, so adding the same instrument
        /// twice keeps one entry.
        /// </summary>
        internal void AddRelatedInst(Instrument inst)
        {
            if (this.relatedInsts == null)
            {
                this.relatedInsts = new List<Instrument>();
            }
            if (!this.relatedInsts.Contains(inst))
            {
                this.relatedInsts.Add(inst);
            }
        }
        /// <summary>
        /// Returns true only when the instrument was found and removed; with no list it returns
        /// false.
        /// </summary>
        internal bool RemoveRelatedInst(Instrument inst)
        {
            if (this.relatedInsts == null)
            {
                return false;
            }
            int index = this.relatedInsts.IndexOf(inst);
            if (index >= 0)
            {
                this.relatedInsts.RemoveAt(index);
            }
            return (index >= 0);
        }
        /// <summary>
        /// Null until the first AddRelatedInst and again after SetNotFound.
        /// </summary>
        internal IEnumerable RelatedInsts
        {
            get { return this.relatedInsts; }
        }
        /// <summary>
        /// An index out of range is logged as a warning and returns null instead of throwing.
        /// </summary>
        internal Instrument GetRelatedInst(int index)
        {
            try
            {
                if (this.relatedInsts == null)
                {
                    return null;
                }
                return this.relatedInsts[index];
            }
            catch (Exception exc)
            {
                log.Warn("GetRelatedInst index:" + index, exc);
                return null;
            }
        }

        internal int NumRelatedInsts()
        {
            if (this.relatedInsts == null)
            {
                return 0;
            }
            return this.relatedInsts.Count;
        }

        /// <summary>
        /// Unlike the flags that follow, reads and writes here take the instance lock.
        /// </summary>
        internal bool FindInstRqstOutstanding
        {
            get
            {
                lock (this)
                {
                    return this.findInstRqstOutstanding;
                }
            }
            set
            {
                lock (this)
                {
                    this.findInstRqstOutstanding = value;
                }
            }
        }

        /// <summary>
        /// Plain field access with no lock; callers that test and then set this flag need their own
        /// locking.
        /// </summary>
        internal bool GetConRqstNeeded
        {
            get { return this.getConRqstNeeded; }
            set { this.getConRqstNeeded = value; }
        }

        internal bool GetConRqstOutstanding
        {
            get { return this.getConRqstOutstanding; }
            set { this.getConRqstOutstanding = value; }
        }

        internal bool LastGetConRealtime
        {
            get { return this.lastGetConRealtime; }
            set { lastGetConRealtime = value; }
        }

        /// <summary>
        /// Removing the id from the map delivers each queued request's result at most once. The
        /// result goes to the watcher's own queue when it has one, and to the core queue otherwise.
        /// If all historical data is disabled, it returns before the id is removed.
        /// </summary>
        private void SendBarCacheUpdate(BarCacheEventArgs args)
        {
            if (this.isDisableAllHistorical())
            {
                return;
            }
            IBarCacheWatcher tsc = null;
            if (this.queuedTSCs.TryRemove(args.RequestID, out tsc))
            {
                if (tsc != null)
                {
                    if (tsc.OwnQueue == null)
                    {
                        coreMain.CoreDQ.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                    }
                    else
                    {
                        tsc.OwnQueue.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                    }
                    // When a daily watcher's request is satisfied, its current bar time is preset
                    // to the date part of UpDOC, but only when UpDOC is set.
                    if (args.ChangedVal == BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED)
                    {
                        if (tsc is TSCDaily)
                        {
                            if (this.InstData != null && this.InstData.UpDOC > DateTime.MinValue)
                            {                                
                                ((TSCDaily)tsc).PresetCurBarTime(this.InstData.UpDOC.Date);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Counts from 0 up to 65535 and then wraps. Example: 65534 gives 65535, and 65535 gives 0.
        /// </summary>
        private int NextCycleCount(int oldCycleCount)
        {
            oldCycleCount++;
            if (oldCycleCount > MAX_CYCLE_COUNT)
            {
                oldCycleCount = 0;
            }
            return oldCycleCount;
        }

        /// <summary>
        /// Sessions count as changed if the counts differ or any pair at the same position is not
        /// Equal. Order matters, so the same sessions in another order count as changed.
        /// </summary>
        private bool SessionsChanged(List<OpenCloseTime> oldOCA, List<OpenCloseTime> newOCA)
        {
            if (oldOCA.Count != newOCA.Count)
            {
                return true;
            }
            for (int i = 0; i < oldOCA.Count; i++)
            {
                OpenCloseTime oldOC = oldOCA[i];
                OpenCloseTime newOC = newOCA[i];
                if (!oldOC.Equals(newOC))
                {
                    return true;
                }
            }
            return false;
        }

        private void CheckVOCVChanged(InstrumentData oldData, InstrumentData newData, bool forceVocvChanged)
        {
            // In FlexMtab mode an update with no sessions leaves the current session builder in
            // place.
            if (this.coreMain.FlexMtab && newData.OpenCloseTimes.Count == 0)
            {
                return; // don't change vocv to empty unless the instrument has actually had its vocv changed
            }
            // A forced change rebuilds the session builder even when the sessions are identical.
            // The trade date is recalculated only when it is being watched, and watchers are told
            // about the change after the rebuild.
            if (forceVocvChanged || this.SessionsChanged(oldData.OpenCloseTimes, newData.OpenCloseTimes))
            {
                if (!forceVocvChanged && !(oldData is NoDataInstrument)) // don't log vocv change initially
                {
                    log.Info("Session times changed for " + this.InstData.Symbol);
                }
                this.vocvBuilder = new VOCVBuilder(this.timeKeeper, newData.OpenCloseTimes, newData.HolidayID, newData.TradingDOWs);
                if (this.watchingTradeDate)
                {
                    this.CalcAndSendTradeDate();
                }
                this.SendVOCVChanged();
            }
        }

        internal bool ServerAutoUpdate
        {
            get
            {
                // A pseudo instrument has no flag of its own here. It reports the flag of related
                // instrument 0, and false if there is none.
                if (this.IsPseudo)
                {
                    Instrument inst = this.GetRelatedInst(0);
                    return inst != null && inst.serverAutoUpdate;
                }
                return this.serverAutoUpdate;
            }
            set { this.serverAutoUpdate = value; }
        }
        internal override bool StillWatching
        {
            get
            {
                // A pseudo instrument checks only itself. Other instruments also count as still
                // watching while any related instrument is watching or starting to watch.
                if (this.IsPseudo)
                {
                    return base.StillWatching || this.InStartWatching;
                }
                if (base.StillWatching || this.InStartWatching)
                {
                    return true;
                }
                if (this.relatedInsts != null)
                {
                    foreach (Instrument inst in this.relatedInsts)
                    {
                        if (inst.StillWatching || inst.InStartWatching)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds one bit per field id for the watched instrument data fields. Nothing is sent
        /// unless at least one bit is set.
        /// </summary>
        private void CalcChangedInstFields(InstrumentData oldData, InstrumentData newData, bool lastChanged)
        {
            BitArray changeFlags = new BitArray(InstField.InstFieldCount, false);
            bool gotChange = false;
            foreach (InstField instField in this.currentlyWatchedInstFields)
            {
                // TRND10D and TRND60D are neither typical string fields nor handled as arrays, so every
                // inst data field is checked here to make sure their watchers get updated when the
                // direction in those data sets changes.
                if (instField.IsInstDataField)
                {
                    bool changed = false;
                    // When the old data has no server inum, every watched data field counts as
                    // changed.
                    if (oldData.ServerInum == 0) // old data is for incomplete instrument
                    {
                        changed = true;
                    }
                    else
                    {
                        if (this.checkFlat(instField))
                        {
                            // after a lastvalue, flat things will show up with no LVUpdate.  So here we assume that
                            // if the lastnode is recycled, all flat things have changed.
                            changed = lastChanged;
                        }
                        object oldVal = instField.GetFieldFromInstrumentData(oldData);
                        object newVal = instField.GetFieldFromInstrumentData(newData);
                        // When both values are null there is no change. When only the old value is
                        // null, or the values are not Equal, there is a change. Example: old null
                        // and new 5 gives changed; old 5 and new 5 leaves it unchanged, unless the
                        // flat rule set it already.
                        if ((oldVal != null) || (newVal != null))
                        {
                            // Uses OR, so a field the flat rule already marked changed stays
                            // marked.
                            changed |= (oldVal == null) || (!oldVal.Equals(newVal));
                        }
                    }
                    changeFlags[instField.Id] = changed;
                    gotChange |= changed;
                    if (changed && log.IsDebugEnabled)
                    {
                        log.Debug("InstField changed:" + instField.DisplayName + ", old=" + instField.GetFieldFromInstrumentData(oldData) + ", new=" + instField.GetFieldFromInstrumentData(newData));
                    }
                }


            }
            if (gotChange)
            {
                this.NotifyChangedInstFields(changeFlags);
            }
        }

        /// <summary>
        /// Stores the new data first, then merges the trend, updates sessions, rebuilds bar caches
        /// and sends field changes.
        /// </summary>
        internal bool ApplyInstUpdate(InstrumentData newData, InstrumentData oldData, bool transitionedToReal, bool fullUpdate)
        {
            this.instData = newData;
            bool rtn = false;
            // An empty or null trend leaves the current trend as it is.
            if (newData.Trend != null && newData.Trend.Count > 0)
            {
                // This is done for MTAB because it comes in a newest to oldest order, not oldest to newest like the rest of the trend
                if (newData is FlexMTab)
                {
                    this.Trend = new DirectionField(newData.Trend.ToArray());
                }
                else
                {
                    // Other feeds are merged into the existing trend one value at a time, from the
                    // last index down to the first.
                    for (int i = newData.Trend.Count - 1; i >= 0; i--)
                    {
                        this.Trend.PutDirectionValue(newData.Trend[i]);
                    }
                }
            }

            // Sessions are updated before the bar caches are rebuilt, and a transition to a real
            // instrument forces the rebuild.
            this.CheckVOCVChanged(oldData, newData, transitionedToReal);
            bool barCacheForceVocvChanged = false;
            lock (barBuildObj)
            {
                if (this.barCacheBuilder != null)
                {
                    // The builder's results are sent under barBuildObj, so queued requests and
                    // splices cannot change the caches in between.
                    this.SendBarCacheChanged(this.barCacheBuilder.BuildBarCaches(oldData, newData, transitionedToReal, out barCacheForceVocvChanged, this.historicalChartPermission));
                }
            }
            if (!rtn) // else already called
            {
                if (this.currentlyWatchedInstFields != null)
                {
                    if (this.NumInstFieldWatchers != 0) // must be false if currentlyWatchedInstFields.Count > 0 since watcher removal resets the field
                    {
                        // Passing true as lastChanged marks every watched flat field as changed on
                        // each update.
                        this.CalcChangedInstFields(oldData, newData, true); // since we are not calculating ever data, we can maintain forced changed since newdata has it and was not known in the old.
                    }
                }
            }
            if (!coreMain.FlexMtab)
            {
                // Outside FlexMtab mode, the old data's raw byte buffer is handed back for reuse,
                // so oldData must not be used for those bytes after this call.
                LegacyInstrument.myByteArraySet.recycleByteArray(oldData.LegacyContractRawBytes);
            }
            return true;
        }

        /// <summary>
        /// Unlike the instrument data version, this sends the flags even when none is set.
        /// </summary>
        private void CalcChangedFundamentalFields(FundamentalData oldData, FundamentalData newData)
        {
            BitArray changeFlags = new BitArray(InstField.InstFieldCount, false);
            foreach (InstField instField in this.currentlyWatchedInstFields)
            {
                if (instField.IsFundamentalField)
                {
                    bool changed = false;
                    if (oldData.Inum == 0) // old data is non-existent since we must have had a disconnect
                    {
                        changed = true;
                    }
                    else
                    {
                        object oldVal = instField.GetFieldFromFundamentalData(oldData);
                        object newVal = instField.GetFieldFromFundamentalData(newData);
                        if ((oldVal != null) || (newVal != null))
                        {
                            changed |= (oldVal == null) || (!oldVal.Equals(newVal));
                        }
                    }
                    changeFlags[instField.Id] = changed;
                    if (changed && log.IsDebugEnabled)
                    {
                        log.Debug("InstField changed:" + instField.DisplayName + ", old=" + instField.GetFieldFromFundamentalData(oldData) + ", new=" + instField.GetFieldFromFundamentalData(newData));
                    }
                }
            }
            this.NotifyChangedInstFields(changeFlags);
        }

        internal void ApplyFundamentalUpdate(FundamentalData newData)
        {
            // The new data is stored even when no one watches fields, so later readers see current
            // values.
            FundamentalData oldData = this.fundData;
            this.fundData = newData;
            if (this.currentlyWatchedInstFields == null)
            {
                return;
            }
            if (this.NumInstFieldWatchers == 0) // must be false if currentlyWatchedInstFields.Count > 0 since watcher removal resets the field
            {
                return;
            }
            this.CalcChangedFundamentalFields(oldData, this.fundData);
        }

        internal override void StartWatching()
        {
            coreMain.MyCacheMsgHandler.StartWatching(this);
        }

        internal override void StartWatchingFundamentals()
        {
            coreMain.MyCacheMsgHandler.StartWatchFundamentals(this);
        }

        /// <summary>
        /// Gathers every time-and-sales entry in the tick's minute and puts the new tick in place
        /// of the one at its offset within the minute. Example: with entries a, b, c and an offset
        /// of 1, the list sent is a, tick, c. If the offset is past the end, the list is sent
        /// without the tick.
        /// </summary>
        internal override void SendApplyTickRqst(TimeAndSalesTick tick)
        {
            int index = TimeAndSalesCache.FirstBarIndexInMinute(tick.Time);
            int lastIndex = TimeAndSalesCache.LastBarIndexInMinute(tick.Time);
            List<BaseBar> ticks = new List<BaseBar>();
            for (int i = index; i <= lastIndex; i++)
            {
                ticks.Add(this.TimeAndSalesCache[i]);
            }
            int tickIndex = (int)AspenDate.TicksSinceMinute(tick.Time);
            if (ticks.Count > tickIndex)
            {
                // Inserting and then removing the next item swaps the old entry for the new tick
                // while the list length stays the same.
                ticks.Insert(tickIndex, tick);
                ticks.RemoveAt(tickIndex + 1);
            }
            this.SendApplyTicksRqst(ticks);
        }

        internal override void SendApplyTicksRqst(List<BaseBar> ticks)
        {
            coreMain.MyCacheMsgHandler.SendApplyTicksRqst(this, ticks);
        }

        internal override void SendApplyBarsRqst(List<ApplyBarsDataRqst.PackedBar> packedBars, int bw)
        {
            coreMain.MyCacheMsgHandler.SendApplyBarsRqst(this, packedBars, bw);
        }

        internal override void SendApplyBarsRqstSingle(ApplyBarsDataRqst.PackedBar packedBar, int bw)
        {
            coreMain.MyCacheMsgHandler.SendApplyBarsRqstSingle(this, packedBar, bw);
        }

        /// <summary>
        /// Flushes conflation first. Each queued request owned by this watcher is unmapped and
        /// marked cancelled, and it stays in the queue until SendQueuedMessage finds it at the head
        /// and drops it.
        /// </summary>
        internal override void ClearPreviousBarRequests(IBarCacheWatcher tsc)
        {
            lock (this.barBuildObj)
            {
                this.barConflation.FlushConflation();
                foreach (QueuedRequest qr in this.queuedRequests)
                {
                    IBarCacheWatcher queuedTsc = null;
                    if (this.queuedTSCs.TryGetValue(qr.RequestID, out queuedTsc) && queuedTsc != null && queuedTsc.Equals(tsc))
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Clearing bar request: " + qr);
                        }
                        this.queuedTSCs.TryRemove(qr.RequestID, out queuedTsc);
                        qr.Cancelled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Every call uses a fresh request id, and the same id is returned whether the window is
        /// answered at once or queued.
        /// </summary>
        internal override int RequestBarWindow(IBarCacheWatcher tsc, BarWindowState barWindowState, PrimitiveBarWidth barWidth)
        {
            lock (this.barBuildObj)
            {
                ushort requestID = this.NextBarRequestId();

                if (this.barCacheBuilder != null)
                {
                    // A non-null result means the builder already holds the window, so it is
                    // delivered at once and nothing is queued.
                    BarCacheEventArgs args = this.barCacheBuilder.CheckHaveBarWindow(this, barWindowState, barWidth, requestID);

                    if (args != null)
                    {
                        if (tsc.OwnQueue == null)
                        {
                            coreMain.CoreDQ.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                        }
                        else
                        {
                            tsc.OwnQueue.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                        }
                        return requestID;
                    }
                }

                QueuedRequest queuedRequest = new QueuedRequest(barWindowState, barWidth, requestID);
                this.queuedRequests.Enqueue(queuedRequest);
                this.queuedTSCs.TryAdd(requestID, tsc);
                // Only the first request into an empty queue starts the drain. When requests are
                // already waiting, BarRequestFulfilled carries on the drain.
                if (this.queuedRequests.Count == 1)
                {
                    this.SendQueuedMessage();
                }
                return requestID;
            }
        }

        /// <summary>
        /// Works like RequestBarWindow, except that the watcher may be null; then a result is not
        /// delivered and the id is not mapped.
        /// </summary>
        internal override int RequestBars(IBarCacheWatcher tsc, DateTime startTime, DateTime endTime, PrimitiveBarWidth barWidth)
        {
            lock (this.barBuildObj)
            {
                ushort requestID = this.NextBarRequestId();

                if (this.barCacheBuilder != null)
                {
                    BarCacheEventArgs args = this.barCacheBuilder.CheckHaveBars(this, startTime, endTime, barWidth, requestID);

                    if (args != null)
                    {
                        if (tsc != null)
                        {
                            if (tsc.OwnQueue == null)
                            {
                                coreMain.CoreDQ.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                            }
                            else
                            {
                                tsc.OwnQueue.Enqueue(tsc.BarCacheChangedDelegate, this, args);
                            }
                            // For a daily request answered from the cache, the watcher is cast to
                            // TSCDaily to preset its bar time. A daily request therefore needs a
                            // daily watcher.
                            if (barWidth == PrimitiveBarWidth.DAILY)
                            {
                                if (this.InstData != null && this.InstData.UpDOC > DateTime.MinValue)
                                {
                                    ((TSCDaily)tsc).PresetCurBarTime(this.InstData.UpDOC.Date);
                                }
                            }
                        }
                        return requestID;
                    }
                }

                QueuedRequest queuedRequest = new QueuedRequest(startTime, endTime, barWidth, requestID);
                this.queuedRequests.Enqueue(queuedRequest);
                if (tsc != null)
                {
                    this.queuedTSCs.TryAdd(requestID, tsc);
                }
                if (this.queuedRequests.Count == 1)
                {
                    this.SendQueuedMessage();
                }
                return requestID;
            }
        }


        /// <summary>
        /// Works through the queue from the head. Cancelled requests are dropped. A satisfied
        /// request is delivered and dequeued, and the loop moves on. A null result from the builder
        /// stops the loop and leaves that request at the head.
        /// </summary>
        private void SendQueuedMessage()
        {
            lock (this.barBuildObj)
            {
                if (this.barCacheBuilder != null && this.queuedRequests.Count > 0)
                {
                    while (this.queuedRequests.Count > 0)
                    {
                        QueuedRequest queuedRequest;
                        if (this.queuedRequests.TryPeek(out queuedRequest))
                        {
                            // Cancelled requests were unmapped when they were cancelled, so they
                            // are dropped without any reply.
                            if (queuedRequest.Cancelled)
                            {
                                this.queuedRequests.TryDequeue(out queuedRequest);
                                if (log.IsDebugEnabled)
                                {
                                    log.Debug("Dequeing cancelled request: " + queuedRequest);
                                }
                            }
                            else
                            {
                                BarCacheEventArgs args = null;
                                // A window state marks a window request; without one the request
                                // is a time range.
                                if (queuedRequest.WindowState != null)
                                {
                                    args = this.barCacheBuilder.RequestBarWindow(this, queuedRequest.WindowState, queuedRequest.BarWidth, queuedRequest.RequestID);
                                }
                                else
                                {
                                    args = this.barCacheBuilder.RequestBars(this, queuedRequest.StartTime, queuedRequest.EndTime, queuedRequest.BarWidth, queuedRequest.RequestID);
                                }

                                if (args == null)
                                {
                                    break;
                                }
                                this.SendBarCacheUpdate(args);
                                if (args.ChangedVal == BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED)
                                {
                                    this.queuedRequests.TryDequeue(out queuedRequest);
                                }
                                else
                                {
                                    log.Warn("Unexpected BarCacheEventArgs: " + args);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges received bars into the builder's caches and sends the change notices. Bars are
        /// ignored for a stale instrument, and an exception is thrown if the instrument is not
        /// watching.
        /// </summary>
        internal void SpliceBarCache(BarCache newBarCache, DateTime startTime, DateTime endTime, int requestID)
        {
            lock (this.barBuildObj)
            {
                if (this.IsStale)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("SpliceBarCache on stale inst:" + this);
                    }
                    return;
                }
                if (!this.IsWatching)
                {
                    throw new Exception("Splice " + newBarCache.BarWidth + " for non-real inst " + this);
                }
                BarCacheEventArgs[] args = barCacheBuilder.SpliceBarCache(this, newBarCache, startTime, endTime, requestID);
                this.SendBarCacheChanged(args);
            }
        }

        internal void pruneUnauthorizedBarCache()
        {
            lock (this.barBuildObj)
            {
                if (this.barCacheBuilder != null)
                {
                    this.barCacheBuilder.PruneUnauthorizedBarCache(this.historicalChartPermission);
                }
            }
        }

        /// <summary>
        /// Lets the builder report the result of a finished request, then removes that request from
        /// the queue and sends any next requests.
        /// </summary>
        internal void BarRequestFulfilled(int requestID)
        {

            lock (barBuildObj)
            {
                if (barCacheBuilder != null)
                {
                    PrimitiveBarWidth width;
                    BarCacheEventArgs args = barCacheBuilder.BarRequestFulfilled(requestID, out width);
                    if (args != null)
                    {
                        this.SendBarCacheUpdate(args);
                    }
                }
                if (this.queuedRequests.Count > 0)
                {
                    int rID = BarCacheBuilder.DeriveRequestID(requestID);
                    QueuedRequest qr;
                    // If the queue head has this exact id it is dequeued at once.
                    if (this.queuedRequests.TryPeek(out qr) && qr.RequestID == requestID)
                    {
                        // these get cancelled on the server
                        this.queuedRequests.TryDequeue(out qr);
                    }
                    else
                    {
                        // Otherwise the first queued request with the derived id is marked
                        // cancelled, and SendQueuedMessage drops it when it reaches the head.
                        foreach (QueuedRequest qr2 in this.queuedRequests)
                        {
                            if (qr2.RequestID != rID)
                            {
                                if (log.IsDebugEnabled)
                                {
                                    log.Debug("XXX - Unexpected request ID. Expected " + qr.RequestID + " received " + rID);
                                }
                            }
                            else
                            {
                                qr2.Cancelled = true;
                                if (log.IsDebugEnabled)
                                {
                                    log.Debug("XXX - Removing request ID " + qr.RequestID);
                                }
                                break;
                            }
                        }
                    }

                    // Runs whenever the queue was not empty on entry, so the next waiting request
                    // is sent.
                    this.SendQueuedMessage();
                }
            }
        }

        /// <summary>
        /// Requests again the three finest widths: time and sales, zero-minute and one-minute.
        /// Nothing happens without a builder.
        /// </summary>
        internal void ReRequestStaleTicks()
        {
            lock (this.barBuildObj)
            {
                if (barCacheBuilder == null)
                {
                    return;
                }
                this.barCacheBuilder.ReRequest(this, PrimitiveBarWidth.TIME_AND_SALES);
                this.barCacheBuilder.ReRequest(this, PrimitiveBarWidth.ZERO_MINUTE);
                this.barCacheBuilder.ReRequest(this, PrimitiveBarWidth.ONE_MINUTE);
            }
        }

        internal void ReRequestStaleIntraday()
        {
            lock (this.barBuildObj)
            {
                if (barCacheBuilder == null)
                {
                    return;
                }
                this.barCacheBuilder.ReRequest(this, PrimitiveBarWidth.INTRADAY);
            }
        }

        internal void ReRequestStaleDaily()
        {
            lock (this.barBuildObj)
            {
                if (barCacheBuilder == null)
                {
                    return;
                }
                this.barCacheBuilder.ReRequest(this, PrimitiveBarWidth.DAILY);
            }
        }

        /// <summary>
        /// Each cache getter reads under barBuildObj and returns null while no builder exists.
        /// </summary>
        internal override BarCache TimeAndSalesCache
        {
            get
            {
                lock (barBuildObj)
                {
                    if (this.barCacheBuilder == null)
                    {
                        return null;
                    }
                    return this.barCacheBuilder.TimeAndSalesCache;
                }
            }
        }
        internal override BarCache ZeroMinuteCache
        {
            get
            {
                lock (barBuildObj)
                {
                    if (this.barCacheBuilder == null)
                    {
                        return null;
                    }
                    return this.barCacheBuilder.ZeroMinuteCache;
                }
            }
        }
        internal override BarCache OneMinuteCache
        {
            get
            {
                lock (barBuildObj)
                {
                    if (this.barCacheBuilder == null)
                    {
                        return null;
                    }
                    return this.barCacheBuilder.OneMinuteCache;
                }
            }
        }
        internal override BarCache IntradayCache
        {
            get
            {
                lock (barBuildObj)
                {
                    if (this.barCacheBuilder == null)
                    {
                        return null;
                    }
                    return this.barCacheBuilder.IntradayCache;
                }
            }
        }
        internal override BarCache DailyCache
        {
            get
            {
                lock (barBuildObj)
                {
                    if (this.barCacheBuilder == null)
                    {
                        return null;
                    }
                    return this.barCacheBuilder.DailyCache;
                }
            }
        }

        public override string ToString()
        {
            // Shows the lookup inum in hex. Example: 0x20000001 is shown as "Inum=0x20000001".
            return base.ToString() + ", Inum=0x" + Convert.ToString(this.LookupInum, 16);
        }
        public string ToFullString()
        {
            // Any exception while building the text is logged, and the short ToString form is
            // returned.
            try
            {
                return "Id=" + this.Id + ", LookupSymbol=" + this.LookupSymbol + ", State=" + this.State +
                ", LookupInum=0x" + Convert.ToString(this.LookupInum, 16) +
                        (this.InstData.Description.Length > 0 ? ", Desc=" + this.InstData.Description : "") +
                        ", numInstHandlers=" + this.NumInstHandlers() + ", numInstFieldWatchers=" + this.NumInstFieldWatchers + ", numBarCacheWatchers=" + this.NumBarCacheWatchers + ", numRelatedInsts=" + this.NumRelatedInsts() + ", serverAutoUpdate=" + this.ServerAutoUpdate + (this.barCacheBuilder != null ? " [" + this.barCacheBuilder + "]" : "");
            }
            catch (Exception exc)
            {
                log.Warn(exc, exc);
                return this.ToString();
            }
        }

        /// <summary>
        /// A bar request waiting in the queue, either a window request or a time-range request. The
        /// constructor used decides which: WindowState is non-null only for the window form.
        /// </summary>
        private class QueuedRequest
        {
            /// <summary>
            /// Used only to format the start and end times in ToString.
            /// </summary>
            internal const string TICK_COUNT_FORMAT = "MM/dd/yyyy HH:mm:ss";
            private DateTime startTime;
            private DateTime endTime;
            private PrimitiveBarWidth barWidth;
            private BarWindowState windowState;
            private ushort requestID;

            /// <summary>
            /// Set by ClearPreviousBarRequests or BarRequestFulfilled; SendQueuedMessage drops a
            /// cancelled request when it reaches the head.
            /// </summary>
            private bool cancelled;

            internal DateTime StartTime
            {
                get { return this.startTime; }
            }

            internal DateTime EndTime
            {
                get { return this.endTime; }
            }

            internal PrimitiveBarWidth BarWidth
            {
                get { return this.barWidth; }
            }

            internal BarWindowState WindowState
            {
                get { return this.windowState; }
            }

            internal ushort RequestID
            {
                get { return this.requestID; }
            }

            internal bool Cancelled
            {
                get { return this.cancelled; }
                set { this.cancelled = value; }
            }

            /// <summary>
            /// Time-range form, which leaves WindowState null.
            /// </summary>
            internal QueuedRequest(DateTime startTime, DateTime endTime, PrimitiveBarWidth barWidth, ushort requestID)
            {
                this.startTime = startTime;
                this.endTime = endTime;
                this.barWidth = barWidth;
                this.requestID = requestID;
            }

            /// <summary>
            /// Window form; the start and end times stay at DateTime.MinValue.
            /// </summary>
            internal QueuedRequest(BarWindowState windowState, PrimitiveBarWidth barWidth, ushort requestID)
            {
                this.windowState = windowState;
                this.barWidth = barWidth;
                this.requestID = requestID;
            }

            public override string ToString()
            {
                if (this.windowState != null)
                {
                    return "window:" + this.windowState + ", bw:" + this.barWidth + ", rid:" + this.requestID + (this.cancelled ? " cancelled" : "");
                }
                else
                {
                    return "st: " + this.startTime.ToString(TICK_COUNT_FORMAT) + ", end:" + this.endTime.ToString(TICK_COUNT_FORMAT) + ", bw:" + this.barWidth + ", rid:" + this.requestID + (this.cancelled ? " cancelled" : "");
                }
            }
        }
    }
}
