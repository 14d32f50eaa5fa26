namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// MACD-C.
    /// </summary>
    [DataContract]
    public class Macdc : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Macdc"/> class.
        /// </summary>
        public Macdc()
        {
            // The order of Lines matters: MacdLine reads Lines[0] and SignalLine reads Lines[1].
            Parameters = new MacdcParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.AddRange(new StudyLine[]
            {
                new StudyLine(Resources.Macd, 1, ThemeColor.Stoch_Line, PlotType.Histogram),
                new StudyLine(Resources.Signal, 1, ThemeColor.MACD_Signal, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.Stoch_HLine, System.Windows.Media.DashStyles.Dash)
            });
            // The MACD histogram uses separate up, down and light colors, which are chosen by the
            // rising/falling color pass in Calculate.
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Stoch_Line;
            this.Lines[0].DownColor = ThemeColor.Volume_Neg;
            this.Lines[0].LightColor = ThemeColor.MACD_Line_Light_Pos;
            this.Lines[0].DownLightColor = ThemeColor.MACD_Line_Light_Neg;
        }

        /// <summary>
        /// Gets the MACD line.
        /// </summary>
        [Browsable(false)]
        public StudyLine MacdLine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// Gets the Signal line.
        /// </summary>
        [Browsable(false)]
        public StudyLine SignalLine
        {
            get { return this.Lines[1]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var parms = (MacdcParameters)this.Parameters;

            IList<double> signal;

            // The result is assigned through this.Line, and the rising/falling coloring below is
            // applied to that same line.
            this.Line.DataArray = Calculate(
                this.GetDataSeries(cache, parms.Price1),
                this.GetDataSeries(cache, parms.Price2),
                parms,
                out signal);

            Function.SetDisplayColorRisingFalling(this.Line);

            this.SignalLine.DataArray = signal;
        }

        /// <summary>
        /// Calculate Macd-C.
        /// </summary>
        /// <param name="input1">first input array.</param>
        /// <param name="input2">second input array.</param>
        /// <param name="parms">study parameters.</param>
        /// <param name="signal">OUT value to get the signal line.</param>
        /// <returns>calculated values.</returns>
        public static IList<double> Calculate(
            IList<double> input1, 
            IList<double> input2,
            MacdcParameters parms,
            out IList<double> signal)
        {
            // The oscillator is the difference between two moving averages, one per input and per
            // average type, with periods Period1 and Period2.
            var macd = MovingAverageOscillator.Calculate(
                input1,
                input2,
                parms.AverageType1,
                parms.AverageType2,
                parms.Period1,
                parms.Period2,
                parms.MaxDelay,
                parms.GapFill);

            // The signal is a moving average of the MACD series itself, so its leading values
            // depend on the MACD's own delay.
            signal = MovingAverage.CalculateMovingAverage(macd, parms.SignalAverageType, parms.SignalPeriod, parms.GapFill);
            return macd;
        }
    }
}
