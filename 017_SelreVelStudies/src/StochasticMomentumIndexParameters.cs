using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  The parameter class for the Stochastic Momentum Index study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class StochasticMomentumIndexParameters : StudyParameters
    {
        /// <summary>
        /// Defaults are a 13-bar lookback, 25 then 2 period smoothing and a 3-period signal, all
        /// exponential.
        /// </summary>
        private int period = 13;
        private double averagePeriod1 = 25;
        private double averagePeriod2 = 2;
        private double signalPeriod = 3;
        private MovingAverageType averageType1 = MovingAverageType.Exponential;
        private MovingAverageType averageType2 = MovingAverageType.Exponential;
        private MovingAverageType signalType = MovingAverageType.Exponential;

        /////  <summary>
        /////  Gets or sets the period along for look back along data line.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex)]
        public int Period
        {
            get { return period; }
            set { period = value; }
        }

        /////  <summary>
        /////  Gets or sets the first average period.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 1)]
        public double AveragePeriod1
        {
            get { return averagePeriod1; }
            set { averagePeriod1 = value; }
        }

        /////  <summary>
        /////  Gets or sets the first average type.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 2)]
        public MovingAverageType AverageType1
        {
            get { return averageType1; }
            set { averageType1 = value; }
        }

        /////  <summary>
        /////  Gets or sets the second average period.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 3)]
        public double AveragePeriod2
        {
            get { return averagePeriod2; }
            set { averagePeriod2 = value; }
        }

        /////  <summary>
        /////  Gets or sets the second average type.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 4)]
        public MovingAverageType AverageType2
        {
            get { return averageType2; }
            set { averageType2 = value; }
        }

        /////  <summary>
        /////  Gets or sets the signal period.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 5)]
        public double SignalPeriod
        {
            get { return signalPeriod; }
            set { signalPeriod = value; }
        }

        /////  <summary>
        /////  Gets or sets the signal average type.
        /////  </summary>
        [DataMember(Order = DataOrder.StochasticMomentumIndex + 6)]
        public MovingAverageType SignalAverageType
        {
            get { return signalType; }
            set { signalType = value; }
        }

        public override int Delay
        {
            get
            {
                // Warm-up stacks the lookback and all three averages, since each runs on the
                // output of the one before.
                return (period +
                            MovingAverage.CalculateDelay(averageType1, averagePeriod1) +
                            MovingAverage.CalculateDelay(averageType2, averagePeriod2) +
                            MovingAverage.CalculateDelay(signalType, signalPeriod));
            }
        }

        public override string GetParamValueLabel()
        {
            // The signal period is not part of the label.
            return string.Format("{0},{1},{2}", Period.ToString(), AveragePeriod1.ToString(), AveragePeriod2.ToString());
        }
    }
}
