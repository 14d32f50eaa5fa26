/*
 * Holds the settings for two moving averages, each with its own price series, average type and
 * period, all serialized as DataContract members. Delay reports the warm-up of whichever average
 * needs more bars. GetParamValueLabel shows only the two periods.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Util;

    [DataContract]
    [LocalizationResourceType(typeof(MovingAverageOscillator))]
    public class MovingAverageOscillatorParameters : StudyParameters
    {
        private DataSeries price1 = DataSeries.Close;
        private DataSeries price2 = DataSeries.Close;
        /// <summary>
        /// Left at the enum default, so the first average starts as whichever MovingAverageType
        /// member has the value zero.
        /// </summary>
        private MovingAverageType averageType1;
        /// <summary>
        /// The second average defaults to Modified, so with both periods at 10 the two averages
        /// still differ by type.
        /// </summary>
        private MovingAverageType averageType2 = MovingAverageType.Modified;
        /// <summary>
        /// Periods are doubles passed straight to MovingAverage.CalculateDelay, and the setters
        /// accept any value without checks.
        /// </summary>
        private double period1 = 10;
        private double period2 = 10;

        [DataMember]
        public DataSeries Price1
        {
            get
            {
                return this.price1;
            }
            set
            {
                this.price1 = value;
            }
        }

        [DataMember]
        public DataSeries Price2
        {
            get
            {
                return this.price2;
            }
            set
            {
                this.price2 = value;
            }
        }

        [DataMember]
        public MovingAverageType AverageType1
        {
            get
            {
                return this.averageType1;
            }
            set 
            {
                this.averageType1 = value;
            }
        }

        [DataMember]
        public MovingAverageType AverageType2
        {
            get
            {
                return this.averageType2;
            }
            set
            {
                this.averageType2 = value;
            }
        }

        [DataMember]
        public double Period1
        {
            get
            {
                return this.period1;
            }
            set
            {
                this.period1 = value;
            }
        }

        [DataMember]
        public double Period2
        {
            get
            {
                return this.period2;
            }
            set
            {
                this.period2 = value;
            }
        }

        /// <summary>
        /// Gets the delay.
        /// </summary>
        /// <value>The delay.</value>
        public override int Delay
        {
            get
            {
                // Takes the larger of the two warm-up counts. For example, if CalculateDelay
                // returns 9 for one average and 12 for the other, Delay is 12.
                return Math.Max(MovingAverage.CalculateDelay(this.averageType1, this.period1), MovingAverage.CalculateDelay(this.averageType2, this.period2));
            }
        }

        public override string GetParamValueLabel()
        {
            // Price series and average types are not in the label, so two settings that differ
            // only in those look the same.
            return string.Format("{0},{1}", Period1.ToString(), Period2.ToString());
        }
    }
}
