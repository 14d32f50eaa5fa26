namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// MACDD.
    /// </summary>
    [DataContract]
    public class Macdd : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Macdd"/> class.
        /// </summary>
        public Macdd()
        {
            // Line order is fixed as fast MACD, fast signal, slow MACD, slow signal, then the zero
            // line; the accessors below depend on this order.
            Parameters = new MacddParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.AddRange(new StudyLine[]
            {
                new StudyLine(Resources.FastMacd, 1, ThemeColor.MACDD_Short_Macd, PlotType.Histogram),
                new StudyLine(Resources.SignalFast, 1, ThemeColor.MACDD_Short_Signal, PlotType.Dots),
                new StudyLine(Resources.SlowMacd, 1, ThemeColor.MACDD_Long_Macd, PlotType.Histogram),
                new StudyLine(Resources.SignalSlow, 1, ThemeColor.MACDD_Short_Signal, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.Stoch_HLine, System.Windows.Media.DashStyles.Dash)
            });
            this.ShortMacdLine.UseDownColor = true;
            this.ShortMacdLine.Color = ThemeColor.MACDD_Short_Macd;
            this.ShortMacdLine.DownColor = ThemeColor.MACDD_Short_Macd_Neg;
            this.ShortMacdLine.Opacity = 0.8;
            this.LongMacdLine.UseDownColor = true;
            this.LongMacdLine.Color = ThemeColor.MACDD_Long_Macd;
            this.LongMacdLine.DownColor = ThemeColor.MACDD_Long_Macd_Neg;
            this.LongMacdLine.Opacity = 0.8;
        }

        /// <summary>
        /// Gets the ShortMACD line.
        /// </summary>
        [Browsable(false)]
        public StudyLine ShortMacdLine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// Gets the ShortSignal line.
        /// </summary>
        [Browsable(false)]
        public StudyLine ShortSignalLine
        {
            get { return this.Lines[1]; }
        }

        /// <summary>
        /// Gets the LongMACD line.
        /// </summary>
        [Browsable(false)]
        public StudyLine LongMacdLine
        {
            get { return this.Lines[2]; }
        }

        /// <summary>
        /// Gets the LongSignal line.
        /// </summary>
        [Browsable(false)]
        public StudyLine LongSignalLine
        {
            get { return this.Lines[3]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var parms = (MacddParameters)this.Parameters;

            IList<double> shortSignalLine;
            // The short and long series are computed separately from the same two inputs; each
            // uses its own pair of periods and its own signal period.
            this.ShortMacdLine.DataArray = CalculateShort(
                this.GetDataSeries(cache, parms.Price1),
                this.GetDataSeries(cache, parms.Price2),
                parms,
                out shortSignalLine);

            IList<double> longSignalLine;
            this.LongMacdLine.DataArray = CalculateLong(
                this.GetDataSeries(cache, parms.Price1),
                this.GetDataSeries(cache, parms.Price2),
                parms,
                out longSignalLine);

            Function.SetDisplayColor(this.ShortMacdLine, true);
            Function.SetDisplayColor(this.LongMacdLine, true);
            this.ShortSignalLine.DataArray = shortSignalLine;
            this.LongSignalLine.DataArray = longSignalLine;
        }

        /// <summary>
        /// Calculate Short Macdd.
        /// </summary>
        /// <param name="input1">first input array.</param>
        /// <param name="input2">second input array.</param>
        /// <param name="parms">study parameters.</param>
        /// <param name="signal">OUT value to get the signal line.</param>
        /// <returns>calculated values.</returns>
        public static IList<double> CalculateShort(
            IList<double> input1,
            IList<double> input2,
            MacddParameters parms,
            out IList<double> signal)
        {
            // MaxDelay is shared by the fast and slow sets, so both are calculated with the same
            // warm-up.
            var macd = MovingAverageOscillator.Calculate(
                input1,
                input2,
                parms.AverageType1,
                parms.AverageType2,
                parms.FastPeriod1,
                parms.FastPeriod2,
                parms.MaxDelay,
                parms.GapFill);

            signal = MovingAverage.CalculateMovingAverage(macd, parms.SignalAverageType, parms.FastSignalPeriod, parms.GapFill);
            return macd;
        }

        /// <summary>
        /// Calculate Long Macdd.
        /// </summary>
        /// <param name="input1">first input array.</param>
        /// <param name="input2">second input array.</param>
        /// <param name="parms">study parameters.</param>
        /// <param name="signal">OUT value to get the signal line.</param>
        /// <returns>calculated values.</returns>
        public static IList<double> CalculateLong(
            IList<double> input1,
            IList<double> input2,
            MacddParameters parms,
            out IList<double> signal)
        {
            var macd = MovingAverageOscillator.Calculate(
                input1,
                input2,
                parms.AverageType1,
                parms.AverageType2,
                parms.SlowPeriod1,
                parms.SlowPeriod2,
                parms.MaxDelay,
                parms.GapFill);

            // The slow signal uses the same average type as the fast signal; only the period
            // differs.
            signal = MovingAverage.CalculateMovingAverage(macd, parms.SignalAverageType, parms.SlowSignalPeriod, parms.GapFill);
            return macd;
        }
    }
}
