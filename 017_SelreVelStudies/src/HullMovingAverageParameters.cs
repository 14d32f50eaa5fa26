namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Hull moving average parameters.
    /// </summary>
    [DataContract]
    public class HullMovingAverageParameters : StudyParameters
    {
        /// <summary>
        /// Defaults are FirstStudy as input and 10 periods. Period is a double and has no range
        /// check, so a negative value makes Calculate clear the line.
        /// </summary>
        private DataSeries price = DataSeries.FirstStudy;
        private double period = 10;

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
        /// Gets or sets the period of the HMA line.
        /// </summary>
        [DataMember]
        public double Period
        {
            get { return this.period; }
            set { this.period = value; }
        }

        /// <summary>
        /// Returns a string presented to user.
        /// </summary>
        /// <returns>string presented to user.</returns>
        public override string GetParamValueLabel()
        {
            return this.Period.ToString();
        }
    }
}
