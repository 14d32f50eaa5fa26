namespace SelreVel.Studies
{
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an AutoFibonacciRetracement Parameters.
    /// </summary>
    [DataContract]
    public class AutoFibonacciRetracementParameters : StudyParameters
    {
        /// <summary>
        /// Bars has no DataMember and is hidden from the property grid. Only Months is
        /// user-editable and saved.
        /// </summary>
        private int bars;

        private int months;

        private double level0;

        private double level1;

        private double level2;

        private double level3;

        private double level4;

        /// <summary>
        /// Initializes a new instance of the AutoFibonacciRetracementParameters class.
        /// </summary>
        public AutoFibonacciRetracementParameters()
        {
            // The default of 3 months is paired with 61 bars, matching the BAR_DAY and BAR_MONTH
            // constants in AutoFibonacciRetracement.
            this.bars = 61;
            this.months = 3;
            // The levels are fractions of the high-low move and are read-only. They are not
            // serialized, so they always come back with these defaults.
            this.level0 = 0.236;
            this.level1 = 0.382;
            this.level2 = 0.5;
            this.level3 = 0.618;
            this.level4 = 0.786;
        }

        /// <summary>
        /// Gets or sets the retracement months.
        /// </summary>
        [DataMember]
        public int Months
        {
            get
            {
                return this.months;
            }

            set
            {
                this.months = value;
            }
        }

        /// <summary>
        /// Gets or sets the retracement bars.
        /// </summary>
        [Browsable(false)]
        public int Bars
        {
            get
            {
                return this.bars;
            }

            set
            {
                this.bars = value;
            }
        }

        /// <summary>
        /// Gets the level 0.
        /// </summary>
        [Browsable(false)]
        public double Level0
        {
            get
            {
                return this.level0;
            }
        }

        /// <summary>
        /// Gets the level 1.
        /// </summary>
        [Browsable(false)]
        public double Level1
        {
            get
            {
                return this.level1;
            }
        }

        /// <summary>
        /// Gets the level 2.
        /// </summary>
        [Browsable(false)]
        public double Level2
        {
            get
            {
                return this.level2;
            }
        }

        /// <summary>
        /// Gets the level 3.
        /// </summary>
        [Browsable(false)]
        public double Level3
        {
            get
            {
                return this.level3;
            }
        }

        /// <summary>
        /// Gets the level 4.
        /// </summary>
        [Browsable(false)]
        public double Level4
        {
            get
            {
                return this.level4;
            }
        }

        #region StudyParameters

        /// <summary>
        /// Retrieves the parameter values of a study in a delimited value
        /// </summary>       
        /// <returns>parameter values delimited</returns>
        public override string GetParamValueLabel()
        {
            // An empty label keeps the parameters out of the legend.
            return string.Empty; // Do not display anything in Legend.            
        }

        #endregion
    }
}
