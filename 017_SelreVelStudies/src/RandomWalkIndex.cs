/*
 * Computes two random walk index lines from the high, low and true-range series. For each bar, the
 * high line is the largest move from an earlier low up to today's high, and the low line is the
 * largest move from an earlier high down to today's low. Each move is divided by the average true
 * range over Period and multiplied by the square root of how many bars back it looks. Only bars
 * where high, low and the average true range are all numbers count toward the warm-up, and results
 * start once Period such bars have passed.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Random Walk Index
    /// </summary>
    [DataContract]
    public class RandomWalkIndex : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public RandomWalkIndex()
        {
            // The default look-back of 13 bars is used both for the average true range and for how
            // far back the inner search goes.
            Parameters = new PeriodParameters(13);
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.High, 1, ThemeColor.AdditionalStudyData5, PlotType.Line), 
                new StudyLine(Resources.Low, 1, ThemeColor.IndicatorOscillatorLine1, PlotType.Line)
            });
        }

        public StudyLine HighLine
        {
            get { return Lines[0]; }
        }

        public StudyLine LowLine
        {
            get { return Lines[1]; }
        }

        public override int Delay
        {
            // The reported delay is twice the period, for example 26 bars with the default of 13.
            get { return ((PeriodParameters)Parameters).Period * 2; }
        }

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            int period = ((PeriodParameters)Parameters).Period;
            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            // The average true range uses the same period as the look-back search.
            IList<double> atr = AverageTrueRange.Calculate(cache.TrueRangeSeries, period);

            if (highs == null || lows == null || atr == null)
            {
                HighLine.DataArray = LowLine.DataArray = null;

                return;
            }

            // Only as many bars as the shortest of the three series are produced.
            var resultCount = MathEx.Min(highs.Count, lows.Count, atr.Count);

            var highValues = new List<double>(resultCount);
            var lowValues = new List<double>(resultCount);

            int count = 0;
            for (int i = 0; i < resultCount; ++i)
            {
                double high = highs[i];
                double low = lows[i];
                double avgTrueRange = atr[i];
                double highValue = double.NaN;
                double lowValue = double.NaN;
                if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(avgTrueRange))
                {
                    // count tallies valid bars only. Because it is tested before incrementing, the
                    // first Period valid bars (13 by default) emit NaN and output starts on the
                    // next one.
                    if (count++ >= period)
                    {
                        for (int j = 2; j <= period; ++j)
                        {
                            // j starts at 2 and prev is i - j - 1, so the search reaches from
                            // three bars back to Period + 1 bars back. For i = 20 and period 13,
                            // prev runs from 17 down to 6. The search stops at the start of the
                            // series.
                            int prev = (i - j) - 1;
                            if (prev < 0)
                            {
                                break;
                            }

                            double pHigh = highs[prev];
                            double pLow = lows[prev];
                            // Each distance is scaled by the square root of j. For example, high
                            // 50, pLow 44, ATR 2 and j = 4 give a high value of (50 - 44) / 2 * 2
                            // = 6.
                            double sqrt = Math.Sqrt((double)j);
                            double value;

                            // calc all value for HighLine
                            if (!double.IsNaN(pLow))
                            {
                                value = ((high - pLow) / avgTrueRange) * sqrt;
                                // Each line keeps the largest value seen over all look-backs, with
                                // the first valid one seeding it.
                                if (double.IsNaN(highValue))
                                {
                                    highValue = value;
                                }
                                else if (value > highValue)
                                {
                                    highValue = value;
                                }
                            }

                            // calc all value for LowLine
                            if (!double.IsNaN(pHigh))
                            {
                                value = ((pHigh - low) / avgTrueRange) * sqrt;
                                // An infinite low-line value, such as one from a zero average true
                                // range, is turned into NaN. A NaN candidate never beats a held
                                // value and is replaced by the next one, so such points are in
                                // effect skipped.
                                if (double.IsInfinity(value))
                                {
                                    value = double.NaN;
                                }

                                if (double.IsNaN(lowValue))
                                {
                                    lowValue = value;
                                }
                                else if (value > lowValue)
                                {
                                    lowValue = value;
                                }
                            }
                        }
                    }
                }
                // Bars with a NaN input, or still in warm-up, add NaN so both lines stay aligned
                // with the input bars.
                highValues.Add(highValue);
                lowValues.Add(lowValue);
            }

            HighLine.DataArray = highValues;
            LowLine.DataArray = lowValues;
        }
    }
}
