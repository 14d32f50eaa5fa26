/*
 * Builds the five Ichimoku lines from the cache's high, low and close series.
 * Calculate(StudyCache) first clears every line, then computes two midpoint lines over Period1 and
 * Period2 with CalcIchiAvg. It averages those two into a lead line shifted forward by Period2,
 * computes a third midpoint over Period3 also shifted forward by Period2, and shifts the closes
 * back by Period2 for the lagging line. The index constants tie each named property to the
 * position its line was added in the constructor, so the AddRange order and the constants must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;


#pragma warning disable

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents Ichimoku Clouds analysis study.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class IchimokuClouds : Study
    {
        private const int tenkanSen = 0;
        private const int kijunSen = 1;
        private const int senkouSpanA = 2;
        private const int senkouSpanB = 3;
        private const int chinkouSpan = 4;
       
        /// <summary>
        /// Initializes a new instance of the <see cref="IchimokuClouds"/> class.
        /// </summary>
        public IchimokuClouds()
        {
            // Defaults 9, 26 and 52 become Period1, Period2 and Period3; IchimokuParameters
            // reports Period2 as Ahead, matching the forward shift of both lead lines.
            Parameters = new IchimokuParameters(9, 26, 52);
            Lines.AddRange(new StudyLine[]
                           {
                               new StudyLine(
                                   Resources.Tkn,
                                   1.0,
                                   ThemeColor.StudyLine6,
                                   PlotType.Line),
                               new StudyLine(
                                   Resources.Kjn,
                                   1.0,
                                   ThemeColor.StudyLine8,
                                   PlotType.Line),
                               new StudyLine(
                                   Resources.SenA,
                                   1.0,
                                   ThemeColor.StudyLine10,
                                   PlotType.Line),
                               new StudyLine(
                                   Resources.SenB,
                                   1.0,
                                   ThemeColor.StudyLine11,
                                   PlotType.Line),
                               new StudyLine(
                                   Resources.Cnu,
                                   1.0,
                                   ThemeColor.ChartPointDown,
                                   PlotType.Line)
                           });
        }

        /// <summary>
        /// Gets tenkan sen (conversion) line.
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine TenkanSen
        {
            get { return Lines[tenkanSen]; }
        }

        /// <summary>
        /// Gets kijun sen (base) line.
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine KijunSen
        {
            get { return Lines[kijunSen]; }
        }

        /// <summary>
        /// Gets lead line A (senkou span A).
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine SenkouSpanA
        {
            get { return Lines[senkouSpanA]; }
        }

        /// <summary>
        /// Gets lead line B (senkou span B).
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine SenkouSpanB
        {
            get { return Lines[senkouSpanB]; }
        }

        /// <summary>
        /// Gets lagging (chikou span).
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine ChinkouSpan
        {
            get { return Lines[chinkouSpan]; }
        }

        /// <summary>
        /// Performs Ichimoku Clouds calculation using the specified cache and parameters.
        /// </summary>
        /// <param name="cache">Calculation cache instance.</param>
        /// <param name="par">Ichimoku calculation parameters.</param>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            // Replaces the study's Parameters before recalculating, so the new values persist for
            // later Calculate(cache) calls; par must be an IchimokuParameters or the cast in
            // Calculate throws.
            Parameters = par;
            Calculate(cache);
        }

        /// <inheritdoc />
        public override void Calculate(StudyCache cache)
        {
            // All arrays are cleared first so that a missing high, low or close series leaves
            // every line empty instead of showing results from an earlier calculation.
            Line.DataArray         = null;
            TenkanSen.DataArray    = null;
            KijunSen.DataArray     = null;
            SenkouSpanA.DataArray  = null;
            SenkouSpanB.DataArray  = null;
            ChinkouSpan.DataArray  = null;

            if ((cache.HighSeries == null) || (cache.LowSeries == null) ||
                (cache.CloseSeries == null))
            {
                return;
            }

            var parms              = (IchimokuParameters)Parameters;
            TenkanSen.DataArray    = CalcIchiAvg(cache.HighSeries,
                                                 cache.LowSeries,
                                                 parms.Period1);
            KijunSen.DataArray     = CalcIchiAvg(cache.HighSeries,
                                                 cache.LowSeries,
                                                 parms.Period2);
            // Lead line A is built from the two arrays just assigned, so it must be computed after
            // TenkanSen and KijunSen.
            SenkouSpanA.DataArray  = CalcSenkouSpanA(TenkanSen.DataArray,
                                                     KijunSen.DataArray,
                                                     parms.Period2);
            // Lead line B is the Period3 midpoint moved forward by Period2 bars; with defaults, a
            // 52-bar midpoint plotted 26 bars ahead.
            SenkouSpanB.DataArray  = Function.ShiftAndPreserveArray(
                                          CalcIchiAvg(cache.HighSeries,
                                                      cache.LowSeries,
                                                      parms.Period3),
                                          parms.Period2);
            // The negative shift moves each close Period2 bars back, 26 with the defaults.
            ChinkouSpan.DataArray  = Function.ShiftArray(
                                          cache.CloseSeries,
                                          -parms.Period2);
        }

        #region Private and internal methods 

        private IList<double> CalcIchiAvg(IList<double> highs,
                                          IList<double> lows,
                                          int period)
        {
            if (highs == null || lows == null)
            {
                return null;
            }

            // Combines the Function.RMax result over highs with the Function.RMin result over
            // lows; the output is their element-wise average, e.g. 110 and 100 give 105, with
            // length equal to the shorter of the two results.
            IList<double> rMaxs = Function.RMax(highs, period);
            IList<double> rMins = Function.RMin(lows, period);
            int len = Math.Min(rMaxs.Count, rMins.Count);
            List<double> output = new List<double>(len);
            for (int i = 0; i < len; i++)
            {
                output.Add((rMaxs[i] + rMins[i]) / 2.0);
            }

            return output;
        }

        private IList<double> CalcSenkouSpanA(IList<double> tArray,
                                              IList<double> kArray,
                                              int shift)
        {
            if (tArray == null || kArray == null)
            {
                return null;
            }

            // Element-wise average of the two lines over their common length, e.g. 104 and 100
            // give 102, then moved forward by shift bars through Function.ShiftAndPreserveArray.
            int len             = Math.Min(tArray.Count, kArray.Count);
            List<double> input  = new List<double>(len);
            for (int i = 0; i < len; i++)
            {
                input.Add((tArray[i] + kArray[i]) / 2.0);
            }

            return Function.ShiftAndPreserveArray(input, shift);
        }

        #endregion
    }
}
