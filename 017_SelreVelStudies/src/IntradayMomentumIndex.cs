/*
 * Computes an intraday momentum index from open and close prices: each bar's close-minus-open move
 * is added to a running up or down total. Once period bars of moves exist, the output is the up
 * share of the combined total, scaled to 0–100. The totals are multiplied by a decay factor after
 * every output, so older bars fade out gradually instead of dropping off a fixed window. Reference
 * lines at 80 and 20 are added with the main line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;


namespace SelreVel.Studies
{
    /// <summary>
    /// Calculates a standard intraday momentum index study.
    /// </summary>
    [DataContract]
    public class IntradayMomentumIndex : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntradayMomentumIndex"/> class.
        /// </summary>
        public IntradayMomentumIndex()
        {
            Parameters   = new PeriodParameters(14);
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]
                           {
                               new StudyLine(
                                   Resources.Imi,
                                   1.0,
                                   ThemeColor.StudyLine1,
                                   PlotType.Line),
                               new HorizontalLine(
                                   Resources.UpperLimit,
                                   80.0,
                                   ThemeColor.StudyLine2,
                                   DashStyles.Dash),
                               new HorizontalLine(
                                   Resources.LowerLimit,
                                   20.0,
                                   ThemeColor.StudyLine2,
                                   DashStyles.Dash)
                           });
        }

        /// <inheritdoc />
        public override void Calculate(StudyCache cache)
        {
            Line.DataArray = Calculate(cache.OpenSeries, cache.CloseSeries,
                                       ((PeriodParameters)Parameters).Period);
        }

        #region Generic Method

        /// <summary>
        /// Calculates intraday momentum index.
        /// </summary>
        /// <param name="opens">The data array that represents open prices.</param>
        /// <param name="closes">The data array that represents close prices.</param>
        /// <param name="period">The number of periods used in the calculation.</param>
        /// <returns>Collection of intraday momentum index.</returns>
        public static IList<double> Calculate(IList<double> opens,
                                              IList<double> closes,
                                              int period)
        {
            if (opens == null || closes == null)
            {
                return null;
            }

            int len = Math.Min(opens.Count, closes.Count);
            List<double> output     = new List<double>(len);

            double wDown = 0.0;
            double wUp   = 0.0;
            double rsi;

            // Decay factor applied after each output; for the default period of 14 it is 1 - 1/14
            // ≈ 0.9286.
            double periodMinus1 = 1.0 - 1.0/((double)period);

            int numInitialized = 0;
            for (int i = 0; i < len; i++)
            {
                double open  = opens[i];
                double close = closes[i];
                if (!double.IsNaN(open) && !double.IsNaN(close))
                {
                    // The post-increment means the first usable bar only advances the counter and
                    // its move is never added; the k-th usable bar tests k-1 > 0 and leaves the
                    // counter at k.
                    if (numInitialized++ > 0)
                    {
                        // A bar whose open equals its close adds to neither total.
                        if (close > open)
                        {
                            wUp   += (close - open);
                        }
                        else if (close < open)
                        {
                            wDown += (open - close);
                        } 
                        // Output starts at the bar where the counter exceeds period: with period
                        // 14 that is the 15th usable bar, when the totals hold moves from bars 2
                        // through 15.
                        if (numInitialized > period)
                        {
                            rsi = wUp + wDown;
                            // If both totals are zero the value stays 0 rather than dividing by
                            // zero; otherwise, e.g., wUp 6 and wDown 2 give 100 × 6 / 8 = 75.
                            if (rsi != 0.0)
                            {
                                rsi = 100.0 * wUp / rsi;
                            }
                            // Decay happens after the value is taken, so the next bar's move is
                            // added to the already reduced totals.
                            wUp   *= periodMinus1;
                            wDown *= periodMinus1;
                        }
                        else
                        {
                            rsi = double.NaN;
                        }
                    }
                    else
                    {
                        rsi = double.NaN;
                    }
                }
                else
                {
                    // A NaN open or close gives NaN for that bar without changing the totals or
                    // the counter.
                    rsi = double.NaN;
                }

                output.Add(rsi);
            }

            return output;
        }

        #endregion
    }
}
