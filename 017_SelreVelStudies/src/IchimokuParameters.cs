using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents parameters class for Ichimoku Clouds study. 
    /// </summary>
    [DataContract]
    public class IchimokuParameters : StudyParameters
    {
        /// <summary>
        /// Defaults here match the values the study constructor passes in.
        /// </summary>
        private int period1      = 9;
        private int period2      = 26;
        private int period3      = 52;
        /// <summary>
        /// Stored and serialized only; none of the calculation code reads it.
        /// </summary>
        private double fillAreaOpacity = 0.2;

        /// <summary>
        /// Initializes a new instance of the <see cref="IchimokuParameters"/> class.
        /// </summary>
        public IchimokuParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IchimokuParameters"/> class.
        /// </summary>
        /// <param name="period1">Period 1 parameter.</param>
        /// <param name="period2">Period 2 parameter.</param>
        /// <param name="period3">Period 3 parameter.</param>
        public IchimokuParameters(int period1, int period2, int period3)
        {
            this.period1 = period1;
            this.period2 = period2;
            this.period3 = period3;
        }

        /// <summary>
        /// Gets or sets the first period parameter value.
        /// </summary>
        /// <value>Period 1.</value>
        [DataMember]
        public virtual int Period1
        {
            get { return period1; }
            set { period1 = value; }
        }

        /// <summary>
        /// Gets or sets the second period parameter value.
        /// </summary>
        /// <value>Period 2.</value>
        [DataMember]
        public virtual int Period2
        {
            get { return period2; }
            set { period2 = value; }
        }

        /// <summary>
        /// Gets or sets the third period parameter value.
        /// </summary>
        /// <value>Period 3.</value>
        [DataMember]
        public virtual int Period3
        {
            get { return period3; }
            set { period3 = value; }
        }

        /// <inheritdoc />
        public override int Delay
        {
            get
            {
                // Delay adds all three periods; e.g. defaults give 9 + 26 + 52 = 87 bars.
                return period1 + period2 + period3;
            }
        }

        /// <inheritdoc />
        public override int Ahead
        {
            // Lead lines extend Period2 bars past the last price, so the chart reserves that space
            // ahead.
            get { return period2; }
        }

        /// <summary>
        /// Gets or sets fill area opacity parameter value.
        /// </summary>
        /// <value>Fill Area Opacity [0.0 - 1.0].</value>
        [DataMember]
        public double FillAreaOpacity
        {
            get { return fillAreaOpacity; }
            set { fillAreaOpacity = value; }
        }

        /// <inheritdoc />
        public override string GetParamValueLabel()
        {
            // Label example with the defaults: "9,26,52".
            return string.Format("{0},{1},{2}",
                Period1.ToString(),
                Period2.ToString(),
                Period3.ToString());
        }
    }
}
