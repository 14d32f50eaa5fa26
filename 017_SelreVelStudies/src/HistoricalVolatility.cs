/*
 * Turns one selected price series into a historical volatility line: Calculate(StudyCache) picks
 * the series named by the Price parameter and hands it to the static Calculate. That method
 * converts each pair of consecutive usable values into a per-bar rate. It then takes a rolling
 * standard deviation of those rates over StdDevPeriod and scales it using TradingPeriods and
 * Deviations. The constructor adds the volatility line plus dashed reference lines at 30 and 3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;


namespace SelreVel.Studies
{
    /// <summary>
    /// Calculates a standard historical volatility study.
    /// </summary>
    [DataContract]
    public class HistoricalVolatility : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoricalVolatility"/> class.
        /// </summary>
        public HistoricalVolatility()
        {
            Parameters   = new HistoricalVolatilityParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]
            {
                new StudyLine(
                    Resources.Hvol,
                    1.0,
                    ThemeColor.StudyLine1,
                    PlotType.Line),
                new HorizontalLine(
                    Resources.UpperLimit,
                    30.0,
                    ThemeColor.StudyLine2,
                    DashStyles.Dash),
                new HorizontalLine(
                    Resources.LowerLimit,
                    3.0,
                    ThemeColor.StudyLine2,
                    DashStyles.Dash)
            });
        }

        /// <inheritdoc />
        public override void Calculate(StudyCache cache)
        {
            // The cast requires Parameters to still be a HistoricalVolatilityParameters; assigning
            // another parameter type would throw InvalidCastException here.
            var parms = (HistoricalVolatilityParameters)Parameters;
            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms);
        }

        #region Generic Method

        /// <summary>
        /// Calculates historical volatility.
        /// </summary>
        /// <param name="input">The data array that represents values.</param>
        /// <param name="parms">The parameters for study calculation.</param>
        /// <returns>Collection of calculated study values.</returns>
        public static IList<double> Calculate(IList<double> input,
                                              HistoricalVolatilityParameters parms)
        {
            if (input == null)
            {
                return null;
            }

            int len                 = input.Count;
            List<double> logRates   = new List<double>(len);
            List<double> output     = new List<double>(len);
            bool initialized        = false;
            double prevInput        = 0.0;
            HistoricalVolatilityMethod method = parms.Method;
            double hvolBase  = parms.Base;
            for (int i = 0; i < len; i++)
            {
                double currInput = input[i];
                // Zero and NaN values yield a NaN rate and leave prevInput untouched, so the next
                // usable value is compared with the last usable one rather than with the gap.
                if (double.IsNaN(currInput) || currInput == 0.0)
                {
                    logRates.Add(double.NaN);
                    continue;
                }

                // The first usable value only seeds prevInput, with the same Base offset and
                // absolute-value handling later applied to current values, so its rate is NaN and
                // the rates list stays aligned index for index with input.
                if (!initialized)
                {
                    prevInput = currInput;
                    if (hvolBase != 0.0)
                    {
                        prevInput = hvolBase - prevInput;
                    }
                    if (method != HistoricalVolatilityMethod.NaturalLog)
                    {
                        prevInput = Math.Abs(prevInput);
                    }
                    initialized = true;
                    logRates.Add(double.NaN);
                    continue;
                }

                // A nonzero Base replaces each value with Base minus the value; with Base left at
                // its default of 0 the raw price is used.
                if (hvolBase != 0.0)
                {
                    currInput = hvolBase - currInput;
                }

                if (method == HistoricalVolatilityMethod.NaturalLog)
                {
                    logRates.Add((currInput - prevInput)/prevInput);
                }
                else
                {
                    currInput = Math.Abs(currInput);
                    logRates.Add(Math.Log(currInput/prevInput));
                }
                prevInput = currInput;
            }

            IList<double> stdDev = StandardDeviation.Calculate(logRates, parms.StdDevPeriod, 0, false);
            // Scale factor: with the default TradingPeriods of 253 and Deviations of 1 it is
            // sqrt(253) × 100 ≈ 1590.6, so a rolling deviation of 0.01 plots as about 15.9.
            double temp = Math.Sqrt(parms.TradingPeriods);
            temp *= parms.Deviations * 100.0;

            for (int i = 0; i < stdDev.Count; i++)
            {
                double curr = stdDev[i];
                // Output has one entry per stdDev entry, and NaN entries are copied through
                // unchanged rather than multiplied, so gaps stay gaps.
                if (double.IsNaN(curr))
                {
                    output.Add(double.NaN);
                }
                else
                {
                    output.Add(curr * temp);
                }
            }

            return output;
        }

        #endregion
    }
}
