/*
 * Computes the ease of movement indicator and a moving average of it. For each bar, the static
 * Calculate takes the change in the high-low midpoint since the previous valid bar. It divides
 * that change by the box ratio, which is volume times Multiplier divided by the bar's range. The
 * instance Calculate passes in the cache's high, low and volume series, stores the result on the
 * first line and averages it onto the second. EaseOfMovementParameters keeps Multiplier equal to
 * the reciprocal of Divisor.
 */
using System;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    public class EaseOfMovement : Study
    {
        public EaseOfMovement()
        {
            Parameters = new EaseOfMovementParameters();
			DefaultScale = AspenScale.AspenScaleDecimal4; 
            Lines.AddRange(
                new StudyLine(Resources.Eom, 1.0, ThemeColor.CurvePlot3, PlotType.Line),
                new StudyLine(Resources.Avg, 1.0, ThemeColor.Info, PlotType.Line));
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.CurvePlot1;
            Lines[0].DownColor = ThemeColor.CurvePlot1;
        }

        [Browsable(false)]
        public StudyLine AverageLine { get { return Lines[1]; } }

        public override void Calculate(StudyCache cache)
        {
            EaseOfMovementParameters ease = (EaseOfMovementParameters)Parameters;
            var result = Calculate(cache.HighSeries, cache.LowSeries, cache.VolumeSeries, ease.Multiplier);

            Line.DataArray = result;
            Function.SetDisplayColor(Line, true, 0);
            // The average is taken over the raw values, NaN gaps included, with a delay argument
            // of 0 and the study's gap-fill setting.
            AverageLine.DataArray = MovingAverage.CalculateMovingAverage(result, ease.AverageType,
                                                                                ease.AveragePeriod, 0, ease.GapFill);
        }


        public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> volumes, double multiplier)
        {
            if (highs == null || lows == null || volumes == null)
            {
                return null;
            }

            // Volume's length is left out of the count, so volumes must have at least as many
            // entries as the shorter of highs and lows.
            int count = System.Math.Min(highs.Count, lows.Count);

            double prev = double.NaN;
            List<double> result = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                double h = highs[i];
                double l = lows[i];
                double v = volumes[i];

                double value;
                if (!Double.IsNaN(h) && !Double.IsNaN(l) && !Double.IsNaN(v))
                {
                    double dist = h - l;
                    double hl2 = (h + l) / 2;
                    // The first valid bar and any bar with a zero range give NaN. The midpoint is
                    // still stored, so the next bar has a reference.
                    if (!Double.IsNaN(prev) && dist != 0)
                    {
                        // Example: the midpoint rises from 10 to 11 on a range of 2, with volume
                        // 200,000,000 and the default multiplier. The box ratio is 2 / 2 = 1, so
                        // the value is 1.
                        value = (hl2 - prev) / (v * multiplier / dist);
                    }
                    else
                    {
                        value = double.NaN;
                    }
                    prev = hl2;
                }
                else
                {
                    value = double.NaN;
                }

                result.Add(value);
            }

            return result;
        }
    }

    [DataContract]
    public class EaseOfMovementParameters : StudyParameters
    {
        private double averagePeriod = 10;
        private MovingAverageType averageType = MovingAverageType.Exponential;
        private double multiplier = 1.0 / 100000000;  // value the indicator is divided by
        /// <summary>
        /// Multiplier has no setter and is not serialised. It follows Divisor only through the
        /// Divisor setter; for example, a Divisor of 1000000 makes it 0.000001.
        /// </summary>
        private double divisor = 100000000;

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

        [DataMember]
        public double Divisor
        {
            get { return divisor; }
            set
            {
                divisor = value;
                multiplier = 1.0 / divisor;
            }
        }

        public double Multiplier
        {
            get { return multiplier; }
        }


        public override int Delay
        {
            // The extra bar covers the first valid bar, which has no previous midpoint.
            get { return MovingAverage.CalculateDelay(averageType, averagePeriod) + 1; }
        }

        public override string GetParamValueLabel()
        {
            return this.AveragePeriod.ToString();
        }
    }
}
