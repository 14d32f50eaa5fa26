/*
 * Computes the Hull moving average of a chosen input: twice a weighted average over half the
 * period minus one over the full period, smoothed again by a weighted average over the square root
 * of the period.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Hull moving average.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class HullMovingAverage : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HullMovingAverage"/> class.
        /// </summary>
        public HullMovingAverage()
        {
            Parameters = new HullMovingAverageParameters();
            this.Lines.Add(new StudyLine(Resources.Avg, 1, ThemeColor.MACDD_Short_Macd, PlotType.Line));
        }

        /// <summary>
        /// Gets the HMA line.
        /// </summary>
        [Browsable(false)]
        public StudyLine HMALine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var parms = (HullMovingAverageParameters)this.Parameters;
            IList<double> input = this.GetDataSeries(cache, parms.Price, this.Shift);

            // A period of zero passes this check.
            if (parms.Period < 0 || input == null)
            {
                this.HMALine.DataArray = null;
                return;
            }

            // Period is a double, so halving does not truncate: 10 gives 5 and 7 gives 3.5.
            IList<double> sma1 = MovingAverage.CalculateMovingAverage(input, MovingAverageType.Weighted, parms.Period / 2, parms.Delay, parms.GapFill);
            IList<double> sma2 = MovingAverage.CalculateMovingAverage(input, MovingAverageType.Weighted, parms.Period, parms.Delay, parms.GapFill);

            var total = sma1.Count;
            IList<double> newInput = new List<double>(total);

            for (var i = 0; i < total; i++)
            {
                // sma2 must be at least as long as sma1; a NaN in either average carries into
                // newInput.
                newInput.Add((2 * sma1[i]) - sma2[i]);
            }

            // Example: period 10 gives an unrounded final period of about 3.162.
            var newPeriod = Math.Sqrt(parms.Period);
            this.HMALine.DataArray = MovingAverage.CalculateMovingAverage(newInput, MovingAverageType.Weighted, newPeriod, parms.Delay, parms.GapFill);
        }
    }
}
