/*
 * Computes Variable Accumulation Distribution: each bar's close-minus-open move as a share of its
 * high-low range, multiplied by volume, then smoothed with a simple moving average. The instance
 * Calculate reads five price series from the cache and hands them to the static Calculate, which
 * can also be called directly. The result is drawn with a separate down color above a zero
 * reference line.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	/// <summary>
	/// Variable Accumulation Distribution
	/// </summary>
	[DataContract]
	public class VariableAccumulationDistribution : Study
    {
		public VariableAccumulationDistribution()
		{
			this.Parameters = new PeriodParameters(10);
			this.DefaultScale = AspenScale.AspenScaleDecimal1;
			this.Lines.AddRange(new StudyLine[]{
				new StudyLine(SelreVel.Studies.Properties.Resources.Vad, 1.0, ThemeColor.Line1, PlotType.Line),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.Line2, DashStyles.Dash)});
			this.Lines[0].UseDownColor = true;
			this.Lines[0].Color = ThemeColor.Level3;
			this.Lines[0].DownColor = ThemeColor.Level6;
		}

		/// <summary>
		/// Calculate Variable Accumulation Distribution values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			PeriodParameters parameters = (PeriodParameters)Parameters;
            Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, cache.VolumeSeries, parameters.Period, parameters.Delay, parameters.GapFill);
			Function.SetDisplayColor(this.Line, true, 0);
		}

		public static System.Collections.Generic.IList<double> Calculate(System.Collections.Generic.IList<double> highs, System.Collections.Generic.IList<double> lows, System.Collections.Generic.IList<double> opens, System.Collections.Generic.IList<double> closes, System.Collections.Generic.IList<double> volumes, int period, int delay, bool gapFill)
		{
			if (highs == null || lows == null || opens == null || closes == null || volumes == null)
			{
				//No data
				return null;
			}

            // Only bars present in all five series are used.
            int count = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count, volumes.Count);
            System.Collections.Generic.List<double> vad = new System.Collections.Generic.List<double>(count);

			for (int i = 0; i < count; i++)
			{
                double high = highs[i];
                double low = lows[i];
                double open = opens[i];
                double close = closes[i];
                double volume = volumes[i];               
                // A NaN in any input makes the bar NaN.
                if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(open) && !double.IsNaN(close) && !double.IsNaN(volume))
                {
                    double range = high - low;   
				    double result;
					// A zero-range bar takes its full volume as its value. Example: high 12, low
					// 10, open 10.5, close 11.5 and volume 1000 give 1 / 2 * 1000 = 500.
					if (range != 0)
					{
						result = (close - open) / range * volume;
					}
					else
					{
						result = volume;
					}
                    vad.Add(result);
                }
                else
                {
                    vad.Add(double.NaN);
                }
			}
            // The raw values are smoothed with a simple average of the given period, and delay and
            // gapFill are passed through unchanged.
            return MovingAverage.CalculateMovingAverage(vad, MovingAverageType.Simple, period, delay, gapFill);  
		}
	}
}
