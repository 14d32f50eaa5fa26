using SelreVel.Core.API;
using System;
using System.Runtime.Serialization;


namespace SelreVel.Studies
{
    /// <summary> Parameters for the Standard Error study
    /// </summary>
    [DataContract]
    public class StandardErrorParameters : StudyParameters
    {
        private int period = 14;
        private DataSeries price = DataSeries.FirstStudy;

        /// <summary> Gets or sets the Standard Error period
        /// </summary>
        [DataMember]
        public int Period
        {
            get { return this.period; }
            set
            {
                if (value > 0)
                {
                    this.period = value;
                }
            }
        }

        /// <summary> Gets or sets series type to be used
        /// </summary>
        [DataMember]
        public DataSeries Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        /// <summary> Gets the delay 
        /// </summary>
        public override int Delay
        {
            // The delay is twice the period. For example, a period of 14 gives 28 bars.
            get { return this.period * 2; }
        }

        /// <summary> Gets a string representation of these parameters
        /// </summary>
        /// <returns>String representation</returns>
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
