/*
 * Computes a volatility index that weighs rises against falls. Highs and lows are handled
 * separately: each row's rolling standard deviation is filed as an up value when the price rose
 * from the last valid price, and as a down value when it fell. The four up and down series are
 * then averaged with the parameters' type and period. Each side's index is the average up divided
 * by the sum of average up and average down, times 100. The plotted value is the mean of the high
 * and low indexes, shown against levels of 80 and 20.
 */
using System;
using System.Runtime.Serialization;
using SelreVel.Core;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates the RelativeVolatility Index.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class RelativeVolatilityIndex : Study
    {
        public RelativeVolatilityIndex()
            : base()
        {
            Parameters = new RelativeVolatilityIndexParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[] {
                    new StudyLine(Studies.Properties.Resources.Rvi, 1.0, ThemeColor.Close, PlotType.Line),
                    new HorizontalLine(Studies.Properties.Resources.UpperLimit, 80, ThemeColor.Veryh, DashStyles.Dash),
                    new HorizontalLine(Studies.Properties.Resources.LowerLimit, 20, ThemeColor.Veryh, DashStyles.Dash)
                });
        }

        /////  <summary>
        /////  Calculates the RVI.
        /////  </summary>
        /////  <param name="cache"></param>
        public override void Calculate(StudyCache cache)
        {
            RelativeVolatilityIndexParameters parms = (RelativeVolatilityIndexParameters)Parameters;
            Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, parms);
        }

        /// <summary>
        /// This replaces the study's Parameters before recalculating, so later calls to the
        /// one-argument Calculate keep using par. par must be a RelativeVolatilityIndexParameters,
        /// or the cast in that method fails.
        /// </summary>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            Parameters = par;
            Calculate(cache);
        }

        private List<double> Calculate(
            IList<double> highs,
            IList<double> lows,
            RelativeVolatilityIndexParameters parms)
        {
            if (highs == null || lows == null)
                return null;

            int i;
            int count = Math.Min(highs.Count, lows.Count);
            List<double> result = new List<double>(count);
            List<double> highUps = new List<double>(count);
            List<double> highDowns = new List<double>(count);
            List<double> lowUps = new List<double>(count);
            List<double> lowDowns = new List<double>(count);
            // Deviations use StdDevPeriod with no delay and sample (non-RMS) scaling, and produce
            // one value per input row, so index i lines up with highs and lows.
            IList<double> highDeviations = StandardDeviation.Calculate(highs, parms.StdDevPeriod, 0, false);
            IList<double> lowDeviations = StandardDeviation.Calculate(lows, parms.StdDevPeriod, 0, false);
            double previousHigh = double.NaN;
            double previousLow = double.NaN;

            for (i = 0; i < count; i++)
            {
                double high = highs[i];
                double low = lows[i];

                if (!double.IsNaN(high))
                {
                    // The first row has no earlier price to compare with, so both lists get NaN
                    // there.
                    if (i > 0)
                    {
                        // An unchanged high adds zeros to both lists, which pulls both averages
                        // toward 0 without favouring either side.
                        if (high > previousHigh)
                        {
                            highUps.Add(highDeviations[i]);
                            highDowns.Add(0.0);
                        }
                        else if (high < previousHigh)
                        {
                            highDowns.Add(highDeviations[i]);
                            highUps.Add(0.0);
                        }
                        else
                        {
                            highUps.Add(0.0);
                            highDowns.Add(0.0);
                        }
                    }
                    else
                    {
                        highUps.Add(double.NaN);
                        highDowns.Add(double.NaN);
                    }
                    // previousHigh is updated only on valid rows, so after a NaN gap the next high
                    // is compared with the last real one.
                    previousHigh = high;
                }
                else
                {
                    highUps.Add(double.NaN);
                    highDowns.Add(double.NaN);
                }

                // Lows follow the same rules as highs, using their own deviations and their own
                // previous value.
                if (!double.IsNaN(low))
                {
                    if (i > 0)
                    {
                        if (low > previousLow)
                        {
                            lowUps.Add(lowDeviations[i]);
                            lowDowns.Add(0.0);
                        }
                        else if (low < previousLow)
                        {
                            lowDowns.Add(lowDeviations[i]);
                            lowUps.Add(0.0);
                        }
                        else
                        {
                            lowUps.Add(0.0);
                            lowDowns.Add(0.0);
                        }
                    }
                    else
                    {
                        lowUps.Add(double.NaN);
                        lowDowns.Add(double.NaN);
                    }
                    previousLow = low;
                }
                else
                {
                    lowUps.Add(double.NaN);
                    lowDowns.Add(double.NaN);
                }
            }

            MovingAverageType averageType = parms.AverageType;
            double averagePeriod = parms.AveragePeriod;
            int delay = parms.Delay;
            bool gapFill = parms.GapFill;
            IList<double> avgHighUps = MovingAverage.CalculateMovingAverage(highUps, averageType, averagePeriod, delay, gapFill);
            IList<double> avgHighDowns = MovingAverage.CalculateMovingAverage(highDowns, averageType, averagePeriod, delay, gapFill);
            IList<double> avgLowUps = MovingAverage.CalculateMovingAverage(lowUps, averageType, averagePeriod, delay, gapFill);
            IList<double> avgLowDowns = MovingAverage.CalculateMovingAverage(lowDowns, averageType, averagePeriod, delay, gapFill);

            // Example: average high ups of 3 and high downs of 1 give a high index of 75; with a
            // low index of 50 the result is 62.5. When both averages are 0 the division is 0/0,
            // and the row is NaN.
            for (i = 0; i < count; i++)
            {
                double highIndex = avgHighUps[i] / (avgHighUps[i] + avgHighDowns[i]) * 100.0;
                double lowIndex = avgLowUps[i] / (avgLowUps[i] + avgLowDowns[i]) * 100.0;
                result.Add((highIndex + lowIndex) / 2.0);
            }
            return result;
        }
    }
}
