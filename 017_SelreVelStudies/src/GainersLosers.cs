/*
 * Plots, for each chart bar, the last price of the prefix+GAIN instrument minus that of the
 * prefix+LOSE instrument as a two-color histogram. Calculate lazily builds two time-series caches
 * (slot 0 for gain, slot 1 for lose) and watches both instruments. It also pushes data-rule,
 * bar-width and bar-window changes into both caches, and a pass that applied any of these skips
 * the calculation. Once both feeds are ready, CalculateGainersLosers aligns the two close series
 * to the chart timestamps and subtracts them. A changed Prefix tears down the watched pair and
 * starts a new one.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    public class GainersLosers : StudyMultipleTSC
    {
        #region FIELD
        /// <summary>
        /// Holds the cache passed to the latest Calculate. It is used to clear that cache's change
        /// flags and to request recalculation from OnDataChanged and ResetExtraSymbol.
        /// </summary>
        private StudyCache previousCache;
        private static TSCDescriptor[] Descriptors = new TSCDescriptor[] {
            TSCDescriptor.LAST};
        #endregion

        #region PROPERTIES
        /// <summary>
        /// These accessors fix which slot is gain and which is lose: gain goes through FirstInst
        /// and InstUpdateList[0], lose through InstList[1] and InstUpdateList[1].
        /// CreateInternalTSCs must have filled both slots first.
        /// </summary>
        private IInstrument InstGain
        {
            get { return FirstInst; }
            set { FirstInst = value; }
        }
        private IInstrument InstLose
        {
            get { return InstList[1]; }
            set { InstList[1] = value; }
        }
        private InstUpdate InstUpdateGain
        {
            get { return InstUpdateList[0]; }
            set { InstUpdateList[0] = value; }
        }
        private InstUpdate InstUpdateLose
        {
            get { return InstUpdateList[1]; }
            set { InstUpdateList[1] = value; }
        }

        /// <summary>
        /// Appended to Prefix to form the two watched symbols, so prefix "SET" watches "SETGAIN"
        /// and "SETLOSE".
        /// </summary>
        public const string GAIN = "GAIN";
        public const string LOSE = "LOSE";
        #endregion
        #region CONSTRUCTOR
        public GainersLosers()
        {
            Parameters = new GainersLosersParameters();
            DefaultScale = AspenScale.AspenScaleInteger;

            Lines.Add(new StudyLine(Resources.Line, 1, ThemeColors.histogramUp3, PlotType.Histogram));

            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColors.histogramUp3;
            Lines[0].DownColor = ThemeColors.histogramDown3;
        }
        #endregion

        #region PUBLIC OVERIDE
        public override void Calculate(StudyCache cache)
        { 
            try
            {
                GainersLosersParameters parms = (GainersLosersParameters)Parameters;
                // The previous bar-back count is read before previousCache is overwritten. On the
                // first call it is 0, which keeps barBacksChanged false.
                int previousBarBacks = previousCache != null ? previousCache.ActualBarBacks : 0;
                previousCache = cache;

                // The two caches are created once, on the first Calculate, because they need this
                // cache's core, bar queue, width and data rules.
                if (TSCs == null)
                {
                    CreateInternalTSCs(cache);
                }

                bool startWatching = false;

                // Watching starts whenever either instrument is still unresolved, including after
                // FindInstrument found nothing on an earlier pass, so the lookup is retried on
                // every Calculate.
                if (InstGain == null || InstLose == null)
                {
                    startWatching = true;
                }
                else if (!InstGain.Symbol.StartsWith(parms.Prefix) || !InstLose.Symbol.StartsWith(parms.Prefix))
                {
                    if (TSCs != null)
                    {
                        EndWatching();
                    }

                    // Suppose the watched symbol is "SETGAIN" and Prefix is now "ABC". Both feeds
                    // are dropped, and "SET" (the first three characters of the gain symbol)
                    // becomes PreviousExtraSymbol. Both instrument slots are then cleared so that
                    // new instruments are looked up.
                    parms.PreviousExtraSymbol = InstGain.Symbol.Substring(0, 3);
                    InstGain = InstLose = null;

                    startWatching = true;
                }

                if (startWatching)
                {
                    // ExtraSymbol records the gain symbol even if FindInstrument then fails to
                    // resolve it.
                    parms.ExtraSymbol = parms.Prefix + GAIN;
                    StartWatching(cache, parms.Prefix);
                }

                bool dataRulesChanged = false;
                // New data rules are copied into both caches. The flag is then cleared on this
                // cache (previousCache is the current cache by now) and on its master, so the
                // change is handled once.
                if (cache.DataRulesChanged)
                {
                    DataRulesChanged(cache.DataRules);
                    previousCache.DataRulesChanged = false;

                    if (previousCache.MasterCache != null)
                    {
                        previousCache.MasterCache.DataRulesChanged = false;
                    }
                    dataRulesChanged = true;
                }

                bool barBacksChanged = false;
                // Bar backs count as changed only with TSE on and a known previous count. For
                // example, 500 then 800 is a change, while 500 then 0 is not.
                if (cache.EnableTSE && previousBarBacks > 0)
                {
                    barBacksChanged = cache.ActualBarBacks > 0 && cache.ActualBarBacks != previousBarBacks;
                }

                // Only the first cache is compared, because both caches are always given the same
                // width. When it differs, each cache gets the new width and, with TSE on, each
                // resolved symbol is requested again.
                if (!FirstTSC.BarWidth.Equals(cache.BarWidth))
                {
                    for (int i = 0; i < TSCs.Count; i++)
                    {
                        TSCs[i].BarWidth = cache.BarWidth;

                        if (cache.EnableTSE && InstUpdateList[i] != null)
                        {
                            RequetTSSExtraSymbolOnPropertyChanged(cache, InstUpdateList[i].Instrument.Symbol);
                        }
                    }
                    dataRulesChanged = true;
                }

                // The bar window is reapplied to both caches when the chart window moved or, with
                // TSE on, the bar-back count changed. Symbols are requested again only in the
                // bar-back case.
                if ( cache.BarWindowChanged || (cache.EnableTSE && barBacksChanged) )
                {
                    for (int i = 0; i < TSCs.Count; i++)
                    {
                        if (cache.EnableTSE && barBacksChanged && InstUpdateList[i] != null)
                        {
                            RequetTSSExtraSymbolOnPropertyChanged(cache, InstUpdateList[i].Instrument.Symbol);
                        }

                        SetBarWindow(TSCs[i], cache);
                    }

                    previousCache.BarWindowChanged = false;

                    dataRulesChanged = true;

                    if (previousCache.MasterCache != null)
                    {
                        previousCache.MasterCache.BarWindowChanged = false;
                    }
                }

                // A pass that applied any change keeps the previous line and skips the
                // calculation. IsReady additionally requires both instrument updates to be present
                // and ready.
                if (!dataRulesChanged && IsReady())
                {
                     CalculateGainersLosers(cache, parms);
                }
            }
            catch (Exception exception)
            {
                // Both {0} placeholders take the prefix, giving for example "[SETGAIN-SETLOST]".
                Console.WriteLine("[{0}GAIN-{0}LOST] Calculate error:{1}", (Parameters as GainersLosersParameters).Prefix, exception.Message);
            }
        }

        private void CalculateGainersLosers(StudyCache cache, GainersLosersParameters parms)
        {
            try
            {
                // With TSE on, the series come from the per-symbol dynamic caches. Otherwise
                // closes come from the instrument updates and times from GetTimeArrayBySymbol.
                StudyCacheDynamic extraCacheGain = cache.EnableTSE ? GetStudyCacheBySymbol(parms.Prefix + GAIN) : null;
                StudyCacheDynamic extraCacheLose = cache.EnableTSE ? GetStudyCacheBySymbol(parms.Prefix + LOSE) : null;

                IList<double> extraCloseArrayGain = cache.EnableTSE ? extraCacheGain.CloseSeries : InstUpdateGain.CloseSeries;
                IList<double> extraCloseArrayLose = cache.EnableTSE ? extraCacheLose.CloseSeries : InstUpdateLose.CloseSeries;

                IList<DateTime> extraTimeArrayGain = cache.EnableTSE ? extraCacheGain.TimeSeries : GetTimeArrayBySymbol(parms.Prefix + GAIN);
                IList<DateTime> extraTimeArrayLose = cache.EnableTSE ? extraCacheLose.TimeSeries : GetTimeArrayBySymbol(parms.Prefix + LOSE);

                // If the chart closes or either close series is missing, Line.DataArray is left
                // unchanged.
                if (cache.CloseSeries == null || extraCloseArrayGain == null || extraCloseArrayLose == null)
                {
                    return;
                }

                int tCount = cache.CloseSeries.Count;
                IList<DateTime> tTimeArray = cache.TimeSeries;

                List<double> slResult = new List<double>(tCount);

                // Each chart bar that has a timestamp gets gain close minus lose close at that
                // same timestamp, or NaN. For example, gain 120 and lose 80 give 40, and a lose
                // series lacking that time gives NaN. Bars past the end of TimeSeries get no
                // entry, so the result can be shorter than CloseSeries.
                for (int iT = 0; iT < tCount; iT++)
                {
                    double slValue = double.NaN;

                    if (tTimeArray.Count > iT)
                    {
                        DateTime tTime = tTimeArray[iT];

                        // IndexOf is a linear scan, so the loop costs the number of chart bars
                        // times the number of extra bars.
                        int iG = extraTimeArrayGain.IndexOf(tTime);
                        if (iG != -1 && extraCloseArrayGain.Count > iG)
                        {

                            int iL = extraTimeArrayLose.IndexOf(tTime);
                            if (iL > -1 && extraCloseArrayLose.Count > iL && !double.IsNaN(extraCloseArrayGain[iG]) && !double.IsNaN(extraCloseArrayLose[iL]))
                            {
                                slValue = extraCloseArrayGain[iG] - extraCloseArrayLose[iL];
                            }
                        }

                        slResult.Add(slValue);
                    }
                }

                Line.DataArray = slResult;

                if (Line.DataArray != null)
                {
                    Function.SetDisplayColor(Line, true, 0);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("[{0}GAIN-{0}LOST] CalculateGainersLosers error:{1}", (Parameters as GainersLosersParameters).Prefix, exception.Message);
            }
        }
        #endregion
        #region PRIVATE METHOD
        /// <summary>
        /// Each symbol is resolved separately. An unresolved symbol leaves its slot null, so
        /// Calculate retries it on the next pass. With TSE on, each symbol that is found is also
        /// added to the DB cache and requested.
        /// </summary>
        private void StartWatching(StudyCache cache, string prefix)
        {
            // Gain instrument
            string gainSymbol = prefix + GAIN;
            IInstrument newGainInstrument = cache.InstHandler.FindInstrument(gainSymbol);

            if (newGainInstrument != null)
            {
                InstGain = newGainInstrument;
                TSCs[0].StartWatching(new IInstrument[] { InstGain }, Descriptors);
                if (cache.EnableTSE)
                {
                    AddDBCacheExtraSymbol(gainSymbol);
                    RequetTSSExtraSymbolOnPropertyChanged(cache, gainSymbol);
                }

            }
            // Lose instrument
            string loseSymbol = prefix + LOSE;
            IInstrument newLoseInstrument = cache.InstHandler.FindInstrument(loseSymbol);

            if (newLoseInstrument != null)
            {
                InstLose = newLoseInstrument;
                TSCs[1].StartWatching(new IInstrument[] { InstLose }, Descriptors);
                if (cache.EnableTSE)
                {
                    AddDBCacheExtraSymbol(loseSymbol);
                    RequetTSSExtraSymbolOnPropertyChanged(cache, loseSymbol);
                }
            }
        }
        /// <summary>
        /// Stops both feeds and drops their DB cache entries. Clearing the update slots makes
        /// IsReady false until new updates arrive. Both instruments must be non-null here, and
        /// Calculate checks this before calling.
        /// </summary>
        private void EndWatching()
        {
            TSCs[0].EndWatching(InstGain);

            TSCs[1].EndWatching(InstLose);

            RemoveDbCache(InstGain.Symbol);
            RemoveDbCache(InstLose.Symbol);

            for (int i = 0; i < 2; i++)
            {
                InstUpdateList[i] = null;
            }
        }

        private void DataRulesChanged(DataRules dataRules)
        {
            for (int i = 0; i < TSCs.Count; i++)
            {
                TSCs[i].TSCDataRules = dataRules;
            }
        }
        /// <summary>
        /// Returns true only when every update slot holds an update whose symbol reports data
        /// ready.
        /// </summary>
        private bool IsReady()
        {
            for (int i = 0; i < InstUpdateList.Count; i++)
            {
                if (InstUpdateList[i] == null || !DataReady(InstUpdateList[i].Instrument.Symbol))
                    return false;
            }
            return true;
        }

        private void CreateInternalTSCs(StudyCache cache)
        {
            this.EnableTSE = cache.EnableTSE;
            TSCs = new List<TimeSeriesCache>();
            InstList = new List<IInstrument>();
            InstUpdateList = new List<InstUpdate>();

            // Each of the two slots starts with a new cache plus null instrument and update
            // placeholders. This keeps the index 0 and 1 accessors valid before any instrument is
            // found.
            for (int i = 0; i < 2; ++i )
            {
                TimeSeriesCache tsc = new TimeSeriesCache(cache.CoreMain, new DQDelegateOld(this.HandleDataChanged), Dispatcher, cache.BarQueue, false);
                tsc.BarWidth = cache.BarWidth;
                tsc.TSCDataRules = cache.DataRules;
                SetBarWindow(tsc, cache);
                TSCs.Add(tsc);
                InstList.Add(null);
                InstUpdateList.Add(null);
            }
        }

        /// <summary>
        /// When the base reset succeeds, Prefix is taken from the parameters' ExtraSymbol and the
        /// last cache is notified. The next Calculate then compares the watched symbols against
        /// that prefix.
        /// </summary>
        public override void ResetExtraSymbol()
        {
            StudyMultipleTSCParameters parms = Parameters as StudyMultipleTSCParameters;

            if (parms.ResetExtraSymbol())
            {
                (Parameters as GainersLosersParameters).Prefix = parms.ExtraSymbol;
                previousCache.OnCacheInsideStudyChg(this);
            }
        }
        #endregion

        #region PROTECTED OVERIDE
        protected override void OnDataChanged(object parameter, DataEventArgs dataEventArgs)
        {
            // Recalculation is requested only once both feeds are present and report ready.
            if ( (InstUpdateGain != null && InstUpdateLose != null) && (DataReady(InstUpdateGain.Instrument.Symbol) && DataReady(InstUpdateLose.Instrument.Symbol)) )
            {
                previousCache.OnCacheInsideStudyChg(this);
            }
        }
        #endregion
    }
}
