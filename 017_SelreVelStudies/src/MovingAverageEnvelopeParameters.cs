using System.Runtime.Serialization;
using SelreVel.Core.API.Util;
using SelreVel.Studies;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  The parameter class for the Moving Average Envelopes study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [LocalizationResourceType(typeof(MovingAverageEnvelope))]
    public class MovingAverageEnvelopeParameters : StudyParameters
    {
        private DataSeries price = DataSeries.FirstStudy;
        /// <summary>
        /// The default envelope is 5 percent either side of a 10-period average.
        /// </summary>
        private double averagePeriod = 10;
        private double topPercent = 5;
        private double bottomPercent = 5;
        private MovingAverageType averageType;

        /////  <summary>
        /////  Gets and sets the price Type to use in the Moving Average Envelopes study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.MovingAverageEnvelope + 1)]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        ///// <summary>
        ///// Gets and sets the average period used to calculate the Moving Average Envelopes study.
        ///// </summary>
        [DataMember(Order = DataOrder.MovingAverageEnvelope + 2)]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }

        ///// <summary>
        ///// Gets and sets the average type used to calculate the Moving Average Envelopes study.
        ///// </summary>
        [DataMember(Order = DataOrder.MovingAverageEnvelope + 3)]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        ///// <summary>
        ///// Gets and sets the top offset percent used to calculate the Moving Average Envelopes study.
        ///// </summary>
        [DataMember(Order = DataOrder.MovingAverageEnvelope + 4)]
        public double TopPercent
        {
            get { return topPercent; }
            set { topPercent = value; }
        }

        ///// <summary>
        ///// Gets or sets the bottom offset percent used to calculate the Moving Average Envelopes study.
        ///// </summary>
        [DataMember(Order = DataOrder.MovingAverageEnvelope + 5)]
        public double BottomPercent
        {
            get { return bottomPercent; }
            set { bottomPercent = value; }
        }

        public override int Delay
        {
            // Warm-up depends only on the average, since the envelopes are fixed multiples of it.
            get { return MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        public override string GetParamValueLabel()
        {
            return AveragePeriod.ToString();
        }
    }
}
