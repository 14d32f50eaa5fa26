/*
 * Computes Bollinger %b as a percentage. The instance Calculate gets the upper and lower bands
 * from BollingerBands.Calculate over the chosen price series. It then passes the close series and
 * those bands to the static Calculate, which places each close within its band on a 0 to 100
 * scale. The dashed reference line sits at 50, the middle of the band.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;
    using System.Windows.Media;

    /// <summary>
    /// Bollinger Percent-b(%b)显示特定时间区间中，前后两根K线的趋势是沿着布林通道上轨还是下轨运行，强势特征还是弱势特征。
    /// <para>
    /// Developed: John Bollinger
    /// </para>
    /// </summary>
    [DataContract]
    public class BollingerPercentB : Study
    {
        public BollingerPercentB()
        {
            this.Parameters = new BollingerParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.AddRange(
                new StudyLine(Resources.PercB, 1, ThemeColor.ColorId16, PlotType.Line),
                new HorizontalLine(Resources.Zero, 50, ThemeColor.ColorId11, System.Windows.Media.DashStyles.Dash));          
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            List<double> topBand, bottomBand;
            BollingerParameters param = (BollingerParameters) this.Parameters;
            this.Shift = param.Shift;
            // The bands come from the series picked by param.Price, while the %b step below always
            // uses cache.CloseSeries.
            BollingerBands.Calculate(this.GetDataSeries(cache, param.Price), param,out topBand, out bottomBand);

            this.Line.DataArray = Calculate(cache.CloseSeries, topBand, bottomBand);
        }

        public static IList<double> Calculate(IList<double> closes, IList<double> topBand, IList<double> bottomBand)
        {
            if (closes == null || topBand == null || bottomBand == null)
            {
                return null;
            }

            // Output length is the shortest of the three lists, so any extra trailing elements in
            // the longer lists are ignored.
            int count = MathEx.Min(closes.Count, topBand.Count, bottomBand.Count);
            List<double> pb = new List<double>(count);
            for (int index = 0; index < count; index++)
            {
                double close = closes[index];
                double top = topBand[index];
                double bottom = bottomBand[index];

                double value;
                if (!double.IsNaN(close) && !double.IsNaN(top) && !double.IsNaN(bottom))
                {
                    double diff = top - bottom;
                    // A zero-width band yields NaN rather than a division by zero.
                    if (diff != 0)
                    {
                        // For example, close 105 with bottom 100 and top 110 gives (5 / 10) * 100
                        // = 50. A close above the top gives more than 100, and one below the
                        // bottom gives a negative value.
                        value = ((close - bottom) / diff) * 100;
                    }
                    else
                    {
                        value = double.NaN;
                    }
                }
                else
                {
                    // A NaN in any of the three inputs makes this bar NaN, but later bars are
                    // still computed.
                    value = double.NaN;
                }

                pb.Add(value);
            }

            return pb;
        }
    }
}
