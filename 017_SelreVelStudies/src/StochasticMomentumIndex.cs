/*
 * Computes the Stochastic Momentum Index. For each row it takes the distance of the close from the
 * middle of the highest-high to lowest-low range, and the width of that range. Both series are
 * double-smoothed with the two configured averages, and their ratio times 200 is plotted. A signal
 * line then averages that result, and both are drawn against levels of 40 and −40.
 */
using SelreVel.Core;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates the Stochastic Momentum Index.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class StochasticMomentumIndex : Study
    {
        public StochasticMomentumIndex()
            : base()
        {
            Parameters = new StochasticMomentumIndexParameters();
            DefaultScale = AspenScale.AspenScaleDecimal3;
            Lines.AddRange(new StudyLine[] {
                        new StudyLine(Studies.Properties.Resources.Smi, 1.0, ThemeColor.Close, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.Signal, 1.0, ThemeColor.VolumeOut, PlotType.Line),
                        new HorizontalLine(Studies.Properties.Resources.UpperLimit, 40, ThemeColor.Veryh, DashStyles.Dash),
                        new HorizontalLine(Studies.Properties.Resources.LowerLimit, -40, ThemeColor.Veryh, DashStyles.Dash)
                    });

            ((StudyLine)Lines[0]).UseDownColor = true;
            ((StudyLine)Lines[0]).Color = ThemeColor.Close;
            ((StudyLine)Lines[0]).DownColor = ThemeColor.Close;
        }

        [Browsable(false)]
        public StudyLine SignalLine
        {
            get { return Lines[1]; }
        }

        /////  <summary>
        /////  Calculates the Stochastic Momentum Index.
        /////  </summary>
        /////  <param name="cache"></param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            IList<double> closes = cache.CloseSeries;

            // Any missing input clears both computed lines, so no earlier result remains.
            if (highs == null || lows == null || closes == null)
            {
                Line.DataArray = SignalLine.DataArray = null;
                return;
            }

            StochasticMomentumIndexParameters parms = (StochasticMomentumIndexParameters)Parameters;

            // Output length follows the shortest of the three inputs, and a row with any NaN input
            // gets NaN in both working series.
            int count = MathEx.Min(highs.Count, lows.Count, closes.Count);
            List<double> relDiff = new List<double>(count);
            List<double> diffs = new List<double>(count);
            int period = parms.Period;

            for (int i = 0; i < count; i++)
            {
                double high = highs[i];
                double low = lows[i];
                double close = closes[i];

                if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(close))
                {
                    double maxhigh = MathEx.FindMax(highs, i, period);
                    double minlow = MathEx.FindMin(lows, i, period);
                    // Example: a highest high of 20, a lowest low of 10 and a close of 18 give a
                    // range of 10 and a distance of 18 − 15 = 3. Unsmoothed, that would be 3 / 10
                    // × 200 = 60. The distance is at most half the range, which the factor 200
                    // maps to ±100.
                    double diff = maxhigh - minlow;
                    double relDiffValue = close - (maxhigh + minlow) * 0.5;

                    diffs.Add(diff);
                    relDiff.Add(relDiffValue);
                }
                else
                {
                    diffs.Add(double.NaN);
                    relDiff.Add(double.NaN);
                }
            }

            // calculate first smoothing
            MovingAverageParameters firstType = new MovingAverageParameters(parms.AverageType1,
                                                                            parms.AveragePeriod1);

            // calculate second smoothing
            MovingAverageParameters secondType = new MovingAverageParameters(parms.AverageType2,
                                                                             parms.AveragePeriod2);

            // Both series pass through the same two averages in the same order, so the values
            // divided below are smoothed alike row by row.
            IList<double> avgDiff0 = MovingAverage.CalculateMovingAverage(
                                        MovingAverage.CalculateMovingAverage(relDiff, firstType),
                                        secondType);
            IList<double> avgDiff1 = MovingAverage.CalculateMovingAverage(
                                        MovingAverage.CalculateMovingAverage(diffs, firstType),
                                        secondType);
            List<double> diffPercent = new List<double>(count);

            for (int i = 0; i < count; i++)
            {
                // denom1 holds the smoothed distance and denom2 the smoothed range; a NaN in
                // either, as during warm-up, gives NaN.
                double denom1 = avgDiff0[i];
                double denom2 = avgDiff1[i];

                if (!double.IsNaN(denom1) && !double.IsNaN(denom2))
                    diffPercent.Add(denom1 / denom2 * 200.0);
                else
                    diffPercent.Add(double.NaN);
            }

            Line.DataArray = diffPercent;
            Function.SetDisplayColor(Line, true, 0);
            // The signal line averages the finished index using its own type and period.
            SignalLine.DataArray = MovingAverage.CalculateMovingAverage(diffPercent, parms.SignalAverageType,
                                                                        parms.SignalPeriod, parms.GapFill);
        }
    }
}
