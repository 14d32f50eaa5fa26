/*
 * Computes a signed fractal-efficiency value for each bar from the selected price series, then
 * smooths it with a moving average. The raw value compares each valid price with the valid price
 * PfePeriod valid samples earlier. It uses the distance sqrt(change squared plus period squared),
 * divides by the current price, scales by 100, and negates the result when price fell. The nested
 * parameters class supplies the period and the smoothing type and length. Its Delay adds the
 * period to the average's warm-up.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using SelreVel.ComponentModel;
    using SelreVel.Core;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;
    using System.Windows.Media;

    /// <summary>
    /// Fractal Efficiency.
    /// </summary>
    [DataContract]
    public class PolarizedFractalEfficiency : Study
    {
        /// <summary>
        /// Settings for this study: by default a 10-sample period and a 5-period exponential
        /// average over DataSeries.FirstStudy.
        /// </summary>
        [DataContract]
        public class PolarizedFractalEfficiencyParameters : StudyParameters
        {
            private DataSeries price = DataSeries.FirstStudy;
            private int pfePeriod = 10;
            private double averagePeriod = 5;
            private MovingAverageType averageType = MovingAverageType.Exponential;

            /// <summary>
            /// Gets or sets the price.
            /// </summary>
            /// <value>The price.</value>
            [DataMember]
            public DataSeries Price
            {
                get
                {
                    return this.price;
                }

                set
                {
                    this.price = value;
                }
            }

            /// <summary>
            /// Gets or sets the fractal efficiency period.
            /// </summary>
            /// <value>The fractal efficiency period.</value>
            [DataMember]
            public int PfePeriod
            {
                get
                {
                    return this.pfePeriod;
                }

                set
                {
                    this.pfePeriod = value;
                }
            }

            /// <summary>
            /// Gets or sets the average period.
            /// </summary>
            /// <value>The average period.</value>
            [DataMember]
            public double AveragePeriod
            {
                get
                {
                    return this.averagePeriod;
                }

                set
                {
                    this.averagePeriod = value;
                }
            }

            /// <summary>
            /// Gets or sets the type of the average.
            /// </summary>
            /// <value>The type of the average.</value>
            [DataMember]
            public MovingAverageType AverageType
            {
                get
                {
                    return this.averageType;
                }

                set
                {
                    this.averageType = value;
                }
            }

            public override int Delay
            {
                get
                {
                    // For example, a period of 10 plus whatever CalculateDelay returns for the
                    // average type and length.
                    return this.pfePeriod + MovingAverage.CalculateDelay(this.averageType, this.averagePeriod);
                }
            }

            public override string GetParamValueLabel()
            {
                return string.Format("{0},{1}", this.PfePeriod.ToString(), this.AveragePeriod.ToString());
            }
        }

        public PolarizedFractalEfficiency()
        {
            this.Parameters = new PolarizedFractalEfficiencyParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.AddRange(
                new StudyLine(Resources.Pfe, 1, ThemeColor.ColorId16, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.ColorId11, System.Windows.Media.DashStyles.Dash));
            this.Lines[0].UseDownColor = true;

            //Default color to Green, if points up, Red down.
            this.Lines[0].Color = ThemeColor.ColorId9;
            this.Lines[0].DownColor = ThemeColor.ColorId13;
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // Parameters must be this nested type, or the cast throws.
            PolarizedFractalEfficiencyParameters param = (PolarizedFractalEfficiencyParameters)this.Parameters;
            IList<double> series = cache.GetDataSeries(this, param.Price);
            // A null series clears the line and skips smoothing.
            if (series == null)
            {
                this.Line.DataArray = null;
                return;
            }

            // timeFrame counts valid samples, not bar indexes, because NaN bars are skipped both
            // when counting and when fetching the earlier point.
            int timeFrame = param.PfePeriod;
            double timeFrameDbl = timeFrame;
            int count = series.Count;
            List<double> pfeResult = new List<double>(count);
            // currentCount counts the valid values seen so far. previousCount is a cursor that
            // trails it by timeFrame valid values.
            int currentCount = 0;
            int previousCount = 0;
            for (int i = 0; i < count; i++)
            {
                double currentData = series[i];
                double result;
                if (!double.IsNaN(currentData))
                {
                    // The post-increment means the first timeFrame valid values give NaN. With a
                    // period of 10, the 11th valid value produces the first result.
                    if (currentCount++ >= timeFrame)
                    {
                        //Find a valid data
                        double previousData;

                        // Moves the cursor past NaNs. It stops at or before i, because at least
                        // timeFrame + 1 valid values exist up to i.
                        do
                        {
                            previousData = series[previousCount++];
                        } while (double.IsNaN(previousData));

                        //When both valid, calcaute result. 
                        result = Math.Sqrt(Math.Pow(currentData - previousData, 2) + Math.Pow(timeFrameDbl, 2)) / currentData * 100;

                        // Only the sign shows direction. For example, current 103, previous 100
                        // and period 10 give sqrt(9 + 100) / 103 * 100 ≈ 10.14, while current 100
                        // and previous 103 give about -10.44.
                        if (currentData < previousData)
                        {
                            result = -result;
                        }
                    }
                    else
                    {
                        result = double.NaN;
                    }
                }
                else
                {
                    result = double.NaN;
                }

                // Every input bar adds one entry, so the raw list matches the input length before
                // smoothing.
                pfeResult.Add(result);
            }

            //Apply the smooth function, to the result. 
            this.Line.DataArray = MovingAverage.CalculateMovingAverage(pfeResult, param.AverageType, param.AveragePeriod, param.GapFill);

            //Set display color, according the artifact value.
            Function.SetDisplayColor(this.Line, true);
        }
    }
}
