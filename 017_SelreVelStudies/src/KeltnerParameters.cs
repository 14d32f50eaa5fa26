using SelreVel.Studies;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  The parameter class for the Keltner Channels study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class KeltnerParameters : StudyParameters
    {
        private MovingAverageType averageType;
        private DataSeries price = DataSeries.FirstStudy;
        /// <summary>
        /// Period is a double and unchecked here; it is passed through to both moving averages as
        /// is.
        /// </summary>
        private double period = 10;
        private double topCoefficient = 1;
        private double bottomCoefficient = 1;

        /////  <summary>
        /////  Gets or sets the average type to use in the Keltner Channels study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.KeltnerChannels)]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /////  <summary>
        /////  Gets or sets the average period used to calculate the Keltner Channels study.
        /////  </summary>
        [DataMember(Order = DataOrder.KeltnerChannels + 1)]
        public double Period
        {
            get { return period; }
            set { period = value; }
        }

        /////  <summary>
        /////  Gets and sets the price Type to use in the Keltner Channels study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.KeltnerChannels + 2)]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        /////  <summary>
        /////  Gets and sets the top channel coefficient.
        /////  </summary>
        [DataMember(Order = DataOrder.KeltnerChannels + 3)]
        public double TopCoefficient
        {
            get { return topCoefficient; }
            set { topCoefficient = value; }
        }

        /////  <summary>
        /////  Gets or sets the bottom channel coefficient.
        /////  </summary>
        [DataMember(Order = DataOrder.KeltnerChannels + 4)]
        public double BottomCoefficient
        {
            get { return bottomCoefficient; }
            set { bottomCoefficient = value; }
        }

        /// <summary>
        /// Warm-up must cover the slower of the two averages, the chosen type for price and the
        /// Modified type for the range, both over the same period.
        /// </summary>
        public override int Delay
        {
            get { return System.Math.Max(MovingAverage.CalculateDelay(averageType, period), MovingAverage.CalculateDelay(MovingAverageType.Modified, period)); }
        }

        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
