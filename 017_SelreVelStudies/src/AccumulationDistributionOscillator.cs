namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an AccumulationDistributionOscillator.
    /// </summary>
    [DataContract]
    public class AccumulationDistributionOscillator : Study
    {
        /// <summary>
        /// Initialize the AccumulationDistributionOscillator Class.
        /// </summary>
        public AccumulationDistributionOscillator()
        {
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(Resources.Ado, 1, ThemeColor.StudyLine2, PlotType.Line));
        }

        #region Study

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            this.Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries);
        }

        #endregion

        /// <param name="highs">
        /// The high.
        /// </param>
        /// <param name="lows">
        /// The low.
        /// </param>
        /// <param name="opens">
        /// The open.
        /// </param>
        /// <param name="closes">
        /// The close.
        /// </param>
        public static IList<double> Calculate(
            IList<double> highs, IList<double> lows, IList<double> opens, IList<double> closes)
        {
            if (highs == null || lows == null || opens == null || closes == null)
            {
                return null;
            }


            // Only the first count bars of each series are processed, so the output is as long as
            // the shortest input series.
            var count = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count);
            var ados = new List<double>(count);

            // lastTc holds the previous bar's close. It starts at 0.0, not NaN, so the first valid
            // bar is also compared against zero.
            var lastTc = 0.0;
            for (var i = 0; i < count; i++)
            {
                var h = highs[i];
                var l = lows[i];
                var o = opens[i];
                var c = closes[i];

                double ado;

                // A bar with any NaN field yields NaN, but a valid close in it still becomes the
                // reference for the next bar.
                if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c))
                {
                    // Calc TC.
                    if (!double.IsNaN(lastTc))
                    {
                        // If Tc past in greater than the high, then set the high to Tc.
                        if (lastTc > h)
                        {
                            // The previous close widens the bar's range so that a gap above the
                            // high is counted. For example, a previous close of 12 with h=11 and
                            // l=9 gives a range of 3, not 2.
                            h = lastTc;
                        }
                            // If Tc past in is less than the low, then set the low to Tc.
                        else if (lastTc < l)
                        {
                            l = lastTc;
                        }
                    }

                    // This is set after the range adjustment, so the current bar is compared only
                    // with the previous close, never with its own.
                    lastTc = c;

                    var range = h - l;
                    if (range != 0)
                    {
                        // The result maps (c - o) / range onto 0..100 around 50. For example,
                        // o=10, c=11, range=4 gives 50 * 1.25 = 62.5.
                        ado = 50.0 * (1.0 + ((c - o) / range));
                    }
                    else
                    {
                        // A zero range would divide by zero, so the bar is left unplotted.
                        ado = double.NaN;
                    }
                }
                else
                {
                    if (!double.IsNaN(c))
                    {
                        lastTc = c;
                    }

                    ado = double.NaN;
                }

                ados.Add(ado);
            }

            return ados;
        }
    }
}
