/*
 * Computes a detrended price oscillator: each bar's selected price minus a simple moving average
 * taken period/2 + 1 bars earlier. Calculate reads the price series chosen in
 * DetrendedPriceOscillatorParameters, gets the SMA from MovingAverage, and then walks the bars to
 * build one output per input. The result fills the first line, and a dashed horizontal zero line
 * is added as a second line for reference.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using SelreVel.Windows;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using SelreVel.ComponentModel;

namespace SelreVel.Studies
{
    [DataContract]

    public class DetrendedPriceOscillator : Study
    {
        #region instance

        public DetrendedPriceOscillator()
            : base()
        {
            this.Parameters = new DetrendedPriceOscillatorParameters();
            this.DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal4;

            //.. dpo
            this.Lines.AddRange(new StudyLine[] {
                new StudyLine(SelreVel.Studies.Properties.Resources.Dpo,1F, SelreVel.Windows.Media.ThemeColor.GraphOrange, PlotType.Line),
                new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero,0,SelreVel.Windows.Media.ThemeColor.LineQuaternary,DashStyles.Dash)}
            );

            // Lines[0] is the oscillator line added just above. It gets Primary as its color and
            // the price down color as its alternate, and SetDisplayColor is applied to it after
            // each calculation.
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Primary;
            this.Lines[0].DownColor = (ThemeColor)Price.DOWN_COLOR; ;
        }

        #endregion



        #region override

        public override void Calculate(StudyCache cache)
        {
            DetrendedPriceOscillatorParameters param = (DetrendedPriceOscillatorParameters)this.Parameters;
            IList<double> tps = cache.GetDataSeries(this, param.Price);
            // With no price series the line is cleared instead of keeping old data.
            if (tps == null)
            {
                this.Line.DataArray = null;
                return;
            }
            int nSize = tps.Count;
            List<double> dpoList = new List<double>(nSize);
            int n = param.Period;
            // This is how far back the SMA is read. Integer division drops the half, so period 14
            // gives 8 and period 15 also gives 8.
            int DpoMaPeriod = (n / 2) + 1;


            IList<double> sma = MovingAverage.CalculateMovingAverage(tps, MovingAverageType.Simple, n, param.GapFill);

            for (int index = 0; index < nSize; index++)
            {
                double dataValue = tps[index];
                double outputValue;
                if (!double.IsNaN(dataValue))
                {
                    // Bars with fewer than DpoMaPeriod earlier bars have no lagged SMA to subtract
                    // and output NaN. With period 20 the first value appears at index 11 and uses
                    // sma[0].
                    if (index - DpoMaPeriod >= 0)
                    {
                        outputValue = dataValue - sma[index - DpoMaPeriod];
                    }
                    else
                    {
                        outputValue = double.NaN;
                    }
                }
                else
                {
                    outputValue = double.NaN;
                }
                dpoList.Add(outputValue);
            }

            this.Line.DataArray = dpoList;
            Function.SetDisplayColor(this.Line,true,0);
        }
        #endregion

    }

}
