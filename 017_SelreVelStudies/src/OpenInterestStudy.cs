using SelreVel.Core.API.Instruments;
namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Instruments;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Open Interest Study
    /// </summary>
    [DataContract]
    public class OpenInterestStudy : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenInterestStudy"/> class.
        /// </summary>
        public OpenInterestStudy()
        {
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Name = Resources.ValueOpenInterest;
            this.Lines.Add(
                new StudyLine(Resources.ValueOpenInt, 1, ThemeColor.ColorId16, PlotType.Line));
            this.Lines[0].UseDownColor = true;

            this.Lines[0].Color = ThemeColor.ColorId12;
            this.Lines[0].DownColor = ThemeColor.ColorId13;
        }

        #region Study Methods

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // A bar width that is missing, not a time frame (minute to yearly), or negative is
            // treated as a non-time-frame chart.
            bool nonTimeframe = cache.BarWidth == null || cache.BarWidth.WidthType < Core.API.TSC.BarWidthVal.BarWidthType.MINUTE || cache.BarWidth.WidthType > Core.API.TSC.BarWidthVal.BarWidthType.YEARLY || cache.BarWidth.BarWidth < 0;
            // Futures, and charts without a time frame, plot open interest. All other cases plot
            // the value series.
            if (cache.Instrument.InstData.InstType == InstrumentType.FUTURE || nonTimeframe)
            {
                this.Line.DataArray = cache.OpenInterestSeries;
            }
            else
            {
                this.Line.DataArray = cache.ValueSeries;
            }

            //Get the different color by the value of 'now' compared to 'now-1'
            Function.SetDisplayColor(this.Line, false);
        }
        #endregion

        /// <summary>
        /// Always returns the resource string, so the value set in the constructor has no effect on
        /// what this property reports.
        /// </summary>
        public override string Name
        {
            get
            {
                return Resources.ValueOpenInterest;
            }
        }
    }
}
