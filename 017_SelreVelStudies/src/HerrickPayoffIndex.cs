/*
 * Computes the Herrick payoff index from the midpoint price, volume and open interest. Each bar
 * after the first valid one gets a raw value: the price change times OneCentValue times volume,
 * scaled by the relative change in open interest in a direction set by the price move. That raw
 * value is blended into a running smoothed value, which is plotted after dividing by 100000.
 * HerrickParameters supplies the smoothing percentage and the one-cent value, and reports a
 * one-bar delay.
 */
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    public class HerrickPayoffIndex : Study
    {
        public HerrickPayoffIndex()
        {
            Parameters = new HerrickParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2; 
            Lines.AddRange(
                new StudyLine(Resources.Hpi, 1.0, ThemeColor.CurvePlot3, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0d, ThemeColor.GridText, DashStyles.Dash));
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.CurvePlot1;
            Lines[0].DownColor = ThemeColor.CurvePlot4;
        }

        public override void Calculate(StudyCache cache)
        {
            IList<double> midPoint = cache.MidPointSeries;
            IList<double> volume = cache.VolumeSeries;
            IList<double> openInt = cache.OpenInterestSeries;

            // If any of the three series is missing, the line is cleared.
            if (midPoint == null || volume == null || openInt == null)
            {
                Line.DataArray = null;
                return;
            }
 
	        HerrickParameters hp = (HerrickParameters)Parameters;

            double mulFactor = hp.MultiplyingFactor;
            double onevalue = hp.OneCentValue;

            int count = MathEx.Min(midPoint.Count, volume.Count, openInt.Count);

            List<double> result = new List<double>(count);

            // prevVal starts at 0, so the first computed bar is the raw value times mulFactor /
            // 100. prevOpen and prevClose start as NaN, so the first valid bar itself yields NaN.
            double prevVal = 0.0, prevClose = double.NaN, prevOpen = double.NaN;

            for (int i = 0; i < count; i++)
            {
                double vol = volume[i];
                double close = midPoint[i];
                double oi = openInt[i];

                double value;
                if (!double.IsNaN(vol) && !double.IsNaN(close) && !double.IsNaN(oi))
                {
                    if (!double.IsNaN(prevOpen) && !double.IsNaN(prevClose))
                    {
                        // The open-interest change is measured against the larger of the current
                        // and previous open interest. If both are zero, the bar is NaN and prevVal
                        // is left as it was.
                        double maxOI = System.Math.Max(oi, prevOpen);
                        double result1;
                        if (maxOI != 0)
                        {
                            // Rising prices add the relative open-interest change to 1; falling or
                            // flat prices subtract it. For example, a change of 0.5 times
                            // OneCentValue 100 is 50, times volume 1000 is 50000; with open
                            // interest 1100 against 1000 the ratio is 1/11, giving about 54545.
                            if (close > prevClose)
                            {
                                result1 = ((close - prevClose) * onevalue) * vol * (1 + (System.Math.Abs(oi - prevOpen) / maxOI));
                            }
                            else
                            {
                                result1 = ((close - prevClose) * onevalue) * vol * (1 - (System.Math.Abs(oi - prevOpen) / maxOI));
                            }

                            // Blends the previous index value towards the current raw one by
                            // mulFactor percent (the default 10 is a 0.1 step), then scales down by
                            // 100000. The smoothed value is stored, so the index accumulates over all bars.
                            prevVal = prevVal + (result1 - prevVal) * mulFactor / 100;
                            value = prevVal / 100000;
                        }
                        else
                        {
                            value = double.NaN;
                        }
                    }
                    else
                    {
                        value = double.NaN;
                    }

                    // The reference values move forward on every valid bar, including bars where
                    // maxOI is zero.
                    prevOpen = oi;
                    prevClose = close;
                }
                else
                {
                    value = double.NaN;
                }
                result.Add(value);
            }

            Line.DataArray = result;
            Function.SetDisplayColor(Line, true, 0);
        }
    }

    [DataContract]
    public class HerrickParameters : StudyParameters
    {
        private double multiplyingFactor = 10d;
        private double oneCentValue = 100d;

        [DataMember]
        public double MultiplyingFactor
        {
            get { return multiplyingFactor; }
            set { multiplyingFactor = value; }
        }
        
        [DataMember]
        public double OneCentValue
        {
            get { return oneCentValue; }
            set { oneCentValue = value; }
        }

        public override int Delay
        {
            // The first valid bar has no previous price or open interest, so it is the one bar of
            // delay.
            get { return 1; }
        }

        public override string GetParamValueLabel()
        {
            // Gives 10,100 for the defaults.
            return string.Format("{0},{1}", MultiplyingFactor.ToString(), OneCentValue.ToString());
        }
    }
}
