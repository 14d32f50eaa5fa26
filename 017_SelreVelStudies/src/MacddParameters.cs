namespace SelreVel.Studies
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Macdd parameters.
    /// </summary>
    [DataContract]
    public class MacddParameters : StudyParameters
    {
        /// <summary>
        /// The defaults are 12/26/9 for the fast set and 19/39/9 for the slow set, all exponential,
        /// with Close as both inputs.
        /// </summary>
        private DataSeries input1 = DataSeries.Close;
        private DataSeries input2 = DataSeries.Close;
        private MovingAverageType averageType1 = MovingAverageType.Exponential;
        private MovingAverageType averageType2 = MovingAverageType.Exponential;
        private MovingAverageType signalType = MovingAverageType.Exponential;
        /// <summary>
        /// The periods are doubles and the setters do no range checking.
        /// </summary>
        private double fastPeriod1 = 12;
        private double fastPeriod2 = 26;
        private double fastSignalPeriod = 9;
        private double slowPeriod1 = 19;
        private double slowPeriod2 = 39;
        private double slowSignalPeriod = 9;

        /// <summary>
        /// Gets or sets the first input.
        /// </summary>
        [DataMember]
        public DataSeries Price1
        {
            get { return this.input1; }
            set { this.input1 = value; }
        }

        /// <summary>
        /// Gets or sets the second input.
        /// </summary>
        [DataMember]
        public DataSeries Price2
        {
            get { return this.input2; }
            set { this.input2 = value; }
        }

        /// <summary>
        /// Gets or sets the type of the first average.
        /// </summary>
        [DataMember]
        public MovingAverageType AverageType1
        {
            get { return this.averageType1; }
            set { this.averageType1 = value; }
        }

        /// <summary>
        /// Gets or sets the type of the second average.
        /// </summary>
        [DataMember]
        public MovingAverageType AverageType2
        {
            get { return this.averageType2; }
            set { this.averageType2 = value; }
        }

        /// <summary>
        /// Gets or sets the first fast period for MA.
        /// </summary>
        [DataMember]
        public double FastPeriod1
        {
            get { return this.fastPeriod1; }
            set { this.fastPeriod1 = value; }
        }

        /// <summary>
        /// Gets or sets the second fast period for MA.
        /// </summary>
        [DataMember]
        public double FastPeriod2
        {
            get { return this.fastPeriod2; }
            set { this.fastPeriod2 = value; }
        }

        /// <summary>
        /// Gets or sets the first slow period for MA.
        /// </summary>
        [DataMember]
        public double SlowPeriod1
        {
            get { return this.slowPeriod1; }
            set { this.slowPeriod1 = value; }
        }

        /// <summary>
        /// Gets or sets the second slow period for MA.
        /// </summary>
        [DataMember]
        public double SlowPeriod2
        {
            get { return this.slowPeriod2; }
            set { this.slowPeriod2 = value; }
        }

        /// <summary>
        /// Gets or sets the type of the signal average.
        /// </summary>
        [DataMember]
        public MovingAverageType SignalAverageType
        {
            get { return this.signalType; }
            set { this.signalType = value; }
        }

        /// <summary>
        /// Gets or sets the fast signal period.
        /// </summary>
        [DataMember]
        public double FastSignalPeriod
        {
            get { return this.fastSignalPeriod; }
            set { this.fastSignalPeriod = value; }
        }

        /// <summary>
        /// Gets or sets the slow signal period.
        /// </summary>
        [DataMember]
        public double SlowSignalPeriod
        {
            get { return this.slowSignalPeriod; }
            set { this.slowSignalPeriod = value; }
        }

        /// <summary>
        /// Gets the max delay.
        /// </summary>
        public int MaxDelay
        {
            get
            {
                // The largest delay across all four averages is used, so both the fast and the
                // slow MACD get enough history.
                var fastMaxDelay = Math.Max(
                    MovingAverage.CalculateDelay(this.averageType1, this.fastPeriod1),
                    MovingAverage.CalculateDelay(this.averageType2, this.fastPeriod2));
                var slowMaxDelay = Math.Max(
                    MovingAverage.CalculateDelay(this.averageType1, this.slowPeriod1),
                    MovingAverage.CalculateDelay(this.averageType2, this.slowPeriod2));

                return Math.Max(fastMaxDelay, slowMaxDelay);
            }
        }

        /// <summary>
        /// Gets the amount of data required for the study to work.
        /// </summary>
        public override int Delay
        {
            get
            {
                // The required data is the oscillator's largest delay plus the larger of the two
                // signal-average delays, because each signal is computed on top of a MACD series.
                return this.MaxDelay +
                    Math.Max(
                    MovingAverage.CalculateDelay(this.signalType, this.fastSignalPeriod),
                    MovingAverage.CalculateDelay(this.signalType, this.slowSignalPeriod))
                    ;
            }
        }

        /// <summary>
        /// Returns a string presented to user.
        /// </summary>
        /// <returns>string presented to user.</returns>
        public override string GetParamValueLabel()
        {
            // The label lists the fast period, slow period and signal for the fast set, then the
            // same three for the slow set.
            return string.Format(
                "{0},{1},{2},{3},{4},{5}",
                this.FastPeriod1.ToString(),
                this.FastPeriod2.ToString(),
                this.FastSignalPeriod.ToString(),
                this.SlowPeriod1.ToString(),
                this.SlowPeriod2.ToString(),
                this.SlowSignalPeriod.ToString());
        }
    }
}
