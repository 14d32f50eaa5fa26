/*
 * Computes Williams %R. For each bar it takes the extreme high and low that MathEx.FindMax and
 * FindMin return for that index and period, then places the close within that range on a 0 to -100
 * scale. Dashed guide lines sit at -20 and -80. The two-argument overload swaps in new parameters
 * before calculating.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;
    using System.Windows.Media;

    /// <summary>
    /// Developed: Larry R. Williams
    /// </summary>
    [DataContract]
    public class WilliamsPercentRange : Study
    {
        public WilliamsPercentRange()
        {
            // The default lookback period is 14.
            this.Parameters = new PeriodParameters(14);
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.AddRange(
                new StudyLine(Resources.PercR, 1, ThemeColor.ColorId16, PlotType.Line),
                new HorizontalLine(Resources.UpperLimit, -20, ThemeColor.ColorId11, System.Windows.Media.DashStyles.Dash),
                new HorizontalLine(Resources.LowerLimit, -80, ThemeColor.ColorId11, System.Windows.Media.DashStyles.Dash));
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // Parameters must be a PeriodParameters, or this cast throws.
            this.Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries, ((PeriodParameters)this.Parameters).Period);
        }

        /// <summary>
        /// Overload version, as place parameters to the study directly.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        /// <param name="par">The study parameters.</param>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            // par stays stored for later calls, and it must be a PeriodParameters to pass the cast
            // in Calculate.
            this.Parameters = par;
            this.Calculate(cache);
        }

        public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> closes, int period)
        {
            if (highs == null || lows == null || closes == null)
            {
                return null;
            }

            // Output length is the shortest of the three series.
            int count = MathEx.Min(highs.Count, lows.Count, closes.Count);
            List<double> pr = new List<double>(count);
            for (int index = 0; index < count; index++)
            {
                double close = closes[index];
                //This is the period range. 
                double high = MathEx.FindMax(highs, index, period);
                double low = MathEx.FindMin(lows, index, period);
                double value;
                //Here is the % range calculation. 
                if (!double.IsNaN(close) && !double.IsNaN(high) && !double.IsNaN(low))
                {
                    // A flat range, with high not above low, yields the midpoint -50 instead of
                    // dividing by zero.
                    if (high <= low)
                    {
                        value = -50;
                    }
                    else
                    {
                        // For example, high 110, low 100 and close 104 give (104 - 110) / 10 * 100
                        // = -60. A close at the high gives 0, and a close at the low gives -100.
                        value = ((close - high) / (high - low)) * 100;
                    }
                }
                else
                {
                    // NaN whenever the close or either extreme is NaN.
                    value = double.NaN;
                }

                pr.Add(value);
            }

            return pr;
        }
    }
}
