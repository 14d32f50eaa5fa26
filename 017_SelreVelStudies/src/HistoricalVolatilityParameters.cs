using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents parameters class for Historical volatilityStudy
    /// </summary>
    [DataContract]
    public class HistoricalVolatilityParameters : StudyParameters
    {
        private DataSeries price                  = DataSeries.FirstStudy;
        private HistoricalVolatilityMethod method = HistoricalVolatilityMethod.NaturalLog;
        private double hvolBase;
        private double deviations                 = 1.0;
        /// <summary>
        /// The period covers rates rather than prices, hence the extra bar in Delay.
        /// </summary>
        private int stdDevPeriod                  = 10;
        /// <summary>
        /// Annualizing count; its square root scales the standard deviation in the study.
        /// </summary>
        private double tradingPeriods             = 253;

        /// <summary>
        /// Gets or sets the price series used by the study.
        /// </summary>
        [DataMember]
        public DataSeries Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of Historical Volatility's Standard Deviations
        /// study parameter, which serves as the number of standard
        /// deviations.
        /// </summary>
        /// <value>Historical Volatility's Standard Deviations.</value>
        [DataMember]
        public double Deviations
        {
            get
            {
                return deviations;
            }
            set
            {
                deviations = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset value.
        /// </summary>
        /// <value>The Historical Volatility's base, by default it is 0;</value>
        [DataMember]
        public double Base
        {
            get
            {
                return hvolBase;
            }
            set
            {
                hvolBase = value;
            }
        }

        /// <summary>
        /// Gets or sets the calculation mode for the study.
        /// </summary>
        /// <value>SelreVel.Studies.HistoricalVolatilityMethod value
        /// that represents study's mode.</value>
        [DataMember]
        public HistoricalVolatilityMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of periods for which the standard
        /// deviation should be calculated.
        /// </summary>
        /// <value>Historical Volatility's period as integer.</value>
        [DataMember]
        public int StdDevPeriod
        {
            get
            {
                return stdDevPeriod;
            }
            set
            {
                stdDevPeriod = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of trading periods.
        /// </summary>
        /// <value>Historical Volatility's number of trading periods.</value>
        [DataMember]
        public double TradingPeriods
        {
            get
            {
                return tradingPeriods;
            }
            set
            {
                tradingPeriods = value;
            }
        }

        /// <inheritdoc />
        public override int Delay
        {
            // One more than the period because the first valid price only seeds the rate series.
            get { return stdDevPeriod + 1; }
        }

        /// <inheritdoc />
        public override string GetParamValueLabel()
        {
            // Only the period appears in the label; Base, Method and the other settings do not.
            return StdDevPeriod.ToString();
        }
    }
}
