/*
 * Plots the positive directional indicator minus the negative one as a single oscillator, drawn
 * against a dashed zero line. Calculate gets both indicators from
 * DirectionalMovementIndex.Calculate using this study's DirectionalMovementParameters. It
 * subtracts them bar by bar, stores the difference on the first line and passes that line to
 * Function.SetDisplayColor.
 */
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract, TypeCategory("Oscillators")]
    public class DirectionalMovementOscillator : Study
    {
        public DirectionalMovementOscillator()
        {
            Parameters = new DirectionalMovementParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(
                new StudyLine(Resources.Dio, 1.0, ThemeColor.CurvePlot3, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0d, ThemeColor.GridText, DashStyles.Dash));
            // Only the oscillator line gets separate up and down colours. The zero line at index 1
            // keeps its own colour.
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.CurvePlot1;
            Lines[0].DownColor = ThemeColor.CurvePlot4;
        }

        public override void Calculate(StudyCache cache)
        {
            List<double> pos;
            List<double> neg;

            // calculate the directional movement
            DirectionalMovementIndex.Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries,
                (DirectionalMovementParameters)Parameters, out pos, out neg);

            // oscillator always just calculates these together
            if (pos == null || neg == null)
            {
                // When the high, low or close series is missing, the line is cleared rather than
                // left with values from an earlier run.
                Line.DataArray = null;
                return;
            }

            int count = System.Math.Min(pos.Count, neg.Count);

            // calculate positive - negative;
            List<double> result = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                double p = pos[i];
                double n = neg[i];

                // A bar is NaN when either indicator is NaN, as happens during the averaging
                // warm-up. Otherwise, for example, DI+ 30 and DI- 18 give 12.
                if (!double.IsNaN(p) && !double.IsNaN(n))
                {
                    result.Add(p - n);
                }
                else
                {
                    result.Add(double.NaN);
                }
            }

            // store the results
            Line.DataArray = result;
            Function.SetDisplayColor(Line, true, 0);

            // clear working arrays
            if (pos != null) { pos.Clear(); pos = null; }
            if (neg != null) { neg.Clear(); neg = null; }
        }
    }
}
