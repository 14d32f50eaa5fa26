using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  The parameter class for the Relative Volatility Index study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class RelativeVolatilityIndexParameters : StudyParameters
    {
        /////  <summary>
        /////  Gets or sets the standard deviation period to use in the Relative Volatility Index study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.RelativeVolatilityIndex)]
        public int StdDevPeriod
        {
            get { return stdDevPeriod; }
            set { stdDevPeriod = value; }
        }

        /////  <summary>
        /////  Gets or sets the averages period used to calculate the Relative Volatility Index study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.RelativeVolatilityIndex + 1)]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }

        /////  <summary>
        /////  Gets or sets the type of averages used to calculate the Relative Volatility Index study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.RelativeVolatilityIndex + 2)]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /////  <summary>
        /////  Gets the delay for the study.
        /////  </summary>
        public override int Delay
        {
            // Warm-up adds the deviation window to the smoothing delay because the averages run on
            // deviation output.
            get { return stdDevPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", StdDevPeriod.ToString(), AveragePeriod.ToString());
        }

        /// <summary>
        /// Defaults are a 10-bar deviation and 13-period Wilder's smoothing.
        /// </summary>
        private int stdDevPeriod = 10;
        private double averagePeriod = 13;
        private MovingAverageType averageType = MovingAverageType.WildersSmoothing;
    }
}
