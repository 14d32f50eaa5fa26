/*
 * Computes a true range per bar from close, high and low series, plus a true high and a true low
 * that stretch each bar's extremes to the previous close. The instance Calculate takes the three
 * series from the StudyCache and passes them to the static Calculate. It stores the return value
 * and the two out lists on the study's lines. The static method makes a single pass that carries
 * the last valid close from one bar to the next.
 */
using System;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class TrueRange : Study
    {
        public TrueRange()
            : base()
        {
            // Order matters here: TrueHigh and TrueLow read Lines[1] and Lines[2], so these three
            // lines must stay in this order.
            Lines.AddRange(new StudyLine[] { new StudyLine(Resources.TrueRange, 1d, ThemeColor.Gainsboro, PlotType.Line),
                                             new StudyLine(Resources.TrueHigh, 1d, ThemeColor.Gainsboro, PlotType.Line),
                                             new StudyLine(Resources.TrueLow, 1d, ThemeColor.Gainsboro, PlotType.Line)});
        }

        public StudyLine TrueHigh
        {
            get { return Lines[1]; }
        }

        public StudyLine TrueLow
        {
            get { return Lines[2]; }
        }

        public override void Calculate(StudyCache cache)
        {
            List<Double> trueHighOutput;
            List<Double> trueLowOutput;

            Line.DataArray = Calculate(cache.CloseSeries, cache.HighSeries, cache.LowSeries,
                                                out trueHighOutput, out trueLowOutput);
            TrueHigh.DataArray = trueHighOutput;
            TrueLow.DataArray = trueLowOutput;
        }

        public static List<Double> Calculate(IList<Double> closeInput, IList<Double> highInput, IList<Double> lowInput,
            out List<Double> trueHighOutput, out List<Double> trueLowOutput)
        {
            // If any series is null, all three outputs are null, and the instance Calculate then
            // assigns null to each line.
            if (highInput == null || lowInput == null || closeInput == null)
            {
                trueHighOutput = null;
                trueLowOutput = null;
                return null;
            }

            // Only the overlapping prefix of the three series is processed, so each output has the
            // shortest input's length.
            int count = MathEx.Min(highInput.Count, lowInput.Count, closeInput.Count);
            List<Double> result = new List<Double>(count);
            List<Double> trueHigh = new List<Double>(count);
            List<Double> trueLow = new List<Double>(count);
            // This stays NaN until the first valid close. While it is NaN, the gap terms below
            // become NaN and are zeroed, and the true high and low fall back to the bar's own high
            // and low.
            double prevClose = Double.NaN;

            for (int i = 0; i < count; i++)
            {
                Double close = closeInput[i];
                Double high = highInput[i];
                Double low = lowInput[i];
                Double value;

                if (double.IsNaN(high) || double.IsNaN(low))
                {
                    value = Double.NaN;
                }
                else
                {
                    Double range = high - low;
                    Double diffHigh = Math.Abs(high - prevClose);
                    Double diffLow = Math.Abs(low - prevClose);

                    // Zeroing makes the first bar's value plain high minus low. Example: prevClose
                    // 10, high 12 and low 11 give range 1, diffHigh 2 and diffLow 1, so the value
                    // is 2.
                    if (Double.IsNaN(diffHigh))
                    {
                        diffHigh = 0d;
                    }

                    if (Double.IsNaN(diffLow))
                    {
                        diffLow = 0d;
                    }

                    value = MathEx.Max(range, diffHigh, diffLow);
                }

                trueHigh.Add(Double.IsNaN(prevClose) ? high : Math.Max(high, prevClose));
                trueLow.Add(Double.IsNaN(prevClose) ? low : Math.Min(low, prevClose));
                result.Add(value);

                // A NaN close leaves the reference unchanged, so the next bar compares against the
                // last valid close.
                if (!Double.IsNaN(close))
                {
                    prevClose = close;
                }
            }

            trueHighOutput = trueHigh;
            trueLowOutput = trueLow;

            return result;
        }
    }
}
