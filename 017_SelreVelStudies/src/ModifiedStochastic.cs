/*
 * Computes the stochastic oscillator. CalculateStochastic places each close within the highest
 * high and lowest low found over the period, on a 0 to 100 scale. The three-list Calculate may
 * smooth that %K series, then averages it again to form %D. The cache-driven override just feeds
 * in the high, low and close series. SlowStochastic and StochasticRsi reuse this line setup and
 * calculation, changing only the parameters or the input series.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;
using SelreVel.Core;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Collections;
using System.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates the Modified Stochastic study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [StudyName("ModifiedStochastic")]
    public class ModifiedStochastic : Study
    {
        /////  <summary>
        /////  Initializes a new instance of the ModifiedStochastic class.
        /////  </summary>
        public ModifiedStochastic()
            : base()
        {
            Parameters = new StochasticParameters(14, 3.0, 3.0);
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[] {
                        new StudyLine(Studies.Properties.Resources.PercK, 1.0, ThemeColor.VolumeOut, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.PercD, 1.0, ThemeColor.Close, PlotType.Line),
                        new HorizontalLine(Studies.Properties.Resources.UpperLimit, 80, ThemeColor.Veryh, DashStyles.Dash),
                        new HorizontalLine(Studies.Properties.Resources.LowerLimit, 20, ThemeColor.Veryh, DashStyles.Dash)
                    });
        }

        [Browsable(false)]
        public StudyLine DLine
        {
            get { return Lines[1]; }
        }

        [Browsable(false)]
        public StudyLine KLine
        {
            get { return Lines[0]; }
        }

        /////  <summary>
        /////  Calculates the Modified Stochastic study.
        /////  </summary>
        /////  <param name="cache">StudyCache.</param>
        public override void Calculate(StudyCache cache)
        {
            Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries);
        }

        /// <summary>
        /// This overload is public so callers can supply any three series; StochasticRsi passes one
        /// RSI series as all three.
        /// </summary>
        public void Calculate(IList<double> highInput, IList<double> lowInput, IList<double> closeInput)
        {
            StochasticParameters parms = (StochasticParameters)Parameters;

            IList<double> percentK = CalculateStochastic(highInput, lowInput, closeInput, parms.KPeriod);

            // With a KAveragePeriod of 1 or less, the raw %K is plotted as is.
            if (parms.KAveragePeriod > 1)
                percentK = MovingAverage.CalculateMovingAverage(percentK, parms.KAverageType, parms.KAveragePeriod, parms.GapFill);

            KLine.DataArray = percentK;
            // %D is built from whichever %K was plotted, smoothed or not.
            DLine.DataArray = MovingAverage.CalculateMovingAverage(percentK, parms.DAverageType,
                                                                    parms.DAveragePeriod, parms.GapFill);
        }

        static public IList<double> CalculateStochastic(
            IList<double> highs,
            IList<double> lows,
            IList<double> closes,
            int period)
        {
            if (highs == null || lows == null || closes == null)
                return null;

            // Output length is the shortest of the three inputs, and a row with a NaN in any input
            // yields NaN.
            int count = MathEx.Min(highs.Count, lows.Count, closes.Count);
            List<double> stoResult = new List<double>(count);

            for (int i = 0; i < count; i++)
            {
                double high = highs[i];
                double low = lows[i];
                double close = closes[i];
                double outd;

                if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(close))
                {
                    // Example: a highest high of 12, a lowest low of 8 and a close of 11 give (11
                    // − 8) / 4 × 100 = 75. When the high and low are equal the division is skipped
                    // and 50, the middle of the scale, is used.
                    double tmpHigh = MathEx.FindMax(highs, i, period);
                    double tmpLow = MathEx.FindMin(lows, i, period);
                    double diff = tmpHigh - tmpLow;

                    if (diff != 0)
                        outd = (close - tmpLow) / diff * 100.0;
                    else
                        outd = 50;// Default is 50
                }
                else
                    outd = double.NaN;

                stoResult.Add(outd);
            }
            return stoResult;
        }
    }
}
