/*
 * Plots a weighted close for each bar from the cache's close, high and low series, counting the
 * close twice as heavily as the high and the low.
 */
using System;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class WeightedClose : Study
    {
        public WeightedClose()
            : base()
        {
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(Resources.WC, 1d, ThemeColor.Teal, PlotType.Line));
        }

        public override void Calculate(StudyCache cache)
        {
            IList<Double> close = cache.CloseSeries;
            IList<Double> high = cache.HighSeries;
            IList<Double> low = cache.LowSeries;

            // If a series is missing, the line is cleared by assigning null rather than computing
            // a partial result.
            if (close == null || high == null || low == null)
            {
                Line.DataArray = null;
                return;
            }

            int count = MathEx.Min(close.Count, high.Count, low.Count);

            List<Double> result = new List<Double>(count);

            for (int i = 0; i < count; i++)
            {
                Double c = close[i];
                Double h = high[i];
                Double l = low[i];

                // Any NaN input makes that bar NaN, which keeps the output index-aligned with the
                // inputs. Example: close 10, high 12 and low 8 give (20 + 12 + 8) / 4 = 10.
                if (!double.IsNaN(c) && !double.IsNaN(h) && !double.IsNaN(l))
                {
                    result.Add(((c * 2) + h + l) / 4);  
                }
                else
                {
                    result.Add(Double.NaN);
                }
            }

            Line.DataArray = result;
        }
    }
}
