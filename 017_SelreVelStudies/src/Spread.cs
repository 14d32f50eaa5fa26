/*
 * For each bar of the chart's own series, plots its close minus the close of a second instrument
 * at the same bar time, optionally as a percentage of that second close, with a dashed zero line.
 * Calculate keeps an internal TSC watching the base instrument named in the parameters and swaps
 * it when that symbol changes. It passes data-rule, bar-width and bar-window changes on to the
 * TSC. Any such change marks the pass as processed, and the spread is not recomputed until a later
 * pass with ready data. With TSE on, the second series comes from a per-symbol study cache instead
 * of FirstInstUpdate. OnDataChanged and ResetExtraSymbol invoke the last cache's
 * OnCacheInsideStudyChg handler.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Utilities;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace SelreVel.Studies
{
    public class Spread : StudyMultipleTSC
    {
        /// <summary>
        /// Shared by all instances; these are the price fields requested when the base instrument
        /// is watched.
        /// </summary>
        private static TSCDescriptor[] Descriptors = new TSCDescriptor[] { TSCDescriptor.HIGH, TSCDescriptor.LOW, TSCDescriptor.LAST, TSCDescriptor.OPEN };
        /// <summary>
        /// The cache from the latest Calculate. It is reassigned at the top of each pass, so the
        /// flag resets and callbacks that follow act on the current cache.
        /// </summary>
        private StudyCache previousCache;

        public Spread()
        {
            this.Parameters = new SpreadParameters();
            this.Lines.AddRange(new StudyLine[] {
                new StudyLine(SelreVel.Studies.Properties.Resources.Sprd,1,ThemeColor.Line2,  PlotType.Line),
                new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0.0,ThemeColor.Line3,  DashStyles.Dash) 
            });
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.InstrumentDefault;
            this.Lines[0].DownColor = ThemeColor.InstrumentDefaultDown;
        }

        [Browsable(false)]
        public StudyLine SpreadLine { get { return this.Lines[0]; } }

        public override void Calculate(StudyCache cache)
        {
            try
            {
                SpreadParameters parameters = (SpreadParameters)this.Parameters;
                // The bar count must be read before previousCache is overwritten, because step 3
                // compares it with the new cache's count.
                int previousBarCount = (previousCache != null) ? previousCache.ActualBarBacks : 0;
                this.previousCache = cache;
                if (FirstTSC == null)
                    this.CreateInternalTSC(cache);

                // Keeps Symbol equal to the chart instrument's symbol on every pass;
                // SpreadParameters upper-cases it when it is set.
                if (cache.Instrument != null && cache.Instrument.Symbol != parameters.Symbol)
                {
                    //master symbol not matched, change symbol;
                    parameters.Symbol = cache.Instrument.Symbol;
                }

                //Step-1: Check Instrument Change
                bool instrumentChanged = false;
                if (this.FirstInst == null)
                {
                    instrumentChanged = true;
                }
                else if (this.FirstInst.Symbol != parameters.BaseSymbol)
                {
                    // The old base instrument stops being watched and its cache is dropped before
                    // FirstInst is cleared, and its symbol is kept in PreviousExtraSymbol.
                    if (FirstTSC != null)
                    {
                        this.FirstTSC.EndWatching(FirstInst);
                        RemoveDbCache(FirstInst.Symbol);
                    }

                    parameters.PreviousExtraSymbol = FirstInst.Symbol;

                    this.FirstInst = null;
                    instrumentChanged = true;
                }

                if (instrumentChanged)
                {
                    IInstrument instrument = cache.InstHandler.FindInstrument(parameters.BaseSymbol);
                    // If the symbol is not found, FirstInst stays null and the lookup is repeated
                    // on the next pass.
                    if (instrument != null)
                    {
                        this.FirstInst = instrument;
                        this.FirstTSC.StartWatching(new IInstrument[] { this.FirstInst }, Descriptors);
                        
                        if (cache.EnableTSE)
                        {
                            //Initial DbCache for Extra Symbol
                            InitialAddDBCacheExtraSymbol(parameters.ExtraSymbol);
                            RequetTSSExtraSymbolOnPropertyChanged(cache, parameters.ExtraSymbol);                           
                        }
                    }
                }

                //Step-2: Check Datarule Change
                bool processed = false;
                if (cache.DataRulesChanged)
                {
                    //process
                    this.FirstTSC.TSCDataRules = cache.DataRules;

                    // At this point previousCache is the same object as cache. This clears the
                    // current cache's flag, and that of its master cache if there is one, so the
                    // next pass does not see the change again.
                    previousCache.DataRulesChanged = false;
                    processed = true;

                    if (previousCache.MasterCache != null)
                        previousCache.MasterCache.DataRulesChanged = false;
                }

                //Step-3: Check Barwidth Change
                bool tssExtraSymbolForBarWidthChanged = false;
                if (cache.EnableTSE && previousBarCount > 0)
                {
                    // With TSE on, a change in ActualBarBacks since the last pass also counts as a
                    // window change. previousBarCount is 0 on the first pass, so nothing is
                    // detected then.
                    tssExtraSymbolForBarWidthChanged = cache.ActualBarBacks > 0 && cache.ActualBarBacks != previousBarCount;
                }

                if (!this.FirstTSC.BarWidth.Equals(cache.BarWidth))
                {                   
                    this.FirstTSC.BarWidth = cache.BarWidth;

                    if (cache.EnableTSE)
                    {                 
                        RequetTSSExtraSymbolOnPropertyChanged(cache, parameters.ExtraSymbol);                      
                    }

                    //process
                    processed = true;
                }

                //Step-4: Check BarWindow Change
                if (cache.BarWindowChanged || (cache.EnableTSE & tssExtraSymbolForBarWidthChanged))
                {
                    if (cache.EnableTSE & tssExtraSymbolForBarWidthChanged )
                    {
                        RequetTSSExtraSymbolOnPropertyChanged(cache, parameters.ExtraSymbol);                       
                    }

                    SetBarWindow(this.FirstTSC, cache);

                    previousCache.BarWindowChanged = false;
                    processed = true;

                    if (previousCache.MasterCache != null)
                        previousCache.MasterCache.BarWindowChanged = false;
                }

                //Step-5:  Calculate Spread
                if (!processed && DataReady(parameters.ExtraSymbol))
                {
                    CalculateSpread(cache, parameters.ExtraSymbol, parameters.Percentage);
                    Function.SetDisplayColor(this.Line, true, 0);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SPRD Calculcate error:{0}", ex.Message);
            }
        }

        private void CalculateSpread(StudyCache cache, string extraSymbol, bool calculatePercentage)
        {
            try
            {
                StudyCacheDynamic extraCache = cache.EnableTSE ? GetStudyCacheBySymbol(extraSymbol) : null;

                IList<double> selfAspenCloseArray = cache.CloseSeries;
                // Without TSE, the second series comes from FirstInstUpdate and its times from
                // GetTimeArrayBySymbol. With TSE, a missing cache for the symbol ends in the catch
                // below.
                IList<double> mixAspenCloseArray = cache.EnableTSE ? extraCache.CloseSeries : this.FirstInstUpdate.CloseSeries;
                IList<DateTime> selfTimeArray = cache.TimeSeries;
                IList<DateTime> mixTimeArray = cache.EnableTSE ? extraCache.TimeSeries : this.GetTimeArrayBySymbol(extraSymbol);

                // A missing close series clears the line rather than leaving old values.
                if (selfAspenCloseArray == null || mixAspenCloseArray == null)
                {
                    this.SpreadLine.DataArray = null;
                    return;
                }

                List<double> result = new List<double>(selfAspenCloseArray.Count);

                for (int i = 0; i < selfAspenCloseArray.Count; i++)
                {
                    double value = double.NaN;
                    if (selfTimeArray.Count > i)
                    {
                        DateTime currIndexTime = selfTimeArray[i];

                        // IndexOf scans the other time list from the start for every bar and needs
                        // an exact time match. Unmatched bars stay NaN, and the cost grows with
                        // the product of both lengths.
                        int index = mixTimeArray.IndexOf(currIndexTime);
                        if (index != -1 && selfAspenCloseArray.Count > i && mixAspenCloseArray.Count > index)
                        {
                            double closeValueX = selfAspenCloseArray[i];
                            double closeValueY = mixAspenCloseArray[index];

                            if (closeValueX != double.NaN && closeValueY != double.NaN)
                            {
                                // Example: closes of 105 and 100 give 5, or 5 percent; closes of
                                // 95 and 100 give -5. A second close of zero makes the percentage
                                // NaN.
                                value = closeValueX - closeValueY;

                                if (calculatePercentage)
                                {
                                    if (closeValueY != 0.0)
                                        value = value / closeValueY * 100;
                                    else
                                        value = double.NaN;
                                }
                            }
                        }
                    }

                    result.Add(value);
                }

                this.SpreadLine.DataArray = result;
            }
            catch (Exception ex)
            {
                Console.WriteLine("SPRD Calculate Spread error :{0}", ex.Message);
            }
        }

        public override void Dispose()
        {
            // Teardown mirrors step 1: the watched instrument is released and its cache removed
            // before the TSC itself is disposed and cleared.
            if (this.FirstTSC != null)
            {
                if (this.FirstInst != null)
                {
                    this.FirstTSC.EndWatching(this.FirstInst);
                    this.RemoveDbCache(this.FirstInst.Symbol);
                }
                this.FirstTSC.Dispose();
                this.FirstTSC = null;
            }
        }

        public override void ResetExtraSymbol()
        {
            // Relies on an earlier Calculate having set previousCache; the handler receives this
            // study.
            if ((this.Parameters as StudyMultipleTSCParameters).ResetExtraSymbol())
            {
                this.previousCache.OnCacheInsideStudyChg.Invoke(this);
            }
        }

        protected override void OnDataChanged(object sender, DataEventArgs dataEventArgs)
        {
            // The handler is invoked only when DataReady reports data for the second symbol.
            if (DataReady((this.Parameters as StudyMultipleTSCParameters).ExtraSymbol))
            {
                this.previousCache.OnCacheInsideStudyChg.Invoke(this);
            }
        }
    }
}
