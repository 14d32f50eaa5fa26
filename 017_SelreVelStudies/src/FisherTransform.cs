/*
 * Computes a smoothed Fisher transform of a chosen price series. Each price is normalized against
 * the values Function.RMax and Function.RMin return over Period, smoothed with the previous value,
 * clamped inside (-1, 1) and put through the half-log transform, which is smoothed again with its
 * previous output. The Fisher line gets the result and the Signal line is derived from it.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Fisher Transform.
    /// </summary>
    [DataContract]
    public class FisherTransform : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FisherTransform"/> class.
        /// </summary>
        public FisherTransform()
        {
            Parameters = new FisherTransformParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            // FisherLine and SignalLine read indexes 0 and 1, so the two study lines must stay
            // first, ahead of the guides at 0, 1 and -1.
            Lines.AddRange(new StudyLine[]
            {
                new StudyLine(Resources.Fisher, 1, ThemeColor.Stoch_Line, PlotType.Line),
                new StudyLine(Resources.Signal, 1, ThemeColor.Stoch_Signal, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.Stoch_HLine, System.Windows.Media.DashStyles.Dash),
                new HorizontalLine(Resources.FisherTransformUpperLimit_Label, 1, ThemeColor.Stoch_HLine, System.Windows.Media.DashStyles.Dash),
                new HorizontalLine(Resources.FisherTransformLowerLimit_Label, -1, ThemeColor.Stoch_HLine, System.Windows.Media.DashStyles.Dash)
            });
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Stoch_Line;
            this.Lines[0].DownColor = ThemeColor.Stoch_Line;
        }

        /// <summary>
        /// Gets the main Line.
        /// </summary>
        [Browsable(false)]
        public StudyLine FisherLine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// Gets the Signal Line.
        /// </summary>
        [Browsable(false)]
        public StudyLine SignalLine
        {
            get { return this.Lines[1]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var parms = (FisherTransformParameters)this.Parameters;

            IList<double> price = cache.GetDataSeries(this, parms.Price);
            IList<double> highSeries = cache.HighSeries;
            IList<double> lowSeries = cache.LowSeries;

            if (price == null || highSeries == null || lowSeries == null)
            {
                this.FisherLine.DataArray = this.SignalLine.DataArray = null;
                return;
            }

            var count = 0;
            var total = MathEx.Min(price.Count, highSeries.Count, lowSeries.Count);

            IList<double> retval = new List<double>(total);

            // periodMax and periodMin are read with the same index as price, so they must hold at
            // least total entries.
            var periodMax = Function.RMax(highSeries, parms.Period);
            var periodMin = Function.RMin(lowSeries, parms.Period);
            var prev1 = double.NaN;
            var prev2 = double.NaN;
            var pr = double.NaN;
            var high = double.NaN;
            var low = double.NaN;
            var xvalue = double.NaN;
            var value = double.NaN;

            for (var i = 0; i < total; i++)
            {
                pr = price[i];
                high = periodMax[i];
                low = periodMin[i];
                xvalue = double.NaN;

                if (!double.IsNaN(pr) && !double.IsNaN(high) && !double.IsNaN(low))
                {
                    // count rises only on bars with price, high and low all present and keeps
                    // rising past Period, so count == Period holds on exactly one bar.
                    count++;
                    // On that first full bar the value resets to zero, dropping what prev2
                    // gathered during warm-up; high == low also gives zero and so avoids dividing
                    // by a flat range.
                    if (count == parms.Period || high == low)
                    {
                        value = 0;
                    }
                    else
                    {
                        // Example: price three quarters up the range with prev2 at zero gives 0.66
                        // * 0.25 = 0.165, which the transform turns into 0.5 * ln(1.165 / 0.835) ≈
                        // 0.1665.
                        value = 0.66 * (((pr - low) / (high - low)) - 0.5);
                        if (!double.IsNaN(prev2))
                        {
                            value += 0.67 * prev2;
                        }
                    }

                    // The clamps keep value within [-0.999, 0.999] so the log argument stays
                    // finite; at 0.999 the term is 0.5 * ln(1999) ≈ 3.8.
                    if (value > 0.99)
                    {
                        value = 0.999;
                    }

                    if (value < -0.99)
                    {
                        value = -0.999;
                    }

                    prev2 = value;
                }
                else
                {
                    // A bar with missing input outputs NaN but leaves prev1 and prev2 as they
                    // were, so smoothing resumes from the last valid bar.
                    value = double.NaN;
                }

                if (!double.IsNaN(value))
                {
                    if (count == parms.Period)
                    {
                        xvalue = 0;
                    }
                    else
                    {
                        xvalue = 0.5 * Math.Log((1.0 + value) / (1.0 - value));
                        if (!double.IsNaN(prev1))
                        {
                            xvalue += 0.5 * prev1;
                        }
                    }

                    prev1 = xvalue;
                }
                else
                {
                    xvalue = double.NaN;
                }

                // Warm-up bars are hidden as NaN.
                if (count < parms.Period)
                {
                    xvalue = double.NaN;
                }

                retval.Add(xvalue);
            }

            this.FisherLine.DataArray = retval;

            Function.SetDisplayColor(this.FisherLine, true);

            this.SignalLine.DataArray = Function.ShiftArray(retval, -1);
        }
    }
}
