/*
 * Computes a forecast oscillator from a chosen price series, plus a moving average of it. The
 * static Calculate gets a time series forecast for each bar from TimeSeriesForecast.Calculate. It
 * then measures how far each price sits from the forecast made at the previous valid bar, as a
 * percentage of the price. The instance Calculate stores that on the first line and its average on
 * the second. A dashed zero line is the third line.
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
    [TypeCategory("Oscillators")]
    public class ForecastOscillator : Study
    {
        public ForecastOscillator()
        {
            Parameters = new ForecastOscillatorParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(
                new StudyLine(Resources.FO, 1.0, ThemeColor.CurvePlot3, PlotType.Line),
                new StudyLine(Resources.Avg, 1.0, ThemeColor.CurvePlot2, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0d, ThemeColor.GridText, DashStyles.Dash));
        }
        public override void Calculate(StudyCache cache)
        {
            ForecastOscillatorParameters fcast = (ForecastOscillatorParameters)Parameters;
            IList<double> line1 = Calculate(cache.GetDataSeries(this, fcast.Price), fcast.ForecastPeriod);
            Line.DataArray = line1;
            // The average is computed over the oscillator values, NaN included, using the
            // parameters' type, period and gap-fill setting.
            Lines[1].DataArray = MovingAverage.CalculateMovingAverage
                (line1, fcast.AverageType, fcast.AveragePeriod, fcast.GapFill);
        }

        public static IList<double> Calculate(IList<double> input, int period)
        {
            if (input == null)
            {
                return null;
            }

            List<double> result = new List<double>(input.Count);
            // The loop reads tempResult at every index of input, so the forecast series must be at
            // least as long as the input.
            IList<double> tempResult = TimeSeriesForecast.Calculate(input, period);

            double prev = double.NaN;
            for (int i = 0; i < input.Count; i++)
            {
                double dataValue = input[i];
                double forecast = tempResult[i];

                double ret;
                if (!double.IsNaN(dataValue) && !double.IsNaN(forecast))
                {
                    // prev holds the previous valid bar's forecast, so the first valid bar yields
                    // NaN through prev. For example, price 102 against a prior forecast of 100
                    // gives (102 - 100) / 102 * 100 ≈ 1.96.
                    if (dataValue != 0)
                    {
                        ret = ((dataValue - prev) / dataValue) * 100d;
                    }
                    else
                    {
                        ret = double.NaN;
                    }
                    // The forecast is stored even when the price is zero, so a zero bar still
                    // serves as the reference for the next bar.
                    prev = forecast;
                }
                else
                {
                    ret = double.NaN;
                }

                result.Add(ret);
            }

            return result;
        }
    }

    [DataContract]
    public class ForecastOscillatorParameters : StudyParameters
    {
        /// <summary>
        /// This field has no initialiser, so it starts as the enum's default value.
        /// </summary>
        private MovingAverageType averageType;

        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }


        [DataMember]
        public int ForecastPeriod
        {
            get { return forecastPeriod; }
            set { forecastPeriod = value; }
        }


        [DataMember]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }


        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }


        public override int Delay
        {
            // With the defaults this is 5 plus the delay of a 3-bar average.
            get { return forecastPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", this.ForecastPeriod.ToString(), this.AveragePeriod.ToString());
        }

        private DataSeries price = DataSeries.FirstStudy;
        private int forecastPeriod = 5;
        private double averagePeriod = 3.0;
    }

}
