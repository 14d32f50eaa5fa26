namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an AccumulationSwingIndex.
    /// </summary>
    [DataContract]
    public class AccumulationSwingIndex : Study
    {
        /// <summary>
        /// Initializes a new instance of the AccumulationSwingIndex class.
        /// </summary>
        public AccumulationSwingIndex()
        {
            this.Parameters = new SwingIndexParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal3;
            this.Lines.Add(new StudyLine(Resources.Asi, 1, ThemeColor.StudyLine2, PlotType.Line));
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
                cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, ((SwingIndexParameters)this.Parameters).Limit);
        }

        /// <param name="highs">
        /// The highs.
        /// </param>
        /// <param name="lows">
        /// The lows.
        /// </param>
        /// <param name="opens">
        /// The opens.
        /// </param>
        /// <param name="closes">
        /// The closes.
        /// </param>
        /// <param name="limit">
        /// The limit.
        /// </param>
        public static IList<double> Calculate(
            IList<double> highs, IList<double> lows, IList<double> opens, IList<double> closes, double limit)
        {
            // lows is not checked here and is passed straight to SwingIndex.Calculate.
            if (highs == null || opens == null || closes == null)
            {
                return null;
            }


            // Initialize the data series and data properties
            var si = SwingIndex.Calculate(highs, lows, opens, closes, limit);

            var asi = new List<double>(si.Count);

            var total = 0.0;
            for (var i = 0; i < si.Count; i++)
            {
                var v = si[i];

                // NaN swing values are skipped, so the running sum carries over gaps. For example,
                // 1, NaN, 2 gives 1, NaN, 3.
                if (!double.IsNaN(v))
                {
                    total += v;

                    asi.Add(total);
                }
                else
                {
                    asi.Add(double.NaN);
                }
            }

            return asi;
        }
    }
}
