using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Range Indicator
    /// </summary>
    [DataContract]
    public class RangeIndicator : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public RangeIndicator()
        {
            Parameters = new RangeParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(Resources.RI, 1, ThemeColor.AdditionalStudyData5, PlotType.Line));
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> trangeSeries = cache.TrueRangeSeries;
            IList<double> closeSeries = cache.CloseSeries;

            if (trangeSeries == null || closeSeries == null)
            {
                Line.DataArray = null;
                return;
            }

            int resultCount = Math.Min(trangeSeries.Count, closeSeries.Count);

            var ri = new List<double>(resultCount);
            double prevClose = double.NaN;
            for (int i = 0; i < resultCount; ++i)
            {
                double trange = trangeSeries[i];
                double close = closeSeries[i];
                double value;
                if (!double.IsNaN(trange) && !double.IsNaN(close))
                {
                    // The first valid bar has no previous close, so it stays NaN. A NaN bar does
                    // not reset prevClose, so the next valid bar compares against the last valid
                    // close.
                    if (!double.IsNaN(prevClose))
                    {
                        // A close that is unchanged or lower uses the raw true range, which avoids
                        // dividing by zero or by a negative difference.
                        if (close > prevClose)
                        {
                            value = trange / (close - prevClose);
                        }
                        else
                        {
                            value = trange;
                        }
                    }
                    else
                    {
                        value = double.NaN;
                    }

                    prevClose = close;
                }
                else
                {
                    value = double.NaN;
                }
                ri.Add(value);
            }

            RangeParameters parms = (RangeParameters)Parameters;

            // Passing the same series as high, low and close puts each value within its own range
            // over rangePeriod bars.
            IList<double> stochastic = ModifiedStochastic.CalculateStochastic(ri, ri, ri, parms.RangePeriod);
            Line.DataArray = MovingAverage.CalculateMovingAverage(stochastic, parms.AverageType, parms.AveragePeriod, parms.Delay, parms.GapFill);
        }
    }

    #region RangeParameters

    /// <summary>
    /// Custom class for setting the parameters
    /// </summary>
    [DataContract]
    public class RangeParameters : StudyParameters
    {
        private int rangePeriod = 5;
        /// <summary>
        /// Gets or sets the period for the average defaults to 5.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public int RangePeriod
        {
            get { return rangePeriod; }
            set { rangePeriod = value; }
        }

        double averagePeriod = 3;
        /// <summary>
        /// Gets or sets the period for the average defaults to 3.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }

        MovingAverageType averageType = MovingAverageType.Exponential;
        /// <summary>
        /// Gets or sets the type of the moving average.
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
            get { return rangePeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        /// <summary>
        /// Retrieve the Line Parameters for the Range.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", RangePeriod.ToString(), AveragePeriod.ToString());
        }
    }

    #endregion
}
