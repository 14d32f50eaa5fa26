/*
 * Base for studies that follow one or more instruments through TimeSeriesCache objects and, when
 * TSE is enabled, splice live bars onto separately delivered history for each extra symbol.
 * CreateInternalTSC builds the first cache with HandleDataChanged as its callback. Each update
 * records the symbol's time array and latest InstUpdate, merges when TSE is on, then calls the
 * subclass's OnDataChanged. History arrives through HandleTSEDBResponse, which stores it per
 * symbol and runs the same merge. The symbol dictionaries must be created by
 * InitialAddDBCacheExtraSymbol or AddDBCacheExtraSymbol before lookups, and request keys are
 * remembered so that an unchanged request is not sent again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    public abstract class StudyMultipleTSC : Study
    {
        private bool _enableTSE;
        private List<TimeSeriesCache> _tscs;
        private List<IInstrument> _inst;
        private List<InstUpdate> _instUpdate;
        private List<string> _sentTSSRequestState; //This list identifies the sent TSS request state
        /// <summary>
        /// Latest time array per symbol, created lazily by SetTimeArrayBySymbol. It stays null
        /// until the first update arrives, so GetTimeArrayBySymbol and RemoveDbCache depend on an
        /// update having come first.
        /// </summary>
        private Dictionary<string, List<DateTime>> _instTimeArrayBySymbol;

        /// <summary>
        /// History cache per extra symbol. A null value marks a symbol that is registered but still
        /// waiting for its HandleTSEDBResponse.
        /// </summary>
        private Dictionary<string, StudyCacheDynamic> _dbCacheBySymbol;

        /// <summary>
        /// Result of the last merge per symbol, read back by GetStudyCacheBySymbol.
        /// </summary>
        private Dictionary<string, StudyCacheDynamic> _mergeCacheBySymbol;

        protected abstract void OnDataChanged(object sender, DataEventArgs dataEventArgs);

        public virtual void ResetExtraSymbol()
        {
        }

        /// <summary>
        /// Stores the cache's EnableTSE flag before building the series cache, because
        /// HandleDataChanged and DataReady branch on it. An explicit barWidthVal overrides the
        /// cache's bar width.
        /// </summary>
        protected virtual void CreateInternalTSC(StudyCache cache, BarWidthVal barWidthVal = null)
        {
            _enableTSE = cache.EnableTSE;
            FirstTSC = new TimeSeriesCache(cache.CoreMain, HandleDataChanged, Dispatcher, cache.BarQueue, _enableTSE);
            if (barWidthVal == null)
                FirstTSC.BarWidth = cache.BarWidth;
            else
                FirstTSC.BarWidth = barWidthVal;
            FirstTSC.TSCDataRules = cache.DataRules;
            SetBarWindow(FirstTSC, cache);
        }

        protected virtual void SetBarWindow(TimeSeriesCache tsc, StudyCache cache)
        {
            // With TSE, only one bar back is requested, and older bars then come from the
            // per-symbol history that MergeDataSeries splices in. Otherwise the larger of the
            // window's BarsBack and ActualBarBacks is used, e.g. BarsBack 100 with ActualBarBacks
            // 250 gives 250.
            BarWindowState bw = cache.BarWindow;
            //EnableTSE
            if (cache.EnableTSE)
            {
                tsc.SetBarWindow(bw.RefBarTime, 1, bw.BarsForward);
            }
            else
            {
                int barsBack = bw.BarsBack < cache.ActualBarBacks ? cache.ActualBarBacks : bw.BarsBack;
                tsc.SetBarWindow(bw.RefBarTime, barsBack, bw.BarsForward);
            }
        }

        protected List<TimeSeriesCache> TSCs
        {
            get
            {
                return _tscs;
            }

            set
            {
                _tscs = value;
            }
        }

        protected List<IInstrument> InstList
        {
            get
            {
                return _inst;
            }

            set
            {
                _inst = value;
            }
        }

        protected List<InstUpdate> InstUpdateList
        {
            get
            {
                return _instUpdate;
            }

            set
            {
                _instUpdate = value;
            }
        }

        /// <summary>
        /// Slot 0 of TSCs. The setter creates the list when it is null, but on an existing empty
        /// list the index assignment throws ArgumentOutOfRangeException. FirstInst and
        /// FirstInstUpdate follow the same pattern.
        /// </summary>
        protected TimeSeriesCache FirstTSC
        {
            get
            {
                if (_tscs == null || _tscs.Count <= 0) return null;
                return TSCs[0];
            }

            set
            {
                if (_tscs == null)
                {
                    _tscs = new List<TimeSeriesCache>() { value };
                }
                else TSCs[0] = value;
            }
        }

        protected IInstrument FirstInst
        {
            get
            {
                if (_inst == null || _inst.Count <= 0) return null;
                return _inst[0];
            }

            set
            {
                if (_inst == null)
                {
                    _inst = new List<IInstrument>() { value };
                }
                else _inst[0] = value;
            }
        }

        protected InstUpdate FirstInstUpdate
        {
            get
            {
                if (_instUpdate == null || _instUpdate.Count <= 0) return null;
                return _instUpdate[0];
            }

            set
            {
                if (_instUpdate == null)
                {
                    _instUpdate = new List<InstUpdate>() { value };
                }
                else _instUpdate[0] = value;
            }
        }

        /// <summary>
        /// Returns null for an unknown symbol, but the dictionary itself must already exist.
        /// </summary>
        protected List<DateTime> GetTimeArrayBySymbol(string symbol)
        {
            if (_instTimeArrayBySymbol.ContainsKey(symbol) == false) return null;
            return _instTimeArrayBySymbol[symbol];
        }

        protected bool EnableTSE
        {
            get
            {
                return _enableTSE;
            }

            set
            {
                _enableTSE = value;
            }
        }

        /// <summary>
        /// Returns null when the symbol was never registered, and also while a registered symbol
        /// has not been merged yet.
        /// </summary>
        protected StudyCacheDynamic GetStudyCacheBySymbol(string symbol)
        {
            if (_mergeCacheBySymbol.ContainsKey(symbol) == false) return null;
            return _mergeCacheBySymbol[symbol];
        }

        /// <summary>
        /// Clears the series of the cache being replaced before swapping in the new one, so
        /// anything still holding the old cache sees it emptied.
        /// </summary>
        protected void SetMergeCacheBySymbol(string symbol, StudyCacheDynamic mergeCache)
        {
            if (_mergeCacheBySymbol.ContainsKey(symbol))
            {
                if (_mergeCacheBySymbol[symbol] != null)
                {
                    _mergeCacheBySymbol[symbol].ClearDataSeries();
                }
                _mergeCacheBySymbol[symbol] = mergeCache;
            }
            else
            {
                _mergeCacheBySymbol.Add(symbol, mergeCache);
            }
        }

        /// <summary>
        /// Resets both dictionaries so they hold only this symbol, with null placeholders until its
        /// history and a merge arrive.
        /// </summary>
        protected void InitialAddDBCacheExtraSymbol(string symbol)
        {
            if (_dbCacheBySymbol == null)
            {
                _dbCacheBySymbol = new Dictionary<string, StudyCacheDynamic>();
            }
            else
            {
                _dbCacheBySymbol.Clear();
            }
            if (_mergeCacheBySymbol == null)
            {
                _mergeCacheBySymbol = new Dictionary<string, StudyCacheDynamic>();
            }
            else
            {
                _mergeCacheBySymbol.Clear();
            }
            _dbCacheBySymbol.Add(symbol, null);
            _mergeCacheBySymbol.Add(symbol, null);
        }


        /// <summary>
        /// Registers another symbol without clearing the others. Dictionary.Add throws
        /// ArgumentException if the symbol is already present.
        /// </summary>
        protected void AddDBCacheExtraSymbol(string symbol)
        {
            if (_dbCacheBySymbol == null)
            {
                _dbCacheBySymbol = new Dictionary<string, StudyCacheDynamic>();
            }
            if (_mergeCacheBySymbol == null)
            {
                _mergeCacheBySymbol = new Dictionary<string, StudyCacheDynamic>();
            }
            _dbCacheBySymbol.Add(symbol, null);
            _mergeCacheBySymbol.Add(symbol, null);
        }


        /// <summary>
        /// The request key joins the symbol, the bar width and ActualBarBacks with underscores, so
        /// a change in any of them yields a new key. When the key is new, earlier keys starting
        /// with the symbol are dropped and watching starts. An unchanged key sends nothing.
        /// </summary>
        protected void RequetTSSExtraSymbolOnPropertyChanged(StudyCache cache, string symbol, BarWidthVal barWidth = null)
        {
            if (barWidth == null)
            {
                barWidth = cache.BarWidth;
            }
            string requestKeyString = symbol + "_" + barWidth + "_" + cache.ActualBarBacks;

            if (_sentTSSRequestState == null)
            {
                _sentTSSRequestState = new List<string>();
            }

            if (_sentTSSRequestState.Contains(requestKeyString) == false)
            {
                _sentTSSRequestState = _sentTSSRequestState.Where(item => !item.StartsWith(symbol)).ToList();
                _sentTSSRequestState.Add(requestKeyString);
                cache.StartWatchingTSSExtraSymbol(this, symbol, cache);
            }
        }

        /// <summary>
        /// Ignores payloads that are not DataEventArgs and any update that arrives before FirstTSC
        /// exists. Only the first InstUpdate of an update is used.
        /// </summary>
        protected void HandleDataChanged(object sender, object parameters)
        {
            var eventArgs = parameters as DataEventArgs;
            if (eventArgs == null || FirstTSC == null)
            {
                return;
            }

            if (eventArgs.InstUpdates.Count > 0)
            {
                InstUpdate instUpdate = eventArgs.InstUpdates[0];
                string symbol = instUpdate.Instrument.Symbol;
                SetTimeArrayBySymbol(symbol, eventArgs.TimeArray);
                // For GainersLosers the update goes to slot 0 or slot 1, depending on whether the
                // symbol contains GAIN or LOSE. This needs InstUpdateList to hold at least two
                // entries, and a symbol with neither text is not stored.
                if (this is GainersLosers)
                {
                    if (symbol.Contains("GAIN"))
                    {
                        InstUpdateList[0] = instUpdate;
                    }
                    else if (symbol.Contains("LOSE"))
                    {
                        InstUpdateList[1] = instUpdate;
                    }
                }
                else FirstInstUpdate = instUpdate;
                // The merge runs before OnDataChanged, so the subclass is notified after this
                // symbol's merged cache is stored.
                if (EnableTSE)
                {
                    MergeDataSeries(symbol);
                }
                OnDataChanged(parameters, eventArgs);
            }
        }

        /// <summary>
        /// With TSE, the symbol is ready only when some stored InstUpdate has that symbol and its
        /// history cache has arrived. Without TSE, any first update is enough and the symbol is not
        /// checked.
        /// </summary>
        protected bool DataReady(string symbol)
        {
            if (EnableTSE)
            {
                if (_instUpdate == null ||
                    (_instUpdate.Where(item => item != null && item.Instrument.Symbol == symbol)).FirstOrDefault() == null ||
                    GetExtraSymbolDbCache(symbol) == null)
                {
                    return false;
                }
                else return true;
            }
            return FirstInstUpdate != null;

        }

        /// <summary>
        /// Under TSE this forgets the symbol's time array, history and merge. The whole request-key
        /// list is cleared, so the next request call sends again for every symbol.
        /// </summary>
        protected void RemoveDbCache(string symbol)
        {
            if (EnableTSE)
            {
                _instTimeArrayBySymbol.Remove(symbol);
                _dbCacheBySymbol.Remove(symbol);
                _mergeCacheBySymbol.Remove(symbol);
                _sentTSSRequestState.Clear();
            }
        }


        private void SetTimeArrayBySymbol(string symbol, List<DateTime> timeArray)
        {
            if (_instTimeArrayBySymbol == null)
            {
                _instTimeArrayBySymbol = new Dictionary<string, List<DateTime>>();
            }

            if (_instTimeArrayBySymbol.ContainsKey(symbol))
            {
                _instTimeArrayBySymbol[symbol] = timeArray;
            }
            else
            {
                _instTimeArrayBySymbol.Add(symbol, timeArray);
            }
        }

        /// <summary>
        /// TryGetValue leaves value null when the symbol is missing, so a missing symbol and
        /// history that has not arrived both read as null.
        /// </summary>
        private StudyCacheDynamic GetExtraSymbolDbCache(string symbol)
        {
            StudyCacheDynamic value;
            _dbCacheBySymbol.TryGetValue(symbol, out value);
            return value;
        }

        /// <summary>
        /// Builds a merged cache from the symbol's history plus the live bars. If the first live
        /// time is found in the history, every row from that index to the end is removed before the
        /// live bars are appended. For example, history T0..T9 with live bars starting at T7 keeps
        /// T0..T6 and then adds the live bars. If the time is not found, the live bars follow all
        /// of the history.
        /// </summary>
        private void MergeDataSeries(string symbol)
        {
            if (DataReady(symbol))
            {
                var mergeCache = new StudyCacheDynamic((StudyCache)GetExtraSymbolDbCache(symbol));
                var inst = FirstInstUpdate;
                var instTimeArray = GetTimeArrayBySymbol(symbol);

                // Under GainersLosers the LOSE symbol takes its bars from slot 1; every other case
                // uses slot 0.
                if (this is GainersLosers)
                {
                    if (!symbol.Contains("GAIN") && symbol.Contains("LOSE"))
                    {
                        inst = InstUpdateList[1];
                    }
                }

                bool hasVolume = inst.VolumeSeries != null;
                DateTime tscStarTime = instTimeArray[0];
                int instIndex = mergeCache.TimeSeries.IndexOf(tscStarTime);
                if (instIndex >= 0)
                {
                    // Rows are removed from the end so that lower indexes stay valid. Price and
                    // volume rows are removed only where they exist, since TimeSeries can be
                    // longer than OpenSeries.
                    for (int i = mergeCache.TimeSeries.Count - 1; i >= instIndex; i--)
                    {
                        mergeCache.TimeSeries.RemoveAt(i);
                        if (i < mergeCache.OpenSeries.Count)
                        {
                            mergeCache.OpenSeries.RemoveAt(i);
                            mergeCache.HighSeries.RemoveAt(i);
                            mergeCache.LowSeries.RemoveAt(i);
                            mergeCache.CloseSeries.RemoveAt(i);
                            mergeCache.VolumeSeries.RemoveAt(i);
                        }
                    }

                    // Drops trailing times that have no close, so times and closes have equal
                    // lengths before appending.
                    if (mergeCache.TimeSeries.Count > mergeCache.CloseSeries.Count)
                    {
                        for (int i = mergeCache.TimeSeries.Count - 1; i >= mergeCache.CloseSeries.Count; i--)
                        {
                            mergeCache.TimeSeries.RemoveAt(i);
                        }
                    }
                }

                // Live bars are copied by index up to the count of CloseSeries, with NaN for a
                // missing open, high or low series. Volume is appended only when the live update
                // carries it.
                for (int i = 0; i < inst.CloseSeries.Count; i++)
                {
                    double openPrice = inst.OpenSeries != null ? inst.OpenSeries[i] : double.NaN;
                    double highPrice = inst.HighSeries != null ? inst.HighSeries[i] : double.NaN;
                    double lowPrice = inst.LowSeries != null ? inst.LowSeries[i] : double.NaN;
                    double closePrice = inst.CloseSeries != null ? inst.CloseSeries[i] : double.NaN;

                    mergeCache.OpenSeries.Add(openPrice);
                    mergeCache.HighSeries.Add(highPrice);
                    mergeCache.LowSeries.Add(lowPrice);
                    mergeCache.CloseSeries.Add(closePrice);
                    mergeCache.TimeSeries.Add(instTimeArray[i]);
                    if (hasVolume)
                    {
                        mergeCache.VolumeSeries.Add(inst.VolumeSeries[i]);
                    }

                }
                SetMergeCacheBySymbol(symbol, mergeCache);
            }
        }

        /// <summary>
        /// Stores the history under its ExtraSymbol, adding or replacing, then merges and notifies
        /// the subclass with null DataEventArgs, so OnDataChanged must accept a null argument.
        /// </summary>
        public void HandleTSEDBResponse(StudyCacheDynamic studyCacheDynamic)
        {
            _dbCacheBySymbol[studyCacheDynamic.ExtraSymbol] = studyCacheDynamic;
            MergeDataSeries(studyCacheDynamic.ExtraSymbol);
            OnDataChanged(studyCacheDynamic, null);
        }

        /// <summary>
        /// Always null, so the TimeSeriesCache built in CreateInternalTSC receives a null
        /// dispatcher.
        /// </summary>
        public Dispatcher Dispatcher { get { return null; } }
    }
}
