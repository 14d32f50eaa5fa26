namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents Bollinger Band parameters.
    /// </summary>
    [DataContract]
    public class BollingerParameters : StudyParameters
    {
        /// <summary>
        /// The price source defaults to the first study series rather than a price field.
        /// </summary>
        private DataSeries price = DataSeries.FirstStudy;

        private double averagePeriod = 20;

        private MovingAverageType averageType;

        /// <summary>
        /// stdDevPeriod is the period of the average applied to the deviation, not the window of
        /// the deviation itself. That window follows averagePeriod, as the Delay property shows.
        /// </summary>
        private double stdDevPeriod = 1;

        private MovingAverageType stdDevType;

        private double topDeviation = 2;

        private double bottomDeviation = 2;

        private int shift;

        private double fillAreaOpacity = 0.2;

        /// <summary>
        /// Gets or sets the pricesource.
        /// </summary>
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
        /// Gets or sets the averagePeriod.
        /// </summary>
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
        /// Gets or sets the averageType.
        /// </summary>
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
        /// Gets or sets the stdDevPeriod.
        /// </summary>
        [DataMember]
        public double StdDevAveragePeriod
        {
            get
            {
                return this.stdDevPeriod;
            }

            set
            {
                this.stdDevPeriod = value;
            }
        }

        /// <summary>
        /// Gets or sets the stdDevType.
        /// </summary>
        [DataMember]
        public MovingAverageType StdDevAverageType
        {
            get
            {
                return this.stdDevType;
            }

            set
            {
                this.stdDevType = value;
            }
        }

        /// <summary>
        /// Gets or sets the topDeviations.
        /// </summary>
        [DataMember]
        public double TopDeviation
        {
            get
            {
                return this.topDeviation;
            }

            set
            {
                this.topDeviation = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottomDeviation.
        /// </summary>
        [DataMember]
        public double BottomDeviation
        {
            get
            {
                return this.bottomDeviation;
            }

            set
            {
                this.bottomDeviation = value;
            }
        }

        /// <summary>
        /// Gets or sets the shift.
        /// </summary>
        [DataMember]
        public int Shift
        {
            get
            {
                return this.shift;
            }

            set
            {
                this.shift = value;
            }
        }

        /// <summary>
        /// Gets the delay with which the study should be applied.
        /// </summary>
        public override int Delay
        {
            get
            {
                // The delay is the larger of the band-average delay and the deviation's SMA window
                // plus its own smoothing delay.
                int spanDelay = MovingAverage.CalculateDelay(this.averageType, this.averagePeriod);
                // The deviation window is normalized as a Simple average of averagePeriod no
                // matter what averageType is.
                int stdDelay = (int)MovingAverage.NormalizePeriod(MovingAverageType.Simple, this.averagePeriod)
                               + MovingAverage.CalculateDelay(this.stdDevType, this.stdDevPeriod);
                return spanDelay > stdDelay ? spanDelay : stdDelay;
            }
        }

        /// <summary>
        /// Gets or sets the fillAreaOpacity.
        /// </summary>
        [DataMember]
        public double FillAreaOpacity
        {
            get
            {
                return this.fillAreaOpacity;
            }

            set
            {
                this.fillAreaOpacity = value;
            }
        }

        #region StudyParameters

        /// <summary>
        /// Retrieves the parameter values of a study in a delimited value
        /// </summary>       
        /// <returns>parameter values delimited</returns>
        public override string GetParamValueLabel()
        {
            // Only the average period appears in the legend. The deviations and the shift are not
            // shown.
            return this.AveragePeriod.ToString();
        }

        #endregion
    }
}
