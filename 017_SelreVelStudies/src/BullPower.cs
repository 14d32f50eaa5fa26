/*
 * Computes bull power as a histogram drawn over a dashed zero line, with the formula chosen by
 * Method and optional simple-average smoothing when Smooth is above 1. The Elder Ray variant uses
 * highs. The Livshin and Gimelfarb variants mirror the bear formulas toward the upside. After
 * storing the series, the instance Calculate marks each bar's alternate colour down when the value
 * is negative and up otherwise, reusing and extending the existing colour list. The static
 * Calculate works from a cache and parameters alone.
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
    public class BullPower : Study
    {
        public BullPower()
        {
            Parameters	= new BearBullPowerParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Bull, 1, Color.PlotLine1Color, PlotType.Histogram));
            Lines.Add(new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, Color.PlotLine2Color, System.Windows.Media.DashStyles.Dash));
			// Lines[0] is the histogram. Its down colour must be enabled for the per-bar colours
			// to apply.
			Lines[0].UseDownColor = true;
            Lines[0].Color = Color.PlotUpColor;
			Lines[0].DownColor = Color.PlotBarDownColor;
        }

		public override void Calculate(StudyCache cache) {
			Line.DataArray = Calculate(cache,(BearBullPowerParameters)Parameters);
			// With a null series the method returns before any colour entries are touched.
			if (Line.DataArray == null) { return; }
			if (Line.AltColors == null || Line.AltColors.Count == 0) {
				Line.AddAltColor(StudyLineModel.AltColorType.COLOR_UP);
			}
			for (int i = 0; i < Line.DataArray.Count; i++) {
				StudyLineModel.AltColorType c = StudyLineModel.AltColorType.COLOR_UP;
				// NaN is not below zero, so bars with no value keep the up colour.
				if (Line.DataArray[i] < 0) {
					c = StudyLineModel.AltColorType.COLOR_DOWN;
				}
				// Entries already in the list are overwritten, and missing ones are appended.
				// Extra entries from a longer earlier run remain.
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
					// Subtracts the close's exponential average from the high. For example, a high
					// of 103 against an average of 100 gives 3.
					ret = CalculateElderRay(cache.HighSeries, cache.CloseSeries, parms.Period);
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
			double p = parms.Smooth;
			// Smoothing applies only for Smooth greater than 1.
			if (p > 1) {
				ret = MovingAverage.CalculateMovingAverage(ret, MovingAverageType.Simple, p, parms.GapFill);
			}
			return ret;
		}

		private static IList<double> CalculateElderRay(IList<double> input, IList<double>closeSeries, int period) 
		{
			if (input == null) { return null; }
			IList<double> emaHigh = MovingAverage.CalculateMovingAverage(closeSeries, MovingAverageType.Exponential, period,false);
			// The length is the shorter of the input and the average. Either value being NaN
			// yields NaN for that bar.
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

		private static IList<double> CalculateLivshin(IList<double> highs, IList<double>lows, IList<double>opens, IList<double>closes, int period) 
		{
			if (highs == null || lows == null || opens == null || closes == null) { return null; }
			int range = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count);
			List<double> list = new List<double>(range);
			for (int i = 0; i < range; i++) {
				double h = highs[i];
				double l = lows[i];
				double o = opens[i];
				double c = closes[i];
				if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c)) {
					// Each bar gives (high - open + close - low + max(close - open, 0)) / 3. For
					// example, o=10, h=12, l=8, c=11 gives (2 + 3 + 1) / 3 = 2.
					double a = c > o ? c - o : 0;
					list.Add((h - o + (c - l) + a) / 3);
				} else {
					list.Add(double.NaN);
				}
			}
			return list;
		}

		private static IList<double> CalculateGimelfarb(IList<double> highs, IList<double>lows, IList<double>opens, IList<double>closes, int period) 
		{
			if (highs == null || lows == null || opens == null || closes == null) { return null; }
			int range = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count);
			List<double> list = new List<double>(range);
			// The previous close starts as NaN, so the first bar always comes out NaN.
			double prev = double.NaN;
			for (int i = 0; i < range; i++) {
				double h = highs[i];
				double l = lows[i];
				double o = opens[i];
				double c = closes[i];
				if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(o) && !double.IsNaN(c) && !double.IsNaN(prev)) {
					if (c < o) {
						// This is a bearish bar whose previous close is below the open. For
						// example, prev=9, o=10, h=11, l=8, c=9.5 gives max(2, 1.5) = 2.
						if (prev < o) {
						  list.Add(Math.Max(h - prev, c - l));
						} else {
						  list.Add(Math.Max(h - o, c - l));
						}
					} else if (c > o) {
						// This is a bullish bar with the previous close above the open, and it
						// takes the full high-low range.
						if (prev > o) {
						  list.Add(h - l);
						} else {
						  list.Add(Math.Max(o - prev, h - l));
						}
					} else if (h - c > c - l) {
						if (prev < o) {
							list.Add(Math.Max(h - prev, c - l));
						} else {
							list.Add(h - o);
						}
					} else if (h - c < c - l) {
						if (prev > o) {
							list.Add(h - l);
						} else {
							list.Add(Math.Max(o - prev, h - l));
						}
					} else {
						if (prev > o) {
						  list.Add(Math.Max(h - o, c - l));
						} else if (prev < o) {
						  list.Add(Math.Max(o - prev, h - l));
						} else {
						  list.Add(h - l);
						}
					}
				} else {
					list.Add(double.NaN);
				}
				// The previous close advances on every non-NaN close, even when the bar's own
				// output is NaN.
				if (!double.IsNaN(c)) {
					prev = c;
				}
			}
			return list;
		}
	}
}
