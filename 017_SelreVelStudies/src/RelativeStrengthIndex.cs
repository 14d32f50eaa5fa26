/*
 * Computes the relative strength index of a chosen price series as the share of accumulated up
 * moves in the total of up and down moves, scaled to 0-100, with guide lines at 70 and 30. The
 * study reads its price series and period from its parameters and hands them to the static
 * Calculate, which can also be called directly. During warm-up the up and down sums simply add;
 * after each output they decay by 1 - 1/period.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Relative Strength Index
    /// </summary>
    [ApplicationCategory("OverboughtOversold"), TypeCategory("Indexes"), DataContract]
    public class RelativeStrengthIndex : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public RelativeStrengthIndex()
        {
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Parameters = new RelativeStrengthIndexParameters();
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.Rsi, 1, ThemeColor.AdditionalStudyData5, PlotType.Line), 
                new HorizontalLine(Resources.UpperLimit, 70, ThemeColor.AxisColor, DashStyles.Dash), 
                new HorizontalLine(Resources.LowerLimit, 30, ThemeColor.AxisColor, DashStyles.Dash)
            });
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            // Replaces the study's parameters before running, so the given object must be
            // RelativeStrengthIndexParameters or the cast in the override fails. The replacement
            // stays in place after the call.
            Parameters = par;
            this.Calculate(cache);
        }
        public override void Calculate(StudyCache cache)
        {
            RelativeStrengthIndexParameters parms = (RelativeStrengthIndexParameters)Parameters;

            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms.Period);
        }

        /// <summary>
        /// Calculates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <returns>IList&lt;System.Double&gt;.</returns>
        public static IList<double> Calculate(IList<double> input, int period)
        {
            // A null series gives a null result, which clears the plotted line.
            if (input == null) return null;

            int resultCount = input.Count;

            List<double> output = new List<double>(resultCount);

            double up, down, lastValue, fPeriod;
            // This decay factor is applied to both sums after each output. Period 14 gives about
            // 0.9286. Period 1 gives 0, so each output then reflects only one bar's move.
            fPeriod = 1.0 - (1.0 / period);
            int count = 0;

            up = down = lastValue = 0;
            for (int i = 0; i < resultCount; ++i)
            {
                double value = input[i];
                double rsi;
                if (!double.IsNaN(value))
                {
                    // The first valid value only seeds lastValue. Every later one adds its rise to
                    // up or its fall to down, and an unchanged value adds nothing.
                    if (count++ > 0)
                    {
                        if (value > lastValue)
                        {
                            up += (value - lastValue);
                        }
                        else if (value < lastValue)
                        {
                            down += (lastValue - value);
                        }

                        // Output begins once Period changes have been summed. For example, with
                        // period 3 and values 10, 11, 13, 12, up is 3 and down is 1, so the fourth
                        // value gives 100 * 3 / 4 = 75. Afterwards up becomes 2 and down about
                        // 0.667.
                        if (count > period)
                        {
                            rsi = up + down;
                            // When up and down are both zero, the result stays 0 instead of
                            // dividing by zero.
                            if (rsi != 0)
                            {
                                rsi = 100 * up / rsi;
                            }

                            up *= fPeriod;
                            down *= fPeriod;
                        }
                        else
                        {
                            // not enough number of input data points.
                            // output NaN;
                            rsi = double.NaN;
                        }
                    }
                    else
                    {
                        // first input data point.
                        // output NaN;
                        rsi = double.NaN;
                    }

                    lastValue = value;
                }
                else
                {
                    // A NaN input emits NaN and leaves lastValue and count untouched, so the next
                    // valid value is compared with the last valid one.
                    rsi = double.NaN;
                }
                output.Add(rsi);
            }

            return output;
        }
    }
}
