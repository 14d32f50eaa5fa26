/*
 * Holds Parabolic's acceleration step and its cap, serialized through DataContract, together with
 * a fixed Delay and a label showing both values.
 */
namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    using SelreVel.ComponentModel;

    [DataContract]
    public class ParabolicParameters : StudyParameters
    {
        /// <summary>
        /// Default step added to the acceleration factor on each new extreme.
        /// </summary>
        private double accelerator = 0.02;
        /// <summary>
        /// The factor stops growing once it is no longer below this value.
        /// </summary>
        private double limit = 0.20;

        [DataMember]
        public double Accelerator
        {
            get
            {
                return this.accelerator;
            }

            set
            {
                this.accelerator = value;
            }
        }

        [DataMember]
        public double Limit
        {
            get
            {
                return this.limit;
            }

            set
            {
                this.limit = value;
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
                // Fixed at 100, regardless of the step and cap.
                return 100;
            }
        }

        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", this.Accelerator.ToString(), this.Limit.ToString());
        }
    }
}
