/*
 * Base for studies that plot a fundamental series, the instrument named "<chart symbol>_<suffix>",
 * against the chart's bars. A subclass's Calculate calls BaseCalculation first, which does the
 * following: creates the single time-series cache, copies the chart's symbol into the parameters,
 * restarts watching when the label changed, and pushes data-rule, bar-width and bar-window
 * changes. A true result means such a change was applied and the pass should skip computing.
 * CalculateFundamental aligns the series' closes to the chart timestamps. OnDataChanged notifies
 * the last cache once the label's data is ready.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    public abstract class StudyFundamentalData : StudyMultipleTSC
    {
        #region FIELD
        /// <summary>
        /// Set on each BaseCalculation. OnDataChanged relies on it, so BaseCalculation must have
        /// run at least once.
        /// </summary>
        protected StudyCache previousCache;

        protected static int OPEN  = 0;
        protected static int HIGH  = 1;
        protected static int LOW   = 2;
        protected static int CLOSE = 3;

        protected static TSCDescriptor[] Descriptors = new TSCDescriptor[] {
            TSCDescriptor.LAST};
        #endregion

        #region CONSTRCUTOR
        public StudyFundamentalData()
        {

        }
        #endregion

        #region PROTECTED METHOD
        protected bool BaseCalculation(StudyCache cache)
        {
            FundamentalDataParameters parms = (FundamentalDataParameters)Parameters;

            // Captured before previousCache is replaced. Its value of 0 on the first call keeps
            // barBacksChanged false.
            int previousBarBacks = previousCache != null ? previousCache.ActualBarBacks : 0;
            previousCache = cache;

            if (FirstTSC == null)
            {
                CreateInternalTSC(cache, null);
            }

            // The chart's symbol is copied in on every call, so the label follows the chart.
            // Switching from "AAA" to "BBB" with suffix "PE" turns the label into "BBB_PE". The
            // check below then drops "AAA_PE" and watches "BBB_PE".
            if (cache.Instrument != null && cache.Instrument.Symbol != parms.Symbol)
            {
                parms.Symbol = cache.Instrument.Symbol;
            }

            bool startWatching = false;

            if (FirstInst == null)
            {
                startWatching = true;
            }
            else if (FirstInst.Symbol != parms.FundamentalLabel)
            {
                // The label has changed: the old feed and its DB cache entry are dropped, and the
                // old symbol is kept as PreviousExtraSymbol.
                if (FirstTSC != null)
                {
                    FirstTSC.EndWatching(FirstInst);
                    RemoveDbCache(FirstInst.Symbol);
                }
                parms.PreviousExtraSymbol = FirstInst.Symbol;
                FirstInst = null;

                startWatching = true;
            }

            if (startWatching)
            {
                // An unresolved label leaves FirstInst null, so the lookup repeats on the next
                // call.
                IInstrument newInstrument = cache.InstHandler.FindInstrument(parms.FundamentalLabel);

                if (newInstrument != null)
                {
                    FirstInst = newInstrument;
                    FirstTSC.StartWatching(new IInstrument[] { FirstInst }, Descriptors);              

                    if (cache.EnableTSE)
                    {
                        InitialAddDBCacheExtraSymbol(parms.FundamentalLabel);
                        RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundamentalLabel);
                    }
                }
            }

            bool dataRulesChanged = false;
            // The flag is cleared on this cache and its master once the time-series cache has the
            // new rules.
            if (cache.DataRulesChanged)
            {
                FirstTSC.TSCDataRules = cache.DataRules;
                previousCache.DataRulesChanged = false;

                if (previousCache.MasterCache != null)
                {
                    previousCache.MasterCache.DataRulesChanged = false;
                }

                dataRulesChanged = true;
            }

            bool barBacksChanged = false;
            // Bar backs count as changed only with TSE on and a known previous count, for example
            // 500 then 800.
            if (cache.EnableTSE && previousBarBacks > 0)
            {
                barBacksChanged = cache.ActualBarBacks > 0 && cache.ActualBarBacks != previousBarBacks;                  
            }

            if (!FirstTSC.BarWidth.Equals(cache.BarWidth))
            {
                FirstTSC.BarWidth = cache.BarWidth;

                if (cache.EnableTSE)
                {
                    RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundamentalLabel);
                }
                
                dataRulesChanged = true;
            }

            // Only a bar-back change requests the label again. A window change alone just resets
            // the window.
            if (cache.BarWindowChanged || (cache.EnableTSE && barBacksChanged))
            {
                if (cache.EnableTSE && barBacksChanged)
                {
                    RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundamentalLabel);
                }

                this.SetBarWindow(FirstTSC, cache);
                previousCache.BarWindowChanged = false;

                if (previousCache.MasterCache != null)
                {
                    previousCache.MasterCache.BarWindowChanged = false;
                }

                dataRulesChanged = true;
            }

            // A true result tells the subclass to skip computing on this pass and keep its old
            // line.
            return dataRulesChanged;

        }

        protected List<double> CalculateFundamental(StudyCache cache, string extraSymbol)
        {
            try
            {
                StudyCacheDynamic extraCache = cache.EnableTSE ? GetStudyCacheBySymbol(extraSymbol) : null;

                // With TSE on, the label's dynamic cache is read. With TSE off, the first
                // instrument update and GetTimeArrayBySymbol are read. Missing series return null.
                IList<double> extraCloseArray = cache.EnableTSE ? extraCache.CloseSeries : FirstInstUpdate.CloseSeries;

                if (cache.CloseSeries == null || extraCloseArray == null)
                {
                    return null;
                }

                IList<DateTime> extraTimeArray = cache.EnableTSE ? extraCache.TimeSeries : GetTimeArrayBySymbol(extraSymbol);

                int tCount = cache.CloseSeries.Count;
                IList<DateTime> tTimeArray = cache.TimeSeries;

                List<double> fundamentalResult = new List<double>(tCount);

                // Values are matched by timestamp. For example, chart times t1,t2 with extra data
                // only at t2 = 3.5 give NaN,3.5. Bars beyond the end of TimeSeries are left out.
                for (int iT = 0; iT < tCount; iT++)
                {
                    double fundamentalValue = System.Double.NaN;
                    if (tTimeArray.Count > iT)
                    {
                        DateTime tTime = tTimeArray[iT];

                        int iE = extraTimeArray.IndexOf(tTime);
                        if (iE != -1 && extraCloseArray.Count > iE)
                        {
                            fundamentalValue = extraCloseArray[iE];
                        }

                        fundamentalResult.Add(fundamentalValue);
                    }
                }
                return fundamentalResult;
            }
            catch (Exception exception)
            {
                Console.WriteLine("[StudyFundamentalData] CalculateFundamental {0}. Error:{1}", Parameters.GetParamValueLabel(), exception.Message);
                return null;
            }
        }
        #endregion
        #region PROTECTED OVERRIDE
        protected override void OnDataChanged( object sender, DataEventArgs dataEventArgs )
        {
            // A redraw is requested only once the label's data is ready.
            if (this.DataReady( (Parameters as FundamentalDataParameters).FundamentalLabel))
            {
                this.previousCache.OnCacheInsideStudyChg(this);
            }
        }
        #endregion
    }
}
