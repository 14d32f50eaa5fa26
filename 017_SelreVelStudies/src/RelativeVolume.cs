/*
 * Computes relative volume, each bar's volume divided by a simple moving average of volume over
 * Period and optionally scaled to a percentage, and plots it as a histogram.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Relative volume.
    /// </summary>
    [DataContract]
    public class RelativeVolume : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelativeVolume"/> class.
        /// </summary>
        public RelativeVolume()
        {
            Parameters = new RelativeVolumeParameters();
            this.Lines.Add(new StudyLine(Resources.Rvol, 1, ThemeColor.Volume, PlotType.Histogram));
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Stoch_Line;
            this.Lines[0].DownColor = ThemeColor.Volume_Neg;
        }

        /// <summary>
        /// Gets the RVOL line.
        /// </summary>
        [Browsable(false)]
        public StudyLine RVOLLine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> volumeList = cache.VolumeSeries;

            var parms = (RelativeVolumeParameters)this.Parameters;
            // Shift is set before the average, so the average uses the shifted volume series while
            // the numerator uses the unshifted VolumeSeries.
            this.Shift = parms.Shift;

            var maData = MovingAverage.CalculateMovingAverage(
                this.GetDataSeries(cache, DataSeries.Volume, this.Shift),
                MovingAverageType.Simple,
                parms.Period,
                parms.Delay,
                parms.GapFill);

            // The output has one entry per raw volume bar, even when the average list is shorter.
            var totalVolumeList = volumeList.Count;
            var totalMaData = maData.Count;
            IList<double> dataArray = new List<double>(totalVolumeList);

            var relativeVolume = double.NaN;

            for (var i = 0; i < totalVolumeList; i++)
            {
                relativeVolume = double.NaN;

                // NaN when the volume or the average is missing or the average is zero, which
                // keeps the division defined. Example: volume 1500 over an average of 1000 gives
                // 1.5, or 150 with Percentage set.
                if (!double.IsNaN(volumeList[i]) && i < totalMaData && !double.IsNaN(maData[i]) && maData[i] != 0)
                {
                    relativeVolume = volumeList[i] / maData[i];

                    if (parms.Percentage)
                    {
                        relativeVolume *= 100;
                    }
                }

                dataArray.Add(relativeVolume);
            }

            this.RVOLLine.DataArray = dataArray;

            // The level is 100 or 1 to match the chosen scale, the value at which a bar's volume
            // equals its average.
            if (parms.Percentage)
            {
                Function.SetDisplayColor(this.Line, true, 100);
            }
            else
            {
                Function.SetDisplayColor(this.Line, true, 1);
            }
        }
    }
}
