/*
 * Computes bear power as a histogram drawn over a dashed zero line. The parameters' Method selects
 * one of three per-bar formulas, and a simple moving average smooths the result when Smooth is
 * above 1. The instance Calculate stores the series on the main line, then fills one alternate
 * colour per bar: down for negative values and up otherwise. The static Calculate needs only a
 * cache and parameters, so other code can call it without a study instance.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using Color=SelreVel.Windows.Media.ThemeColor;

#endregion

namespace SelreVel.Studies
{
    /// <summary>
    /// <see cref="Study"/>
    /// </summary>
    [DataContract]
    public class BearPower : Study
    {
        public BearPower()
        {
            Parameters	= new BearBullPowerParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Bear, 1, Color.PlotLine1Color, PlotType.Histogram));
            Lines.Add(new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, Color.PlotLine2Color, System.Windows.Media.DashStyles.Dash));
            // Lines[0] is the histogram. Enabling its down colour lets the per-bar alternate
            // colours set in Calculate take effect.
            Lines[0].UseDownColor = true;
            Lines[0].Color = Color.PlotUpColor;
            Lines[0].DownColor = Color.PlotBarDownColor;
        }

		public override void Calculate(StudyCache cache) {
			Line.DataArray = Calculate(cache,(BearBullPowerParameters)Parameters);
			// The series is null for an unrecognised method or a null input. In that case the
			// line's colours are left untouched.
			if (Line.DataArray == null) { return; }
			// When no colour entries exist yet, one up entry is added first. The loop then
			// overwrites index 0 and appends the rest.
			if (Line.AltColors == null || Line.AltColors.Count == 0) {
				Line.AddAltColor(StudyLineModel.AltColorType.COLOR_UP);
			}
			for (int i = 0; i < Line.DataArray.Count; i++) {
				StudyLineModel.AltColorType c = StudyLineModel.AltColorType.COLOR_UP;
				// NaN < 0 is false, so missing values get the up colour. For example, values [1.2,
				// -0.5, NaN] give up, down, up.
				if (Line.DataArray[i] < 0) {
					c = StudyLineModel.AltColorType.COLOR_DOWN;
				}
				// Existing entries are overwritten in place. Entries beyond the new data length
				// stay as they were.
				if (i < Line.AltColors.Count) {
					Line.AltColors[i] = c;
				} else {
					Line.AddAltColor(c);
				}
			}	
		}

		public static IList<double> Calculate(StudyCache cache, BearBullPowerParameters parms) {
			IList<double> ret = null;
			switch(parms.Method) {
			    case BearBullPowerType.ElderRay:
					ret = CalculateElderRay(cache.LowSeries, cache.CloseSeries, parms.Period);
					break;
			    case BearBullPowerType.Livshin:
					ret = CalculateLivshin(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, parms.Period);
					break;
			    case BearBullPowerType.Gimelfarb:
					ret = CalculateGimelfarb(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, parms.Period);
					break;
				default:
					ret = null;
					break;
			}
			// A Smooth value of 1 or less returns the raw values. For example, Smooth 3 replaces
			// each value with a 3-bar simple average.
			double p = parms.Smooth;
			if (p > 1) {
				ret = MovingAverage.CalculateMovingAverage(ret, MovingAverageType.Simple, p, parms.GapFill);
			}
			return ret;
		}

		/// <summary>
		/// Subtracts the exponential average of the close series over period from the input, which
		/// the caller passes as lows. For example, a low of 98 against an average of 100 gives -2.
		/// </summary>
		private static IList<double> CalculateElderRay(IList<double> input, IList<double>closeSeries, int period) 
		{
			if (input == null) { return null; }
			IList<double> emaHigh = MovingAverage.CalculateMovingAverage(closeSeries, MovingAverageType.Exponential, period,false);
			// The output covers only the shorter of the two series. It holds NaN wherever either
			// value is missing.
			int range = Math.Min(input.Count, emaHigh.Count);
			List<double> output = new List<double>(range);
			for (int i = 0; i < range; i++) {
				double h = input[i];
				double e = emaHigh[i];
				if (!double.IsNaN(h) && !double.IsNaN(e)) {
					output.Add(h - e);
				} else {
					output.Add(double.NaN);
				}
			}
			return output;
		}

		/// <summary>
		/// Each bar gives (open - low + high - close + max(open - close, 0)) / 3. For example,
		/// o=10, h=12, l=8, c=9 gives (2 + 3 + 1) / 3 = 2.
		/// </summary>
		private static IList<double> CalculateLivshin(IList<double> highs, IList<double>lows, IList<double>opens, IList<double>closes, int period) 
		{
			if (highs == null || lows == null || opens == null || closes == null) { return null; }
			// The loop is limited to the shortest of the four series. A NaN in any field makes
			// that bar NaN.
			int range = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count);
			List<double> list = new List<double>(range);
			for (int i = 0; i < range; i++) {
				double h = highs[i];
				double l = lows[i];
				double o = opens[i];
				double c = closes[i];
				if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c)) {
					double a = o > c ? o - c : 0;
					list.Add((o - l + (h - c) + a) / 3);
				} else {
					list.Add(double.NaN);
				}
			}
			return list;
		}

		/// <summary>
		/// Each bar's value depends on the previous close, which starts as NaN, so the first bar is
		/// always NaN. The branches split bars into bearish (close below open) and bullish (close
		/// above open). Bars whose close equals their open are split again by which shadow is
		/// longer.
		/// </summary>
		private static IList<double> CalculateGimelfarb(IList<double> highs, IList<double>lows, IList<double>opens, IList<double>closes, int period) 
		{
			if (highs == null || lows == null || opens == null || closes == null) { return null; }
			int range = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count);
			List<double> list = new List<double>(range);
			double prev = double.NaN;
			for (int i = 0; i < range; i++) {
				double h = highs[i];
				double l = lows[i];
				double o = opens[i];
				double c = closes[i];
				if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c) && !double.IsNaN(prev)) {
					if (c < o) {
						// The previous close lies above this open. For example, prev=11, o=10,
						// h=10.5, l=8, c=9 gives max(1, 2.5) = 2.5.
						if (prev > o) {
						  list.Add(Math.Max(prev - o, h - l));
						} else {
						  list.Add(h - l);
						}
					} else if (c > o) {
						if (prev > o) {
						  list.Add(Math.Max(prev - l, h - c));
						} else {
						  list.Add(Math.Max(o - l, h - c));
						}
					} else if (h - c > c - l) {
						if (prev > o) {
							list.Add(Math.Max(c - o, h - l));
						} else {
							list.Add(h - l);
						}
					} else if (h - c < c - l) {
						if (prev > o) {
							list.Add(Math.Max(c - l, h - c));
						} else {
							list.Add(o - l);
						}
					} else {
						if (prev > o) {
						  list.Add(Math.Max(prev - o, h - l));
						} else if (prev < o) {
						  list.Add(Math.Max(o - l, h - c));
						} else {
						  list.Add(h - l);
						}
					}
				} else {
					list.Add(double.NaN);
				}
				// Any non-NaN close updates prev, even on a bar that produced NaN because another
				// field was missing.
				if (!double.IsNaN(c)) {
					prev = c;
				}
			}
			return list;
		}
	}
}
