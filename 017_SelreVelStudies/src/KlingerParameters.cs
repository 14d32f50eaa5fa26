using System;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents parameters class for Klinger Volume Oscillator study.
    /// </summary>
    [DataContract]
    public class KlingerParameters : StudyParameters
    {
        private MovingAverageType averageType1
            = MovingAverageType.Exponential;

        private MovingAverageType averageType2
            = MovingAverageType.Exponential;

        private MovingAverageType signalType
            = MovingAverageType.Exponential;

        /// <summary>
        /// Periods are doubles, so fractional values are accepted and passed to the averaging code.
        /// </summary>
        private double period1                = 34.0;

        private double period2                = 55.0;

        private double signalPeriod           = 13.0;

        /// <summary>
        /// Gets or sets the first type of moving average used in the klinger volume study calculation.
        /// </summary>
        /// <value>Average type.</value>
        [DataMember]
        public MovingAverageType AverageType1
        {
            get { return averageType1; }
            set { averageType1 = value; }
        }

        /// <summary>
        /// Gets or sets the second type of moving average used in the klinger volume study calculation.
        /// </summary>
        /// <value>Average type.</value>
        [DataMember]
        public MovingAverageType AverageType2
        {
            get { return averageType2; }
            set { averageType2 = value; }
        }

        /// <summary>
        /// Gets or sets the first average's period.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public double Period1
        {
            get { return period1; }
            set { period1 = value; }
        }

        /// <summary>
        /// Gets or sets the second average's period.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public double Period2
        {
            get { return period2; }
            set { period2 = value; }
        }

        /// <summary>
        /// Gets or sets the signal line's average type.
        /// </summary>
        /// <value>The signal line's average type.</value>
        [DataMember]
        public MovingAverageType SignalAverageType
        {
            get { return signalType; }
            set { signalType = value; }
        }

        /// <summary>
        /// Gets or sets the signal line's period.
        /// </summary>
        /// <value>The signal line's period.</value>
        [DataMember]
        public double SignalPeriod
        {
            get { return signalPeriod; }
            set { signalPeriod = value; }
        }

        /// <summary>
        /// Gets the maximum delay between Period1 and Period2.
        /// </summary>
        /// <value>The max of the delays.</value>
        public int MaxDelay
        {
            get
            {
                // The larger of the two average delays decides when the oscillator first has
                // values.
                return
                    Math.Max(MovingAverage.CalculateDelay(averageType1,
                                                          period1),
                             MovingAverage.CalculateDelay(averageType2,
                                                          period2));
            }
        }

        /// <inheritdoc />
        public override int Delay
        {
            // Total delay stacks the signal average on top of the oscillator's own delay.
            get { return MaxDelay + MovingAverage.CalculateDelay(signalType, signalPeriod); }
        }

        /// <inheritdoc />
        public override string GetParamValueLabel()
        {
            // Label example with the defaults: "34,55,13".
            return string.Format("{0},{1},{2}",
                Period1.ToString(),
                Period2.ToString(),
                SignalPeriod.ToString());
        }
    }
}
