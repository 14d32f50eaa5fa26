namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Util;

    using SelreVel.Core;


    /// <summary>
    /// Defaults are a 5-bar momentum of a 10-period average taken over the first study series.
    /// </summary>
    [DataContract]
    [LocalizationResourceType(typeof(MovingAverageMomentum))]
    public class MovingAverageMomentumParameters : StudyParameters
    {
        private DataSeries price = DataSeries.FirstStudy;
        private int momentumPeriod = 5;
        private double averagePeriod = 10;
        /// <summary>
        /// No initializer, so this holds the enum's default member until a value is set or
        /// deserialized.
        /// </summary>
        private MovingAverageType averageType;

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
        /// Gets or sets the momentum period.
        /// </summary>
        /// <value>The momentum period.</value>
        [DataMember]
        public int MomentumPeriod
        {
            get
            {
                return this.momentumPeriod;
            }
            set
            {
                this.momentumPeriod = value;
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

        /// <summary>
        /// The momentum looks back over points the average already delayed, so the two delays add.
        /// For example, 5 plus the delay of a 10-period average.
        /// </summary>
        public override int Delay
        {
            get
            {
                return this.momentumPeriod + MovingAverage.CalculateDelay(this.averageType, this.averagePeriod);
            }
        }

        public override string GetParamValueLabel()
        {
            // Momentum period comes first, then the average period, for example "5,10".
            return string.Format("{0},{1}", this.MomentumPeriod.ToString(), this.AveragePeriod.ToString());
        }
    }
}
