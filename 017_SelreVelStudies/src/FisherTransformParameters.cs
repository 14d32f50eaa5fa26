namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Parameters for Fisher Transform study.
    /// </summary>
    [DataContract]
    public class FisherTransformParameters : StudyParameters
    {
        /// <summary>
        /// Period defaults to 10, and the setter ignores any value that is zero or negative.
        /// </summary>
        private int period = 10;
        private DataSeries price = DataSeries.MidPoint;

        /// <summary>
        /// Gets or sets the number of periods.
        /// </summary>
        [DataMember]
        public int Period
        {
            get { return this.period; }
            set { if (value > 0) this.period = value; }
        }

        /// <summary>
        /// Gets or sets the input price used by the study.
        /// </summary>
        [DataMember]
        public DataSeries Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        /// <summary>
        /// Returns a string presented to user.
        /// </summary>
        /// <returns>string presented to user.</returns>
        public override string GetParamValueLabel()
        {
            return this.Period.ToString();
        }

        /// <summary>
        /// Gets the amount of data required for the study to work.
        /// </summary>
        public override int Delay
        {
            // Two bars beyond Period are requested, for example 12 when Period is 10.
            get { return this.period + 2; }
        }

        /// <summary>
        /// Return the string representation of the parameters.
        /// </summary>
        /// <returns>string representation of the parameters.</returns>
        public override string ToString()
        {
            return this.period.ToString();
        }
    }
}
