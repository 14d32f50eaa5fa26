/*
 * Base for studies that plot one extra instrument, named by the parameters' FundFlowSymbol,
 * against the chart's bars. A subclass's Calculate calls BaseCalculation first. BaseCalculation
 * creates the single time-series cache, restarts watching when the symbol changed, and pushes
 * data-rule, bar-width and bar-window changes. A true result means such a change was applied and
 * the subclass should skip computing on that pass. CalculateFundFlow aligns the extra instrument's
 * closes to the chart timestamps. OnDataChanged and ResetExtraSymbol notify the last cache passed
 * to BaseCalculation.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    public abstract class StudyFundFlowData : StudyMultipleTSC
    {
        /// <summary>
        /// Set on each BaseCalculation. OnDataChanged and ResetExtraSymbol use it, so they depend
        /// on BaseCalculation having run at least once.
        /// </summary>
        protected StudyCache previousCache;

        protected static int OPEN  = 0;
        protected static int HIGH  = 1;
        protected static int LOW   = 2;
        protected static int CLOSE = 3;

        protected static TSCDescriptor[] Descriptors = new TSCDescriptor[] {
            TSCDescriptor.LAST};


        #region CONSTRCUTOR
        public StudyFundFlowData()
        {

        }
        #endregion

        #region PROTECTED METHOD
        protected bool BaseCalculation(StudyCache cache)
        {
            FundFlowDataParameters parms = (FundFlowDataParameters)Parameters;

            // Captured before previousCache is replaced. Its value of 0 on the first call keeps
            // barBacksChanged false.
            int previousBarBacks = previousCache != null ? previousCache.ActualBarBacks : 0;
            previousCache = cache;

            if (FirstTSC == null)
            {
                CreateInternalTSC(cache, null);
            }

            bool startWatching = false;

            if (FirstInst == null)
            {
                startWatching = true;
            }
            else if (FirstInst.Symbol != parms.FundFlowSymbol)
            {
                // The symbol has changed, for example watched "ABCX" while FundFlowSymbol is now
                // "DEFX". The old feed and its DB cache entry are dropped, "ABCX" becomes
                // PreviousExtraSymbol, and the slot is cleared so the new symbol is looked up
                // below.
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
                // If no instrument matches, FirstInst stays null and the lookup repeats on the
                // next call.
                IInstrument newInstrument = cache.InstHandler.FindInstrument(parms.FundFlowSymbol);

                if (newInstrument != null)
                {
                    FirstInst = newInstrument;
                    parms.ExtraSymbol = FirstInst.Symbol;
                    FirstTSC.StartWatching(new IInstrument[] { FirstInst }, Descriptors);              

                    if (cache.EnableTSE)
                    {
                        InitialAddDBCacheExtraSymbol(parms.FundFlowSymbol);
                        RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundFlowSymbol);
                    }
                }
            }

            bool dataRulesChanged = false;
            // The new rules reach the time-series cache, then the flag is cleared on this cache
            // and its master so the change is handled once.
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
            // Bar backs count as changed only with TSE on and a known previous count. For example,
            // 500 then 800 counts as changed, but a new count of 0 does not.
            if (cache.EnableTSE && previousBarBacks > 0)
            {
                barBacksChanged = cache.ActualBarBacks > 0 && cache.ActualBarBacks != previousBarBacks;                  
            }

            // A new bar width is applied and, with TSE on, the symbol is requested again.
            if (!FirstTSC.BarWidth.Equals(cache.BarWidth))
            {
                FirstTSC.BarWidth = cache.BarWidth;

                if (cache.EnableTSE)
                {
                    RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundFlowSymbol);
                }
                
                dataRulesChanged = true;
            }

            // Only a bar-back change requests the symbol again. A plain window change just resets
            // the window.
            if (cache.BarWindowChanged || (cache.EnableTSE && barBacksChanged))
            {
                if (cache.EnableTSE && barBacksChanged)
                {
                    RequetTSSExtraSymbolOnPropertyChanged(cache, parms.FundFlowSymbol);
                }

                this.SetBarWindow(FirstTSC, cache);
                previousCache.BarWindowChanged = false;

                if (previousCache.MasterCache != null)
                {
                    previousCache.MasterCache.BarWindowChanged = false;
                }

                dataRulesChanged = true;
            }

            // True when any of the three changes was applied on this pass.
            return dataRulesChanged;

        }

        protected List<double> CalculateFundFlow(StudyCache cache, string extraSymbol)
        {
            try
            {
                StudyCacheDynamic extraCache = cache.EnableTSE ? GetStudyCacheBySymbol(extraSymbol) : null;

                // With TSE on, the series come from the symbol's dynamic cache. Otherwise they
                // come from the first instrument update and GetTimeArrayBySymbol. Any exception
                // goes to the catch, which returns null.
                IList<double> extraCloseArray = cache.EnableTSE ? extraCache.CloseSeries : FirstInstUpdate.CloseSeries;

                if (cache.CloseSeries == null || extraCloseArray == null)
                {
                    return null;
                }

                IList<DateTime> extraTimeArray = cache.EnableTSE ? extraCache.TimeSeries : GetTimeArrayBySymbol(extraSymbol);

                int tCount = cache.CloseSeries.Count;
                IList<DateTime> tTimeArray = cache.TimeSeries;

                List<double> ffResult = new List<double>(tCount);

                // Each chart bar that has a timestamp gets the extra close at the same time, or
                // NaN. For example, chart times t1,t2,t3 with extra times t2,t3 and closes 5,7
                // give NaN,5,7. Bars beyond the end of TimeSeries get no entry.
                for (int iT = 0; iT < tCount; iT++)
                {
                    double ffValue = System.Double.NaN;
                    if (tTimeArray.Count > iT)
                    {
                        DateTime tTime = tTimeArray[iT];

                        int iE = extraTimeArray.IndexOf(tTime);
                        if (iE != -1 && extraCloseArray.Count > iE)
                        {
                            ffValue = extraCloseArray[iE];
                        }

                        ffResult.Add(ffValue);
                    }
                }
                return ffResult;
            }
            catch (Exception exception)
            {
                Console.WriteLine("[StudyFundFlow] CalculateFundFlow {0}. Error:{1}", Parameters.GetParamValueLabel(),  exception.Message);
                return null;
            }
        }
        #endregion
        #region PROTECTED OVERRIDE
        protected override void OnDataChanged( object sender, DataEventArgs dataEventArgs )
        {
            // A redraw is requested only once the fund-flow symbol's data is ready.
            if (this.DataReady( (Parameters as FundFlowDataParameters).FundFlowSymbol))
            {
                this.previousCache.OnCacheInsideStudyChg(this);
            }
        }
        public override void ResetExtraSymbol()
        {
            StudyMultipleTSCParameters parms = Parameters as StudyMultipleTSCParameters;

            // Restores the previous symbol and suffix through their setters. The setters record
            // the replaced values as the new previous ones, so a second reset swaps back. Both
            // previous values must be non-null, because the setters call ToUpper.
            if (parms.ResetExtraSymbol())
            {
                (parms as FundFlowDataParameters).Symbol = (parms as FundFlowDataParameters).PrevSymbol;
                (parms as FundFlowDataParameters).Suffix = (parms as FundFlowDataParameters).PrevSuffix;
                
                previousCache.OnCacheInsideStudyChg(this);
            }
        }
        #endregion
    }
}
