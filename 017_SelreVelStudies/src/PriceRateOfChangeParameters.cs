/*
 * Holds the ROC period and the source series. The period feeds both Delay and the displayed label,
 * and the period setter rejects values that are not positive.
 */
namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    using SelreVel.ComponentModel;
    using SelreVel.Core;

    [DataContract]
    public class PriceRateOfChangeParameters : StudyParameters
    {
        /// <summary>
        /// Default period of 14 valid values.
        /// </summary>
        private int period = 14;
        private DataSeries price = DataSeries.FirstStudy;

        /// <summary>
        /// Gets or sets the period.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public int Period
        {
            get
            {
                return this.period;
            }

            set
            {
                // Zero or negative values are dropped without error, keeping the previous period.
                if (value > 0)
                {
                    this.period = value;
                }
            }
        }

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

        public override int Delay
        {
            get
            {
                // Delay equals the period, which is the number of leading valid values the ROC
                // leaves blank.
                return this.period;
            }
        }

        /// <summary>
        /// ToString shows only the period, the same text as GetParamValueLabel.
        /// </summary>
        public override string ToString()
        {
            return this.period.ToString();
        }

        public override string GetParamValueLabel()
        {
            return this.Period.ToString();
        }
    }
}
