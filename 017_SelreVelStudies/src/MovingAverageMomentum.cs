/*
 * Plots the momentum of a moving average. Calculate smooths the selected price series using the
 * configured average type and period, then hands the smoothed list to Momentum.Calculate with the
 * momentum period. The line has an up and a down colour, and Function.SetDisplayColor chooses
 * between them only after the new data has been assigned.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;

    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;
    using System.Runtime.Serialization;
    using System.Windows.Media;

    [DataContract]
    public class MovingAverageMomentum : Study
    {
        public MovingAverageMomentum()
        {
            this.DefaultScale = AspenScale.AspenScaleDecimal3;
            this.Parameters = new MovingAverageMomentumParameters();
            this.Lines.AddRange(
                new StudyLine(Resources.AvgMtm, 1, ThemeColor.ColorId16, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.ColorId11, DashStyles.Dash));
            // Without this flag, DownColor would not be used when the display colour is set.
            this.Lines[0].UseDownColor = true;

            //Default color to Green, if points up, Red down.
            this.Lines[0].Color = ThemeColor.ColorId9;
            this.Lines[0].DownColor = ThemeColor.ColorId13;
        }

        public override void Calculate(StudyCache cache)
        {
            MovingAverageMomentumParameters param = (MovingAverageMomentumParameters)this.Parameters;

            // The smoothed series is the only input to the momentum step, so its leading NaNs
            // carry into the result.
            IList<double> avgResult = MovingAverage.CalculateMovingAverage(cache.GetDataSeries(this, param.Price), param.AverageType, param.AveragePeriod, 0, param.GapFill);

            this.Line.DataArray = Momentum.Calculate(avgResult, param.MomentumPeriod);

            //Set display color, according the artifact value.
            Function.SetDisplayColor(this.Line, true);
        }
    }
}
