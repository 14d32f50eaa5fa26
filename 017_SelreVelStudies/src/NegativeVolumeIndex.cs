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
    /// Tracks the relationship between volume and price formation. Volume on days on which opposition of traders had greater activity (days with decreased volume) gives information which is more worth considering for the future.
    /// <para>
    /// Developed: Norman Fosback
    /// </para>
    /// </summary>
    [DataContract]
    public class NegativeVolumeIndex : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NegativeVolumeIndex"/> class.
        /// </summary>
        public NegativeVolumeIndex()
        {
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.Add(new StudyLine(Resources.Nvi, 1, ThemeColor.ColorId16, PlotType.Line));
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
            // The non-short-circuit | evaluates both sides, which is harmless here because both
            // are plain null checks.
            if (volumes == null | closes == null)
            {
                this.Line.DataArray = null;
                return;
            }

            // initialize
            int count = Math.Min(volumes.Count, closes.Count);
            List<double> nviResult = new List<double>(count);
            // With previous volume at 0, the first valid bar cannot show a volume drop, and
            // previousClose is still NaN anyway. So the index stays at its seed of 1.
            double previousVolume = 0;
            double previousClose = double.NaN;
            double nviValue = 1;
            double previousNvi = double.NaN;

            for (int index = 0; index < count; index++)
            {
                double currentVolume = volumes[index];
                double currentClose = closes[index];
                if (!double.IsNaN(currentVolume) && !double.IsNaN(currentClose))
                {
                    // The index changes only on bars whose volume fell. On other valid bars it
                    // carries forward unchanged.
                    if (currentVolume < previousVolume && !double.IsNaN(previousClose))
                    {
                        if (nviValue == 0)
                        {
                            nviValue = currentVolume;
                        }
                        else
                        {
                            // The previous index grows by the close's percentage change. For
                            // example, NVI 1, close 100 to 105 gives 1.05.
                            nviValue = previousNvi + ((currentClose - previousClose) / previousClose * previousNvi);
                        }
                    }

                    // Only valid bars update the previous values, so a NaN bar is skipped and the
                    // next bar compares against the last valid one.
                    previousClose = currentClose;
                    previousVolume = currentVolume;
                    previousNvi = nviValue;
                    nviResult.Add(nviValue);
                }
                else
                {
                    nviResult.Add(double.NaN);
                }
            }

            this.Line.DataArray = nviResult;
        }
    }
}
