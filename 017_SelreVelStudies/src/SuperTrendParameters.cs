using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents the SuperTrend's parameters.
    /// </summary>
    [DataContract]
    public class SuperTrendParameters : PeriodParameters
    {
        /// <summary>
        /// Defaults are a multiplier of 3 and an ATR period of 10.
        /// </summary>
        private double multiplier = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperTrendParameters"/> class.
        /// </summary>
        public SuperTrendParameters()
            : base(10)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperTrendParameters"/> class.
        /// <param name="period">period of average true range</param>
        /// <param name="multiplier">multiplier to calculate super trend</param>
        /// </summary>
        public SuperTrendParameters(int period, double multiplier)
            : base(period)
        {
            this.multiplier = multiplier;
        }

        /// <summary>
        /// Gets or sets the multiplier.
        /// </summary>
        /// <value>The multiplier.</value>
        [DataMember]
        public double Multiplier
        {
            get { return multiplier; }
            set { multiplier = value; }
        }

        /// <summary>
        /// Gets the param value label.
        /// </summary>
        /// <returns>A label which represents the Parameters values.</returns>
        public override string GetParamValueLabel()
        {
            // Label shows the multiplier first and then the period, for example "3,10".
            return string.Format("{0},{1}", Multiplier.ToString(), Period.ToString());
        }
    }
}
