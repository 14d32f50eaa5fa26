/*
 * Draws two moving averages of the close, each with its own type, period and shift, for a
 * crossover view on the price chart. Calculate chooses a source series for each average, computes
 * both lines with MovingAverage.CalculateMovingAverage, and stores each period as that line's
 * parameter text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class MovingAverageCrossOver : Study
    {
        public MovingAverageCrossOver()
        {
            Parameters = new MovingAverageCrossOverParameters();
            Lines.AddRange(new[]
            {
                new StudyLine(Resources.Avg1, 1, ThemeColor.Red, PlotType.Line),
                new StudyLine(Resources.Avg2, 1, ThemeColor.DarkYellow, PlotType.Line)
            });
        }

        public StudyLine AverageLine1
        {
            get
            {
                return Lines[0];
            }
        }

        public StudyLine AverageLine2
        {
            get
            {
                return Lines[1];
            }
        }

        public override void Calculate(StudyCache cache)
        {
            var parms = (MovingAverageCrossOverParameters)Parameters;

            // Both averages start from the unshifted close series. A zero shift keeps that series.
            IList<double> srcPrice1 = cache.CloseSeries;
            IList<double> srcPrice2 = cache.CloseSeries;
            // Shift 1
            Shift = parms.Shift1;
            // Shift is a single study property set once for each average. After Calculate it holds
            // Shift2.
            if (Shift != 0)
            {
                srcPrice1 = GetDataSeries(cache, DataSeries.Close);
            }
            // Shift 2
            Shift = parms.Shift2;
            if (Shift != 0)
            {
                srcPrice2 = GetDataSeries(cache, DataSeries.Close);
            }

            // GapFill is shared by both averages.
            AverageLine1.DataArray = MovingAverage.CalculateMovingAverage(srcPrice1, parms.AverageType1, parms.Period1, parms.GapFill);
            AverageLine2.DataArray = MovingAverage.CalculateMovingAverage(srcPrice2, parms.AverageType2, parms.Period2, parms.GapFill);

            // With the defaults these read "10" and "25".
            AverageLine1.ParmString = parms.Period1.ToString();
            AverageLine2.ParmString = parms.Period2.ToString();
        }
    }
}
