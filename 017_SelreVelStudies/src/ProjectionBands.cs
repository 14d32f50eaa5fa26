using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Projection Bands. Calculated using the slopes of Linear Regression calculated on the high and low series.
    /// </summary>
    [Overlay(true), DataContract]
    public class ProjectionBands : Study
    {
        /// <summary>
        /// Constructor. Set property defaults.
        /// </summary>
        public ProjectionBands()
        {
            Parameters = new PeriodParameters(14);

            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.Top, 1f, ThemeColor.IndicatorOscillatorLine1, PlotType.Line, DashStyles.Dash), 
                new StudyLine(Resources.Btm, 1f, ThemeColor.IndicatorOscillatorLine1, PlotType.Line, DashStyles.Dot)
            });
        }

        /// <summary>
        /// Gets or sets the top band.
        /// </summary>
        /// <value>The top band.</value>
        [Browsable(false)]
        public StudyLine Top
        {
            get { return Lines[0]; }
        }

        /// <summary>
        /// Gets or sets the bottom band.
        /// </summary>
        /// <value>The bottom band.</value>
        [Browsable(false)]
        public StudyLine Bottom
        {
            get { return Lines[1]; }
        }

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> topLine, bottomLine;
            Calculate(cache.HighSeries, cache.LowSeries, ((PeriodParameters)Parameters).Period, out topLine, out bottomLine);
            Top.DataArray = topLine;
            Bottom.DataArray = bottomLine;
        }

        /// <summary>
        /// Calculates the specified high series.
        /// </summary>
        /// <param name="highs">A high series of data.</param>
        /// <param name="lows">A low series of data.</param>
        /// <param name="period">The period.</param>
        /// <param name="topBand">The top band.</param>
        /// <param name="bottomBand">The bottom band.</param>
        public static void Calculate(IList<double> highs, IList<double> lows, int period, out IList<double> topBand, out IList<double> bottomBand)
        {
            if (highs == null || lows == null)
            {
                topBand = bottomBand = null;
                return;
            }

            // Both slope series take the same period, so the per-bar slope comes from the last
            // period bars of each side.
            IList<double> highLsSlope = LinearRegressionSlope.Calculate(highs, period);
            IList<double> lowLsSlope = LinearRegressionSlope.Calculate(lows, period);
            // Output length follows the shorter slope series, so highs and lows longer than that
            // are never read past this count.
            var resultCount = Math.Min(highLsSlope.Count, lowLsSlope.Count);

            var top = new List<double>(resultCount);
            var bottom = new List<double>(resultCount);

            double maxHigh = 0, minLow = 0, highBand = 0, lowBand = 0;

            for (int i = 0; i < resultCount; i++)
            {
                // Bars before index period stay NaN even when the slopes are valid, so a band
                // always covers a full window of period bars.
                if (double.IsNaN(highs[i]) || double.IsNaN(lows[i]) || double.IsNaN(highLsSlope[i]) || double.IsNaN(lowLsSlope[i]) || i < period)
                {
                    // not enough data points for this calculation or have not reached period data points.
                    top.Add(double.NaN);
                    bottom.Add(double.NaN);
                    continue;
                }

                int j = 0;
                // Walks back from the current bar over at most period bars. The current bar seeds
                // maxHigh and minLow, and each older bar is projected forward by its distance in
                // bars times the slope.
                for (int k = i; k > (i - period) && k >= 0; --k)
                {
                    if (i == k)
                    {
                        maxHigh = highs[k];
                        minLow = lows[k];
                        // j is 0 at the current bar and -1, -2, ... for older bars. Because of
                        // this decrement, the first older bar uses j = -1.
                        --j;
                        continue;
                    }

                    int pointsBack = 0;
                    // Where bar k has a NaN high or low, the search steps further back to the
                    // nearest bar with both values. bandRange counts the extra steps, so the
                    // projection distance grows by that many bars.
                    do
                    {
                        highBand = highs[k - pointsBack];
                        lowBand = lows[k - pointsBack];
                        pointsBack++;
                        if(!double.IsNaN(highBand) && !double.IsNaN(lowBand))
                        {
                            break;
                        }
                    } while ((k - pointsBack) >= 0);
                    int bandRange = pointsBack - 1;
                    // need to negate the slope if we are using a reverse order
                    double highSlope = (LinearRegression.xSeriesDirectionPastToFuture ? (-1 * highLsSlope[i]) : highLsSlope[i]);
                    double lowSlope = (LinearRegression.xSeriesDirectionPastToFuture ? (-1 * lowLsSlope[i]) : lowLsSlope[i]);
                    // Example: highBand 10, slope 0.5, j -2, bandRange 0 gives 10 + (-2 * 0.5) =
                    // 9.
                    double highTBand = highBand + ((j - bandRange) * highSlope);
                    double lowBBand = lowBand + ((j - bandRange) * lowSlope);
                    // The top band is the largest projected high in the window and the bottom band
                    // is the smallest projected low.
                    maxHigh = Math.Max(maxHigh, highTBand);
                    minLow  = Math.Min(minLow, lowBBand);
                                        
                    --j;
                }
                top.Add(maxHigh);
                bottom.Add(minLow);
            }
            topBand = top;
            bottomBand = bottom;
        }
    }
}
