using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Relative Momentum Index
    /// </summary>
    [DataContract]
    public class RelativeMomentumIndex : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public RelativeMomentumIndex()
        {
            Parameters = new RelativeMomentumIndexParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.Rmi, 1, ThemeColor.AdditionalStudyData5, PlotType.Line), 
                new HorizontalLine(Resources.UpperLimit, 70, ThemeColor.AxisColor, DashStyles.Dash), 
                new HorizontalLine(Resources.LowerLimit, 30, ThemeColor.AxisColor, DashStyles.Dash)
            });
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            RelativeMomentumIndexParameters parms = (RelativeMomentumIndexParameters)Parameters;

            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms);
        }

        /// <summary>
        /// Calculates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="parms">The parms.</param>
        /// <returns>List&lt;System.Double&gt;.</returns>
        public static List<double> Calculate(IList<double> input, RelativeMomentumIndexParameters parms)
        {
            if (input == null) return null;

            int resultCount = input.Count;
            // Momentum values lead with NaN; those bars become NaN in both the up series and the
            // down series.
            IList<double> momentum = Momentum.Calculate(input, parms.MomentumPeriod);

            var up = new List<double>(resultCount);
            var down = new List<double>(resultCount);

            for (int i = 0; i < resultCount; ++i)
            {
                double momentumValue = momentum[i];
                if (double.IsNaN(momentumValue))
                {
                    up.Add(double.NaN);
                    down.Add(double.NaN);
                    continue;
                }

                // Zero momentum counts as a down move of 0, so it adds to neither side.
                if (momentumValue > 0)
                {
                    up.Add(momentumValue);
                    down.Add(0);
                }
                else
                {
                    up.Add(0);
                    down.Add(Math.Abs(momentumValue));
                }
            }

            MovingAverageType avgType = parms.AverageType;
            double avgPeriod = parms.AveragePeriod;
            int delay = parms.Delay;
            bool gapFill = parms.GapFill;

            // Both sides use the same average settings, so their NaN lead-ins line up bar for bar.
            IList<double> upAvg = MovingAverage.CalculateMovingAverage(up, avgType, avgPeriod, delay, gapFill);
            IList<double> downAvg = MovingAverage.CalculateMovingAverage(down, avgType, avgPeriod, delay, gapFill);

            var rsi = new List<double>(resultCount);

            for (int i = 0; i < resultCount; ++i)
            {
                double upAvgValue = upAvg[i];
                double downAvgValue = downAvg[i];
                if (!double.IsNaN(upAvgValue) && !double.IsNaN(downAvgValue))
                {
                    // downAvg 0 makes the ratio infinite, and Infinity/(Infinity+1) is NaN. If
                    // both averages are 0, 0/0 is also NaN.
                    double ratio = upAvgValue / downAvgValue;
                    // This equals 100 * up / (up + down). Example: up 2, down 1 gives a ratio of 2
                    // and a result of 66.67.
                    double value = (ratio / (ratio + 1)) * 100;
                    rsi.Add(value);
                }
                else
                {
                    rsi.Add(double.NaN);
                }
            }

            if (momentum != null)
            {
                // The temporary series are emptied before returning. Only rsi is returned to the
                // caller.
                momentum.Clear();
                momentum = null;
            }

            if (up != null)
            {
                up.Clear();
                up = null;
            }

            if (down != null)
            {
                down.Clear();
                down = null;
            }

            if (upAvg != null)
            {
                upAvg.Clear();
                upAvg = null;
            }

            if (downAvg != null)
            {
                downAvg.Clear();
                downAvg = null;
            }

            return rsi;
        }
    }

    /// <summary>
    /// Custom class for setting the parameters
    /// </summary>
    [DataContract]
    public class RelativeMomentumIndexParameters : StudyParameters
    {
        private DataSeries price = DataSeries.FirstStudy;
        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>The price.</value>
        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        private int momentumPeriod = 14;
        /// <summary>
        /// Gets or sets the period for the average defaults to 14.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public int MomentumPeriod
        {
            get { return momentumPeriod; }
            set { momentumPeriod = value; }
        }

        private double averagePeriod = 14;
        /// <summary>
        /// Gets or sets the period for the average defaults to 14.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }

        private MovingAverageType averageType = MovingAverageType.WildersSmoothing;
        /// <summary>
        /// Gets or sets the average calculation type. The default is Wilders Smoothing.
        /// </summary>
        /// <value>The type of the average.</value>
        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /// <summary>
        /// Gets or sets the number of periods back needed to start valid data computation.
        /// </summary>
        /// <value>The delay.</value>
        public override int Delay
        {
            get { return momentumPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        /// <summary>
        /// Retrieve the Line Parameters for the RelativeIndex.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", MomentumPeriod.ToString(), AveragePeriod.ToString());
        }
    }
}
