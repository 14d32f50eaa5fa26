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
    /// Price Volume Trend Index
    /// </summary>
    [DataContract]
    public class PriceVolumeTrendIndex : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PriceVolumeTrendIndex"/> class.
        /// </summary>
        public PriceVolumeTrendIndex()
        {
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Lines.Add(new StudyLine(Resources.Pvt, 1, ThemeColor.ColorId16, PlotType.Line));
        }

        #region Study Methods

        /// <summary>
        /// Gets the delay.
        /// </summary>
        public override int Delay
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> closes = cache.CloseSeries;
            IList<double> volumes = cache.VolumeSeries;
            if (closes == null || volumes == null)
            {
                this.Line.DataArray = null;
                return;
            }

            int count = Math.Min(closes.Count, volumes.Count);
            List<double> pvtResult = new List<double>(count);
            double pvtValue;
            double previousPVT = 0;
            // Only a placeholder. Index 0 never reaches the formula, but its close is stored
            // here so the first valid calculation compares against it with a previous PVT of 0.
            double previousClose = 1;
            for (int index = 0; index < count; index++)
            {
                double close = closes[index];
                double volume = volumes[index];
                if (index == 0 && !double.IsNaN(close))
                {
                    previousClose = close;
                }

                // Index 0 is always NaN. Later NaN bars are skipped and leave previousClose and
                // previousPVT unchanged.
                if (!double.IsNaN(close) && !double.IsNaN(volume) && index > 0)
                {
                    // Volume is scaled by the fractional price change and added to the running
                    // total. For example, close 100 to 102 on 5000 volume adds 100.
                    pvtValue = ((close - previousClose) / previousClose) * volume + previousPVT;
                    previousClose = close;
                    previousPVT = pvtValue;
                    pvtResult.Add(pvtValue);
                }
                else
                {
                    pvtResult.Add(double.NaN);
                }
            }

            this.Line.DataArray = pvtResult;
        }
        #endregion
    }
}
