namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a Bear Bull Power Parameter.
    /// </summary>
    [DataContract]
    public class BearBullPowerParameters : StudyParameters
    {
        private int period = 13;

        private double smooth = 1.0;

        private BearBullPowerType method;

        /// <summary>
        /// Gets or sets the method used to calculate the Bear Bull Power.
        /// </summary>
        [DataMember]
        public BearBullPowerType Method
        {
            get
            {
                return this.method;
            }

            set
            {
                this.method = value;
            }
        }

        /// <summary>
        /// Gets or sets the period used in the calculation.
        /// </summary>
        [DataMember]
        public int Period
        {
            get
            {
                return this.period;
            }

            set
            {
                this.period = value;
            }
        }

        /// <summary>
        /// Gets or sets the smoothing period.
        /// </summary>
        [DataMember]
        public double Smooth
        {
            get
            {
                return this.smooth;
            }

            set
            {
                // Zero or negative values are ignored silently and the previous smoothing value is
                // kept.
                if (value > 0)
                {
                    this.smooth = value;
                }
            }
        }

        /// <summary>
        /// Gets the delay with which the parameter should be applied.
        /// </summary>
        public override int Delay
        {
            get
            {
                // For an EMA-based method the delay comes from the EMA period. Any other method
                // delays by a single bar.
                var delay = this.method == BearBullPowerType.ElderRay
                                ? MovingAverage.CalculateDelay(MovingAverageType.Exponential, this.period)
                                : 1;

                // Smoothing adds an SMA delay only when the smoothing period is above 1, since a
                // period of 1 leaves values unchanged.
                if (this.smooth > 1)
                {
                    delay += MovingAverage.CalculateDelay(MovingAverageType.Simple, this.smooth);
                }

                return delay;
            }
        }

        #region StudyParameters

        /// <summary>
        /// Retrieves the parameter values of a study in a delimited value
        /// </summary>       
        /// <returns>
        /// Returns paramter values delimited
        /// </returns>
        public override string GetParamValueLabel()
        {
            // Both values use the current culture's ToString, so a fractional smoothing value may
            // appear with a comma decimal.
            return string.Format("{0},{1}", this.Period.ToString(), this.Smooth.ToString());
        }

        #endregion
    }
}
