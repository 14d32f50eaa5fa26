namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Tracks the relationship between volume and price formation. Volume on days on which support of traders had greater activity (days with increased volume) gives information which is more worth considering for the future.
    /// <para>
    /// Developed: Norman Fosback
    /// </para>
    /// </summary>
    [DataContract]
    public class PositiveVolumeIndex : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PositiveVolumeIndex"/> class.
        /// </summary>
        public PositiveVolumeIndex()
        {
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.Add(new StudyLine(Resources.Pvi, 1, ThemeColor.ColorId16, PlotType.Line));
        }

        /// <summary>
        /// Gets the delay.
        /// </summary>
        public override int Delay
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // parse inputs
            IList<double> volumes = cache.VolumeSeries;
            IList<double> closes = cache.CloseSeries;
            if (volumes == null | closes == null)
            {
                this.Line.DataArray = null;
                return;
            }

            // initialize
            int count = Math.Min(volumes.Count, closes.Count);
            List<double> pviResult = new List<double>(count);
            // With previous volume at 0, the first valid bar counts as a volume rise, but the NaN
            // previousClose check keeps the index at its seed of 1.
            double previousVolume = 0;
            double previousClose = double.NaN;
            double pviValue = 1;
            double previousPvi = double.NaN;

            for (int index = 0; index < count; index++)
            {
                double currentVolume = volumes[index];
                double currentClose = closes[index];
                if (!double.IsNaN(currentVolume) && !double.IsNaN(currentClose))
                {
                    // The index changes only on bars where volume rose. For example, index 1 with
                    // close 50 to 45 gives 0.9.
                    if (currentVolume > previousVolume && !double.IsNaN(previousClose))
                    {
                        pviValue = previousPvi + ((currentClose - previousClose) / previousClose * previousPvi);
                    }

                    // NaN bars do not update the previous values, so the next comparison uses the
                    // last valid bar.
                    previousClose = currentClose;
                    previousVolume = currentVolume;
                    previousPvi = pviValue;
                    pviResult.Add(pviValue);
                }
                else
                {
                    pviResult.Add(double.NaN);
                }
            }

            this.Line.DataArray = pviResult;
        }
    }
}
