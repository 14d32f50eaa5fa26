using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;


namespace SelreVel.Studies
{
    /// <summary>
    /// Calculates a standard high-low (HiLo) oscillator.
    /// </summary>
    [DataContract]
    public class HighLowOscillator : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HighLowOscillator"/> class.
        /// </summary>
        public HighLowOscillator()
        {
            Lines.Add(new StudyLine(
                          Resources.HiLo,
                          1.0,
                          ThemeColor.StudyLine1,
                          PlotType.Line));
            // The single plotted line switches between Color and DownColor; SetDisplayColor in
            // Calculate decides which applies per point.
            Lines[0].UseDownColor = true;
            Lines[0].Color        = ThemeColor.ChartPointUp;
            Lines[0].DownColor    = ThemeColor.StudyLine11;
        }

        /// <inheritdoc />
        public override int Delay
        {
            // One bar of delay, because the first value needs a previous close.
            get { return 1; }
        }

        /// <inheritdoc />
        public override void Calculate(StudyCache cache)
        {
            // High-Low Oscillator calculation:
            // ((Cur.High - Prev.Close) / True Range) * 100
            Line.DataArray = CalculateHiLoOsc(
                cache.HighSeries,
                cache.CloseSeries,
                cache.TrueRangeSeries);
            Function.SetDisplayColor(Line, true);
        }

        /// <summary>
        /// Calculates High-Low oscillator for a given origin series.
        /// </summary>
        /// <param name="highs">The data array that represents highs.</param>
        /// <param name="closes">The data array that represents closes.</param>
        /// <param name="trueRanges">The data array that represents true ranges.</param>
        /// <returns>Collection of resulting values.</returns>
        public static IList<double> CalculateHiLoOsc(
            IList<double> highs,
            IList<double> closes,
            IList<double> trueRanges)
        {
            if (highs == null || closes == null ||
                trueRanges == null)
            {
                return null;
            }

            // Output length is the shortest of the three inputs; extra tail values in longer
            // series are ignored.
            int len = MathEx.Min(highs.Count, closes.Count,
                                 trueRanges.Count);
            List<double> output = new List<double>(len);
            double prevClose = double.NaN;

            for (int i = 0; i < len; i++)
            {
                double high    = highs[i];
                double close   = closes[i];
                double hilo_tr = trueRanges[i];
                // NaN is written when there is no previous close yet or the true range is zero, so
                // a flat bar never divides by zero.
                if (!double.IsNaN(high) && !double.IsNaN(prevClose) &&
                    !double.IsNaN(hilo_tr) && (hilo_tr != 0.0))
                {
                    // Example: high 105, previous close 100, true range 10 gives (105 - 100) / 10
                    // * 100 = 50.
                    output.Add((high - prevClose) / hilo_tr * 100.0);
                }
                else
                {
                    output.Add(double.NaN);
                }

                // A NaN close does not reset prevClose, so the next bar compares against the last
                // valid close.
                if (!double.IsNaN(close))
                {
                    prevClose = close;
                }
            }

            return output;
        }
    }
}
