/*
 * Builds a running total in which each bar adds its volume times the change in close since the
 * last valid bar, and plots it as one orange line on an integer scale. The instance Calculate
 * takes the close and volume series from the StudyCache and passes them to the static Calculate,
 * which does all the arithmetic and can also be called directly.
 */
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using SelreVel.Windows;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core;

namespace SelreVel.Studies
{
    [DataContract]

    public class CumulativeVolume : Study
    {
        public CumulativeVolume()
            : base()
        {
            this.DefaultScale = Core.API.Price.AspenScale.AspenScaleInteger;
            this.Lines.Add(new StudyLine(Resources.Cvl, 1F, SelreVel.Windows.Media.ThemeColor.GraphOrange, PlotType.Line));
        }

        /// <summary>
        /// The delay is a fixed one bar.
        /// </summary>
        public override int Delay
        {
            get { return 1; }
        }

        /// <summary>
        /// 누계거래량 계산
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            this.Line.DataArray = CumulativeVolume.Calculate(cache.CloseSeries, cache.VolumeSeries);
        }

        /// <summary>
        /// 누계거래량 계산
        /// </summary>
        /// <param name="closes">종가타입</param>
        /// <param name="volumes">거래량타입</param>
        public static IList<double> Calculate(IList<double> closes, IList<double> volumes)
        {
            if (closes == null || volumes == null)
            {
                return null;
            }

            // The output length follows closes, and volumes is read at the same positions.
            int nSize = closes.Count;

            List<double> cvls = new List<double>(nSize);

            // prevClose starts at 0, so the first valid bar adds its whole close times volume.
            // Closes 10, 12 with volumes 100, 50 give 1000, then 1000 + (12 - 10) * 50 = 1100.
            double prevClose = 0;
            double cumulativeVolume = 0;
            for (int index = 0; index < nSize; index++)
            {
                double close = closes[index];
                double volume = volumes[index];

                // A bar with a NaN close or volume outputs NaN but leaves the running total and
                // prevClose untouched, so the next valid bar measures its change from the last
                // valid close.
                if (!(double.IsNaN(close) || double.IsNaN(volume)))
                {
                    cumulativeVolume += (close - prevClose) * volume;
                    prevClose = close;
                    cvls.Add(cumulativeVolume);
                }
                else
                {
                    cvls.Add(double.NaN);
                }
            }

            return cvls;
        }
    }
}
