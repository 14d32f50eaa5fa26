namespace SelreVel.Studies
{
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Instruments;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Value.
    /// </summary>
    [DataContract]
    public class Value : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Value"/> class.
        /// </summary>
        public Value()
        {
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Lines.Add(new StudyLine(Resources.Value, 1, ThemeColor.Volume, PlotType.Histogram));
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Stoch_Line;
            this.Lines[0].DownColor = ThemeColor.Volume_Neg;
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // A block-volume bar width counts only when the bar width is not negative.
            bool isChartDataBlockType = cache.BarWidth != null &&
                cache.BarWidth.WidthType == Core.API.TSC.BarWidthVal.BarWidthType.EQUIVOL &&
                !(cache.BarWidth.BarWidth < 0);

            // Futures and block-volume charts plot the value series; every other case plots the
            // open-interest series instead.
            if (cache.Instrument.InstData.InstType == InstrumentType.FUTURE || isChartDataBlockType)
            {
                this.Line.DataArray = cache.ValueSeries;
            }
            else
            {
                this.Line.DataArray = cache.OpenInterestSeries;
            }

            // the added level parameter should be zero since subsequent values can be less than 1.
            Function.SetDisplayColor(this.Lines[0], false);
        }
    }
}
