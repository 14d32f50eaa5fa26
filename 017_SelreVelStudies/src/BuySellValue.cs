namespace SelreVel.Studies
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Properties;
    using SelreVel.Core.API.Price;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents a Buying and Selling Pressure.
    /// </summary>
    [DataContract]
    public class BuySellValue : Study
    {
        /// <summary>
        /// Initialize the Buying and Selling Pressure and ATO.
        /// </summary>
        public BuySellValue()
        {
            Parameters = new BuySellValueParameters();
            DefaultScale = AspenScale.AspenScaleInteger;
            Lines.AddRange(new StudyLine[]
                        { 
                            new StudyLine(Resources.Value, 1, ThemeColor.StudyLine2, PlotType.Line), 
                            new StudyLine(Resources.BuyValue, 1, ThemeColor.Up, PlotType.Line), 
                            new StudyLine(Resources.SellValue, 1, ThemeColor.StudyLine4, PlotType.Line), 
                            new StudyLine(Resources.ATOValue, 1, ThemeColor.StudyLine8, PlotType.Line) 
                        });
        }

        #region Study

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            // Get alias
            var val = cache.GetDataSeries(this, DataSeries.Value);
            var buyVal = cache.GetDataSeries(this, DataSeries.BuyValue);
            var sellVal = cache.GetDataSeries(this, DataSeries.SellValue);
            var atoVal = cache.GetDataSeries(this, DataSeries.ATOValue);

            // Calculate
            ValLine.DataArray = val;
            BuyLine.DataArray = buyVal;
            SellLine.DataArray = sellVal;
            ATOLine.DataArray = atoVal;
        }

        #endregion

        /// <summary>
        /// Gets the valLine.
        /// </summary>
        [Browsable(false)]
        public StudyLine ValLine
        {
            get
            {
                // The line order set in the constructor is Value, Buy, Sell, ATO. These accessors
                // depend on that order.
                return Lines[0];
            }
        }

        /// <summary>
        /// Gets the buyLine
        /// </summary>
        [Browsable(false)]
        public StudyLine BuyLine
        {
            get
            {
                return Lines[1];
            }
        }

        /// <summary>
        /// Gets the sellLine.
        /// </summary>
        [Browsable(false)]
        public StudyLine SellLine
        {
            get
            {
                return Lines[2];
            }
        }

        /// <summary>
        /// Gets the atoLine.
        /// </summary>
        [Browsable(false)]
        public StudyLine ATOLine
        {
            get
            {
                return Lines[3];
            }
        }
    }
}
