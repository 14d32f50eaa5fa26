/*
 * Draws a price channel over the chart. The top line is the rolling highest high and the bottom
 * line the rolling lowest low over the period, 20 bars by default, computed by Function.RMax and
 * Function.RMin.
 */
using System.Collections.Generic;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;
using System.Runtime.Serialization;


namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class DonchianChannels : Study
    {
        public DonchianChannels()
        {
            Parameters = new PeriodParameters(20);
            Lines.AddRange(
                    new StudyLine(Resources.Top, 1.0, ThemeColor.Warning, PlotType.Line),
                    new StudyLine(Resources.Btm, 1.0, ThemeColor.Info, PlotType.Line));
        }

        public StudyLine TopLine
        {
            get { return Lines[0]; }
        }

        public StudyLine BottomLine
        {
            get { return Lines[1]; }
        }

        public override void Calculate(StudyCache cache)
        {
            PeriodParameters parms = (PeriodParameters)Parameters;

            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;

            // Both lines are cleared when either series is missing, so the channel is never drawn
            // with only one side.
            if (highs == null || lows == null)
            {
                TopLine.DataArray = BottomLine.DataArray = null;
                return;
            }

            TopLine.DataArray = Function.RMax(highs, parms.Period);
            BottomLine.DataArray = Function.RMin(lows, parms.Period);
        }
    }
}
