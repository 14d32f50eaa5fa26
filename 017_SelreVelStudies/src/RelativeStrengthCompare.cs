/*
 * Plots the ratio of the chart instrument's close to a second "base" instrument's close, on each
 * bar whose timestamp appears in both series. Calculate subscribes FirstTSC to the base instrument
 * and switches that subscription when BaseSymbol changes. It also copies the chart's bar width,
 * data rules and bar window onto FirstTSC. In any call where one of those is copied, the ratio is
 * not computed, so it waits for a later call. The base series come from a per-symbol dynamic cache
 * when cache.EnableTSE is set, and otherwise from FirstInstUpdate and GetTimeArrayBySymbol.
 * previousCache keeps the last cache seen, so that data-change notifications and ResetExtraSymbol
 * can ask it to refresh this study.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Instruments;
using SelreVel.Core;
using SelreVel.Logging;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	/// <summary>
	/// Relative Strength Graph
	/// </summary>
	public class RelativeStrengthCompare : StudyMultipleTSC
	{
		/// <summary>
		/// Adds a single line, which RelativeStrengthCompareLine reads back as Lines[0].
		/// </summary>
		public RelativeStrengthCompare()
		{
			this.Parameters = new RelativeStrengthCompareParameters();
			this.DefaultScale = AspenScale.AspenScaleDecimal5;
			this.Lines.Add(new StudyLine(Resources.Rsl, 1, ThemeColor.ColorCategory10, PlotType.Line));
		}

		#region - Properties

		/// <summary>
		/// Get the Study Line
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public StudyLine RelativeStrengthCompareLine
		{
			get
			{
                return Lines[0];
			}
		}

		#endregion - Properties

		#region - Methods

		/// <summary>
		/// Price fields requested for the base instrument whenever StartWatching is called on it.
		/// </summary>
		static TSCDescriptor[] Descriptors = new TSCDescriptor[] { 
            TSCDescriptor.HIGH, 
            TSCDescriptor.LOW, 
            TSCDescriptor.LAST, 
            TSCDescriptor.OPEN 
        };

        /// <summary>
        /// Cache passed to the most recent Calculate call. The next call reads its ActualBarBacks
        /// before replacing it, and OnDataChanged and ResetExtraSymbol use it to request a
        /// recalculation.
        /// </summary>
        private StudyCache previousCache;

		/// <summary>
		/// Calculate Line by Data
		/// </summary>
		/// <param name="cache"></param>
		public override void Calculate(StudyCache cache)
		{
			try
			{
				var param = (RelativeStrengthCompareParameters)this.Parameters;
				// Read the previous bar count before previousCache is overwritten. On the first
				// call it is 0, which turns off the bar-count change check below.
				int lastActualBarBacks = previousCache != null ? previousCache.ActualBarBacks : 0;
				previousCache = cache;

                // The internal container is created on first use and again after Dispose has set
                // it to null.
                if (this.FirstTSC == null)
                    this.CreateInternalTSC(cache);

                if (cache.Instrument != null && cache.Instrument.Symbol != param.Symbol)
                {
                    param.Symbol = cache.Instrument.Symbol;
                }
                
                // True when the base instrument has to be looked up and watched: on the first run,
                // or when the watched symbol no longer equals BaseSymbol.
                bool FirstInstChg = false;
                if (this.FirstInst == null)
                {
                    FirstInstChg = true;
                }
                else if (FirstInst.Symbol != param.BaseSymbol)
                {
                    if (this.FirstTSC != null)
                    {
                        // The old base is unsubscribed and its cached data dropped before the new
                        // symbol is looked up, so only one base instrument is watched at a time.
                        this.FirstTSC.EndWatching(FirstInst);
                        this.RemoveDbCache(FirstInst.Symbol);
                    }
                    param.PreviousExtraSymbol = FirstInst.Symbol;
                    this.FirstInst = null;
                    FirstInstChg = true;
                }
                
                if (FirstInstChg)
                {
                    // If the lookup returns null, FirstInst stays null and the lookup is tried
                    // again on the next call.
                    IInstrument baseInstrument = cache.InstHandler.FindInstrument(param.BaseSymbol);
                    if (baseInstrument != null)
                    {
                        this.FirstInst = baseInstrument;
                        this.FirstTSC.StartWatching(new IInstrument[] { FirstInst }, Descriptors);
                        if (cache.EnableTSE)
                        {
                            // With EnableTSE the base data arrives through a per-symbol dynamic
                            // cache, so that cache is set up and requested as soon as the base
                            // instrument is found.
                            this.InitialAddDBCacheExtraSymbol(param.ExtraSymbol);
                            this.RequetTSSExtraSymbolOnPropertyChanged(cache, param.ExtraSymbol, null);
                        }
                    }
                }

                // Set whenever this call pushes a new setting into FirstTSC. The ratio is then
                // skipped until a call in which nothing changed.
                bool fristTSChg = false;
                if (cache.DataRulesChanged)
                {
                    this.FirstTSC.TSCDataRules = cache.DataRules;
                    this.previousCache.DataRulesChanged = false;  // here clear the dirty bit of current cache
                    fristTSChg = true;
                    // The master cache's flag is cleared as well, so the same data-rules change is
                    // not applied again through it.
                    if (this.previousCache.MasterCache != null)
                    {
                        this.previousCache.MasterCache.DataRulesChanged = false;
                    }
                }
                
                bool ExtraActualBarBacksChg = false;
                // Example: the previous call had loaded 200 bars and this one 250, so the flag is
                // set and the extra symbol is requested again. A current count of 0 never sets it.
                if (cache.EnableTSE && lastActualBarBacks > 0)
                {
                    // use the loaded BB to detect if chart BB changed instead of DS.Window.BB, 
                    ExtraActualBarBacksChg = (cache.ActualBarBacks>0 && cache.ActualBarBacks != lastActualBarBacks);
                }

                if (!this.FirstTSC.BarWidth.Equals(cache.BarWidth))
                {
                    this.FirstTSC.BarWidth = cache.BarWidth;
                    // A new bar width means the extra symbol's series no longer match, so they are
                    // requested again under EnableTSE.
                    if (cache.EnableTSE) this.RequetTSSExtraSymbolOnPropertyChanged(cache, param.ExtraSymbol, null);
                    fristTSChg = true;
                }
                if (cache.BarWindowChanged || (cache.EnableTSE && ExtraActualBarBacksChg))
                {
                    if (cache.EnableTSE && ExtraActualBarBacksChg)
                    {
                        this.RequetTSSExtraSymbolOnPropertyChanged(cache, param.ExtraSymbol, null);
                    }

                    // The new bar window goes to FirstTSC. The dirty bits are then cleared on this
                    // cache and on its master, so the next call does not treat the same change as
                    // new.
                    this.SetBarWindow(this.FirstTSC, cache);
                    previousCache.BarWindowChanged = false;
                    fristTSChg = true;

                    // use the master study's dirtybit to sync up all dependants' data
                    if (previousCache.MasterCache != null)
                    {
                        previousCache.MasterCache.BarWindowChanged = false;
                    }
                }
                                                   
                // Runs only when nothing changed in this call and the extra symbol's data is
                // ready.
                if (!fristTSChg && DataReady(param.ExtraSymbol))
                    CalculateRelativeStrengthCompare(cache, param.ExtraSymbol);
			}
			catch (Exception ex)
			{
                // Errors are written to the console and swallowed. The line's DataArray is not
                // changed here.
                System.Console.WriteLine("RS Calculcate error:{0}", ex.Message);
			}
		}

        /// <summary>
        /// Builds one value per chart bar by looking up the same timestamp among the base times.
        /// Bars with no matching time, a time index past the end, or a zero base close get NaN. The
        /// result always has as many entries as the chart's close series.
        /// </summary>
        private void CalculateRelativeStrengthCompare(StudyCache cache, string extraSymbol)
        {
            try
            {
                // Only needed in EnableTSE mode; otherwise the base series come from the internal
                // container.
                StudyCacheDynamic tseCache =  cache.EnableTSE ? this.GetStudyCacheBySymbol(extraSymbol) : null;

				IList<double> thisInstClosePrices = cache.CloseSeries;
				IList<double> baseInstClosePrices = cache.EnableTSE ? tseCache.CloseSeries : this.FirstInstUpdate.CloseSeries;

				IList<DateTime> thisInstTimes = cache.TimeSeries;
                IList<DateTime> baseInstTimes = cache.EnableTSE ? tseCache.TimeSeries : this.GetTimeArrayBySymbol(extraSymbol);
                
				//if no data present just exit - make sure we don't blow up on the following code.
				if (thisInstClosePrices == null || baseInstClosePrices == null)
				{
					// Clears the line when either close series is missing, so no stale ratio stays
					// on screen.
					this.RelativeStrengthCompareLine.DataArray = null;
					return;
				}
                List<double> rslArray = new List<double>(thisInstClosePrices.Count);
                for (int i = 0; i < thisInstClosePrices.Count; i++)
                {
                    double rsl = double.NaN;
                    // A time series shorter than the close series leaves the extra bars as NaN.
                    if (thisInstTimes.Count > i)
                    {
                        DateTime thisDateTime = thisInstTimes[i];
                        // IndexOf returns the first matching timestamp, or -1 when the base has no
                        // bar at that time.
                        int baseIndex = baseInstTimes.IndexOf(thisDateTime); 
                        if (baseIndex != -1 
                            && thisInstClosePrices.Count > i 
                            && baseInstClosePrices.Count > baseIndex)
                        {
                            double thisClosePrice = thisInstClosePrices[i];
                            double baseClosePrice = baseInstClosePrices[baseIndex];
                            if (thisClosePrice != double.NaN
                                && baseClosePrice != double.NaN
                                && baseClosePrice != 0)
                            {
                                // Example: chart close 50 and base close 200 give 0.25.
                                rsl = thisClosePrice / baseClosePrice;
                            }
                        }
                    }
                    rslArray.Add(rsl);
                }
                // The whole array is replaced in one assignment, not updated in place.
                this.RelativeStrengthCompareLine.DataArray = rslArray;
            }
            catch (Exception ex)
            {
                // Errors are written to the console; the line keeps whatever data it had before.
                System.Console.WriteLine("RS CalculateRelativeStrengthCompare error :{0}", ex.Message);
            }
        }

        /// <summary>
        /// Stops watching the base and drops its cached data, then disposes the container. Because
        /// FirstTSC becomes null, a later Calculate creates a new one.
        /// </summary>
        public override void Dispose()
        {
            if (this.FirstTSC != null)
            {
                if (this.FirstInst != null)
                {
                    this.FirstTSC.EndWatching(FirstInst);
                    this.RemoveDbCache(FirstInst.Symbol);
                }
                this.FirstTSC.Dispose();
                this.FirstTSC = null;
            }
        }

        public override void ResetExtraSymbol()
        {
            // The cache is notified only when the parameters report that a reset happened and a
            // cache has been seen.
            if ((this.Parameters as StudyMultipleTSCParameters).ResetExtraSymbol() && previousCache != null)
            {
                this.previousCache.OnCacheInsideStudyChg(this);
            }
        }

        protected override void OnDataChanged(object sender, DataEventArgs dataEventArgs)
        {
            var param = (this.Parameters as StudyMultipleTSCParameters);
            // Avoids triggering a recalculation before the extra symbol's data can be used.
            if (this.DataReady(param.ExtraSymbol) && this.previousCache != null)
            {
                this.previousCache.OnCacheInsideStudyChg(this);
            }
        }


		#endregion - Methods
	}
}
