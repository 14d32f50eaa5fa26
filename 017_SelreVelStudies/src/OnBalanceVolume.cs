/*
 * Builds On Balance Volume as a running total. Each bar with a valid close and volume adds its
 * volume when the close rose from the last valid close, subtracts it when the close fell, and
 * leaves the total unchanged when the close is equal.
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

    [DataContract]
    public class OnBalanceVolume : Study
    {
        public OnBalanceVolume()
        {
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Lines.Add(new StudyLine(Resources.Obv, 1, ThemeColor.ColorId16, PlotType.Line));
        }

        public override void Calculate(StudyCache cache)
        {
            // Cleared first so that a null input series leaves no stale line behind.
            this.Line.DataArray = null;
            IList<double> closes = cache.CloseSeries;
            IList<double> volumes = cache.VolumeSeries;
            if (closes == null || volumes == null)
            {
                return;
            }

            int count = Math.Min(closes.Count, volumes.Count);
            List<double> obvResult = new List<double>(count);
            double currentOBV = 0;
            // Because this starts at 0, the first valid positive close counts as a rise. For
            // example, close 10 with volume 500 gives a total of 500.
            double previousClose = 0;
            for (int index = 0; index < count; index++)
            {
                double currentClose = closes[index];
                double currentVolume = volumes[index];
                if (!double.IsNaN(currentClose) && !double.IsNaN(currentVolume))
                {
                    if (currentClose > previousClose)
                    {
                        currentOBV += currentVolume;
                    }
                    else if (currentClose < previousClose)
                    {
                        currentOBV -= currentVolume;
                    }

                    // The running total is emitted even when it did not change, so equal closes
                    // repeat the previous value.
                    obvResult.Add(currentOBV);
                    previousClose = currentClose;
                }
                else
                {
                    // Bars missing a close or volume output NaN and do not update previousClose,
                    // so the next valid bar is compared with the last valid close.
                    obvResult.Add(double.NaN);
                }
            }

            this.Line.DataArray = obvResult;
        }
    }
}
