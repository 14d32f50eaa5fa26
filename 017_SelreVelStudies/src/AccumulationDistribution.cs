namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents AccumulationDistribution.
    /// </summary>
    [DataContract]
    public class AccumulationDistribution : Study
    {
        /// <summary>
        /// Initializes a new instance of the AccumulationDistribution class.
        /// </summary>
        public AccumulationDistribution()
        {
            DefaultScale = AspenScale.AspenScaleInteger;
            Lines.Add(new StudyLine(Resources.AD, 1, ThemeColor.StudyLine2, PlotType.Line));
        }

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            this.Line.DataArray = Calculate(
                cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, cache.VolumeSeries);
        }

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
        /// <param name="volumes">
        /// The volume.
        /// </param>
        public static IList<double> Calculate(
            IList<double> highs,
            IList<double> lows,
            IList<double> opens,
            IList<double> closes,
            IList<double> volumes)
        {
            if (highs == null || lows == null || opens == null || closes == null || volumes == null)
            {
                return null;
            }


            // Initialize the data series and data properties
            var count = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count, volumes.Count);
            // The output has the same length as the shortest input series.
            var ad = new List<double>(count);

            var total = 0.0;

            for (var i = 0; i < count; i++)
            {
                var c = closes[i];
                var o = opens[i];
                var h = highs[i];
                var l = lows[i];
                var v = volumes[i];

                if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c) && !double.IsNaN(v))
                {
                    var range = h - l;
                    // A zero-range bar adds nothing to the running total, but it still plots the
                    // current total.
                    if (range != 0)
                    {
                        // The close-location value ((c-l)-(h-c))/range lies between -1 and 1 and
                        // is weighted by volume. For example, h=12, l=8, c=11 and v=100 add
                        // (3-1)/4*100 = 50.
                        total += ((c - l) - (h - c)) / range * v;
                    }

                    ad.Add(total);
                }
                else
                {
                    // An incomplete bar plots NaN and leaves the running total unchanged, so later
                    // bars continue from the last valid total.
                    ad.Add(double.NaN);
                }
            }

            return ad;
        }
    }
}
